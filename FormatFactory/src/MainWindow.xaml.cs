/*
 * Main window shell whose constructor loads its XAML and registers itself as the application's
 * main window. The side bar opens the frame pages, the complaint window and the account views.
 * Closing is held back once: a user who is not VIP and has not ticked "do not remind" gets the
 * keep popup and the program closes after it; everyone else is asked to confirm leaving.
 */
using EasyPay;
using EasyPay.Model;
using EasyPay.ViewModel;
using FFmpegTool;
using FormatFactory.Lang;
using FormatFactory.Properties;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools;
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FormatFactory
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {


        public MainWindow()
        {
            InitializeComponent();
            // Set explicitly so Application.Current.MainWindow returns this instance to code that
            // looks it up.
            Application.Current.MainWindow = this;
        }

        /// <summary>
        /// Set once the user has agreed to leave, so the next Closing goes through.
        /// </summary>
        private bool isRealClose;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The files the program was started with, without the program itself.
            ViewModel.ViewModelLocator.Instance.Navigation.NavigateTo("AudioConverter", System.Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        /// <summary>
        /// The button's Tag holds the page key.
        /// </summary>
        private void Navigate_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModelLocator.Instance.Navigation.NavigateTo((string)((FrameworkElement)sender).Tag);
        }

        private void Complaint_Click(object sender, RoutedEventArgs e)
        {
            new View.ComplaintWindow { Owner = this }.ShowDialog();
        }

        private void Account_Click(object sender, RoutedEventArgs e)
        {
            UserAccountHelper.DefaultAccount.ShowVipInfo();
        }

        private void BuyVIP_Click(object sender, RoutedEventArgs e)
        {
            UserAccountHelper.DefaultAccount.ShowPurchaseView(false);
        }

        /// <summary>
        /// Cancels the close first, shows the keep popup or the leave confirmation, then closes for
        /// real through isRealClose. The keep popup offers the first plan; the plans are loaded
        /// here when they have not been loaded yet.
        /// </summary>
        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            if (isRealClose)
                return;
            e.Cancel = true;
            var account = UserAccountHelper.DefaultAccount;
            if ((account.User == null || !account.User.IsVIP) && !EasyPay.Properties.Settings.Default.NotRemindAgain)
            {
                if (account.Privileges == null)
                    await account.GetAllPrivilegeItem();
                var first = account.Privileges?.FirstOrDefault();
                var firstPlan = first == null ? null : new PurchaseItem { Price = first.Price, Name = first.Title, StoreID = first.Key, VIPType = first.VIPType };
                await Dialog.Show<EasyPay.View.KeepPopupView>("Main").Initialize<KeepPopupViewModel>(v => v.SelectedPurchaseItem = firstPlan).GetResultAsync<bool>();
                isRealClose = true;
                Close();
            }
            else if (await Dialog.Show<EasyPay.View.SureLeaveView>("Main").GetResultAsync<bool>())
            {
                isRealClose = true;
                Close();
            }
        }
    }
}
