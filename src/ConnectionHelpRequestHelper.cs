/*
 * Builds a connection-help URL from the app name, this machine's IPv4 adapters and addresses, and
 * the advertised port.
 */
namespace DrateRia
{
    public static class ConnectionHelpRequestHelper
    {

        /// <summary>
        /// Build our connection help string
        /// </summary>
        /// <param name="appName">name of the advertised application</param>
        /// <param name="port">port application is advertised on</param>
        /// <returns>The help URL</returns>
        public static string ConnectionHelpString(string appName,int port)
        {
            //Build the unique connection help string - everything after the &
            string helperMessage = "http://www.vendor-site.example/" + appName + "-test";

            // Adds the ?interfaces=...&ips=... query, so the app and port parameters below
            // continue it with &.
            helperMessage += LocalConfigurationHelper.LocalIPsAndNetworks;

            helperMessage += "&app=";
            helperMessage += appName;
            helperMessage += "&port=";
            helperMessage += port.ToString();
            return helperMessage;
        }

    }
}
