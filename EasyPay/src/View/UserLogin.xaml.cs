/*
 * Login dialog with one button per channel, WeChat and Alipay. The view model runs the chosen
 * login and closes the dialog with its result.
 */
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// UserLogin.xaml 的交互逻辑
    /// </summary>
    public partial class UserLogin : UserControl
    {
        public UserLogin()
        {
            InitializeComponent();
        }
    }
}
