/*
 * Opens a web address in the user's browser, with two fallbacks.
 */
using System;
using System.Diagnostics;

namespace DrateRia
{
    public static class BrowserHelper
    {

        #region Browser integration
        /// <summary>
        /// Tries the default handler for the URL, then Internet Explorer, and if both throw shows a
        /// dialog containing the URL so it can be opened by hand.
        /// </summary>
        public static void OpenURL(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
                try
                {
                    Process.Start("iexplore.exe", url);
                }
                catch (Exception)
                {
                    MetroMessageBoxDispatcher.Instance.Show("There was a problem opening your web browser. Please open this url manually: " + url, "Connection help", MessageBoxMetro.MessageBoxType.OK, null);
                }
                
            }
        }
        #endregion
    }
}
