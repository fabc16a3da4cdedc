/*
 * Drives the complaint window: the user enters a phone number and complaint text, may attach at
 * most one photo, and submits everything as a multipart request to the feedback service. The
 * window registers itself through ComplaintLoadedCommand. After that, the view model reads and
 * writes the window's controls directly, so the window must be loaded before the text handlers or
 * SubmitMethods run. The two text-change actions keep IsPhoneNumber and IsFreeOfCussWords current,
 * and SubmitMethods sends only when both allow it. A reply containing "200" hides the form and
 * shows the feedback panel, whose button closes the window.
 */
using FormatFactory.Helper;
using FormatFactory.View;
using FormatFactoryModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using FFmpegTool;
using Application = System.Windows.Application;
using Newtonsoft.Json.Linq;
using CommonServiceLocator;
using NetPowAnalysisUnite;
using EasyPay;
using EasyPay.Tool;

namespace FormatFactory.ViewModel
{
    public class ComplaintsViewModel : ViewModelBase
    {
        private string nowTime;
        /// <summary>
        /// Holds the CreateTime of the most recently added photo as text. The setter raises no
        /// change notification.
        /// </summary>
        public string NowTime
        {
            get { return nowTime; }
            set { nowTime = value; }
        }
        private static string PhotoFormatFilePickerFilter = "Photo|*.png;*.jpg;*.bmp;*.jpeg;";
        /// <summary>
        /// Used by CanExecuteAddPhotoFunction and by the count check in
        /// AddPhotoByFilePickerMethods. The message shown there states the number 1 directly, so
        /// the two must change together.
        /// </summary>
        private static int PhotoLimit = 1;
        /// <summary>
        /// Endpoint that receives the multipart complaint request, from the ComplaintsUrl setting.
        /// </summary>
        private static string Complaints_URL => FormatFactory.Properties.Settings.Default.ComplaintsUrl;

        public ObservableCollection<PhotoInfo> Photos { get; set; } = new ObservableCollection<PhotoInfo>();
        /// <summary>
        /// -1 means no photo is selected. The setter also raises SelectedPhotoIndexPlusOne so
        /// bindings on that name refresh together with it.
        /// </summary>
        public int selectedPhotoIndex = -1;
        public int SelectedPhotoIndex
        {
            get => selectedPhotoIndex;
            set
            {
                Set(() => SelectedPhotoIndex, ref selectedPhotoIndex, value);
                RaisePropertyChanged("SelectedPhotoIndexPlusOne");
            }
        }
        private PhotoInfo selectedPhoto;
        public PhotoInfo SelectedPhoto { get => selectedPhoto; set => Set(() => SelectedPhoto, ref selectedPhoto, value); }
        private Visibility complaintsvisibility = Visibility.Visible;
        public Visibility ComplaintsVisibility { get => complaintsvisibility; set { complaintsvisibility = value; RaisePropertyChanged(() => ComplaintsVisibility); } }
        private Visibility feedbackvisibility = Visibility.Collapsed;
        public Visibility FeedbackVisibility { get => feedbackvisibility; set { feedbackvisibility = value; RaisePropertyChanged(() => FeedbackVisibility); } }
        private string productname = "格式工厂";
        public string ProductName => productname;
        /// <summary>
        /// If Photos were null, the lifted comparison would yield false and photos could still be
        /// added.
        /// </summary>
        public bool IsPhotoCountLimit => Photos?.Count >= PhotoLimit;

        public RelayCommand<Window> ComplaintLoadedCommand { get; set; }
        /// <summary>
        /// Static, so every instance shares the last window registered through
        /// InitializeComplaintWindow.
        /// </summary>
        public static FormatFactory.View.ComplaintWindow ComplaintsWindow { get; set; } = null;
        public RelayCommand AddPhotoByFilePickerCommand { get; set; }
        public RelayCommand RemoveSelectedPhotoCommand { get; set; }
        public RelayCommand SubmitCommand { get; set; }
        public RelayCommand UnderstandCommand { get; set; }
        /// <summary>
        /// Invoked by the view when the phone box text changes.
        /// </summary>
        public Action<object, TextChangedEventArgs> TextChangedAction;
        public Action ComplaintTextChangedAction;
        /// <summary>
        /// Stays false until exactly 11 characters match the phone pattern.
        /// </summary>
        private bool IsPhoneNumber = false;
        /// <summary>
        /// True means no listed word was found. It starts true, so text that has never been checked
        /// passes that test.
        /// </summary>
        private bool IsFreeOfCussWords = true;

        /// <summary>
        /// One word per resource line. Empty lines are dropped; an empty entry would otherwise
        /// match every text, because Contains of an empty string is always true.
        /// </summary>
        private List<string> words = FormatFactory.Properties.Resources.CussWords.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();

        /// <summary>
        /// Last phone text of at most 11 characters. It is restored when the input grows longer.
        /// </summary>
        private string record = String.Empty;

        public ComplaintsViewModel()
        {
            AddPhotoByFilePickerCommand = new RelayCommand(AddPhotoByFilePickerMethods, CanExecuteAddPhotoFunction);
            RemoveSelectedPhotoCommand = new RelayCommand(RemoveSelectedPhotoMethods);
            ComplaintLoadedCommand = new RelayCommand<Window>(InitializeComplaintWindow);
            SubmitCommand = new RelayCommand(SubmitMethods);
            UnderstandCommand = new RelayCommand(UnderstandMethods);
            TextChangedAction += TextChangedMethods;//电话号码正则
            ComplaintTextChangedAction += ComplaintTextChangedMethods;//投诉内容文明用语
        }
        public void InitializeComplaintWindow(Window window)
        {
            // The cast throws InvalidCastException if the loaded window is not a ComplaintWindow.
            ComplaintsWindow = (ComplaintWindow)window;
        }
        public bool CanExecuteAddPhotoFunction()
        {
            return !IsPhotoCountLimit;
        }
        /// <summary>
        /// Keeps the selection at the same position. Removing index 2 of 3 leaves 2 items, so the
        /// index moves to 1. Removing index 0 of 3 keeps index 0. When the list empties, the index
        /// is left unchanged.
        /// </summary>
        public void RemoveSelectedPhotoMethods()
        {
            if (SelectedPhoto != null)
            {
                var currentIndex = SelectedPhotoIndex;
                Photos.Remove(SelectedPhoto);
                if (Photos.Count > 0)
                {
                    if (currentIndex > Photos.Count - 1)
                    {
                        SelectedPhotoIndex = --currentIndex;
                    }
                    else
                    {
                        SelectedPhotoIndex = currentIndex;
                    }
                }

            }
        }
        public async void AddPhotoByFilePickerMethods()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Multiselect = true,

            };
            openFileDialog.Filter = PhotoFormatFilePickerFilter;

            var result = openFileDialog.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                // The whole selection is rejected before any file is read. Choosing two files
                // while none is attached already fails.
                if (openFileDialog.FileNames.Length + Photos.Count > PhotoLimit)
                {
                    MessageBox.Show("只能放入1张图片");
                    return;
                }
                // Files are read on a worker thread and added on the dispatcher. Paths for which
                // ReadPhotoInfoByFile returns null are skipped.
                await Task.Run(() =>
                {
                    for (int i = 0; i < openFileDialog.FileNames.Count(); i++)
                    {
                        var photo = ReadPhotoInfoByFile(openFileDialog.FileNames[i]);
                        if (photo != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Photos.Add(photo);
                                NowTime = photo.CreateTime.ToString();
                            });
                        }
                    }
                });

                // Selects the last photo; if none was added, this gives -1.
                SelectedPhotoIndex = Photos.Count - 1;
            }
        }

        /// <summary>
        /// Returns null for an empty or missing path. A damaged image is still returned, with
        /// IsDamageImage set. The whole file is read into memory.
        /// </summary>
        public PhotoInfo ReadPhotoInfoByFile(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    var photoInfo = new PhotoInfo();
                    photoInfo.FileName = new FileInfo(path).Name;
                    photoInfo.FilePath = path;
                    photoInfo.BinaryData = File.ReadAllBytes(path);
                    photoInfo.IsDamageImage = BitmapTool.IsImageDamage(photoInfo.BinaryData);
                    return photoInfo;
                }
            }
            return null;
        }
        /// <summary>
        /// Checks run in order: phone, wording, then empty text, and only the first failure is
        /// reported. The request is built and sent on the calling thread.
        /// </summary>
        public void SubmitMethods()
        {
            if (!IsPhoneNumber)
            {
                MessageBox.Show("请输入正确手机号");
            }
            else if (!IsFreeOfCussWords)
            {
                MessageBox.Show("请文明用语");
            }
            else
            {
                if (string.IsNullOrEmpty(ComplaintsWindow.ComplaintDetails?.Text))
                {
                    MessageBox.Show("投诉内容不能为空");
                    return;
                }
                List<PhotoInfo> photos = new List<PhotoInfo>();
                if (Photos != null)
                {
                    foreach (var p in Photos)
                    {
                        photos.Add(p);
                    }
                }
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("appBundle", "windows.torlavex.formatfactory");
                parameters.Add("phoneNo", ComplaintsWindow.MobilePhoneText.Text);
                parameters.Add("orderNo", ComplaintsWindow.OrderNumber.Text);
                // Sends an empty string when no account, user or ShowName is available.
                parameters.Add("userId", EasyPay.UserAccountHelper.DefaultAccount?.User?.ShowName==null ? "" : EasyPay.UserAccountHelper.DefaultAccount.User.ShowName);
                parameters.Add("reasons", ComplaintsWindow.ComplaintDetails.Text + "\r\n" + "版本号：" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + "\r\n渠道：" + AppDomain.CurrentDomain.GetData("ChannelName").ToString());
                parameters.Add("systemType", "windows");
                parameters.Add("appName", "格式工厂");
                MultipartRequest request = new MultipartRequest(Complaints_URL, parameters, photos);
                var reply = request.Run();
                // Success is judged only by the reply text containing "200" anywhere in it.
                if (reply.Contains("200"))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ComplaintsVisibility = Visibility.Collapsed;
                        FeedbackVisibility = Visibility.Visible;
                        ComplaintsWindow.Height = 420;
                    });
                }
                else
                {
                    MessageBox.Show("投诉失败");
                }
            }
        }
        public void UnderstandMethods()
        {
            // Closes the shared static window; it must have been registered first.
            ComplaintsWindow.Close();
        }

        #region 输入内容更改
        /// <summary>
        /// Limits the number to 11 characters. Text of 11 characters or fewer is remembered in
        /// record and the flag is reset. Longer text is replaced by record, so typing a twelfth
        /// digit brings back the previous 11. Only at exactly 11 characters is the pattern tested:
        /// a leading 1, allowed second and third digits, then eight digits. A match sets the
        /// default border and the flag; no match turns the border red. The length is measured after
        /// Trim.
        /// </summary>
        private void TextChangedMethods(object s, TextChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                string str = ComplaintsWindow.MobilePhoneText.Text.Trim();

                if (str.Length <= 11)
                {
                    record = str;
                    IsPhoneNumber = false;
                }
                if (str.Length > 11)
                {
                    ComplaintsWindow.MobilePhoneText.Text = record;
                    str = record;
                }
                if (str.Length == 11)
                {
                    if (!Regex.IsMatch(str, @"^0?(13[0-9]|14[5-9]|15[012356789]|166|17[0-8]|18[0-9]|19[89])[0-9]{8}$"))
                    {
                        ComplaintsWindow.PhoneBorder.BorderBrush = Brushes.Red;
                        IsPhoneNumber = false;
                    }
                    else
                    {
                        ComplaintsWindow.PhoneBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D9D9D9"));
                        IsPhoneNumber = true;
                    }
                }
            });

        }
        /// <summary>
        /// 检查文明用语
        /// </summary>
        private void ComplaintTextChangedMethods()
        {
            // Matching is a case-sensitive substring search, so a listed word inside a longer word
            // also counts. The first hit turns the border red and stops the search.
            foreach (var item in words)
            {
                if (ComplaintsWindow.ComplaintDetails.Text.Contains(item))
                {
                    ComplaintsWindow.ComplaintDetailsBorder.BorderBrush = Brushes.Red;
                    IsFreeOfCussWords = false;
                    return;
                }
            }
            // Reached only when no listed word appears; the default border and the passing flag
            // are restored.
            ComplaintsWindow.ComplaintDetailsBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D9D9D9"));
            IsFreeOfCussWords = true;
        }
        #endregion
    }
}
