/*
 * Backs the account details panel. It copies the shared account's login state, VIP flag and user
 * details on the UI thread, refreshes them whenever the login status changes, and chooses which
 * controls to show from that state and the platform. Logout clears the displayed user, signs out
 * and closes the dialog; the other commands open the purchase or account-deletion screens.
 */
using EasyPay.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using System;
using System.Windows;

namespace EasyPay.ViewModel
{
    public class UserInfoViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private string firstLaunchTime;
        public string FirstLaunchTime
        {
            get { return firstLaunchTime; }
            set { firstLaunchTime = value; }
        }
        private bool isVIP;
        /// <summary>
        /// VIP
        /// </summary>
        public bool IsVIP
        {
            get
            {
                return isVIP;
            }
            set
            {
                // The button text depends on IsVIP, so it is re-announced with every change.
                Set(() => IsVIP, ref isVIP, value);
                RaisePropertyChanged(nameof(BuyVipButtonContent));
            }
        }
        private Platform currentPlatfrom;
        public Platform CurrentPlatfrom
        {
            get { return currentPlatfrom; }
            set { currentPlatfrom = value; }
        }
        /// <summary>
        /// 登录状态
        /// </summary>
        private LoginStatus loginStatus;

        // 用户登录状态
        public LoginStatus UserLoginStatus
        {
            get
            {
                return loginStatus;
            }
            set
            {
                // Each of the four panels below is derived from this status, so they are all
                // re-announced with it.
                Set(() => UserLoginStatus, ref loginStatus, value);

                RaisePropertyChanged(nameof(IsShowCircleProgress));
                RaisePropertyChanged(nameof(IsShowWeChatAndAliLoginPopup));
                RaisePropertyChanged(nameof(IsShowReloadButton));
                RaisePropertyChanged(nameof(IsShowUserInfo));
            }
        }

        /// <summary>
        /// 是否显示登录状态正在获取界面
        /// </summary>
        public bool IsShowCircleProgress
        {
            get { return UserLoginStatus == LoginStatus.Loading; }
        }
        /// <summary>
        /// 是否显示登录界面
        /// </summary>
        public bool IsShowWeChatAndAliLoginPopup
        {
            // A failed login shows the login popup on win32 and the reload button on uwp.
            get { return UserLoginStatus == LoginStatus.Fail && CurrentPlatfrom == Platform.win32; }
        }
        /// <summary>
        /// 是否显示重新登录
        /// </summary>
        public bool IsShowReloadButton
        {
            get { return UserLoginStatus == LoginStatus.Fail && CurrentPlatfrom == Platform.uwp; }
        }
        /// <summary>
        /// 是否显示退出按钮
        /// </summary>
        public bool IsShowExitButton
        {
            get { return CurrentPlatfrom == Platform.win32; }
        }
        public bool IsShowUserInfo
        {
            get { return UserLoginStatus == LoginStatus.Suc; }
        }

        /// <summary>
        /// vip按钮显示文字
        /// </summary>
        public string BuyVipButtonContent
        {
            get
            {
                // Non-VIP users see the upgrade label, and VIP users see the renewal label.
                if (!IsVIP)
                {
                    return "升级";
                }
                else
                {
                    return "续费";
                }
            }
        }

        /// <summary>
        /// 注销交流命令
        /// </summary>
        public RelayCommand LogoutCommand { get; set; }

        public RelayCommand AccountCancellationCommand { get; set; }

        /// <summary>
        /// 购买VIP交流命令
        /// </summary>
        public RelayCommand BuyVipCommand { get; set; }

        /// <summary>
        /// 用户信息
        /// </summary>
        private UserInfo userInfo;
        public UserInfo UserInfo
        {
            get { return userInfo; }
            set
            {
                Set(() => UserInfo, ref userInfo, value);
            }
        }

        public RelayCommand CloseCommand { get; set; }
        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public UserInfoViewModel()
        {
            // Called before CurrentPlatfrom is assigned, and that property raises no change
            // notification.
            GetUseAccountMessage();

            // The subscription attaches this instance to the shared account; nothing shown here
            // detaches it.
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            BuyVipCommand = new RelayCommand(OnBuyVipComand);
            LogoutCommand = new RelayCommand(Logout);
            CloseCommand = new RelayCommand(Close);
            AccountCancellationCommand = new RelayCommand(AccountCancellation);
            CurrentPlatfrom = UserAccountHelper.DefaultAccount.CurrentPlatform;
        }

        /// <summary>
        /// 获取当前用户账号
        /// </summary>
        public void GetUseAccountMessage()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
                // User is read only after a successful login, and IsVIP is false in every other
                // status.
                IsVIP = UserAccountHelper.DefaultAccount.CurrentLoginStatus == LoginStatus.Suc ? UserAccountHelper.DefaultAccount.User.IsVIP : false;
                if (UserLoginStatus == LoginStatus.Suc)
                {
                    // The display name falls back to UserName when ShowName is blank; in any other
                    // status UserInfo keeps its previous value.
                    UserInfo = new UserInfo()
                    {
                        Name = string.IsNullOrWhiteSpace(UserAccountHelper.DefaultAccount.User.ShowName) ? UserAccountHelper.DefaultAccount.User.UserName : UserAccountHelper.DefaultAccount.User.ShowName,
                        IsVIP = UserAccountHelper.DefaultAccount.User.IsVIP,
                        ExpireDate = UserAccountHelper.DefaultAccount.User.ExpiredDate
                    };
                }
            });
        }


        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus loginStatus)
        {
            GetUseAccountMessage();
        }

        /// <summary>
        /// 用户注销
        /// </summary>
        private void Logout()
        {
            // UserInfo is cleared even when the user was not logged in; signing out and closing
            // happen only after a successful login.
            UserInfo = null;
            if (UserLoginStatus == LoginStatus.Suc)
            {
                if (UserAccountHelper.CurrentPlatform == DataServicesPlatform.E_Evritra_Native)
                {
                    // On the native data-services platform, the helper session is logged out
                    // before the account logout starts.
                    EvritraHelper.Logout();
                }
                // Not awaited, so the dialog closes while the logout is still in progress.
                UserAccountHelper.DefaultAccount.UserLogoutAsync();
                CloseAction?.Invoke();
            }
        }



        private void AccountCancellation()
        {
            // Opens the account-deletion dialog in the host with an empty token and does not wait
            // for its result.
            Dialog.Show<EasyPay.View.AccountCancellation>("").GetResultAsync<bool>();
        }



        private void OnBuyVipComand()
        {

            UserAccountHelper.DefaultAccount.ShowPurchaseView(false);
        }

        private void Close()
        {
            // True tells the awaiting side that the panel was closed normally.
            Result = true;
            CloseAction?.Invoke();
        }
    }
}
