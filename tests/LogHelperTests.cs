/*
 * Tests of LogHelper: the launch type kept in the registry, the page view sent for a web log, and
 * the size limits of the log file.
 */
using System;
using System.IO;
using DrateRia;
using Microsoft.Win32;
using Xunit;

namespace DrateRia.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterward, so each test gets its
    /// own log file and fresh settings.
    /// </summary>
    public class LogHelperTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file empty.
        /// </summary>
        private readonly string _log = Path.GetTempFileName();

        public LogHelperTests()
        {
            LogHelper.LogFileName = _log;
            LogHelper.AppName = "Viewer";
        }

        public void Dispose()
        {
            // These settings are static and are shared with other test classes, which run one at a
            // time under the assembly attribute in HelperTests.
            LogHelper.LogFileName = null;
            LogHelper.DomainName = null;
            File.Delete(_log);
        }

        [Fact]
        public void LogAppLaunchComparesTheStoredVersion()
        {
            // A new name on each run means no version is stored yet under it.
            var regKey = "Test" + Guid.NewGuid().ToString("N");
            var subKey = "Software\\Vellavan Software\\" + regKey;
            LogHelper.AppVersion = "1.0";
            // Traced order: nothing stored with 1.0 gives Normal, then 2.0 against a stored 1.0
            // gives Upgrade, then 2.0 again gives Normal, and a stored empty AppVersion gives
            // FirstInstall.
            LogHelper.LogAppLaunch(regKey, false);
            LogHelper.AppVersion = "2.0";
            LogHelper.LogAppLaunch(regKey, false);
            LogHelper.LogAppLaunch(regKey, false);
            // Writes the empty version directly under the current user's Software subkey that
            // LogAppLaunch is expected to read.
            Registry.CurrentUser.CreateSubKey(subKey).SetValue("AppVersion", "");
            LogHelper.LogAppLaunch(regKey, false);
            // Deleting the whole subkey tree leaves no registry entries behind after the run.
            Registry.CurrentUser.DeleteSubKeyTree(subKey);

            var lines = File.ReadAllLines(_log);
            // Each analytics line ends with app/Launch/type/version, then "/windows," and the OS
            // version.
            var os = "/windows," + Environment.OSVersion.Version;
            Assert.Equal(4, lines.Length);
            Assert.EndsWith("Analytics: Viewer/Launch/Normal/1.0" + os, lines[0]);
            Assert.EndsWith("Analytics: Viewer/Launch/Upgrade/2.0" + os, lines[1]);
            Assert.EndsWith("Analytics: Viewer/Launch/Normal/2.0" + os, lines[2]);
            Assert.EndsWith("Analytics: Viewer/Launch/FirstInstall/2.0" + os, lines[3]);
        }

        [Fact]
        public void LogAnalyticsSendsThePageViewForAWebLog()
        {
            string address;
            using (var listener = LocalHttp.Start(out address))
            {
                // RequestFactory reads this variable, so the page view goes to the local listener
                // at /track instead of the default address.
                Environment.SetEnvironmentVariable("GADOTNET_TRACKING_URL", address + "track");
                LogHelper.DomainName = "viewer.example";
                LogHelper.AppVersion = "1.0";
                // The receive is started before logging, so the request cannot be missed; WaitOne
                // caps the wait at ten seconds.
                var pending = listener.BeginGetContext(null, null);
                LogHelper.LogAnalytics("Open", true);
                Assert.True(pending.AsyncWaitHandle.WaitOne(10000));
                var context = listener.EndGetContext(pending);
                // Closing the response lets the GET in FireTrackingEvent complete.
                context.Response.Close();
                Assert.Equal("GET", context.Request.HttpMethod);
                Assert.StartsWith("Viewer/Open/1.0/windows,", context.Request.QueryString["utmp"]);
                Assert.Equal("viewer.example", context.Request.QueryString["utmhn"]);
            }
        }

        [Fact]
        public void LogMessageHalvesALargeLogAndEmptiesAnOversizedOne()
        {
            // Worked case: 600000 characters, "a" then "b". After one message, the file must begin
            // with exactly the 300000 "b"s, followed by the new entry, so the first half was
            // dropped.
            File.WriteAllText(_log, new string('a', 300000) + new string('b', 300000));
            LogHelper.LogMessage("next");
            var text = File.ReadAllText(_log);
            Assert.Equal(new string('b', 300000), text.Substring(0, 300000));
            Assert.NotEqual('b', text[300000]);
            Assert.EndsWith("\t\tnext" + Environment.NewLine, text);

            // At 1200000 characters the file must be emptied, leaving only the new entry as its
            // single line.
            File.WriteAllText(_log, new string('a', 1200000));
            LogHelper.LogMessage("next");
            Assert.EndsWith("\t\tnext", Assert.Single(File.ReadAllLines(_log)));
        }
    }
}
