/*
 * An empty dialog window; its code-behind only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FormatFactory.View
{
    /// <summary>
    /// ExportDialog.xaml 的互動邏輯
    /// </summary>
    public partial class ExportDialog : Window
    {
        public ExportDialog()
        {
            InitializeComponent();
        }
    }
}
