/*
 * A photo attached to a complaint: its name and path for the thumbnail list and its bytes for the
 * upload.
 */
using System;

namespace FormatFactoryModel
{
    public class PhotoInfo
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] BinaryData { get; set; }
        /// <summary>
        /// True when BinaryData does not decode as a whole image.
        /// </summary>
        public bool IsDamageImage { get; set; }
        /// <summary>
        /// When this instance was made.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
