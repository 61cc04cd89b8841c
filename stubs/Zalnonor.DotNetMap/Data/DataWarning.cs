// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): data warning (its event data is with the providers).
using System;

namespace Zalnonor.DotNetMap.Data
{
    /// <summary>A problem met while reading or writing data that doesn't stop the work.</summary>
    public class DataWarningException : Exception
    {
        public DataWarningException(string message) : base(message)
        {
        }

        public DataWarningException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
