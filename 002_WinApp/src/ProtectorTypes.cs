/*
 * Small value types and an RSA block transform built on the CNG "RSA" storage provider. Handle
 * wraps an int; Number wraps an int plus a flag byte that equality and hashing ignore.
 * SeekableStream lays down a stream-style contract for subclasses. BlockCipher derives every size
 * from one key value, imports the key as a PRIVATEKEYBLOB whose bytes BuildHeader lays out, and
 * Transform encrypts one block per call through buffers it reuses. Create builds instances and
 * returns null, for the rest of the process, once a platform check or key import has failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

internal struct Handle
{
    public readonly int Value;

    public Handle(int e)
    {
        this.Value = e;
    }
}

internal struct Number
{
    int number;
    /// <summary>
    /// Stored with the number but left out of Equals, == and GetHashCode, so two values that differ
    /// only in flags compare equal and hash alike.
    /// </summary>
    readonly byte flags;

    public Number(int size, byte extraPaddingSize) : this()
    {
        this.SetNumber(size);
        this.flags = extraPaddingSize;
    }

    public int GetNumber()
    {
        return this.number;
    }

    public void SetNumber(int size)
    {
        this.number = size;
    }

    public byte GetFlags()
    {
        return this.flags;
    }

    public override bool Equals(object obj)
    {
        // Any object that is not a Number, null included, compares unequal.
        if (obj is Number)
        {
            var e = (Number)obj;
            return this.EqualsNumber(e);
        }

        return false;
    }

    public bool EqualsNumber(Number other)
    {
        return other.GetNumber() == this.GetNumber();
    }

    public static bool operator ==(Number left, Number right)
    {
        var e = right;
        return left.EqualsNumber(e);
    }

    public static bool operator !=(Number left, Number right)
    {
        return !(left == right);
    }

    public override int GetHashCode()
    {
        return this.GetNumber().GetHashCode();
    }

    public override string ToString()
    {
        return this.GetNumber().ToString();
    }
}

internal abstract partial class SeekableStream : IDisposable
{
    public abstract bool CanRead();

    public abstract bool CanWrite();

    public abstract bool CanSeek();
    public abstract long Length();

    public abstract long Position();

    public abstract void SetPosition(long value);

    public abstract void Flush2();

    public abstract long Seek2(long offset, int origin);

    public abstract void SetLength(long len);

    public abstract int Read2(byte[] buf, int offset, int count);

    public abstract void Write2(byte[] buf, int offset, int count);

    public void Dispose()
    {
        this.__nac9e0aa8459386bbd1522c1f();
    }
}

internal sealed partial class BlockCipher : ITransformer, IDisposable
{
    // Fields
    protected CngInterop.SafeProviderHandle KeyHandle;
    protected CngInterop.SafeKeyHandle ContextHandle;
    protected int blockSize;
    int inputSize;
    int outputSize;
    byte[] inputBuffer;
    byte[] outputBuffer;
    bool buffersAllocated;

    // Methods
    protected BlockCipher(bool padding, BitSource key)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        // Every size below comes from this one value. blockSize is the value divided by eight,
        // rounded up: 2048 gives 256. With padding, the input size is 255 and the output size 256;
        // without padding the two swap.
        var len = key.adp().dnd();
        this.blockSize = ComputeBlockSize(len);

        this.SetInputSize(ComputeInputSize(len, padding));
        this.SetOutputSize(ComputeOutputSize(len, padding));

        // The provider is opened first because ImportKey needs its handle. The imported key's
        // handle lands in ContextHandle, which is the one Transform encrypts with.
        CngInterop.ThrowIfFailed(CngInterop.OpenStorageProvider(out this.KeyHandle, "RSA", 0));

        var blob = this.GetKeyBlob(key, out var type);
        CngInterop.ThrowIfFailed(CngInterop.ImportKey(this.KeyHandle, IntPtr.Zero, type, IntPtr.Zero, out this.ContextHandle, blob, blob.Length, 0x40));
    }

    /// <summary>
    /// Shared by every instance and never set back to true, so after one failed platform check or
    /// key import, Create keeps returning null.
    /// </summary>
    static bool isSupported = true;
    public static BlockCipher Create(bool padding, BitSource key)
    {
        // If the correct key is not available, then just skip testing
        if (!isSupported)
            return null;

        // Check capi
        if (!PlatformInfo.IsSessionSupported())
        {
            isSupported = false;
            return null;
        }

        BlockCipher ret = null;
        try
        {
            var temp = new BlockCipher(padding, key);
            ret = temp;
        }
        catch
        {
            if (ret != null)
                ret.Dispose();
            isSupported = false;
            return null;
        }
        return ret;
    }

    public int Transform(byte[] source, int sourceOffset, int sourceCount, byte[] destination, int destinationOffset, RandomNumberGenerator rng)
    {
        // The same two blockSize buffers serve every call and are overwritten each time.
        this.EnsureBuffers();

        byte[] sourceBuffer = this.inputBuffer;
        // The input is right-aligned in the block with zeros in front. For example, blockSize 256
        // and sourceCount 200 clear bytes 0 to 55 and copy the data to 56 to 255. A sourceCount
        // above blockSize makes this offset negative, and BlockCopy then throws.
        int length = sourceBuffer.Length - sourceCount;
        if (length > 0)
        {
            Array.Clear(sourceBuffer, 0, length);
        }
        Buffer.BlockCopy(source, sourceOffset, sourceBuffer, length, sourceCount);

        int n = 0;
        CngInterop.ThrowIfFailed(CngInterop.Encrypt(this.ContextHandle, sourceBuffer, sourceBuffer.Length, IntPtr.Zero, this.outputBuffer, this.blockSize, out n, 0x1));

        // Only the last Capacity() bytes of the n written are kept. For example, n of 256 and an
        // output size of 255 skip the first byte.
        int outLen = this.Capacity();
        int offset = n - outLen;
        Buffer.BlockCopy(this.outputBuffer, offset, destination, destinationOffset, outLen);

        return outLen;
    }

    protected byte[] GetKeyBlob(BitSource key, out string capiType)
    {
        capiType = "PRIVATEKEYBLOB";

        return BuildHeader(key);
    }

    protected static byte[] BuildHeader(BitSource key)
    {
        int headerSize = Marshal.SizeOf(typeof(CngInterop.CngKeyHeader));
        // The blob is the header followed by the bytes of key.adq() and then those of key.adp(),
        // sized by their dng() values. Each dnc call returns the count it wrote, and that count
        // moves the offset on to the next part.
        byte[] blob = new byte[headerSize + key.adq().dng() + key.adp().dng()];

        var header = default(CngInterop.CngKeyHeader);
        header.Version = 0x31415352;
        header.btn = key.adp().dnd();
        header.Length = key.adq().dng();
        header.Flags = key.adp().dng();
        bwn(header, blob, 0);

        int offset = headerSize;
        offset += key.adq().dnc(blob, offset);
        offset += key.adp().dnc(blob, offset);

        return blob;
    }

    // Properties
    public int Transform()
    {
        return this.inputSize;
    }

    void SetInputSize(int value)
    {
        this.inputSize = value;
    }

    public int Capacity()
    {
        return this.outputSize;
    }

    void SetOutputSize(int value)
    {
        this.outputSize = value;
    }

    static int ComputeInputSize(int inputLen, bool padding)
    {
        if (padding)
        {
            return ((inputLen - 1) / 8);
        }
        return ((inputLen + 7) / 8);
    }

    static int ComputeOutputSize(int inputLen, bool padding)
    {
        if (padding)
        {
            return ((inputLen + 7) / 8);
        }
        return ((inputLen - 1) / 8);
    }

    static int ComputeBlockSize(int cspLen)
    {
        return ((cspLen + 7) / 8);
    }

    void EnsureBuffers()
    {
        if (!this.buffersAllocated)
        {
            this.inputBuffer = new byte[this.blockSize];
            this.outputBuffer = new byte[this.blockSize];
            this.buffersAllocated = true;
        }
    }

    public void Dispose()
    {
        // Each handle is set to null after disposal, so a second Dispose call does nothing.
        if (this.KeyHandle != null)
        {
            this.KeyHandle.Dispose();
            this.KeyHandle = null;
        }

        if (this.ContextHandle != null)
        {
            this.ContextHandle.Dispose();
            this.ContextHandle = null;
        }
    }
}
