/*
 * Builds a form-encoded POST. Add collects key=value pairs, and GetResponse joins them with &,
 * writes them as the request body and returns the response body as text.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Web;

namespace DrateRia
{
    public class WebPostRequest
    {
        private readonly WebRequest _theRequest;
        private HttpWebResponse _theResponse;
        private readonly ArrayList _theQueryData;

        public WebPostRequest(string url)
        {
            _theRequest = WebRequest.Create(url);
            _theRequest.Method = "POST";
            _theQueryData = new ArrayList();
        }

        public void Add(string key, string value)
        {
            // Only the value is URL-encoded, so Add("q", "a b&c") stores q=a+b%26c; keys go in
            // unchanged.
            _theQueryData.Add(String.Format("{0}={1}", key, HttpUtility.UrlEncode(value)));
        }

        public string GetResponse()
        {
            _theRequest.ContentType = "application/x-www-form-urlencoded";

            // With no Add calls the body is empty and ContentLength is 0.
            string strPostData = String.Join("&", (string[])_theQueryData.ToArray(typeof(string)));

            _theRequest.ContentLength = strPostData.Length;
            StreamWriter writer = new StreamWriter(_theRequest.GetRequestStream());
            writer.Write(strPostData);
            writer.Close();

            _theResponse = (HttpWebResponse)_theRequest.GetResponse();
            if (_theResponse != null)
            {
                StreamReader sr = new StreamReader(_theResponse.GetResponseStream());
                return sr.ReadToEnd();
            }
            return "";
        }
    }
}
