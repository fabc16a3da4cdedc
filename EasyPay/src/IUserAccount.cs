/*
 * What the program and the purchase screens use of an account: the signed-in user and its login
 * state, the plans for sale and their loading state, login, logout, purchase and the two account
 * screens.
 */
using System;
using System.Threading.Tasks;
using EasyPay.Model;
using NetPowAnalysisUnite;

namespace EasyPay
{
    public interface IUserAccount
    {
        UserInfo User { get; }
        LoginStatus CurrentLoginStatus { get; }
        event Action<LoginStatus> CurrentLoginStatusChanged;
        PrivilegeStatus CurrentLPrivilegeStatus { get; }
        event Action<PrivilegeStatus> CurrentPrivilegeStatusChanged;
        /// <summary>
        /// Raised by NotifyPurchased with its price, currency, VIP type, channel, order and outcome.
        /// </summary>
        event Action<int, string, int, string, string, bool> VipPurchased;
        PrivilegeItem[] Privileges { get; }
        Platform CurrentPlatform { get; }
        UserAccountType AccountType { get; }

        Task<bool> UserLoginAsync();
        bool UserLogoutAsync();
        Task<bool> DefaultUserLoginAsync(bool useCache = true);
        Task<bool> AutoLoginAsync(bool isAutoLogin);
        Task<bool> GetUserInfo();
        Task<bool> GetUserInfo(bool ChangeLoginStatus);
        Task<bool> GetAllPrivilegeItem(string[] priceIds);
        Task<bool> GetAllPrivilegeItem();
        Task<PayResult> Purchase(PrivilegeItem privilegeItem);
        void SetWin32PayType(Func<LoginType> getPayType);
        void ShowPurchaseView(bool isRightNowBuy);
        void ShowVipInfo();
    }
}
