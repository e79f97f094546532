/*
 * Writes timestamped lines to a size-capped log file and reports app events as analytics page
 * views. Callers set the static fields first: LogFileName enables the file log, and AppName,
 * AppVersion, DomainName and GoogleAccountCode shape the page path and tracking request.
 * LogAppLaunch compares the version stored in the current user's registry with AppVersion, reports
 * the launch type, then stores the current version. LogMessage locks so that lines from several
 * threads do not interleave.
 */
using System;
using System.IO;
using System.Threading;
using GaDotNet.Common;
using GaDotNet.Common.Data;
using GaDotNet.Common.Helpers;
using Microsoft.Win32;

namespace DrateRia
{
    //Utility class to log activity.
    public static class LogHelper
    {
        /// <summary>
        /// Size in bytes above which the log is shrunk before the next line is written.
        /// </summary>
        public const int MaxLogSize = 500000;
        /// <summary>
        /// Size in bytes above which the log is emptied instead of halved.
        /// </summary>
        public const int TrimLimit = 1000000;
        public static string AppVersion = "";
        public static string LogFileName;
        public static string AppName;
        public static string DomainName;
        public static string GoogleAccountCode;
        public static string AnalyticsPageTitle = "Vellavan Software Windows Application";
        private static object _lock = new object();
        
        public static void LogAnalytics(string page, bool webLog)
        {
            // Example: app X, page Launch/Normal and version 1.2 give X/Launch/Normal/1.2/windows,
            // then a comma and the OS version.
            page = AppName + "/" + page + "/" + AppVersion + "/windows," + Environment.OSVersion.Version;
            LogMessage("Analytics: " + page);

            if (!webLog) return;
            // The page always goes to the local log, and it is sent only when webLog is set and
            // DomainName is not empty.
            if (string.IsNullOrEmpty(DomainName)) return;
            var pageView = new GooglePageView(AnalyticsPageTitle, DomainName, page);
            TrackingRequest request = new RequestFactory()
                                          .BuildRequest(pageView, GoogleAccountCode);
            // Sent on a new thread so the caller does not wait on the network.
            new Thread(() => GoogleTracking.FireTrackingEvent(request)).Start();
        }

        public static void LogAppLaunch(string regKey,bool logWeb)
        {
            //Check whether it is a first time install...
            var launchType = "Normal";
            var key = Registry.CurrentUser;
            var dajRegKey = "Software\\Vellavan Software\\" + regKey;
            try
            {
                // A missing subkey leaves Normal. An empty stored version or a read error gives
                // FirstInstall, and a different version gives Upgrade.
                var appSubKey = key.OpenSubKey(dajRegKey);
                if (appSubKey != null)
                {
                    try
                    {
                        var existingAppVersion = (string)appSubKey.GetValue("AppVersion");
                        if (string.IsNullOrEmpty(existingAppVersion))
                            launchType = "FirstInstall";
                        else if (AppVersion != existingAppVersion)
                            launchType = "Upgrade";
                    }
                    catch
                    {
                        launchType = "FirstInstall";
                    }

                }
            }
            catch (Exception)
            {
                launchType = "Normal";
            }
            // Reported before the registry write below, which replaces the version just compared.
            LogAnalytics("Launch/"+launchType,logWeb);

            //Now ensure the system is up to scratch
            try
            {
                // Stores the current version so the next launch compares against it; failures are
                // ignored.
                var appKey = key.CreateSubKey(dajRegKey);
                if (appKey != null) appKey.SetValue("AppVersion", AppVersion);
            }
            catch
            {
                // ignored
            }
        }

        public static void LogFrameworkVersion(string regKey, bool logWeb)
        {
            LogAnalytics("DotNet/"+GetFrameWorkVersion(),logWeb);
        }

        public static string GetFrameWorkVersion()
        {
            // Returns 4.5 for this OS version string without reading the registry.
            if (Environment.OSVersion.VersionString.StartsWith("Microsoft Windows NT 6.2"))
                return "4.5";
            try
            {
                RegistryKey installedVersions = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
                if (installedVersions != null)
                {
                    string[] versionNames = installedVersions.GetSubKeyNames();
                    // Takes the last subkey name as the installed version.
                    var installedVersion = versionNames[versionNames.Length - 1];
                    // When the last two names are v4 then v4.0, the v4 key's Full or Client subkey
                    // gives 4.0_SP0f or 4.0_SP0c; otherwise control falls through.
                    if (installedVersion == "v4.0" && versionNames[versionNames.Length-2] == "v4")
                    {
                        installedVersion = versionNames[versionNames.Length - 2];
                        if (installedVersions.OpenSubKey(installedVersion).OpenSubKey("Full") != null)
                            return "4.0_SP0f";
                        if (installedVersions.OpenSubKey(installedVersion).OpenSubKey("Client") != null)
                            return "4.0_SP0c";
                    }
                    // Example: a last subkey v3.5 with SP value 1 gives 3.5_SP1, and a missing SP
                    // value counts as 0. Any exception, such as a name that does not parse as a
                    // number, returns 0.0.
                    double framework = Convert.ToDouble(versionNames[versionNames.Length - 1].Remove(0, 1), System.Globalization.CultureInfo.InvariantCulture);
                    int sp = Convert.ToInt32(installedVersions.OpenSubKey(versionNames[versionNames.Length - 1]).GetValue("SP", 0));
                    return framework.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_SP" + sp;
                }
                return "0.0";
            }
            catch (Exception)
            {
                return "0.0";
            }
        }

        public static void LogMessage(string message)
        {
            lock (_lock)
            {
                try
                {
                    // Nothing is logged until LogFileName is set.
                    if (LogFileName == null) return;
                    if (!File.Exists(LogFileName))
                        File.Create(LogFileName).Close();
                    long fileSize = new FileInfo(LogFileName).Length;
                    // Example: a 600,000-byte log keeps the last half of its characters, while a
                    // 1,200,000-byte log is deleted and started empty.
                    if (fileSize > MaxLogSize)
                    {
                        if (fileSize > TrimLimit)
                        {
                            File.Delete(LogFileName);
                            File.Create(LogFileName).Close();
                        }
                        else
                        {
                            string text = File.ReadAllText(LogFileName);
                            // Keeps the final Length/2 characters, so a 7-character text starts at
                            // index 4 and keeps 3.
                            text = text.Substring(text.Length - text.Length/2);
                            var sw = File.CreateText(LogFileName);
                            sw.Write(text);
                            sw.Close();
                        }
                    }

                    using (var tw = File.AppendText(LogFileName))
                    {
                        tw.Write(DateTime.Now.ToString() + "\t\t" +
                                 message);
                        tw.Write(Environment.NewLine);
                    }

                }
                catch
                {
                    //don't crash the program if we can't write to the log
                }
            }
        }
    }
}
