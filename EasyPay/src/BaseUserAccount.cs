/*
 * What every account shares: the state and its change events, the login and pay channels the
 * screens pick, the cached user, purchase reports and the two account screens in the "Main" dialog
 * host. The login, logout, user info, plan and purchase calls are the account's own.
 */
using System;
using System.Threading.Tasks;
using EasyPay.Model;
using EasyPay.Tool;
using EasyPay.View;
using EasyPay.ViewModel;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using Newtonsoft.Json;

namespace EasyPay
{
    /// <summary>
    /// Subclasses supply every login, user info, plan and purchase call; this base gives them
    /// status setters that raise events, channel selectors and the cached-user write.
    /// </summary>
    public abstract class BaseUserAccount : IUserAccount
    {
        /// <summary>
        /// The plans fetched when no other list is asked for.
        /// </summary>
        public static readonly string[] DefaultPrivilegeIds = { "0320", "0321", "0323" };

        /// <summary>
        /// Both selectors return WeChat until SetLoginType or SetWin32PayType replaces them;
        /// because they are functions, each GetLoginType or GetPayType call asks again for the
        /// current choice.
        /// </summary>
        private Func<LoginType> getLoginType = () => LoginType.Wechat;
        private Func<LoginType> getPayType = () => LoginType.Wechat;

        public UserInfo User { get; protected set; }

        /// <summary>
        /// Starting at Fail means a new account counts as signed out, and setting Fail again at
        /// startup raises no CurrentLoginStatusChanged.
        /// </summary>
        private LoginStatus currentLoginStatus = LoginStatus.Fail;
        public LoginStatus CurrentLoginStatus
        {
            get { return currentLoginStatus; }
            protected set
            {
                // Assigning the current status again is ignored, so handlers see each change once;
                // the field is updated before the event, so a handler reading CurrentLoginStatus
                // gets the new value.
                if (currentLoginStatus != value)
                {
                    currentLoginStatus = value;
                    CurrentLoginStatusChanged?.Invoke(value);
                }
            }
        }
        public event Action<LoginStatus> CurrentLoginStatusChanged;

        /// <summary>
        /// Left at None, the first member of PrivilegeStatus, until a subclass starts a plan fetch.
        /// </summary>
        private PrivilegeStatus currentLPrivilegeStatus;
        public PrivilegeStatus CurrentLPrivilegeStatus
        {
            get { return currentLPrivilegeStatus; }
            protected set
            {
                if (currentLPrivilegeStatus != value)
                {
                    currentLPrivilegeStatus = value;
                    CurrentPrivilegeStatusChanged?.Invoke(value);
                }
            }
        }
        public event Action<PrivilegeStatus> CurrentPrivilegeStatusChanged;

        public event Action<int, string, int, string, string, bool> VipPurchased;

        public PrivilegeItem[] Privileges { get; protected set; }
        public virtual Platform CurrentPlatform => Platform.win32;
        public abstract UserAccountType AccountType { get; }

        public abstract Task<bool> UserLoginAsync();
        public abstract bool UserLogoutAsync();
        public abstract Task<bool> DefaultUserLoginAsync(bool useCache = true);
        public abstract Task<bool> AutoLoginAsync(bool isAutoLogin);
        public abstract Task<bool> GetUserInfo();
        public abstract Task<bool> GetUserInfo(bool ChangeLoginStatus);
        public abstract Task<bool> GetAllPrivilegeItem(string[] priceIds);
        public abstract Task<PayResult> Purchase(PrivilegeItem privilegeItem);

        /// <summary>
        /// 使用默认商品列表重新获取权益
        /// </summary>
        public Task<bool> GetAllPrivilegeItem()
        {
            // Fetches the three default plan IDs through the subclass's overload, which also sets
            // CurrentLPrivilegeStatus.
            return GetAllPrivilegeItem(DefaultPrivilegeIds);
        }

        /// <summary>
        /// 登录渠道（登录界面选择）
        /// </summary>
        public void SetLoginType(Func<LoginType> getLoginType)
        {
            // The function is kept, not called here; it must not be null, since GetLoginType calls
            // it unchecked (UserLoginViewModel passes one that returns the clicked channel).
            this.getLoginType = getLoginType;
        }

        protected LoginType GetLoginType()
        {
            return getLoginType();
        }

        public void SetWin32PayType(Func<LoginType> getPayType)
        {
            this.getPayType = getPayType;
        }

        protected LoginType GetPayType()
        {
            return getPayType();
        }

        protected void SetUserCache()
        {
            // Writes User as JSON under the key "UserInfo" in the shared local file; a null User
            // is stored as the text "null" rather than removing the key.
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("UserInfo", JsonConvert.SerializeObject(User));
        }

        public void NotifyPurchased(int price, string currency, int vipType, string channel, string order, bool success)
        {
            // Only forwards the arguments to VipPurchased subscribers; with none attached nothing
            // happens.
            VipPurchased?.Invoke(price, currency, vipType, channel, order, success);
        }

        public void ShowPurchaseView(bool isRightNowBuy)
        {
            // IsRightNowBuy is set before the view loads and runs LoadCommand; the dialog's result
            // is not awaited, so this returns once the dialog is shown.
            Dialog.Show<BuyVIPView>("Main").Initialize<BuyVIPViewModel>(v => v.IsRightNowBuy = isRightNowBuy).GetResultAsync<bool>();
        }

        public void ShowVipInfo()
        {
            // Opens the account panel in the same "Main" host without waiting for its result.
            Dialog.Show<UserInfoView>("Main").GetResultAsync<bool>();
        }
    }
}
