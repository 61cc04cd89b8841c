// Stand-in for the vendor's common library (Zalnonor.Common): answer of the update check.
using System;

namespace Zalnonor.Common.Objects
{
    /// <summary>The newest version offered and the address of its notes.</summary>
    public class AppUpdate
    {
        public AppUpdate(Version newVersion, string infoUrl)
        {
            this.NewVersion = newVersion;
            this.InfoUrl = infoUrl;
        }

        public Version NewVersion { get; private set; }

        public string InfoUrl { get; private set; }
    }
}
