/*
 * Stand-in for GaDotNet, which NuGet does not serve. RequestFactory builds the address of an
 * analytics page-view request, and GoogleTracking sends it as an HTTP GET. The address starts with
 * the environment variable GADOTNET_TRACKING_URL, or http://localhost:8123/__utm.gif when it is
 * not set. Sending failures are swallowed, so tracking never stops the caller.
 */
using System;
using System.Net;
using GaDotNet.Common.Data;

namespace GaDotNet.Common.Data
{
    public class GooglePageView
    {
        public readonly string PageTitle;
        public readonly string DomainName;
        public readonly string Url;

        public GooglePageView(string pageTitle, string domainName, string url)
        {
            PageTitle = pageTitle;
            DomainName = domainName;
            Url = url;
        }
    }

    public class TrackingRequest
    {
        public readonly string RequestUrl;

        public TrackingRequest(string requestUrl)
        {
            RequestUrl = requestUrl;
        }
    }
}

namespace GaDotNet.Common.Helpers
{
    public class RequestFactory
    {
        /// <summary>
        /// The page, its title, the domain and the account go in the query, each escaped; null
        /// counts as empty.
        /// </summary>
        public TrackingRequest BuildRequest(GooglePageView pageView, string accountCode)
        {
            var address = Environment.GetEnvironmentVariable("GADOTNET_TRACKING_URL") ?? "http://localhost:8123/__utm.gif";
            return new TrackingRequest(address + "?utmp=" + Escape(pageView.Url) + "&utmdt=" + Escape(pageView.PageTitle) +
                                       "&utmhn=" + Escape(pageView.DomainName) + "&utmac=" + Escape(accountCode));
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }
    }
}

namespace GaDotNet.Common
{
    public static class GoogleTracking
    {
        public static void FireTrackingEvent(TrackingRequest request)
        {
            try
            {
                WebRequest.Create(request.RequestUrl).GetResponse().Close();
            }
            catch (Exception)
            {
                // An unreachable or failing server is ignored.
            }
        }
    }
}
