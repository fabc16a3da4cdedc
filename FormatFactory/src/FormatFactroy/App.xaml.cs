/*
 * Starts the converter as a single copy, records install and update times, reports the launch and
 * sends every uncaught exception to the same reporter. OnStartup quits at once if another
 * FullFormatConverter process exists; otherwise it sets up reporting, publishes the channel number
 * and loads languages. FFmpegHelper.CloseApp runs on normal exit, on a terminating domain
 * exception and when reporting a UI-thread exception fails.
 */
using FFmpegTool;
using FormatFactory.Lang;
using FormatFactory.Properties;
using FormatFactory.Utility;
using GalaSoft.MvvmLight.Threading;
using NetPowAnalysisUnite;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace FormatFactroy
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

        

        /// <summary>
        /// 程序版本
        /// </summary>
        public static readonly Version PackageVersion = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// 渠道
        /// </summary>
        public static readonly DataServicesPlatform BelviLixPackageChanne = DataServicesPlatform.FullFormatConverter_MicInfo;

        /// <summary>
        /// Unix milliseconds of the install folder's last write time, sent to ReportAppLaunch as
        /// the update time.
        /// </summary>
        long updateTime;
        /// <summary>
        /// 首次安装时间
        /// </summary>
        public static long FirstInstallTime;

        public App()
        {
            this.InitializeComponent();
            // DispatcherHelper.Initialize captures the calling thread's dispatcher, so it must run
            // here on the UI thread before view models use it.
            DispatcherHelper.Initialize();
            Exit += App_Exit;
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            FFmpegHelper.CloseApp();
        }

        /// <summary>
        /// 程序启动事件，设置全局异常处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Other processes with this name are counted, leaving out this one by Id; any match
            // ends this copy with code 0 before base startup, so no window or launch report
            // appears.
            int count = System.Diagnostics.Process.GetProcessesByName("FullFormatConverter").Where(o => o.Id != Process.GetCurrentProcess().Id).Count();
            if (count > 0)
                Environment.Exit(0);


            base.OnStartup(e);
            AddExceptionAnalysis();
            FFMpegCore.GlobalFFOptions.Configure(new FFMpegCore.FFOptions { BinaryFolder = "", Encoding = Encoding.UTF8 });
            string aa = BelviLixPackageChanne.ToString();
            // The channel enum goes to its name and back to the same member, and its integer value
            // is stored under ChannelName in AppDomain data.
            DataServicesPlatform belviLixPackageChanne = (DataServicesPlatform)Enum.Parse(typeof(DataServicesPlatform), aa);
            AppDomain.CurrentDomain.SetData("ChannelName", (int)belviLixPackageChanne);
            // Account library setup; the app IDs and keys are placeholders for the real ones.
            EasyPay.UserAccountHelper.Initialize("YOUR_WECHAT_APPID", "YOUR_WECHAT_SECRET", "YOUR_ALIPAY_APPID", "windows.torlavex.fullformatconverter", "YOUR_AUTH_KEY", PackageVersion.ToString(3), Settings.Default.FirstInstallTime, BelviLixPackageChanne.ToString(), EasyPay.Enums.LoginWay.Web);
            // Restores a saved login in the background; not awaited.
            EasyPay.UserAccountHelper.DefaultAccount.DefaultUserLoginAsync();
            LanguageHelper.LoadLanguage();//加载多语言
        }

        private void AddExceptionAnalysis()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

            updateTime = new DateTimeOffset(directoryInfo.LastWriteTime).ToUnixTimeMilliseconds();

            Settings settings = Settings.Default;
            // A null or empty setting counts as a first run; only then is the time written, so
            // later launches keep the first value.
            if (string.IsNullOrEmpty(settings["FirstInstallTime"]?.ToString()))
            {
                settings["FirstInstallTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                settings.Save();
            }

            // The saved local-time text is parsed with the current culture and turned into Unix
            // milliseconds using the local offset.
            FirstInstallTime = new DateTimeOffset(Convert.ToDateTime(settings["FirstInstallTime"])).ToUnixTimeMilliseconds();

            // The launch is reported before any exception hook below is attached, so a failure
            // here reaches none of them.
            NetPowAnalysisUnite.BelviLixAnalysisManager.ReportAppLaunch("windows.torlavex.fullformatconverter", PackageVersion.ToString(3), BelviLixPackageChanne, FirstInstallTime, updateTime, "FullFormatConverter",false ,true);
            DispatcherUnhandledException += App_DispatcherUnHandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            // ValueBase.LoadData runs after the dispatcher and task hooks are attached but before
            // the AppDomain hook.
            FormatFactory.Utility.ValueBase.LoadData();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }


        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // For a terminating exception CloseApp runs first, because the process ends once
                // this handler returns.
                if (e.IsTerminating)
                {
                    FFmpegHelper.CloseApp();
                }
                Exception exception;
                // A thrown object that is not an Exception is wrapped in a new Exception holding
                // its text, so ReportException always gets an Exception.
                if (e.ExceptionObject is Exception thrownException)
                {
                    exception = thrownException;
                }
                else
                {
                    exception = new Exception(e.ExceptionObject?.ToString());
                }
                NetPowAnalysisUnite.BelviLixAnalysisManager.ReportException(exception);
            }
            catch (Exception)
            {
            }


        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // Marking it observed stops the runtime's unobserved-exception policy from
                // escalating it.
                e.SetObserved();
                NetPowAnalysisUnite.BelviLixAnalysisManager.ReportException(e.Exception);
            }
            catch (Exception)
            {
            }
        }

        private void App_DispatcherUnHandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Setting Handled keeps the app running after a UI-thread exception; if reporting
                // throws, CloseApp runs instead.
                e.Handled = true;
                NetPowAnalysisUnite.BelviLixAnalysisManager.ReportException(e.Exception);
            }
            catch
            {
                FFmpegHelper.CloseApp();
            }
            
        }
    }

}
