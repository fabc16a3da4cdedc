/*
 * A picture in the conversion list: its file, pixel size and the format a crop is saved in.
 */
using System.IO;

namespace FormatFactoryModel
{
    public class PictureInfo
    {
        public string FileName { get; set; }
        /// <summary>
        /// Absolute path; the crop window loads the picture from it as a URI.
        /// </summary>
        public string FileSourcePath { get; set; }
        public FileInfo FileInfo { get; set; }
        /// <summary>
        /// Extension without the dot, as in the file name.
        /// </summary>
        public string FileExtension { get; set; }
        public bool IsGifFile { get; set; }
        public int PictureWidth { get; set; }
        public int PictureHeight { get; set; }
        /// <summary>
        /// Format still crops are written in; starts as the picture's own extension.
        /// </summary>
        public PictureFormat ConvertPictureFormat { get; set; }
    }

    public class PictureFormat
    {
        /// <summary>
        /// Extension without the dot; Magick.NET picks the encoder from it.
        /// </summary>
        public string Name { get; set; }
    }
}
