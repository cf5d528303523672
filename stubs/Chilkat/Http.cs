// Part of the stand-in for the Chilkat .NET library: HTTP requests (Http), handed on to System.Net.WebClient.
using System;
using System.Net;
using System.Text;

namespace Chilkat
{
    public class Http : Component
    {
        /// <summary>
        /// Downloads the text at url into sb, replacing its contents.
        /// </summary>
        public bool QuickGetSb(string url, StringBuilder sb)
        {
            if (!Check()) return false;
            try
            {
                using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    sb.Text = client.DownloadString(url);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("GET " + url + " failed: " + ex.Message);
            }
        }
    }
}
