/*
 * Shows the payment QR code for one membership plan. When the view loads, it requests a purchase
 * for Privilege, renders the returned payment text as a QR image, and records the order number. If
 * the request fails, it shows a disconnect notice instead. Privilege must be set before
 * LoadedCommand runs. Closing reloads the user's info and reports the purchase outcome with that
 * order.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using EasyPay.Utils;

namespace EasyPay.ViewModel
{
    public class QRCodeViewModel : ViewModelBase, IDialogResultable<object>
    {
        /// <summary>
        /// Assigned by the purchase screen through Initialize before the dialog loads; Loaded and
        /// OnClose both use it without a null check.
        /// </summary>
        public PrivilegeItem Privilege { get; set; }
        private bool isShowDisconnect;
        // 页面加载命令
        public RelayCommand LoadedCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand AliPayCommand { get; set; }
        public RelayCommand WechatCommand { get; set; }

        /// <summary>
        /// 支付渠道(windows)
        /// </summary>
        public string PayChannel { get; set; }
        /// <summary>
        /// 支付订单(windows)
        /// </summary>
        public string PurchaseOrder { get; set; }

        #region 页面绑定属性
        /// <summary>
        /// 是否显示断开连接提示
        /// </summary>
        public bool IsShowDisconnect
        {
            get
            {
                return isShowDisconnect;
            }
            set
            {
                Set(() => IsShowDisconnect, ref isShowDisconnect, value);
            }
        }

        /// <summary>
        /// Always null, since the awaiting side only waits for the dialog to close.
        /// </summary>
        public object Result { get; set; }
        public Action CloseAction { get; set; }
        #endregion
        #region 属性
        bool isShowProgressBar;
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public bool IsShowProgressBar
        {
            get { return isShowProgressBar; }
            set { Set(() => IsShowProgressBar, ref isShowProgressBar, value); }
        }
        /// <summary>
        /// 二维码图片
        /// </summary>
        public BitmapImage QR
        {
            get { return qr; }
            set { Set(() => QR, ref qr, value); }
        }
        BitmapImage qr;
        #endregion

        public void Loaded()
        {
            OnEvritraLY();
        }



        public QRCodeViewModel()
        {
            CloseCommand = new RelayCommand(OnClose);
            LoadedCommand = new RelayCommand(Loaded);
        }

        /// <summary>
        /// 关闭支付二维码
        /// </summary>
        public async void OnClose()
        {
            Result = null;
            CloseAction?.Invoke();
            // 关闭弹层刷新个人信息页面状态
            await UserAccountHelper.DefaultAccount.GetUserInfo(false);
            BaseUserAccount userAccount = (BaseUserAccount)UserAccountHelper.DefaultAccount;
            // 购买之后
            if (UserAccountHelper.DefaultAccount.User.IsVIP)
            {
                // Price is sent in cents via (int)(DigitalPrice * 100), which drops any fraction;
                // for example, 25 becomes 2500. A null VIPType is sent as 0, and the final flag is
                // true only when the user is now VIP.
                userAccount.NotifyPurchased( (int)(Privilege.DigitalPrice * 100), "CNY", Privilege.VIPType ?? 0, PayChannel, PurchaseOrder, true);
            }
            else
            {
                userAccount.NotifyPurchased((int)(Privilege.DigitalPrice * 100), "CNY", Privilege.VIPType ?? 0, PayChannel, PurchaseOrder, false);
            }

        }

        /// <summary>
        /// Switches the win32 pay type before the request, then awaits the purchase; the progress
        /// bar covers the request.
        /// </summary>
        public async void OnEvritraLY()
        {
            
            PayChannel = "evritra";
            IsShowProgressBar = true;
            UserAccountHelper.DefaultAccount.SetWin32PayType(() => { return NetPowAnalysisUnite.LoginType.EvritraLY; });
            var payResult = await UserAccountHelper.DefaultAccount.Purchase(Privilege);
            ProcessResult(payResult);
            // PurchaseOrder is taken even when the request failed, and OnClose later reports it.
            PurchaseOrder = payResult.PurchaseOrder;
            IsShowProgressBar = false;
        }
        /// <summary>
        /// A successful result encodes SuccessMessage as the QR image; a failure clears the image
        /// and shows the disconnect notice.
        /// </summary>
        public void ProcessResult(PayResult payResult)
        {
            // 支付成功
            if (payResult.IsSuccess)
            {
                IsShowDisconnect = false;
                QR = Utils.QRCodeHelper.Code(payResult.SuccessMessage);
            }
            else
            {
                IsShowDisconnect = true;
                QR = null;
            }
        }
    }
}
