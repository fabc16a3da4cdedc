/*
 * Shows a short message in a small borderless window centred over the main window and closes it
 * when the given time has passed. Call it on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Infrastructure.Service
{
    public class ToastService : IToastService
    {
        public void Show(string text, TimeSpan duration)
        {
            var toast = new Window
            {
                Content = new TextBlock { Text = text, Foreground = Brushes.White, Margin = new Thickness(20, 10, 20, 10) },
                Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x00, 0x00, 0x00)),
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            var timer = new DispatcherTimer { Interval = duration };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                toast.Close();
            };
            toast.Show();
            timer.Start();
        }
    }
}
