/*
 * Runs a payment popup that asks the user to log in, shows a payment QR code for the selected plan
 * and channel, and closes once the account reports membership. OnLoaded subscribes to login-status
 * and countdown events, refreshes the login state, requests a code, and starts a background loop
 * that checks user info every second until Result becomes true. GeneratedQRCode reuses a cached
 * code for the same item, price and channel when it is at most 20 minutes old; otherwise it calls
 * Purchase and caches the result. The PurchaseOrder and PayChannel set there are later read by
 * ReportPurchase. OnClose and the poll both set Result, which stops the loop.
 */
using EasyPay.Enums;
using EasyPay.LySdk;
using EasyPay.Model;
using EasyPay.Properties;
using EasyPay.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// Result and CloseAction satisfy IDialogResultable&lt;bool&gt;, and Result also serves as the
    /// stop flag for the poll loop started in OnLoaded.
    /// </summary>
    public class KeepPopupViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private double discountBeforePrice;
        public double DiscountBeforePrice
        {
            get { return discountBeforePrice; }
            // Each setter passes broadcast true. MVVM Light then raises PropertyChanged and also
            // sends a PropertyChangedMessage through the Messenger, but only when the value
            // actually changes.
            set { Set(nameof(DiscountBeforePrice), ref discountBeforePrice, value, true); }
        }

        private PurchaseItem selectedPurchaseItem;
        public PurchaseItem SelectedPurchaseItem
        {
            get { return selectedPurchaseItem; }
            set { Set(nameof(SelectedPurchaseItem), ref selectedPurchaseItem, value, true); }
        }

        public PayResult MaxPrirePayResult { get; set; }

        public string CurrencySymbol => CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;

        /// <summary>
        /// True only for the exact culture name zh-CN, so zh-TW or en-US give false.
        /// </summary>
        public bool RegionName => CultureInfo.CurrentCulture.Name == "zh-CN";

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so win32 always shows the discount. Other platforms
        /// show it only when the first privilege's Unit is CNY; for example, uwp with Unit USD
        /// gives false.
        /// </summary>
        public bool IsShowDiscount => UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.win32 || UserAccountHelper.DefaultAccount.Privileges != null && UserAccountHelper.DefaultAccount.Privileges.Count() > 0 && UserAccountHelper.DefaultAccount.Privileges[0].Unit == "CNY";

        public bool IsShowDiscountNative => IsShowDiscount && UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.win32;

        public bool IsShowDiscountMicrosoft => IsShowDiscount && UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.uwp;

        private TimeSpan countDownTimeSpan;

        public TimeSpan CountDownTimeSpan
        {
            get { return countDownTimeSpan; }
            set { Set(nameof(CountDownTimeSpan), ref countDownTimeSpan, value, true); }
        }

        private bool isDispalyCountDown;

        public bool IsDispalyCountDown
        {
            get { return isDispalyCountDown; }
            set { Set(nameof(IsDispalyCountDown), ref isDispalyCountDown, value, true); }
        }

        /// <summary>
        /// Holds the LoginType name of the last channel that requested a code, and is sent with the
        /// purchase report.
        /// </summary>
        public string PayChannel { get; set; }
        public string PurchaseOrder { get; set; }

        private BitmapImage qRCode;

        public BitmapImage QRCode
        {
            get { return qRCode; }
            set { Set(nameof(QRCode), ref qRCode, value, true); }
        }

        private bool isShowProgressBar;

        public bool IsShowProgressBar
        {
            get { return isShowProgressBar; }
            set { Set(nameof(IsShowProgressBar), ref isShowProgressBar, value, true); }
        }
        /// <summary>
        /// Written only by GetLoginMessage, and read by the poll loop, Login and
        /// PriceSelectionChange.
        /// </summary>
        public LoginStatus UserLoginStatus { get; set; }
        #region 是否需要登录界面

        private bool isDispalyLoginView;

        public bool IsDispalyLoginView
        {
            get { return isDispalyLoginView; }
            set { Set(nameof(IsDispalyLoginView), ref isDispalyLoginView, value, true); }
        }

        private bool isAliPay;

        public bool IsAliPay
        {
            get { return isAliPay; }
            set { Set(nameof(IsAliPay), ref isAliPay, value, true); }
        }

        /// <summary>
        /// WeChat starts selected and Alipay unselected, so PriceSelectionChange picks Wechat until
        /// IsAliPay is set.
        /// </summary>
        private bool isWechatPay = true;

        public bool IsWechatPay
        {
            get { return isWechatPay; }
            set { Set(nameof(IsWechatPay), ref isWechatPay, value, true); }
        }
        private bool notRemindAgain;

        public bool NotRemindAgain
        {
            get { return notRemindAgain; }
            set { Set(nameof(NotRemindAgain), ref notRemindAgain, value, true); }
        }
        #endregion

        /// <summary>
        /// Compares the current time against a fixed cutoff that Convert.ToDateTime parses with the
        /// current culture, and always gives false on win32.
        /// </summary>
        public bool IsDisplayNewYear => DateTime.Now < Convert.ToDateTime("2022/10/1 00:00:00") && UserAccountHelper.DefaultAccount.CurrentPlatform != Platform.win32;
        #region 命令

        public RelayCommand OnCloseCommand { get; set; }
        public RelayCommand LoginCommand { get; set; }
        public RelayCommand AliPayCommand { get; set; }
        public RelayCommand WechatCommand { get; set; }
        public RelayCommand LoadCommand { get; set; }
        #endregion
        #region 弹窗消息
        public bool Result { get; set; }
        public Action CloseAction { get; set; }
        #endregion
        /// <summary>
        /// 当前是否通过联想SDK登录
        /// </summary>
        public bool IsEvritraLyPay => UserAccountHelper.CurrentLoginWay == LoginWay.EvritraSDK;
        public KeepPopupViewModel()
        {
            LoadCommand = new RelayCommand(OnLoaded);
            OnCloseCommand = new RelayCommand(OnClose);
            LoginCommand = new RelayCommand(Login);
            AliPayCommand = new RelayCommand(OnAliPay);
            WechatCommand = new RelayCommand(OnWechat);
        }

        /// <summary>
        /// Acts only while IsDisplayNewYear is true and a first-launch time is stored. It shows the
        /// time left in the 24-hour window after first launch; for example, a first launch at 10:00
        /// viewed at 16:30 shows 17:30 left.
        /// </summary>
        private void UserAccountHelper_CountdownTask(object arg1, EventArgs arg2)
        {
            if (IsDisplayNewYear && !string.IsNullOrEmpty(UserAccountHelper.FirstLaunchTime))
            {
                var time = Convert.ToDateTime(UserAccountHelper.FirstLaunchTime);
                if (DateTime.Compare(time.AddHours(24), DateTime.Now) > 0)
                {
                    TimeSpan users = time.AddHours(24) - DateTime.Now;
                    CountDownTimeSpan = users;
                    IsDispalyCountDown = true;
                }
                else
                {
                    // Once the window has passed, the handler hides the countdown, unsubscribes
                    // itself, stops the shared timer and closes the popup.
                    IsDispalyCountDown = false;
                    UserAccountHelper.CountdownTask -= UserAccountHelper_CountdownTask;
                    UserAccountHelper.CouponCountDownTimer?.Stop();
                    CloseAction?.Invoke();
                }
            }
        }

        private void OnLoaded()
        {
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.CountdownTask += UserAccountHelper_CountdownTask;

            // GetLoginMessage must run before PriceSelectionChange, because the latter reads the
            // UserLoginStatus that GetLoginMessage writes.
            GetLoginMessage();
            PriceSelectionChange();

            // Refreshes user info every second, but only while logged in. When IsVIP appears, it
            // reports the purchase, refreshes again with true, and closes on the UI thread, since
            // CloseAction and ShowVipInfo touch the view.
            Task.Run(async () =>
            {
                while (!Result)
                {
                    if (UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null)
                    {
                        await UserAccountHelper.DefaultAccount.GetUserInfo();
                        if (UserAccountHelper.DefaultAccount.User.IsVIP)
                        {
                            // Reports with the PurchaseOrder left by the most recent
                            // GeneratedQRCode call.
                            ReportPurchase(SelectedPurchaseItem);
                            await UserAccountHelper.DefaultAccount.GetUserInfo(true);

                            // Ends the while loop, so no further polling happens after this pass.
                            Result = true;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                CloseAction?.Invoke();
                                UserAccountHelper.DefaultAccount.ShowVipInfo();
                            });
                        }
                    }
                    await Task.Delay(1000);
                }
            });
        }

        private void OnClose()
        {
            // The setting is saved only when the box is checked, so closing with it unchecked
            // never clears an earlier saved true.
            if(NotRemindAgain)
            {
                Settings.Default.NotRemindAgain = NotRemindAgain;
                Settings.Default.Save();
            }

            // Setting Result stops the poll loop. The handlers are then detached so later login or
            // countdown events no longer reach this instance.
            Result = true;
            CloseAction?.Invoke();
            UserAccountHelper.CountdownTask -= UserAccountHelper_CountdownTask;
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged -= DefaultAccount_CurrentLoginStatusChanged;
        }

        /// <summary>
        /// 登录
        /// </summary>
        private async void Login()
        {
            // Acts only when the status is Fail; a click in any other status does nothing.
            if (UserLoginStatus == LoginStatus.Fail)
            {
                var result = false;
                if (UserAccountHelper.CurrentLoginWay == LoginWay.EvritraSDK)
                {
                    // The SDK login path converts the SDK's login status to a bool for
                    // AutoLoginAsync. Other paths show the UserLogin dialog in the Main host and
                    // await its bool result.
                    var isGuest = EvritraHelper.GetLoginStatus();
                    result = await UserAccountHelper.DefaultAccount.AutoLoginAsync(Convert.ToBoolean(isGuest));
                }
                else
                {
                    result = await Dialog.Show<View.UserLogin>("Main")
                                        .Initialize<UserLoginViewModel>((v) =>
                                        {
                                        }).GetResultAsync<bool>();
                }

                if (result)
                {
                    // UserLoginStatus is refreshed through CurrentLoginStatusChanged. An account
                    // that is already a member closes the popup; otherwise a code is requested for
                    // the current selection.
                    if (UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP)
                    {
                        Result = true;
                        CloseAction?.Invoke();
                    }
                    else
                    {
                        PriceSelectionChange();
                    }
                }
            }
        }

        /// <summary>
        /// 支付宝支付
        /// </summary>
        public void OnAliPay()
        {
            GeneratedQRCode(LoginType.Alipay);
        }

        /// <summary>
        /// 微信支付
        /// </summary>
        public void OnWechat()
        {
            GeneratedQRCode(LoginType.Wechat);
        }

        /// <summary>
        /// 生成支付二维码
        /// </summary>
        /// <param name="loginType">支付渠道</param>
        private async void GeneratedQRCode(LoginType loginType)
        {
            // Does nothing without privileges or a selected item. The progress bar stays visible
            // while a code is looked up or purchased.
            if (UserAccountHelper.DefaultAccount.Privileges != null && SelectedPurchaseItem != null)
            {
                PayChannel = loginType.ToString();
                IsShowProgressBar = true;
                UserAccountHelper.DefaultAccount.SetWin32PayType(() => { return loginType; });
                // The cache matches on StoreID, price and channel, with age measured in ticks. A
                // code created at 12:00 is reused at 12:20 (20 minutes) but not at 12:21.
                var qRCodeItem = NationUserAccount.QRCodes.FirstOrDefault(x => x.PurchaseItem.StoreID == SelectedPurchaseItem.StoreID && x.PurchaseItem.Price == SelectedPurchaseItem.Price && x.CurrentLoginType == loginType && new TimeSpan(DateTime.Now.Ticks - x.CreatTime.Ticks).TotalMinutes <= 20);
                if (qRCodeItem != null)
                {
                    PurchaseOrder = qRCodeItem.PayResult.PurchaseOrder;
                    // Alipay codes are rendered with QRCodeHelper.Code. Every other channel,
                    // including EvritraLY, goes through GetWechatAliCode.
                    if (loginType == LoginType.Alipay)
                        QRCode = QRCodeHelper.Code(qRCodeItem.PayResult.SuccessMessage);
                    else
                    {
                        QRCode = QRCodeHelper.GetWechatAliCode(qRCodeItem.PayResult.SuccessMessage, 5, 4);//获取支付宝，微信二维码
                    }
                }
                else
                {
                    //按价格和商品标识匹配会员特权项，用于支付二维码生成
                    var item = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Price == SelectedPurchaseItem.Price.TrimStart('¥') && v.Key == SelectedPurchaseItem.StoreID);
                    var payResult = await UserAccountHelper.DefaultAccount.Purchase(item);
                    // Only successful results are shown and cached. On failure, QRCode and
                    // PurchaseOrder keep their previous values.
                    if (payResult.IsSuccess)
                    {
                        if (loginType == LoginType.Alipay)
                            QRCode = QRCodeHelper.Code(payResult.SuccessMessage);
                        else
                        {
                            QRCode = QRCodeHelper.GetWechatAliCode(payResult.SuccessMessage, 5, 4);//获取支付宝，微信二维码
                        }
                        PurchaseOrder = payResult.PurchaseOrder;
                        // The stored item and creation time are what the cache lookup above
                        // compares against.
                        NationUserAccount.QRCodes.Add(new QRCodeModel() { CurrentLoginType = loginType, PayResult = payResult, PurchaseItem = SelectedPurchaseItem, CreatTime = DateTime.Now });
                    }
                }
                IsShowProgressBar = false;
            }
        }

        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus obj)
        {
            GetLoginMessage();
        }

        /// <summary>
        /// 获取登录信息
        /// </summary>
        public void GetLoginMessage()
        {
            // Runs on the UI thread through the dispatcher, so it can be called from the status
            // event or any other thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
                if (UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null)
                {
                    IsDispalyLoginView = false;
                }
                else
                {
                    IsDispalyLoginView = true;
                }
            });
        }

        /// <summary>
        /// 按当前支付方式生成支付二维码
        /// </summary>
        private void PriceSelectionChange()
        {
            // Requests a code only for a logged-in non-member with a selection. The SDK login way
            // always uses EvritraLY; otherwise IsAliPay chooses between Alipay and Wechat.
            if (SelectedPurchaseItem != null && UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && !UserAccountHelper.DefaultAccount.User.IsVIP)
            {
                if (UserAccountHelper.CurrentLoginWay == LoginWay.EvritraSDK)
                {
                    GeneratedQRCode(LoginType.EvritraLY);
                }
                else
                {
                    if (IsAliPay)
                    {
                        GeneratedQRCode(LoginType.Alipay);
                    }
                    else
                    {
                        GeneratedQRCode(LoginType.Wechat);
                    }
                }
            }
        }

        private void ReportPurchase(PurchaseItem purchaseItem)
        {
            // Without a PurchaseOrder, meaning no code has been generated in this popup, nothing
            // is reported.
            if (!string.IsNullOrEmpty(PurchaseOrder) && purchaseItem != null)
            {
                var accout = (BaseUserAccount)UserAccountHelper.DefaultAccount;
                var item = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Price == purchaseItem.Price.TrimStart('¥') && v.Key == purchaseItem.StoreID);
                if (item != null)
                {
                    // The price is sent in hundredths; for example, a DigitalPrice of 30 becomes
                    // 3000. A null VIPType is sent as its default value.
                    accout.NotifyPurchased((int)(item.DigitalPrice * 100), "CNY", item.VIPType.GetValueOrDefault(), PayChannel, PurchaseOrder, true);
                }
            }
        }
    }
}
