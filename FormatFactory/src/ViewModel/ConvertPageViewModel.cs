/*
 * Keeps the conversion page's list of dropped files: pictures become PictureInfo items with their
 * pixel size, and other files are probed by FFmpegHelper and kept only when they are media. The
 * crop command opens the crop window on the selected picture.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using FFmpegTool;
using FormatFactoryModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ImageMagick;

namespace FormatFactory.ViewModel
{
    public class ConvertPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The extension must end the path; case is ignored.
        /// </summary>
        private static readonly Regex PictureFormatRegx = new Regex(@"\.(png|jpg|jpeg|bmp|gif)$", RegexOptions.IgnoreCase);
        private object selectedFile;

        /// <summary>
        /// Holds PictureInfo and MediaInfo items in the order they were dropped.
        /// </summary>
        public ObservableCollection<object> Files { get; set; } = new ObservableCollection<object>();
        public object SelectedFile { get => selectedFile; set => Set(() => SelectedFile, ref selectedFile, value); }
        public RelayCommand CropCommand { get; set; }

        public ConvertPageViewModel()
        {
            CropCommand = new RelayCommand(Crop);
        }

        /// <summary>
        /// Does nothing unless a picture is selected.
        /// </summary>
        private void Crop()
        {
            if (SelectedFile is PictureInfo picture)
            {
                new View.CropWindows(picture).Show();
            }
        }

        /// <summary>
        /// Runs on the calling thread, probing included. A picture that Magick.NET cannot read and a
        /// file that is not media are dropped silently.
        /// </summary>
        public void AddFileByDropDown(string path)
        {
            var fileInfo = new FileInfo(path);
            if (PictureFormatRegx.IsMatch(path))
            {
                MagickImageInfo size;
                try
                {
                    size = new MagickImageInfo(fileInfo.FullName);
                }
                catch (MagickException)
                {
                    return;
                }
                var extension = fileInfo.Extension.TrimStart('.');
                Files.Add(new PictureInfo
                {
                    FileName = fileInfo.Name,
                    FileSourcePath = fileInfo.FullName,
                    FileInfo = fileInfo,
                    FileExtension = extension,
                    IsGifFile = extension.Equals("gif", StringComparison.OrdinalIgnoreCase),
                    PictureWidth = (int)size.Width,
                    PictureHeight = (int)size.Height,
                    ConvertPictureFormat = new PictureFormat { Name = extension },
                });
            }
            else
            {
                var mediaInfo = FFmpegHelper.GetVideoMsg(path);
                if (mediaInfo.IsValidMediaFile)
                {
                    Files.Add(mediaInfo);
                }
            }
        }
    }
}
