/*
 * Backs the login dialog that lets the user choose WeChat or Alipay. Each command tells the shared
 * account which channel to use, runs its interactive login, and closes the dialog through the
 * CloseAction the dialog host supplies; Result carries whether the login succeeded.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using System;

namespace EasyPay.ViewModel
{
    public class UserLoginViewModel : ViewModelBase, IDialogResultable<bool>
    {
        /// <summary>
        /// 微信登录命令
        /// </summary>
        public RelayCommand WechatLoginCommand { get; set; }
        /// <summary>
        /// 支付宝登录命令
        /// </summary>
        public RelayCommand AliPayLoginCommand { get; set; }
        /// <summary>
        /// Closes without logging in; Result is false.
        /// </summary>
        public RelayCommand CloseCommand { get; set; }

        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public UserLoginViewModel()
        {
            WechatLoginCommand = new RelayCommand(() => Login(LoginType.Wechat));
            AliPayLoginCommand = new RelayCommand(() => Login(LoginType.Alipay));
            CloseCommand = new RelayCommand(() =>
            {
                Result = false;
                CloseAction?.Invoke();
            });
        }

        /// <summary>
        /// Sets the channel that UserLoginAsync reads, then closes with the login result.
        /// </summary>
        private async void Login(LoginType loginType)
        {
            ((BaseUserAccount)UserAccountHelper.DefaultAccount).SetLoginType(() => loginType);
            Result = await UserAccountHelper.DefaultAccount.UserLoginAsync();
            CloseAction?.Invoke();
        }
    }
}
