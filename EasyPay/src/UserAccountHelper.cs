/*
 * Holds process-wide account settings and picks the account implementation once, in the static
 * constructor, from the AppDomain's ChannelName value. Initialize copies login and package
 * settings into AccountConfig, sets platform, first launch time and login way, and then starts a
 * countdown timer whose ticks are passed on to CountdownTask subscribers.
 */
using NetPowAnalysisUnite;
using System;
using System.Windows.Threading;

namespace EasyPay
{
    /// <summary>
    /// 管理及获取IUserAccount实例
    /// </summary>
    public class UserAccountHelper
    {
        public static Enums.LoginWay CurrentLoginWay { get; set; }
        /// <summary>
        /// Stays Win10_Unite until Initialize parses a platform name.
        /// </summary>
        public static DataServicesPlatform CurrentPlatform { get; set; } = DataServicesPlatform.Win10_Unite;
        public static IUserAccount DefaultAccount { get; private set; }
        public static string FirstLaunchTime { get; set; }

        static UserAccountHelper()
        {
            // ChannelName must be stored as an int in the AppDomain before this type is first
            // used, since the value is unboxed. The comparison result is also stored in
            // EnvironmentHelper.IsUWPEnvironment; 0 picks MicrosoftUserAccount, any other value
            // NationUserAccount.
            if (Tool.EnvironmentHelper.IsUWPEnvironment = ((int)System.AppDomain.CurrentDomain.GetData(@"ChannelName") == 0))
            {
                //UWP 模式
                DefaultAccount = new MicrosoftUserAccount();
            }
            else
            {
                DefaultAccount = new NationUserAccount();
            }
        }
        /// <summary>
        /// platform must be a DataServicesPlatform member name, or Enum.Parse throws
        /// ArgumentException; dateTime becomes FirstLaunchTime, used in payment install times and
        /// by StartTimer.
        /// </summary>
        public static void Initialize(string wechatAppID, string wechatSecretID, string aliAPPID, string packageName, string authKey, string versionCode, string dateTime, string platform, Enums.LoginWay loginWay)
        {
            AccountConfig.WeChatLogin_WebURL_Arg_APPID = wechatAppID;
            AccountConfig.WeChatLogin_AUTHURL_Arg_Secret = wechatSecretID;

            AccountConfig.ALILogin_WebURL_Arg_APPID = aliAPPID;

            AccountConfig.Lantanex_AUTH_PackageName = packageName;
            AccountConfig.Lantanex_AUTH_Salt = authKey;
            AccountConfig.Lantanex_AUTH_PackageVersionCode = versionCode;

            CurrentPlatform = (DataServicesPlatform)Enum.Parse(typeof(DataServicesPlatform), platform);

            FirstLaunchTime = dateTime;
            CurrentLoginWay = loginWay;
            StartTimer();
        }
        public static DispatcherTimer CouponCountDownTimer = null;
        public static event Action<object, EventArgs> CountdownTask;
        /// <summary>
        /// Starts only when FirstLaunchTime is set, parses with Convert.ToDateTime and is less than
        /// 24 hours old; e.g. a first launch 10 hours ago is 14 hours short of the limit, so the
        /// timer runs. The DispatcherTimer belongs to the calling thread's dispatcher.
        /// </summary>
        public static void StartTimer()
        {
            if (!string.IsNullOrEmpty(FirstLaunchTime))
            {
                if (DateTime.Compare(Convert.ToDateTime(FirstLaunchTime).AddHours(24), DateTime.Now) > 0)
                {
                    CouponCountDownTimer = new DispatcherTimer();
                    // TimeSpan(days, hours, minutes, seconds, milliseconds), so each tick comes
                    // every 30 milliseconds.
                    CouponCountDownTimer.Interval = new TimeSpan(0, 0, 0, 0, 30);
                    CouponCountDownTimer.Tick += (a, b) =>
                    {
                        CountdownTask?.Invoke(a, b);
                    };
                    CouponCountDownTimer.Start();
                }
            }
        }
        public static bool IsDisplayAdvertisement = false;
    }
}
