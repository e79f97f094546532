/*
 * Creates a self-signed certificate by running OpenSSL twice: first into a PEM file holding both
 * the certificate and an unencrypted private key, then exporting that PEM into a PKCS#12 file
 * under the given name.
 */
using System;
using System.Diagnostics;

namespace DrateRia
{
    public static class CertificateService
    {

        public static void CreateCertificate (string appName, string certificatePEMPath, string certificateP12Path, string openSslPath, string openSSLConfigPath)
        {
            var pemPath = StripQuotes(certificatePEMPath);
            var p12Path = StripQuotes(certificateP12Path);
            var name = StripQuotes(appName);

            //Create the PEM certificate
            Environment.SetEnvironmentVariable("OPENSSL_CONF",openSSLConfigPath);
            // OPENSSL_CONF is set on this process, so both child runs inherit it; the certificate
            // lasts 3650 days with a 1024-bit RSA key, and -nodes leaves the key unencrypted in
            // the same PEM file.
            var startInfo =
                new ProcessStartInfo(
                    openSslPath, "req -x509 -nodes -days 3650 -subj /C=UK/ST=London/L=London/CN=www.vendor-site.example" +
                    " -newkey rsa:1024 -keyout \"" + pemPath + "\" -out \"" + pemPath + "\"")
                {WindowStyle = ProcessWindowStyle.Hidden};

            LogHelper.LogMessage(startInfo.FileName + " " + startInfo.Arguments);

            var certProcess = Process.Start(startInfo);
            // The export below reads the PEM this run writes, so it must wait for the run to
            // finish.
            certProcess.WaitForExit();

            //create the p12 certificate
            var exportArguments = "pkcs12 -export -in \"" + pemPath + "\" -inkey \"" + pemPath + "\" -out \"" + p12Path +
                                  "\" -name \"" + name + "\"";
            startInfo =
                new ProcessStartInfo(openSslPath,
                                     exportArguments + " -passout pass:\"YOUR_P12_PASSWORD\"")
                    {WindowStyle = ProcessWindowStyle.Hidden};
            certProcess = Process.Start(startInfo);
            // The log line masks the export password, while the first command is logged in full
            // because it carries none.
            LogHelper.LogMessage(startInfo.FileName + " " + exportArguments + " -passout pass:****");
            certProcess.WaitForExit();
        }

        /// <summary>
        /// Removes every double quote so values can sit inside the quotes added to the command
        /// lines; null becomes an empty string.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? "" : value.Replace("\"", "");
        }
    }
}
