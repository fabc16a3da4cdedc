/*
 * Backs the stay-or-leave prompt shown when a user closes the purchase screen during the countdown
 * offer. The opener fills PermanentMember and DiscountPrice after construction. From construction
 * until the user chooses, the view model keeps its own remaining-time value from the shared
 * countdown ticks. Stay yields Result false and Leave yields true, and both detach from the
 * countdown before the dialog result is read.
 */
using EasyPay.Model;
using EasyPay.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using System;
using System.Globalization;
using System.Linq;

namespace EasyPay.ViewModel
{
    public class LeaveViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private string permanentMember;
        /// <summary>
        /// Filled by the purchase screen from the first plan's Price.
        /// </summary>
        public string PermanentMember
        {
            get { return permanentMember; }
            set { Set(() => PermanentMember, ref permanentMember, value); }
        }

        private string discountPrice;
        /// <summary>
        /// Filled from the first plan's DisplayPrice, which may already include the countdown
        /// markup.
        /// </summary>
        public string DiscountPrice
        {
            get { return discountPrice; }
            set { Set(() => DiscountPrice, ref discountPrice, value); }
        }

        /// <summary>
        /// 语言符号
        /// </summary>
        public string CurrencySymbol
        {
            get
            {
                return CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
            }
        }

        /// <summary>
        /// 根据区域判断价格
        /// </summary>
        public bool RegionName
        {
            // Despite the name, this is a flag: true only when the current UI culture is exactly
            // zh-CN.
            get { return CultureInfo.CurrentCulture.Name == "zh-CN"; }
        }

        public bool IsShowDiscount
        {
            get
            {
                // Same rule as the purchase screen, but it reads the platform directly from the
                // shared account, since this view model stores none.
                return UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.win32 || (UserAccountHelper.DefaultAccount.Privileges != null && UserAccountHelper.DefaultAccount.Privileges.Count() > 0 && UserAccountHelper.DefaultAccount.Privileges[0].Unit == "CNY");
            }
        }

        public bool IsDisplayDoubleEleven
        {
            get
            {
                // Also false on the Safe_Store data-services platform, besides after the fixed
                // cut-off.
                return DateTime.Now < DateTime.Parse("2022/1/1 00:00:00") && UserAccountHelper.CurrentPlatform != NetPowAnalysisUnite.DataServicesPlatform.E_Evritra_Safe_Store;
            }
        }

        public bool IsShowDiscountNative
        {
            get
            {
                return IsShowDiscount && UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.win32;
            }
        }

        public bool IsShowDiscountMicrosoft
        {
            get
            {
                return IsShowDiscount && UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.uwp;
            }
        }

        private TimeSpan countDownTimeSpan;

        public TimeSpan CountDownTimeSpan
        {
            get
            {
                return countDownTimeSpan;
            }
            set
            {
                Set(() => CountDownTimeSpan, ref countDownTimeSpan, value);
            }
        }
        public RelayCommand StayCommand { get; set; }
        public RelayCommand LeaveCommand { get; set; }

        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public LeaveViewModel()
        {
            StayCommand = new RelayCommand(Stay);
            LeaveCommand = new RelayCommand(Leave);
            UserAccountHelper.CountdownTask += UserAccountHelper_CountdownTask;
        }

        /// <summary>
        /// Updates the remaining time only while inside the 24-hour window; after it ends, the last
        /// value stays displayed.
        /// </summary>
        private void UserAccountHelper_CountdownTask(object arg1, EventArgs arg2)
        {
            if (!string.IsNullOrEmpty(UserAccountHelper.FirstLaunchTime))
            {
                DateTime date = Convert.ToDateTime(UserAccountHelper.FirstLaunchTime);
                // 在时间24小时内
                if (DateTime.Compare(date.AddHours(24), DateTime.Now) > 0)
                {
                    TimeSpan date_diff = (date.AddHours(24)) - DateTime.Now;
                    CountDownTimeSpan = date_diff;
                }
            }
        }
        // 留下
        private void Stay()
        {
            // False tells the purchase screen to keep the user and start buying the first plan.
            Result = false;
            CloseAction?.Invoke();
            UserAccountHelper.CountdownTask -= UserAccountHelper_CountdownTask;
        }
        private void Leave()
        {
            // True tells the purchase screen to close.
            Result = true;
            UserAccountHelper.CountdownTask -= UserAccountHelper_CountdownTask;
            CloseAction?.Invoke();
        }
    }
}
