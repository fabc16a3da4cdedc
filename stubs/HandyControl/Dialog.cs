/*
 * Stand-in for HandyControl's Dialog (HandyControl is not served by any registry). Show puts the
 * content in a modal window over the application's main window. Like the overlay it stands in for,
 * the window has no title bar, so only the content's own buttons close it; it opens once the caller's
 * chain of Initialize and GetResultAsync has run, so the view model is set up before it shows.
 * Tokens ("Main", "") all mean the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace HandyControl.Controls
{
    public class Dialog : ContentControl
    {
        private readonly Window window;
        private bool isClosed;

        /// <summary>
        /// Raised once, when the dialog's window closes (or the dialog is closed before it shows).
        /// </summary>
        public event Action Closed;

        private Dialog(object content)
        {
            Content = content;
            window = new Window
            {
                Content = this,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Title = Application.Current.MainWindow?.Title,
            };
            var owner = Application.Current.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            window.Closed += (s, e) => OnClosed();
        }

        public static Dialog Show<T>(string token = "") where T : new()
        {
            return Show(new T(), token);
        }

        public static Dialog Show(object content, string token = "")
        {
            var dialog = new Dialog(content);
            dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!dialog.isClosed)
                {
                    dialog.window.ShowDialog();
                }
            }));
            return dialog;
        }

        public void Close()
        {
            if (window.IsVisible)
            {
                window.Close();
            }
            else
            {
                OnClosed();
            }
        }

        private void OnClosed()
        {
            if (!isClosed)
            {
                isClosed = true;
                Closed?.Invoke();
            }
        }
    }
}
