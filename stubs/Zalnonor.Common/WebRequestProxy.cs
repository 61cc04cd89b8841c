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

        /// <summary>
        /// An absolute http(s) address asked once before the first request, to know whether the web is
        /// reachable; requests fail at once while it is not. Anything else disables the check.
        /// </summary>
        public static string TestUrl { get; set; }

        /// <summary>Forgets the result of the last connection check, so the next request asks again.</summary>
        public static void ResetValidateConnection()
        {
            connectionValid = null;
        }

        private static bool ValidateConnection()
        {
            Uri testUri;
            if (!Uri.TryCreate(TestUrl, UriKind.Absolute, out testUri) || (testUri.Scheme != Uri.UriSchemeHttp && testUri.Scheme != Uri.UriSchemeHttps))
            {
                return true;
            }
            if (connectionValid == null)
            {
                try
                {
                    using (Create(testUri).GetResponse())
                    {
                        connectionValid = true;
                    }
                }
                catch (WebException)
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

        /// <summary>
        /// An HTTP request for the address that goes through the proxy; a failed connection check
        /// throws a <see cref="WebException"/> instead.
        /// </summary>
        public static HttpWebRequest CreateRequest(Uri uri)
        {
            if (!ValidateConnection())
            {
                throw new WebException(TestUrl, WebExceptionStatus.ConnectFailure);
            }
            return Create(uri);
        }

        private static HttpWebRequest Create(Uri uri)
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
