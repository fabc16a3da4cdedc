/*
 * Turns payment text into a QR code image for the purchase screens.
 */
using System.IO;
using System.Windows.Media.Imaging;
using QRCoder;

namespace EasyPay.Utils
{
    public static class QRCodeHelper
    {
        public static BitmapImage Code(string text)
        {
            return GetWechatAliCode(text, 10, 4);
        }

        /// <summary>
        /// A QR code of the text, pixelsPerModule pixels a module, with the quiet zone drawn when
        /// quietZoneModules is above 0.
        /// </summary>
        public static BitmapImage GetWechatAliCode(string text, int pixelsPerModule, int quietZoneModules)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            {
                var png = new PngByteQRCode(data).GetGraphic(pixelsPerModule, quietZoneModules > 0);
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(png);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
