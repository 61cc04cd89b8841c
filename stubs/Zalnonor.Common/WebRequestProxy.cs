// Stand-in for the vendor's common library (Zalnonor.Common): proxy settings and web requests of the program.
using System;
using System.IO;
using System.Net;

namespace Zalnonor.Common
{
    /// <summary>
    /// Holds the proxy settings of the program and makes its web requests through them. With no
    /// proxy host the requests go direct.
    /// </summary>
    public static class WebRequestProxy
    {
        private static bool? connectionValid;

        public static string ProxyHost { get; set; }

        public static int ProxyPort { get; set; }

        public static string ProxyUser { get; set; }

        public static string ProxyPassword { get; set; }

        public static string ProxyDomain { get; set; }

        public static bool ProxyWindowsAuthentication { get; set; }

        /// <summary>The address that <see cref="ValidateConnection"/> asks to know whether the web is reachable.</summary>
        public static string TestUrl { get; set; }

        /// <summary>Forgets the result of the last connection check, so the next one asks again.</summary>
        public static void ResetValidateConnection()
        {
            connectionValid = null;
        }

        /// <summary>
        /// Whether <see cref="TestUrl"/> answers through the proxy; asked once until reset.
        /// </summary>
        public static bool ValidateConnection()
        {
            if (connectionValid == null)
            {
                try
                {
                    using (WebResponse response = CreateRequest(new Uri(TestUrl)).GetResponse())
                    {
                        connectionValid = true;
                    }
                }
                catch (Exception e) when (e is WebException || e is UriFormatException || e is ArgumentNullException || e is NotSupportedException)
                {
                    connectionValid = false;
                }
            }
            return connectionValid.Value;
        }

        /// <summary>The proxy built from the settings, or null when no host is set.</summary>
        public static IWebProxy GetProxy()
        {
            if (string.IsNullOrEmpty(ProxyHost))
            {
                return null;
            }
            WebProxy proxy = ProxyPort > 0 ? new WebProxy(ProxyHost, ProxyPort) : new WebProxy(ProxyHost);
            if (ProxyWindowsAuthentication)
            {
                proxy.UseDefaultCredentials = true;
            }
            else if (!string.IsNullOrEmpty(ProxyUser))
            {
                proxy.Credentials = string.IsNullOrEmpty(ProxyDomain)
                    ? new NetworkCredential(ProxyUser, ProxyPassword)
                    : new NetworkCredential(ProxyUser, ProxyPassword, ProxyDomain);
            }
            return proxy;
        }

        /// <summary>An HTTP request for the address that goes through the proxy.</summary>
        public static HttpWebRequest CreateRequest(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Proxy = GetProxy();
            return request;
        }

        /// <summary>The body of the answer to a GET of the address.</summary>
        public static byte[] DownloadData(Uri uri)
        {
            using (WebResponse response = CreateRequest(uri).GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>The text of the answer to a GET of the address.</summary>
        public static string DownloadString(Uri uri)
        {
            using (WebResponse response = CreateRequest(uri).GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
