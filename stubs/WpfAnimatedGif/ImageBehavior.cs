/*
 * Stand-in for WpfAnimatedGif (not served by any registry): SetAnimatedSource shows the source in
 * the image and, for a GIF with several frames, steps through them at each frame's delay.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = value;
            var uri = (value as BitmapImage)?.UriSource;
            if (uri == null)
            {
                return;
            }
            if (!uri.IsAbsoluteUri)
            {
                uri = new Uri(new Uri("pack://application:,,,/"), uri);
            }
            var decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            if (decoder.Frames.Count < 2)
            {
                return;
            }
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            var time = TimeSpan.Zero;
            foreach (var frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += TimeSpan.FromMilliseconds(Math.Max(20, FrameDelay(frame)));
            }
            animation.Duration = time;
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        /// <summary>
        /// The frame's delay in milliseconds from its graphic control extension (stored in 1/100 s).
        /// </summary>
        private static int FrameDelay(BitmapFrame frame)
        {
            try
            {
                var metadata = frame.Metadata as BitmapMetadata;
                var delay = metadata?.GetQuery("/grctlext/Delay");
                return delay == null ? 100 : Convert.ToInt32(delay) * 10;
            }
            catch (NotSupportedException)
            {
                return 100;
            }
        }
    }
}
