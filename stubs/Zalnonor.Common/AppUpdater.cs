// Stand-in for the vendor's common library (Zalnonor.Common): update check.
using System;
using System.IO;
using Zalnonor.Common.Objects;

namespace Zalnonor.Common
{
    public static class AppUpdater
    {
        /// <summary>
        /// Asks the update address, through <see cref="WebRequestProxy"/>, for the newest version,
        /// passing the language as the query parameter "lang". The answer is plain text: the
        /// version on its first line and the address of its notes on the second (may be absent).
        /// </summary>
        public static AppUpdate GetVersion(Uri updateUrl, string language)
        {
            UriBuilder builder = new UriBuilder(updateUrl);
            string query = "lang=" + Uri.EscapeDataString(language ?? string.Empty);
            builder.Query = builder.Query.Length > 1 ? builder.Query.Substring(1) + "&" + query : query;
            using (StringReader reader = new StringReader(WebRequestProxy.DownloadString(builder.Uri)))
            {
                Version version = new Version(reader.ReadLine().Trim());
                string infoUrl = reader.ReadLine();
                return new AppUpdate(version, infoUrl == null || infoUrl.Trim().Length == 0 ? null : infoUrl.Trim());
            }
        }
    }
}
