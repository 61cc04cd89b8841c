using System;
using System.Security.Cryptography;

/// <summary>
/// This derives key bytes with Rfc2898DeriveBytes and switches to ManagedDeriveBytes with the same
/// password, salt and iteration count when the framework class throws.
/// </summary>
internal sealed class FallbackDeriveBytes : DeriveBytes
{
    /// <summary>
    /// This flag is static and volatile, so one failure anywhere switches every later instance
    /// straight to the managed path.
    /// </summary>
    private static volatile bool UseDefaultPBKDF2;
    private System.Security.Cryptography.DeriveBytes m_defaultPBKDF;
    private readonly byte[] m_password;
    private readonly byte[] m_saltData;
    private readonly int m_IteradationsCount;

    public FallbackDeriveBytes(byte[] password, byte[] saltData, int iteradationsCount)
    {
        this.m_password = password;
        this.m_saltData = saltData;
        this.m_IteradationsCount = iteradationsCount;
        if (!UseDefaultPBKDF2)
        {
            try
            {
                this.m_defaultPBKDF = new System.Security.Cryptography.Rfc2898DeriveBytes(password, saltData, iteradationsCount);
            }
            catch
            {
                // Any exception is treated as "framework PBKDF2 unusable", and the managed
                // implementation is created below.
                UseDefaultPBKDF2 = true;
            }
        }
        if (this.m_defaultPBKDF == null)
        {
            this.m_defaultPBKDF = new ManagedDeriveBytes(password, saltData, iteradationsCount);
        }
    }

    /// <summary>
    /// Returns cb bytes of pseudo-random key for this object.
    /// </summary>
    /// <param name="cb">The size in bytes of the derived key.</param>
    /// <returns>The Pseudo-random key.</returns>
    public override byte[] GetBytes(int cb)
    {
        byte[] result = null;
        if (!UseDefaultPBKDF2)
        {
            try
            {
                byte[] myResult = this.m_defaultPBKDF.GetBytes(cb);
                result = myResult;
            }
            catch
            {
                // The failure is remembered for the whole process, so later calls skip the
                // framework attempt.
                UseDefaultPBKDF2 = true;
            }
        }
        if (result == null)
        {
            // The managed instance is built from the stored inputs only when the framework one
            // failed, and later calls go on with it, so they continue its stream.
            if (!(this.m_defaultPBKDF is ManagedDeriveBytes))
            {
                this.m_defaultPBKDF = new ManagedDeriveBytes(this.m_password, this.m_saltData, this.m_IteradationsCount);
            }
            result = this.m_defaultPBKDF.GetBytes(cb);
        }
        return result;
    }

    /// <summary>
    /// Resets the object to its initial state.
    /// </summary>
    public override void Reset()
    {
        // Resetting is not offered. Use a new instance to restart derivation.
        throw new NotSupportedException();
    }
}
