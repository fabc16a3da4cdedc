/*
 * Stay-or-leave prompt the purchase screen shows when it is closed during the countdown offer. The
 * purchase screen creates it, fills its view model's prices and shows it as a dialog.
 */
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// LeaveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LeaveWindow : UserControl
    {
        public LeaveWindow()
        {
            InitializeComponent();
        }
    }
}
