// Stand-in for the vendor's common library (Zalnonor.Common): exception types.
using System;

namespace Zalnonor.Common
{
    /// <summary>
    /// An application error with the place it happened and a message.
    /// </summary>
    [Serializable]
    public class AppException : Exception
    {
        public AppException(string source, string message)
            : base(message)
        {
            this.Source = source;
        }

        public AppException(string source, Exception innerException)
            : base(innerException == null ? source : innerException.Message, innerException)
        {
            this.Source = source;
        }
    }

    /// <summary>
    /// A licence refusal with the details the licence dialogs show.
    /// </summary>
    [Serializable]
    public class LicenseException : Exception
    {
        public LicenseException(string message)
            : this(message, int.MinValue, false, null)
        {
        }

        public LicenseException(string message, int trialVersionRemainingDays, bool computerIdInvalid, string activationKey)
            : base(message)
        {
            this.TrialVersionRemainingDays = trialVersionRemainingDays;
            this.ComputerIdInvalid = computerIdInvalid;
            this.ActivationKey = activationKey;
        }

        /// <summary>Days left of a trial; int.MinValue when the licence is no trial.</summary>
        public int TrialVersionRemainingDays { get; private set; }

        public bool ComputerIdInvalid { get; private set; }

        public string ActivationKey { get; private set; }
    }

    /// <summary>
    /// A key that a lookup did not find.
    /// </summary>
    [Serializable]
    public class KeyNotFoundException : System.Collections.Generic.KeyNotFoundException
    {
        public KeyNotFoundException()
        {
        }

        public KeyNotFoundException(string message)
            : base(message)
        {
        }
    }
}
