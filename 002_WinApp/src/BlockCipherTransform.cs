/*
 * Wraps a cipher transformer that is created lazily and shared across threads. The first Transform
 * call builds the inner transformer under a lock, and later calls reuse it. The constructor
 * computes both sizes once from the source's common length, and the encrypting flag picks the
 * rounding formula for each. A holder flagged stale is replaced by a fresh session on its first
 * failure, and the call is then retried once. A holder created as not stale lets its exceptions
 * propagate.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

sealed class BlockCipherTransform : ITransformer, IDisposable
{
    readonly BitSource source;
    readonly bool encrypting;
    readonly bool extendedMode;
    readonly int byteSize;
    readonly int bitSize;
    TransformHolder holder;
    bool preLoaded;
    readonly object lockObject = new object();

    public BlockCipherTransform(bool encrypting, BitSource source, bool extendedMode = false)
    {
        this.encrypting = encrypting;
        this.source = source;
        this.extendedMode = extendedMode;
        this.extendedMode = true;
        // Both sizes come from the same length. For 2048, encrypting gives byteSize 255 and
        // bitSize 256, and decrypting gives 256 and 255.
        var length = source.GetCommonLength().GetLength();
        byteSize = GetByteLength(length, encrypting);
        bitSize = GetBitLength(length, encrypting);
    }

    public bool IsEncrypting()
    {
        return encrypting;
    }

    public int Transform()
    {
        return byteSize;
    }

    public int Capacity()
    {
        return bitSize;
    }

    private static int GetByteLength(int bitLength, bool encrypting)
    {
        // Decrypting rounds up to whole bytes (2047 gives 256). Encrypting floors (length - 1) / 8
        // (2048 gives 255).
        if (!encrypting)
            return (bitLength + 7) / 8;
        return (bitLength - 1) / 8;
    }

    private static int GetBitLength(int byteLength, bool encrypting)
    {
        if (!encrypting)
            return (byteLength - 1) / 8;
        return (byteLength + 7) / 8;
    }

    public int Transform(byte[] data, int offset, int count, byte[] mask, int maskOffset, RandomNumberGenerator random)
    {
        Preload();
        // The holder is read once into a local so that the stale test in the filter refers to the
        // transformer that actually failed, even if another thread swaps holder.
        var current = holder;
        try
        {
            return current.transform.Transform(data, offset, count, mask, maskOffset, random);
        }
        catch when (current.isStale)
        {
            Reset();
            current = holder;
            return current.transform.Transform(data, offset, count, mask, maskOffset, random);
        }
    }

    private void Reset()
    {
        var lockTaken = false;
        try
        {
            Monitor.Enter(lockObject, ref lockTaken);
            var local = holder;
            // Re-checked under the lock: when several threads fail together, the first one
            // rebuilds and the rest return to read the new holder.
            if (!local.isStale)
                return;
            // Errors while disposing the old transformer are swallowed so they cannot block its
            // replacement.
            try
            {
                if (local.transform is IDisposable disposable)
                    disposable.Dispose();
            }
            catch
            {
            }
            var value = CreateTransform(encrypting, source);
            if (value == null)
                throw new InvalidOperationException();
            holder = new TransformHolder { isStale = false, transform = value };
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(lockObject);
        }
    }

    private void Preload()
    {
        // The unlocked test skips the lock once loading is done, and the locked test stops a
        // second thread from building again.
        if (preLoaded)
            return;
        var lockTaken = false;
        try
        {
            Monitor.Enter(lockObject, ref lockTaken);
            if (preLoaded)
                return;
            ITransformer value;
            if (!extendedMode && (value = CreateCachedTransform(encrypting, source)) != null)
            {
                holder = new TransformHolder { isStale = true, transform = value };
            }
            else
            {
                value = CreateTransform(encrypting, source);
                if (value == null)
                    throw new InvalidOperationException();
                holder = new TransformHolder { isStale = false, transform = value };
            }
            preLoaded = true;
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(lockObject);
        }
    }

    protected ITransformer CreateTransform(bool encrypting, BitSource source)
    {
        return new BlockCipherSession(encrypting, source);
    }

    protected ITransformer CreateCachedTransform(bool encrypting, BitSource source)
    {
        return BlockCipher.Create(encrypting, source);
    }

    /// <summary>
    /// Clears holder only when the inner transformer is disposable. Otherwise the holder is left in
    /// place.
    /// </summary>
    public void Dispose()
    {
        IDisposable disposable = holder?.transform as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
            holder = null;
        }
    }

    /// <summary>
    /// Pairs a transformer with whether it may be discarded and rebuilt after a failure. Reset
    /// always installs a non-stale holder.
    /// </summary>
    private sealed class TransformHolder
    {
        public bool isStale;
        public ITransformer transform;
    }
}
