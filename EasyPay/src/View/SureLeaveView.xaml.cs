/*
 * Plain yes-or-no leave confirmation; the view model closes it with false for stay and true for
 * leave.
 */
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// SureLeaveView.xaml 的交互逻辑
    /// </summary>
    public partial class SureLeaveView : UserControl
    {
        public SureLeaveView()
        {
            InitializeComponent();
        }
    }
}
