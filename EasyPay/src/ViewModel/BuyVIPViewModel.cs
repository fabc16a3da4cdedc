/*
 * Runs the membership purchase screen. It mirrors the shared account's login and privilege state,
 * builds the list of plans that can be bought, and opens the payment QR dialog for the chosen
 * plan. For users who are not VIP it subscribes to a countdown that runs for 24 hours from the
 * recorded first launch time. On the win32 platform, how long ago that launch was decides which
 * set of store item IDs is fetched. The constructor hooks the account's status events, and their
 * handlers rebuild the plan list once privileges arrive. IsRightNowBuy must be set before
 * LoadCommand runs, and CloseCommand decides whether the stay-or-leave prompt appears before the
 * dialog goes away.
 */
using EasyPay.Model;
using EasyPay.Utils;
using EasyPay.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// View model for the purchase dialog; as an IDialogResultable it receives CloseAction from the
    /// dialog host and exposes Result to whoever awaits the dialog.
    /// </summary>
    public class BuyVIPViewModel : ViewModelBase, IDialogResultable<bool>
    {
        /// <summary>
        /// 是否直接购买
        /// </summary>
        private bool isRightNowBuy;
        /// <summary>
        /// Read only once in OnLoaded, and it raises no change notification, so the opener must set
        /// it before LoadCommand executes; when true, the first plan is bought straight away after
        /// loading.
        /// </summary>
        public bool IsRightNowBuy
        {
            get { return isRightNowBuy; }
            set { isRightNowBuy = value; }
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        private TimeSpan countDownTimeSpan;
        /// <summary>
        /// Time left before the 24-hour window after first launch ends, refreshed on every
        /// countdown tick; for example, a first launch 20 hours ago gives about 4 hours.
        /// </summary>
        public TimeSpan CountDownTimeSpan
        {
            get { return countDownTimeSpan; }
            set
            {
                Set(() => CountDownTimeSpan, ref countDownTimeSpan, value);
            }
        }

        /// <summary>
        /// 是否显示倒计时
        /// </summary>
        private bool isDispalyCountDown = false;
        /// <summary>
        /// Turned on in OnLoaded only while the first launch time is less than 24 hours old, and
        /// turned off by StopTimer; GeneratePrivilege and OnClose both read it to decide the
        /// discount display and the leave prompt.
        /// </summary>
        public bool IsDispalyCountDown
        {
            get { return isDispalyCountDown; }
            set { Set(() => IsDispalyCountDown, ref isDispalyCountDown, value); }
        }

        /// <summary>
        /// True only while the current time is before the fixed cut-off parsed from the literal; it
        /// raises no change notification, so a binding keeps whatever value it read first.
        /// </summary>
        public bool IsDisplayDoubleEleven
        {
            get
            {
                return DateTime.Now < DateTime.Parse("2022/1/1 00:00:00");
            }
        }
        /// <summary>
        /// 折扣前金额
        /// </summary>
        private double priceBeforeDiscount;
        /// <summary>
        /// Set only by GeneratePrivilege, to the recommended plan's parsed price plus 10, while the
        /// native countdown is showing.
        /// </summary>
        public double PriceBeforeDiscount
        {
            get
            {
                return priceBeforeDiscount;
            }
            set
            {
                Set(() => PriceBeforeDiscount, ref priceBeforeDiscount, value);
            }
        }


        /// <summary>
        /// True only when the login succeeded and the logged-in user is already VIP; it is
        /// recomputed on each read and announced whenever UserLoginStatus is assigned.
        /// </summary>
        public bool IsShowReadyBuy
        {
            get
            {
                return UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP;
            }
        }
        private Platform currentPlatfrom;
        /// <summary>
        /// Copied from the shared account in the constructor and never announced, so every
        /// visibility rule that depends on it assumes it does not change after construction.
        /// </summary>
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
            // Raises only the dependent visibility properties, because bindings read
            // UserLoginStatus through IsShowCircleProgress and IsShowReadyBuy.
            set
            {
                loginStatus = value;

                RaisePropertyChanged(nameof(IsShowCircleProgress));
                RaisePropertyChanged(nameof(IsShowReadyBuy));
            }
        }
        /// <summary>
        /// 获取权益状态
        /// </summary>
        public PrivilegeStatus getPrivilegeStatus;
        public PrivilegeStatus GetPrivilegeStatus
        {
            get
            {
                return getPrivilegeStatus;
            }
            // Assigned from GetPrivilegeMessage on the UI thread; each of the three flags below
            // follows from exactly one value of this status.
            set
            {
                getPrivilegeStatus = value;

                RaisePropertyChanged(nameof(IsShowCircleProgress));
                RaisePropertyChanged(nameof(IsShowReloading));
                RaisePropertyChanged(nameof(IsShowVIPPrivilege));
            }
        }
        /// <summary>
        /// 页面加载命令
        /// </summary>
        public RelayCommand LoadCommand { get; set; }
        /// <summary>
        /// 关闭页面命令
        /// </summary>
        public RelayCommand CloseCommand { get; set; }
        /// <summary>
        /// The spinner shows while privileges have not arrived (None) or while login is still
        /// Loading, whichever holds.
        /// </summary>
        public bool IsShowCircleProgress
        {
            get { return GetPrivilegeStatus == PrivilegeStatus.None || UserLoginStatus == LoginStatus.Loading; }
        }
        public bool IsShowReloading
        {
            get { return GetPrivilegeStatus == PrivilegeStatus.Fail; }
        }
        public bool IsShowVIPPrivilege
        {
            get { return GetPrivilegeStatus == PrivilegeStatus.Suc; }
        }

        /// <summary>
        /// The subscribe area is shown only on the win32 platform.
        /// </summary>
        public bool IsShowSubcribe
        {
            get
            {
                return CurrentPlatfrom == Platform.win32;
            }
        }

        /// <summary>
        /// 防止购买按钮双击使用
        /// </summary>
        private bool purchaseDoubleClickPrevent = false;
        /// <summary>
        /// The setter re-queries PurchaseCommand so the button greys out while a purchase is in
        /// progress; the null check covers assignments made before the constructor creates the
        /// command.
        /// </summary>
        public bool PurchaseDoubleClickPrevent
        {
            get { return purchaseDoubleClickPrevent; }
            set
            {
                purchaseDoubleClickPrevent = value;
                PurchaseCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 购买命令
        /// </summary>
        public RelayCommand<string> PurchaseCommand { get; set; }

        private PurchaseItem selectedPurchaseItem;
        public PurchaseItem SelectedPurchaseItem
        {
            get { return selectedPurchaseItem; }
            // CanPurchase depends on this value, so the command is re-queried after each change;
            // the null check is needed because GeneratePrivilege can set this from the constructor
            // before PurchaseCommand exists.
            set
            {
                Set(() => SelectedPurchaseItem, ref selectedPurchaseItem, value);
                Console.WriteLine(value?.Price);

                PurchaseCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Rebuilt in place by GeneratePrivilege; it is never replaced, so existing bindings stay
        /// attached to the same collection.
        /// </summary>
        public ObservableCollection<PurchaseItem> PurchaseItems { get; set; } = new ObservableCollection<PurchaseItem>();

        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        /// <summary>
        /// The platform is read first because GeneratePrivilege, which may run inside
        /// GetPrivilegeMessage, branches on CurrentPlatfrom.
        /// </summary>
        public BuyVIPViewModel()
        {
            CurrentPlatfrom = UserAccountHelper.DefaultAccount.CurrentPlatform;
            GetLoginMessage();
            GetPrivilegeMessage();
            // These subscriptions attach this instance to the shared account; nothing shown here
            // detaches them.
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.CurrentPrivilegeStatusChanged += DefaultAccount_CurrentPrivilegeStatusChanged;
            PurchaseCommand = new RelayCommand<string>(Purchase, CanPurchase);
            LoadCommand = new RelayCommand(OnLoaded);
            CloseCommand = new RelayCommand(OnClose);
        }

        /// <summary>
        /// Chooses which store item IDs to fetch and, when the dialog was opened for an immediate
        /// purchase, starts buying the first plan.
        /// </summary>
        private async void OnLoaded()
        {
            // Any user who is not a logged-in VIP gets the countdown ticks; VIP users never
            // subscribe.
            if (UserAccountHelper.DefaultAccount.CurrentLoginStatus != LoginStatus.Suc ||
                UserAccountHelper.DefaultAccount.User == null ||
                !UserAccountHelper.DefaultAccount.User.IsVIP) // 不是VIP的情况下优惠
            {
                UserAccountHelper.CountdownTask += UserAccountHelper_CountdownTask;

            }

            // IsShowDiscountNative is true exactly on win32, because IsShowDiscount is already
            // true there.
            if (IsShowDiscountNative)
            {

                IsDispalyCountDown = false;
                // The countdown shows only if a first launch time is recorded and first launch
                // plus 24 hours is still in the future.
                if (!string.IsNullOrEmpty(UserAccountHelper.FirstLaunchTime))
                {
                    if (DateTime.Compare(Convert.ToDateTime(UserAccountHelper.FirstLaunchTime).AddHours(24), DateTime.Now) > 0)
                    {
                        IsDispalyCountDown = true;
                    }
                }

                // With no recorded first launch time, the second ID set is fetched.
                if (string.IsNullOrEmpty(UserAccountHelper.FirstLaunchTime))
                {
                    GetItemPriceById24Between72();
                }
                else
                {
                    DateTime date = Convert.ToDateTime(UserAccountHelper.FirstLaunchTime);


                    // Worked cases: first launch 10 hours ago shows the countdown and fetches the
                    // first set; 30 hours ago falls through to the 96-hour check and fetches the
                    // second set; 100 hours ago fetches the first set.
                    if (IsDispalyCountDown)
                    {
                        // 一天之内
                        if (DateTime.Compare(date.AddHours(24), DateTime.Now) >= 0)
                        {
                            GetItemPriceById();
                        }
                    }
                    else
                    {
                        if (DateTime.Compare(date.AddHours(96), DateTime.Now) < 0)
                        {
                            GetItemPriceById();
                        }
                        else
                        {
                            GetItemPriceById24Between72();
                        }
                    }
                }
            }
            else if (GetPrivilegeStatus == PrivilegeStatus.Fail)
            {
                // Outside win32, a failed privilege load is retried once with the default item
                // list; a success then flows back through CurrentPrivilegeStatusChanged.
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem();
            }

            // 购买按钮点击购买 后加载费用弹层
            if (IsRightNowBuy && CanPurchase(null))
            {
                // The fetches above are async void and are not awaited, so this step works only on
                // plans already in PurchaseItems; CanPurchase(null) has confirmed that a plan is
                // selected and that no purchase is in progress.
                SelectedPurchaseItem = PurchaseItems[0];
                if (SelectedPurchaseItem != null)
                {
                    // The string is passed through to DoPurchase unchanged.
                    PurchaseCommand.Execute("chuxiao");
                }
            }
        }

        /// <summary>
        /// Requests the second set of store item IDs; both platform branches currently send the
        /// same list, and the result arrives later through the privilege-status event.
        /// </summary>
        private async void GetItemPriceById24Between72()
        {
            if (UserAccountHelper.CurrentPlatform == NetPowAnalysisUnite.DataServicesPlatform.E_Evritra_Native)
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0322", "0321", "0323" });
            }
            else
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0322", "0321", "0323" });
            }
        }
        /// <summary>
        /// Requests the first set of store item IDs, the one used inside the first 24 hours and
        /// after 96 hours; the result arrives later through the privilege-status event.
        /// </summary>
        private async void GetItemPriceById()
        {
            if (UserAccountHelper.CurrentPlatform == NetPowAnalysisUnite.DataServicesPlatform.E_Evritra_Native)
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0320", "0321", "0323" });
            }
            else
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0320", "0321", "0323" });
            }
        }

        /// <summary>
        /// Runs on each countdown tick. Once first launch plus 24 hours has been reached, it stops
        /// the countdown and, on win32, switches to the second ID set; otherwise it publishes the
        /// remaining time.
        /// </summary>
        private void UserAccountHelper_CountdownTask(object arg1, EventArgs arg2)
        {

            if (!string.IsNullOrEmpty(UserAccountHelper.FirstLaunchTime))
            {
                DateTime date = Convert.ToDateTime(UserAccountHelper.FirstLaunchTime);
                // 在时间24小时内
                if (DateTime.Compare(date.AddHours(24), DateTime.Now) <= 0)
                {
                    // StopTimer unsubscribes this handler, so the switch to the second ID set
                    // happens on one tick only.
                    StopTimer();
                    if (IsShowDiscountNative)
                    {
                        GetItemPriceById24Between72();
                        return;
                    }
                }
                else
                {
                    // For example, a first launch 23h30m ago leaves 00:30:00.
                    TimeSpan date_diff = (date.AddHours(24)) - DateTime.Now;
                    CountDownTimeSpan = date_diff;
                }
            }
        }
        /// <summary>
        /// The account raises this event possibly off the UI thread; GetPrivilegeMessage marshals
        /// before touching bound state.
        /// </summary>
        private void DefaultAccount_CurrentPrivilegeStatusChanged(PrivilegeStatus obj)
        {
            GetPrivilegeMessage();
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
            // Dispatcher.Invoke runs synchronously on the UI thread, so the property-changed
            // notifications reach the bindings from the thread that owns them.
            Application.Current.Dispatcher.Invoke(() =>
            {
                UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
            });
        }

        /// <summary>
        /// 获取权益信息
        /// </summary>
        public void GetPrivilegeMessage()
        {
            // Copies the shared privilege status and rebuilds the plan list only when it is Suc;
            // on None or Fail the existing list is left as it is.
            Application.Current.Dispatcher.Invoke(() =>
            {
                GetPrivilegeStatus = UserAccountHelper.DefaultAccount.CurrentLPrivilegeStatus;
                if (GetPrivilegeStatus == PrivilegeStatus.Suc)
                {
                    GeneratePrivilege();
                }
            });
        }

        /// <summary>
        /// True on win32 regardless of the data; on other platforms it needs at least one privilege
        /// whose first entry is priced in CNY.
        /// </summary>
        public bool IsShowDiscount
        {
            get
            {
                return CurrentPlatfrom == Platform.win32 || (UserAccountHelper.DefaultAccount.Privileges != null && UserAccountHelper.DefaultAccount.Privileges.Count() > 0 && UserAccountHelper.DefaultAccount.Privileges[0].Unit == "CNY");
            }
        }

        public bool IsShowDiscountNative
        {
            get
            {
                return IsShowDiscount && CurrentPlatfrom == Platform.win32;
            }
        }

        public bool IsShowDiscountMicrosoft
        {
            get
            {
                return IsShowDiscount && CurrentPlatfrom == Platform.uwp;
            }
        }

        /// <summary>
        /// The two Put flags split the native discount by whether the data-services platform is the
        /// Put variant; exactly one of them is true whenever IsShowDiscountNative is.
        /// </summary>
        public bool IsShowDiscountNativePut
        {
            get
            {
                return IsShowDiscountNative && UserAccountHelper.CurrentPlatform == NetPowAnalysisUnite.DataServicesPlatform.E_Evritra_Native_Put;
            }
        }

        public bool IsNotShowDiscountNativePut
        {
            get
            {
                return IsShowDiscountNative && UserAccountHelper.CurrentPlatform != NetPowAnalysisUnite.DataServicesPlatform.E_Evritra_Native_Put;
            }
        }

        // 生成权益
        public void GeneratePrivilege()
        {
            // Does nothing when privileges are null; otherwise it re-announces the discount flags,
            // because they read the privilege list directly.
            if (UserAccountHelper.DefaultAccount.Privileges != null)
            {
                RaisePropertyChanged(nameof(IsShowDiscount));
                RaisePropertyChanged(nameof(IsShowDiscountNative));
                RaisePropertyChanged(nameof(IsShowDiscountMicrosoft));

                // Cleared and refilled in privilege order, so the first privilege always becomes
                // the recommended and selected plan.
                PurchaseItems.Clear();
                foreach (var item in UserAccountHelper.DefaultAccount.Privileges)
                {
                    // 添加
                    if (CurrentPlatfrom==Platform.win32)
                    {
                        // On win32 the raw price and title are kept; the other branch prefixes the
                        // price with ¥.
                        PurchaseItems.Add(new PurchaseItem()
                        {
                            Price = item.Price,
                            Name = item.Title,
                            StoreID = item.Key,
                            VIPType = item.VIPType
                        });
                    }else
                    {
                        var title = item.Title;
                        // Maps VIPType 1, 3, 12, 7 and 13 to localized resource titles; any other
                        // value keeps the server title. A missing resource key makes GetI18NString
                        // return null, so the title would be null.
                        if (item.VIPType.HasValue)
                        {
                            switch (item.VIPType.Value)
                            {
                                case 1:
                                    title = GetI18NString("VIP_Month");
                                    break;
                                case 3:
                                    title = GetI18NString("VIP_Quarter");
                                    break;
                                case 12:
                                    title = GetI18NString("VIP_Year");
                                    break;
                                case 7:
                                    title = GetI18NString("VIP_Week");
                                    break;
                                case PrivilegeItem.PermanentVIPType:
                                    title = GetI18NString("VIP_Fever");
                                    break;
                            }
                        }
                        PurchaseItems.Add(new PurchaseItem()
                        {
                            Price = "¥" + item.Price,
                            Name = title,
                            StoreID = item.Key,
                            VIPType = item.VIPType
                        });
                    }
                }

                // 默认推荐
                var recommandItem = PurchaseItems.FirstOrDefault();
                // An empty list leaves nothing recommended, and the selection below becomes null,
                // which disables PurchaseCommand.
                if (recommandItem != null)
                {
                    recommandItem.IsRecommand = true;
                    // 原生 折扣费

                    if (IsShowDiscountNative && IsDispalyCountDown)
                    {
                        // Inflates the shown price by 10 so the real price reads as a discount;
                        // for example, "¥25" parses to 25, becomes "¥35", and PriceBeforeDiscount
                        // becomes 35.
                        var itemPrice = recommandItem.DisplayPrice.Replace("¥", "");
                        if (double.TryParse(itemPrice, out var resultPrice))
                        {
                            recommandItem.DisplayPrice = $"¥{resultPrice + 10}";
                            PriceBeforeDiscount = resultPrice + 10;
                        }
                        else
                        {
                            // When the text does not parse as a number, a fixed display string is
                            // used and PriceBeforeDiscount is left unchanged.
                            recommandItem.DisplayPrice = "¥35";
                        }
                    }
                }

                // 默认选择
                SelectedPurchaseItem = PurchaseItems.FirstOrDefault(v => v.IsRecommand);
            }
        }

        /// <summary>
        /// Logs in first if needed, then opens the QR payment dialog for the selected plan; the
        /// double-click guard is held only until that dialog is launched.
        /// </summary>
        public async void Purchase(string arg)
        {
            // 防止高频点击
            PurchaseDoubleClickPrevent = true;

            // Native builds try automatic login; other platforms show the interactive login. A
            // failed login releases the guard and stops here.
            if (UserLoginStatus == LoginStatus.Fail)
            {
                bool loginResult;
                if (UserAccountHelper.CurrentPlatform == NetPowAnalysisUnite.DataServicesPlatform.E_Evritra_Native)
                {
                    loginResult = await UserAccountHelper.DefaultAccount.AutoLoginAsync(true);
                }
                else
                {
                    loginResult = await UserAccountHelper.DefaultAccount.UserLoginAsync();
                }

                if (!loginResult)
                {
                    PurchaseDoubleClickPrevent = false;
                    return;
                }

            }
            // 已经登录,没有购买
            if (UserLoginStatus == LoginStatus.Suc && !IsShowReadyBuy)
            {
                // Finds the privilege matching the selected plan by price with the ¥ prefix
                // removed and by store ID, so the prefix added in GeneratePrivilege does not block
                // the match; if nothing matches, a null privilege is passed on.
                var privilegeItem = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Price == SelectedPurchaseItem.Price.TrimStart('¥') && v.Key == SelectedPurchaseItem.StoreID);
                DoPurchase(privilegeItem, arg);
            }

            // DoPurchase is async void and is not awaited, so the guard is released as soon as the
            // QR dialog has been opened, not after payment.
            PurchaseDoubleClickPrevent = false;

            // Stops the countdown only when the user is already VIP at this point.
            if (IsShowReadyBuy && IsDispalyCountDown)
            {
                StopTimer();
            }
        }

        /// <summary>
        /// Shows the QR dialog in the "Main" dialog host, handing it the privilege before it loads;
        /// after the dialog closes, it starts a fresh login so VIP state is re-read.
        /// </summary>
        private async void DoPurchase(PrivilegeItem privilegeItem, string arg)
        {
            await Dialog.Show<QRCode>("Main").Initialize<QRCodeViewModel>((v) =>
            {
                v.Privilege = privilegeItem;
            }).GetResultAsync<object>();

            // 购买之后重新获取用户信息
            UserAccountHelper.DefaultAccount.DefaultUserLoginAsync(true);
        }

        // 可以购买
        public bool CanPurchase(string arg)
        {
            // A plan must be selected and no purchase may be in progress; the argument is ignored.
            return SelectedPurchaseItem != null && !PurchaseDoubleClickPrevent;
        }

        //加载语言
        protected string GetI18NString(string i18NKey)
        {
            // Returns the application resource for the key as text, or null for a blank key or a
            // key the resources do not contain.
            if (!string.IsNullOrWhiteSpace(i18NKey))
            {

                if (Application.Current.Resources.Contains(i18NKey))
                {
                    return Application.Current.Resources[i18NKey].ToString();
                }
            }
            return null;
        }

        // 关闭购买页面
        public async void OnClose()
        {
            // 如果已经是购买状态或不是成功权益，直接关闭
            if (IsShowReadyBuy || GetPrivilegeStatus != PrivilegeStatus.Suc)
            {
                // VIP users, and users whose privileges have not loaded successfully, close
                // without the prompt.
                CloseAction?.Invoke();
            }
            else
            {

                bool result = false;
                // Without an active countdown there is no offer to remind the user of, so result
                // becomes true and the dialog simply closes.
                if (!IsDispalyCountDown)
                {
                    result = true;
                }

                if (!result)
                {
                    // The leave prompt appears only when UserAccountHelper.IsDisplayAdvertisement
                    // is false.
                    if (!UserAccountHelper.IsDisplayAdvertisement)
                    {
                        LeaveWindow questionWindow = new LeaveWindow();
                        // The prompt shows the first plan's Price and its DisplayPrice, which may
                        // hold the inflated price from GeneratePrivilege.
                        if (PurchaseItems.Count > 0)
                        {
                            (questionWindow.DataContext as LeaveViewModel).PermanentMember = PurchaseItems[0].Price;
                            (questionWindow.DataContext as LeaveViewModel).DiscountPrice = PurchaseItems[0].DisplayPrice;
                        }


                        // Awaits the user's choice; true means leave, and false means stay and
                        // buy.
                        var isLeave = await Dialog.Show(questionWindow, "Main").GetResultAsync<bool>();

                        if (isLeave)
                        {
                            CloseAction?.Invoke();
                        }
                        else
                        {
                            // 直接购买
                            if (CanPurchase(null))
                            {
                                // Staying buys the first plan, the recommended one, whatever was
                                // selected before.
                                SelectedPurchaseItem = PurchaseItems[0];

                                PurchaseCommand.Execute("chuxiao");
                            }
                        }
                    }
                    else
                    {
                        CloseAction?.Invoke();
                    }
                }
                else
                {
                    CloseAction?.Invoke();
                }


            }

            // Runs after every branch, including after the awaited prompt, so ticks stop reaching
            // this instance once closing finishes.
            UserAccountHelper.CountdownTask -= UserAccountHelper_CountdownTask;
            return;
        }

        /// <summary>
        /// 停止倒计时
        /// </summary>
        private void StopTimer()
        {
            // Ends the countdown both for the view and for the shared timer held by
            // UserAccountHelper, not just for this instance.
            IsDispalyCountDown = false;
            UserAccountHelper.CountdownTask -= UserAccountHelper_CountdownTask;
            UserAccountHelper.CouponCountDownTimer?.Stop();
        }

    }
}
