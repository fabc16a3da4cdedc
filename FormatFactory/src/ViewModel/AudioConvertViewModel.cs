/*
 * Keeps a list of audio files, converts them one at a time with FFmpeg into a chosen folder, and
 * limits users who are not VIP to a few free conversions. Files come in from a file picker, from
 * drag-and-drop paths or from navigation parameters. Each file is probed by FFmpegHelper on a
 * worker thread and then placed into AudioInfos on the UI dispatcher. Convert repeatedly takes the
 * next item still in NotExec until none remain or the trial runs out. Each success raises a usage
 * counter, which is stored in local data and announced through the MVVM Light messenger so every
 * instance recomputes RestTime.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using FFmpegTool;
using FormatFactory.Utility;
using FormatFactory.View;
using FormatFactoryModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Infrastructure.Navigation;
using Infrastructure.Service;
using Infrastructure.ViewModel;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using EasyPay;
using EasyPay.Tool;

namespace FormatFactory.ViewModel
{
    /// <summary>
    /// Navigation page registered under the AudioConverter key. NavigationFrom receives file paths
    /// as a string array.
    /// </summary>
    public class AudioConvertViewModel:NavigationViewModel
    {
        private string exportCustomPath;
        private bool isProcessing;
        private IBlockProgramShutdownService blockProgramService;
        private IToastService toastService;
        public RelayCommand AddAudioCommand { get; set; }
        public RelayCommand ConvertCommand { get; set; }
        public RelayCommand ClearAudioCommand { get; set; }
        public RelayCommand RemoveCommand { get; set; }
        public RelayCommand ChangedExportCommand { get; set; }
        public MediaInfo SelectedAudioInfo { get; set; }
        /// <summary>
        /// Used only for dropped paths; picker files are filtered by the dialog itself. The
        /// extension must end the path and case is ignored, so "a.MP3" passes and "a.mp3.txt" does
        /// not.
        /// </summary>
        private Regex AudioFormatRegx = new Regex(@"\.(mp3|wav|ogg|flac|aac)$", RegexOptions.IgnoreCase);
        public ObservableCollection<MediaInfo> AudioInfos { set; get; } = new ObservableCollection<MediaInfo>();

        public string ExportCustomPath
        {
            get { return exportCustomPath; }
            // The final true makes MVVM Light also broadcast a PropertyChangedMessage through the
            // messenger, in addition to raising PropertyChanged.
            set { Set(() => ExportCustomPath, ref exportCustomPath, value, true); }
        }
        public int RestTime
        {
            get
            {
                // Free conversions left out of three. UserTime 1 gives 2, and any UserTime of 3 or
                // more gives 0 instead of a negative number.
                return 3 - (UserTime) < 1 ? 0 : 3 - (UserTime);
            }
        }
        public bool ShowRestTime
        {

            get { return !IsVIP; }
        }
        /// <summary>
        /// False whenever no user is logged in.
        /// </summary>
        public bool IsVIP => UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP;
        public bool CanConvert
        {
            get
            {
                // Checked again before every file inside Convert, so a trial can run out partway
                // through a batch.
                return RestTime > 0 || IsVIP;
            }
        }
        /// <summary>
        /// Count of successful conversions, loaded from and saved to local data under the "useTime"
        /// key.
        /// </summary>
        public int UserTime { get; set; }
        public bool IsProcessing
        {
            get { return isProcessing; }
            set { isProcessing = value; }
        }
        /// <summary>
        /// The default export folder is set before the first count load. The messenger registration
        /// comes last, so later counter updates from any instance reach this one.
        /// </summary>
        public AudioConvertViewModel(IBlockProgramShutdownService blockProgramService, IToastService toastService, IFrameNavigationService fn) : base(fn, "AudioConverter")
        {
            this.blockProgramService = blockProgramService;
            this.toastService = toastService;
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.VipPurchased += DefaultAccount_VipPurchased;
            AddAudioCommand = new RelayCommand(AddAudio);
            ClearAudioCommand = new RelayCommand(ClearAudio);
            ConvertCommand = new RelayCommand(Convert);
            RemoveCommand = new RelayCommand(Remove);
            ChangedExportCommand = new RelayCommand(ChangeExportPath);
            ExportCustomPath = ValueBase.ProjectFileFolder;
            UserTimeUpdate(null);
            Messenger.Default.Register<NotificationMessage>(this, UserTimeUpdate);
        }
        private void UserTimeUpdate(NotificationMessage notificationMessage)
        {
            // A null message is the initial load from the constructor. A message whose Sender is
            // this instance is skipped. AddUserTimeOnece sends without a sender, so every
            // registered instance, the sending one included, rereads the stored count.
            if (notificationMessage == null || notificationMessage.Sender != this)
            {
                var userTimeString = LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("useTime");
                // A missing or non-numeric stored value counts as zero uses, which gives the full
                // three free conversions.
                UserTime = int.TryParse(userTimeString, out var userTimeInt) ? userTimeInt : 0;
                // Only RestTime is raised; CanConvert is recomputed each time it is read.
                RaisePropertyChanged(() => RestTime);
            }
        }
        /// <summary>
        /// Runs only after a successful conversion. It persists the new count first so the
        /// instances notified below reread the updated value.
        /// </summary>
        public void AddUserTimeOnece()
        {
            UserTime++;
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("useTime", UserTime.ToString());
            Messenger.Default.Send(new NotificationMessage(""));
        }
        /// <summary>
        /// Only the visibility of the remaining-count display changes here. Invoke runs the
        /// notification on the UI dispatcher, whichever thread raises the account event.
        /// </summary>
        private void DefaultAccount_VipPurchased(int price, string currency, int vipType, string channel, string order, bool success)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                RaisePropertyChanged(() => ShowRestTime);
            });
        }

        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus loginStatus)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                RaisePropertyChanged(() => ShowRestTime);
            });
        }
        /// <summary>
        /// Idle items are removed at once. An item being converted needs confirmation; after a yes,
        /// the stop callback is invoked if one is set, and then the item is removed.
        /// </summary>
        public async void Remove()
        {
            if (SelectedAudioInfo != null)
            {
                if (AudioInfos.Contains(SelectedAudioInfo))
                {
                    if (!SelectedAudioInfo.IsExecutingInFFmpeg)
                    {
                        AudioInfos.Remove(SelectedAudioInfo);
                    }
                    else
                    {
                        var ret = await Dialog.Show<FileExistDialog>("").Initialize<FileExistDialogViewModel>(delegate (FileExistDialogViewModel vm)
                        {
                            vm.Title = "音频转换";
                            vm.Content = "是否删除正在转换的音频";
                        }).GetResultAsync<bool>();
                        if (ret)
                        {
                            FFmpegHelper.AudioConverterStopCallBack?.Invoke();
                            AudioInfos.Remove(SelectedAudioInfo);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Cancelling the picker leaves ExportCustomPath unchanged.
        /// </summary>
        public void ChangeExportPath()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                ExportCustomPath = dialog.FileName;
            }
        }
        public async void AddAudio()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "音频|*.mp3;*.wav;*.ogg;*.flac;*.aac;";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                foreach (var fileName in dialog.FileNames)
                {
                    // Each await finishes before the next file starts, so items appear in
                    // selection order.
                    await Task.Run(() => AddFileWithAudioInfo(fileName));
                }
            }
        }
        public void InvalidFileNameList()
        {
            Dialog.Show(new InvalidFileDialog(), "");
        }
        public async void AddAudioByDropDown(string file)
        {
            // Paths with any other extension are ignored without a message.
            if (AudioFormatRegx.IsMatch(file))
            {
                await Task.Run(() =>
                {
                    AddFileWithAudioInfo(file);
                });
            }
        }
        /// <summary>
        /// Runs on a worker thread and does nothing for a missing file. A placeholder holding only
        /// the file name shows at once. It is then replaced by the probed info, or removed with a
        /// toast if probing fails. Every collection change goes through the dispatcher because the
        /// bound ObservableCollection must be changed on the UI thread.
        /// </summary>
        public void AddFileWithAudioInfo(string file)
        {
            var fi = new FileInfo(file);
            if (fi.Exists)
            {
                var audioInfo = new MediaInfo();
                audioInfo.FileName = fi.Name;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AudioInfos.Add(audioInfo);
                });
                var ret = FFmpegHelper.GetVideoMsg(file);
                if (ret.IsValidMediaFile)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        AudioInfos.Remove(audioInfo);
                        // The probed item is appended at the end, so it can land after files added
                        // later.
                        AudioInfos.Add(ret);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        toastService.Show("无法获取" + ret.FileName + "的音频信息", TimeSpan.FromSeconds(4));
                        AudioInfos.Remove(audioInfo);
                    });
                }
            }
        }
        public async void Convert()
        {
            // Set before any purchase view can open from the loop below.
            ValueBase.purchaseSource = "格式转换";
            // Progress reports reach FFmpegHelper_OnProcessChanged only while this loop runs.
            FFmpegHelper.OnProcessChanged += FFmpegHelper_OnProcessChanged;
            blockProgramService.RegisterBlock("音频转换");
            // The list is queried again on every pass, not iterated as a snapshot, so files added
            // during an await are included.
            while (AudioInfos.FirstOrDefault(v => v.StateInFFmpeg == MediaInfo.VideoStateInFFmpeg.NotExec) != null)
            {
                var audioInfo = AudioInfos.FirstOrDefault(v => v.StateInFFmpeg == MediaInfo.VideoStateInFFmpeg.NotExec);
                if (CanConvert)
                {
                    if (File.Exists(audioInfo.FileInfo.FullName))
                    {
                        if (Directory.Exists(ExportCustomPath))
                        {
                            // Drops the extension from the name: "song.mp3" becomes "song".
                            var cleanName = audioInfo.FileInfo.Name.Replace(audioInfo.FileInfo.Extension, "");
                            // An item not set to convert, or with no target format, ends as Error,
                            // so the loop moves on; a conversion below replaces this state.
                            audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.Error;

                            if (audioInfo.IsConvertAudio == true)
                            {
                                if (audioInfo.ConvertAudioFormat != null)
                                {
                                    var exportFullPath = CheckFileNames(ExportCustomPath, cleanName, audioInfo.ConvertAudioFormat.Name);
                                    var newDecodeFormat = audioInfo.ConvertAudioDecodeFormat ?? audioInfo.ConvertAudioFormat.ValidFormats[0].Name;
                                    var newSampleRate = audioInfo.ConvertAudioSampleRate;
                                    // Marked before the await, so this item is no longer NotExec
                                    // while FFmpeg runs.
                                    audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.Executing;
                                    try
                                    {
                                        var ret = await FFmpegHelper.ConvertToAudioFormat(audioInfo.FileSourcePath, exportFullPath, audioInfo.ConvertAudioFormat.Name, newDecodeFormat, newSampleRate);
                                        if (ret)
                                        {
                                            audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.OK;
                                            if (File.Exists(exportFullPath))
                                            {
                                                var open = new Process();
                                                open.StartInfo.FileName = "explorer";
                                                // Explorer's /select switch opens the folder with
                                                // the new file highlighted.
                                                open.StartInfo.Arguments = @"/select," + exportFullPath;
                                                open.Start();
                                            }
                                            // Only successful conversions count toward the trial;
                                            // failures and skipped files do not.
                                            AddUserTimeOnece();
                                        }
                                        else
                                        {
                                            toastService.Show("转换失败" + audioInfo.FileName, TimeSpan.FromSeconds(4));
                                            audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.Error;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        toastService.Show("转换失败" + audioInfo.FileName, TimeSpan.FromSeconds(4));
                                        audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.Error;
                                    }

                                }
                            }
                        }
                        else
                        {
                            toastService.Show("保存路径不存在" + ExportCustomPath, TimeSpan.FromSeconds(4));
                            audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.Error;
                        }
                    }
                    else
                    {
                        toastService.Show("文件不存在" + audioInfo.FileName, TimeSpan.FromSeconds(4));
                        audioInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.Error;
                    }
                }
                else
                {
                    // Opens the purchase view and stops the loop. The remaining items stay NotExec
                    // for a later run.
                    UserAccountHelper.DefaultAccount.ShowPurchaseView(false);
                    break;
                }
            }
            blockProgramService.UnregisterBlock();
            // Removing the handler here keeps repeated runs from stacking duplicate subscriptions.
            FFmpegHelper.OnProcessChanged -= FFmpegHelper_OnProcessChanged;
        }
        /// <summary>
        /// Recursively finds the first unused output name. Index 0 gives "song_.mp3", then
        /// "song_1.mp3", "song_2.mp3" and so on. The underscore is always present.
        /// </summary>
        public string CheckFileNames(string directory, string fileName, string suffixName, int index = 0)
        {
            var stringIndex = index == 0 ? "" : index.ToString();
            var exportFullPath = Path.Combine(directory, fileName + "_" + stringIndex + "." + suffixName);
            if (File.Exists(exportFullPath))
            {
                return CheckFileNames(directory, fileName, suffixName, index + 1);
            }
            return exportFullPath;
        }
        public async void ClearAudio()
        {
            var ret = await Dialog.Show<FileExistDialog>("").Initialize<FileExistDialogViewModel>(delegate (FileExistDialogViewModel vm)
            {
                vm.Title = "音频转换";
                vm.Content = "是否清空音频？";
            }).GetResultAsync<bool>();
            if (ret)
            {
                // ToList takes a snapshot, because removing items while enumerating the live Where
                // query would throw. Items still converting, or whose IsLoaded is false, stay in
                // the list.
                var idleItems = AudioInfos.Where(v => v.IsExecutingInFFmpeg == false && v.IsLoaded == true).ToList();
                foreach (var item in idleItems)
                {
                    AudioInfos.Remove(item);
                }
            }
        }
        private void FFmpegHelper_OnProcessChanged(TimeSpan processedTime)
        {
            // ToList copies the list before searching it, and only the first item flagged as
            // executing gets the update. The cast truncates, so 12.9 seconds becomes 12.
            var video = AudioInfos.ToList().FirstOrDefault(v => v.IsExecutingInFFmpeg == true);
            if (video != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    video.ConvertedSeconds = (int)processedTime.TotalSeconds;
                });
            }
        }
        protected override void NavigationFrom(object param)
        {
            base.NavigationFrom(param);
            // Any parameter that is not a string array is ignored. Each path goes through the same
            // extension check as a dropped file.
            var files = param as string[];
            if (files != null)
            {
                foreach (var s in files)
                {
                    AddAudioByDropDown(s);
                }
            }
        }
    }
}
