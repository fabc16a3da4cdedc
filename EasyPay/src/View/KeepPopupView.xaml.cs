/*
 * Payment popup for one plan: its price, the WeChat or Alipay QR code, a login button while the
 * user is not signed in and a "don't remind again" box. Loading the view runs the view model's
 * LoadCommand, which requests the first code and starts watching for the purchase.
 */
using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// KeepPopupView.xaml 的交互逻辑
    /// </summary>
    public partial class KeepPopupView : UserControl
    {
        public KeepPopupView()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as KeepPopupViewModel)?.LoadCommand.Execute(null);
        }
    }
}
