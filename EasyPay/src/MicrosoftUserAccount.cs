/*
 * Stand-in for the Microsoft Store account of the store (UWP) build. The store is a billing
 * service that can't be had here, so this account always answers unpaid: there is no user, and
 * login, privileges and purchase fail.
 */
using System.Threading.Tasks;

namespace EasyPay
{
    public class MicrosoftUserAccount : BaseUserAccount
    {
        public override UserAccountType AccountType => UserAccountType.Microsoft;
        public override Platform CurrentPlatform => Platform.uwp;

        public override Task<bool> UserLoginAsync()
        {
            CurrentLoginStatus = LoginStatus.Fail;
            return Task.FromResult(false);
        }

        public override bool UserLogoutAsync()
        {
            User = null;
            CurrentLoginStatus = LoginStatus.Fail;
            return true;
        }

        public override Task<bool> DefaultUserLoginAsync(bool useCache = true)
        {
            return UserLoginAsync();
        }

        public override Task<bool> AutoLoginAsync(bool isAutoLogin)
        {
            return UserLoginAsync();
        }

        public override Task<bool> GetUserInfo()
        {
            return Task.FromResult(false);
        }

        public override Task<bool> GetUserInfo(bool ChangeLoginStatus)
        {
            return ChangeLoginStatus ? UserLoginAsync() : GetUserInfo();
        }

        public override Task<bool> GetAllPrivilegeItem(string[] priceIds)
        {
            CurrentLPrivilegeStatus = PrivilegeStatus.Fail;
            return Task.FromResult(false);
        }

        public override Task<PayResult> Purchase(PrivilegeItem privilegeItem)
        {
            return Task.FromResult(new PayResult { IsSuccess = false, UserAccountType = AccountType });
        }
    }
}
