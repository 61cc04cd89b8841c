/*
 * Declares P/Invoke bindings to the CNG key storage functions in ncrypt.dll, plus safe handle
 * types that free their native objects through NCryptFreeObject. The signatures set the call
 * order: OpenStorageProvider yields a provider handle, ImportKey uses it to yield a key handle,
 * and Encrypt runs on that key. Each native call returns a status code that callers pass to
 * ThrowIfFailed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class CngInterop {
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr handle);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);
    /// <summary>
    /// Zero is the only success status; any other code becomes an InvalidOperationException whose
    /// message is the code in decimal.
    /// </summary>
    public static void ThrowIfFailed(uint status) {
        if (status != 0u) {
            throw new InvalidOperationException(status.ToString());
        }
    }
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeProviderHandle() : base(true) {
        }

        /// <summary>
        /// Only IntPtr.Zero counts as invalid, so unlike the base class a handle of -1 is still
        /// passed to FreeObject on release.
        /// </summary>
        public override bool IsInvalid {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Release counts as successful only when NCryptFreeObject returns a zero status.
        /// </summary>
        protected override bool ReleaseHandle() {
            return FreeObject(handle) == 0u;
        }
    }
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeKeyHandle() : base(true) {
        }

        public override bool IsInvalid {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle() {
            return FreeObject(handle) == 0u;
        }
    }
    /// <summary>
    /// Six 32-bit fields in declaration order, which is the default sequential layout for structs,
    /// giving a 24-byte header.
    /// </summary>
    public struct CngKeyHeader {
        public uint Version;
        public int Magic;
        public int Length;
        public int Flags;
        public int Reserved;
        public int Size;
    }
}
