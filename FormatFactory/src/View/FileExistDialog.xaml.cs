/*
 * Yes-or-no dialog content: the title and question come from its FileExistDialogViewModel, which
 * the caller fills through Dialog.Initialize and which returns the answer as the dialog result.
 */
using System.Windows.Controls;

namespace FormatFactory.View
{
    /// <summary>
    /// FileExistDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FileExistDialog : UserControl
    {
        public FileExistDialog()
        {
            InitializeComponent();
        }
    }
}
