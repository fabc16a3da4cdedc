/*
 * Dialog content telling the user that some of the chosen files are not valid audio files.
 */
using System.Windows;
using System.Windows.Controls;

namespace FormatFactory.View
{
    /// <summary>
    /// InvalidFileDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InvalidFileDialog : UserControl
    {
        public InvalidFileDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog window that holds this content.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
