/*
 * Payment QR dialog for the plan the purchase screen hands to its view model. Loading the view
 * starts the payment request; the view model closes the dialog through its CloseAction.
 */
using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// QRCode.xaml 的交互逻辑
    /// </summary>
    public partial class QRCode : UserControl
    {
        public QRCode()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as QRCodeViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
