/*
 * Membership purchase screen: the plan list, the countdown offer and the buy button. Loading the
 * view runs the view model's LoadCommand, which fetches the plans and may start an immediate buy.
 */
using EasyPay.ViewModel;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// BuyVIPView.xaml 的交互逻辑
    /// </summary>
    public partial class BuyVIPView : UserControl
    {
        public BuyVIPView()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as BuyVIPViewModel)?.LoadCommand.Execute(null);
        }
    }
}
