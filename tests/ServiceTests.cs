/*
 * Tests of the jobs that reach outside the process: certificates through openssl, Bonjour through
 * the stand-ins, form posts, elevation, services and the firewall.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrateRia;
using Xunit;

namespace DrateRia.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void CreateCertificateWritesThePemAndANamedP12()
        {
            // A random folder for each run; it is deleted before the asserts, so a failed assert
            // still leaves no files behind.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var pem = Path.Combine(folder, "cert.pem");
            var p12 = Path.Combine(folder, "cert.p12");
            // The name is passed inside quotes, yet the test at 578 expects the friendly name to
            // read Viewer without them.
            CertificateService.CreateCertificate("\"Viewer\"", pem, p12, "openssl", "/usr/lib/ssl/openssl.cnf");

            var pemText = File.ReadAllText(pem);
            Assert.Contains("BEGIN CERTIFICATE", pemText);
            Assert.Contains("BEGIN PRIVATE KEY", pemText);
            // Reads the .p12 back with openssl pkcs12 -nokeys, which prints the certificate and
            // its attributes; RedirectStandardOutput requires UseShellExecute to be false.
            var check = Process.Start(new ProcessStartInfo("openssl", "pkcs12 -nokeys -passin pass:YOUR_P12_PASSWORD -in \"" + p12 + "\"")
                                          {UseShellExecute = false, RedirectStandardOutput = true});
            var output = check.StandardOutput.ReadToEnd();
            check.WaitForExit();
            Directory.Delete(folder, true);
            Assert.Contains("friendlyName: Viewer", output);
            // The subject CN is expected to be this fixed host name whatever name was passed.
            Assert.Contains("CN = www.vendor-site.example", output);
        }

        [Fact]
        public void BrowseFindsTheAdvertisedServiceAndDeadvertiseKillsTheResponder()
        {
            // The runner starts in the test assembly's folder, tests/bin/Debug/net48.
            var responderPath = Path.GetFullPath("../../../../stubs/mDNSResponder");
            var bonjour = BonjourService.Instance;
            bonjour.Advertise(8080, responderPath, "_viewer._tcp", new Hashtable {{"version", "1.0"}});
            // The responder process is captured now so its exit can still be checked after
            // Deadvertise sets MDNSProcess to null.
            var responder = BonjourService.MDNSProcess;
            bonjour.Browse("_viewer._tcp", responderPath);
            // Polls at most 50 times 100 ms, five seconds in all, and stops early once a service
            // is found.
            for (var i = 0; i < 50 && !bonjour.BrowseSuccess; i++)
                Thread.Sleep(100);
            bonjour.StopBrowse();
            Assert.True(bonjour.BrowseSuccess);
            // The responder must still be running after StopBrowse, so ending a browse leaves the
            // advertisement in place.
            Assert.False(responder.HasExited);

            bonjour.Deadvertise();
            Assert.Null(BonjourService.MDNSProcess);
            // Deadvertise must clear MDNSProcess, and the responder must exit within five seconds.
            Assert.True(responder.WaitForExit(5000));
        }

        [Fact]
        public async Task GetResponsePostsTheEncodedFormAndReturnsTheBody()
        {
            string address;
            using (var listener = LocalHttp.Start(out address))
            {
                string body = null, contentType = null;
                // The server runs on a pool thread because GetResponse blocks until the reply
                // arrives; it records the body and content type for the asserts.
                var serving = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    contentType = context.Request.ContentType;
                    body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var reply = Encoding.UTF8.GetBytes("received");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });
                var request = new WebPostRequest(address + "form");
                // "a b&c" must be sent as a+b%26c: the space becomes "+" and "&" becomes %26, so
                // it cannot split fields. Fields are joined with "&" in the order they were added.
                request.Add("q", "a b&c");
                request.Add("id", "7");
                Assert.Equal("received", request.GetResponse());
                // Awaiting makes sure body and contentType are set, and rethrows any exception
                // raised by the server.
                await serving;
                Assert.Equal("q=a+b%26c&id=7", body);
                Assert.Equal("application/x-www-form-urlencoded", contentType);
            }
        }

        [Fact]
        public void RunElevatedTellsWhetherTheProgramStarted()
        {
            // RunElevated returns true when the program starts and false when the path does not
            // exist, rather than throwing.
            Assert.True(UACService.RunElevated("/bin/true"));
            Assert.False(UACService.RunElevated("/nonexistent/program"));
        }

        [Fact]
        public void ServiceHelperRefusesAnEmptyNameAndCountsAFailedQueryAsManual()
        {
            // A null or empty service name must throw ArgumentException, while a failed query for
            // a named service counts as no autostart.
            Assert.Throws<ArgumentException>(() => ServiceHelper.Start(""));
            Assert.Throws<ArgumentException>(() => ServiceHelper.IsAutostartEnabled(null));
            Assert.False(ServiceHelper.IsAutostartEnabled("Bonjour Service"));
        }

        [Fact]
        public void AllowCountsAMissingFirewallAsAllowed()
        {
            // Where no firewall is present, Allow is expected to return true.
            Assert.True(Firewall.Allow("/usr/bin/openssl", "OpenSSL"));
        }
    }
}
