/*
 * Runs a local multicast DNS responder as a child process and publishes or searches for one
 * service type through ZeroconfService. Advertise kills any responder this class started, launches
 * a new one, waits a second and then publishes a service whose TXT record comes from the caller's
 * table. Browse starts a search whose found-callback only sets BrowseSuccess. If the search
 * throws, Browse kills the responder and calls ServiceHelper.Start with "Bonjour", or launches the
 * saved responder path again. The static MDNSProcess and the saved path are shared by every call,
 * and StopBrowse works only after Browse.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using ZeroconfService;

namespace DrateRia
{
    public sealed class BonjourService:IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Each Browse resets this to false, and the first found-service callback sets it true, so
        /// callers poll it to learn whether anything answered.
        /// </summary>
        public bool BrowseSuccess = false;
        private NetService _publishService;
        private NetServiceBrowser _browseService;

        private static BonjourService _instance; //singleton
        /// <summary>
        /// Holds the responder launched by StartMdns and is null when none was started.
        /// </summary>
        public static Process MDNSProcess;
        private static string _mdnsResponderPath;

        #endregion

        #region Instantiation and access

        private BonjourService()
        {
        }

        public static BonjourService Instance
        {
            get { return _instance ?? (_instance = new BonjourService()); }
        }

        #endregion

        #region Advertise and Browse

        public void Deadvertise()
        {
            if (_publishService != null)
                _publishService.Stop();
            KillMdns();
        }

        private static void KillMdns()
        {
            if (MDNSProcess == null) return;
            try
            {
                LogHelper.LogMessage("Killing MDNS process...");
                MDNSProcess.Kill();
                LogHelper.LogMessage("...success");
            }
            catch (Exception e)
            {
                LogHelper.LogMessage("...failed with exception: " + e.Message);
            }
            // Cleared even after a failed kill, so a later call does not try to kill the same
            // process again.
            MDNSProcess = null;
        }

        /// <summary>
        /// Launches the responder with the -server argument, without a window or shell; any
        /// exception from Process.Start reaches the caller.
        /// </summary>
        public void StartMdns(string mdnsResponderPath)
        {
            var mDNSStartInfo = new ProcessStartInfo(mdnsResponderPath)
                                 {
                                     CreateNoWindow = true
                                 };

            mDNSStartInfo.UseShellExecute = false;
            mDNSStartInfo.Arguments = "-server ";
            MDNSProcess = Process.Start(mDNSStartInfo);
        }

        public void Advertise(int port, string mdnsResponderPath, string type, Hashtable dict)
        {
            _mdnsResponderPath = mdnsResponderPath;
            KillMdns();
            try
            {
                StartMdns(mdnsResponderPath);
            }
            catch(Exception)
            {
                // A failed start is tried once more with the same path, and a second failure
                // propagates to the caller.
                StartMdns(mdnsResponderPath);
            }
            
            // Gives the new responder a second to come up before Publish talks to it.
            Thread.Sleep(1000);

            //register the service to advertise
            _publishService = new NetService("", type, null, port);
            _publishService.setTXTRecordData(NetService.DataFromTXTRecordDictionary(dict));
            // Callbacks from the publisher may then arrive on threads other than the caller's.
            _publishService.AllowMultithreadedCallbacks = true;
            _publishService.Publish();
        }

        public void Browse(string type, string mdnsResponderPath)
        {
            _mdnsResponderPath = mdnsResponderPath;
            BrowseSuccess = false;
            if (_browseService != null)
                StopBrowse();

            _browseService = new NetServiceBrowser {AllowMultithreadedCallbacks = true};
            _browseService.DidFindService += BrowserDidFindService;
            try
            {
                _browseService.SearchForService(type, "");
            }
            catch
            {
                // A failed search drops the responder this class started, then launches the saved
                // responder path when ServiceHelper.Start returns false or throws; the search
                // itself is not repeated here.
                KillMdns();

                try
                {
                    if(!ServiceHelper.Start("Bonjour"))
                        StartMdns(_mdnsResponderPath);                    
                }
                catch (Exception)
                {
                    StartMdns(_mdnsResponderPath);
                }
            }
        }

        public void StopBrowse()
        {
            // Must follow Browse: _browseService is null before the first Browse and after each
            // StopBrowse.
            _browseService.Stop();
            _browseService.DidFindService -= new NetServiceBrowser.ServiceFound(BrowserDidFindService);
            _browseService = null;
        }

        private void BrowserDidFindService(NetServiceBrowser browser, NetService service,bool moreComing)
        {
            BrowseSuccess = true;
        }

        public void Dispose()
        {

            if (_publishService != null)
            {
                _publishService.Dispose();
            }

        }
        #endregion
    }
}
