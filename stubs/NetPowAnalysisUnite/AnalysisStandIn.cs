/*
 * Stand-in for the maker's analytics library (not served by any registry). It keeps the names the
 * program calls: the channel enum, the pay channel enum and the launch and exception reports,
 * which are only appended to a log file in the user's application data folder; nothing is sent.
 */
using System;
using System.IO;

namespace NetPowAnalysisUnite
{
    /// <summary>
    /// Distribution channel. MSStore stays first (0): the account library treats 0 as the store build.
    /// </summary>
    public enum DataServicesPlatform
    {
        MSStore,
        Win10_360Store,
        Win10_Tencent,
        Win10_Lexiang,
        Win10_SoftwareControl,
        Win10_Huawei,
        Win10_AsusStore,
        Win10_SamsungStore,
        Win10_Unite,
        E_Evritra_Native,
        E_Evritra_Native_Put,
        E_Evritra_Safe_Store,
        FullFormatConverter_MicInfo,
    }

    public enum LoginType
    {
        Wechat,
        Alipay,
        EvritraLY,
    }

    public static class BelviLixAnalysisManager
    {
        private static readonly object logLock = new object();

        public static void ReportAppLaunch(string packageName, string version, DataServicesPlatform platform, long firstInstallTime, long updateTime, string appName, bool isDebug, bool isWin32)
        {
            Write($"launch {packageName} {version} {platform} installed={firstInstallTime} updated={updateTime} {appName} debug={isDebug} win32={isWin32}");
        }

        public static void ReportException(Exception exception)
        {
            Write("exception " + exception);
        }

        private static void Write(string line)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FullFormatConverter");
            lock (logLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "analysis.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line + Environment.NewLine);
            }
        }
    }
}
