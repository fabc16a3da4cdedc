/*
 * Checks picture bytes with Magick.NET before they are uploaded.
 */
using System;
using ImageMagick;

namespace FormatFactory.Helper
{
    public static class BitmapTool
    {
        /// <summary>
        /// True when the bytes do not decode as a whole image. A cut-short PNG fails to read, while
        /// a cut-short JPEG reads with a "Premature end of JPEG file" warning, so warnings count as
        /// damage too.
        /// </summary>
        public static bool IsImageDamage(byte[] data)
        {
            try
            {
                using (var image = new MagickImage())
                {
                    var warned = false;
                    image.Warning += (sender, e) => warned = true;
                    image.Read(data);
                    return warned;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
