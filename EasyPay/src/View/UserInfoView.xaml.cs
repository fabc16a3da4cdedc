/*
 * Account panel: the signed-in user's name and membership, with buttons to buy or renew VIP, log
 * out and request account deletion. While the login is loading or has failed, it shows that state
 * instead.
 */
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        public UserInfoView()
        {
            InitializeComponent();
        }
    }
}
