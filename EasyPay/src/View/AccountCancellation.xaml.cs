/*
 * Account-deletion notice opened from the account panel: it only tells the user to contact
 * customer service. It has no view model, so the close button closes the hosting window itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// AccountCancellation.xaml 的交互逻辑
    /// </summary>
    public partial class AccountCancellation : UserControl
    {
        public AccountCancellation()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
