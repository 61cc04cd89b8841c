using System;
using System.Security.Cryptography;

/// <summary>
/// Manages a set of symmetric algorithms applied in sequence. The key size is the sum of the key sizes of the given algorithms.
/// Supports only ECB with no padding.
/// </summary>
internal sealed partial class CascadeCipher :
    SymmetricAlgorithm
{
    private readonly SymmetricAlgorithm[] _algorithms;
    private readonly int _firstBlockSize;

    /// <summary>
    /// Initializes a new instance of the <see cref="CascadeCipher"/> class.
    /// All algorithms are executed in ECB mode with no padding.
    /// </summary>
    /// <param name="algorithms">The algorithms to apply in sequence.</param>
    public CascadeCipher(params SymmetricAlgorithm[] algorithms)
    {
        // The caller's array is copied before sorting, so its order is left unchanged.
        algorithms = (SymmetricAlgorithm[])algorithms.Clone();
        // Sorted by block size, smallest first; the last algorithm then has the largest block,
        // which becomes the cascade's block size.
        Array.Sort(algorithms, (left, right) => left.BlockSize.CompareTo(right.BlockSize));
        this._algorithms = algorithms;
        var num = 0;
        foreach (var symmetricAlgorithm in algorithms)
        {
            // The cascade key is all the algorithms' keys put end to end; for example two 128-bit
            // keys and one 256-bit key give 512 bits, a 64-byte key.
            num += symmetricAlgorithm.KeySize;
            symmetricAlgorithm.Mode = CipherMode.ECB;
            symmetricAlgorithm.Padding = PaddingMode.None;
        }

        this.BlockSizeValue = algorithms[algorithms.Length - 1].BlockSize;
        // Only the one block size and the one key size are legal, so the base class rejects any
        // other value.
        this.LegalBlockSizesValue = new KeySizes[1]
        {
            new KeySizes(this.BlockSizeValue, this.BlockSizeValue, 0)
        };
        this.KeySizeValue = num;
        this.LegalKeySizesValue = new KeySizes[1]
        {
            new KeySizes(num, num, 0)
        };
        _firstBlockSize = algorithms[0].BlockSize;
        this.Mode = CipherMode.ECB;
        Padding = PaddingMode.None;
    }

    /// <returns>
    /// The block size, in bits, of the first algorithm.
    /// </returns>
    public int GetFirstBlockSize()
    {
        return _firstBlockSize;
    }

    /// <summary>
    /// Gets or sets the initialization vector.
    /// </summary>
    public override byte[] IV
    {
        get
        {
            return base.IV;
        }
        set
        {
            // The value is copied so later changes to the caller's array do not alter the stored
            // IV.
            this.IVValue = (byte[])value.Clone();
        }
    }

    /// <returns>
    /// A symmetric decryptor object.
    /// </returns>
    /// <param name="key">The secret key to use for the symmetric algorithm.</param>
    /// <param name="iv">The initialization vector to use for the symmetric algorithm.</param>
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        var ret = this.CreateTransform(key, iv, false);
        return ret;
    }

    /// <returns>
    /// A symmetric encryptor object.
    /// </returns>
    /// <param name="key">The secret key to use for the symmetric algorithm.</param>
    /// <param name="iv">The initialization vector to use for the symmetric algorithm.</param>
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        var ret = this.CreateTransform(key, iv, true);
        return ret;
    }

    private ICryptoTransform CreateTransform(byte[] rgbKey, byte[] rgbIV, bool encrypting)
    {
        // The key must be exactly KeySize bits long; for a 512-bit cascade that means 64 bytes.
        if (rgbKey.Length * 8 != this.KeySize)
        {
            throw new ArgumentException(StringTable.ctw(-2106703168), StringTable.ctw(-2106703128));
        }

        // The IV length is checked against the smallest block size, the first algorithm's, not the
        // cascade's block size.
        if (rgbIV.Length * 8 != this.GetFirstBlockSize())
        {
            throw new ArgumentException(StringTable.ctw(-2106700515), StringTable.ctw(-2106700534));
        }

        return new CascadeTransform(_algorithms, rgbKey, rgbIV, encrypting);
    }

    /// <summary>
    /// A NotSupportedException will always be thrown by this method.
    /// </summary>
    public override void GenerateIV()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// A NotSupportedException will always be thrown by this method.
    /// </summary>
    public override void GenerateKey()
    {
        throw new NotSupportedException();
    }

    private sealed partial class CascadeTransform :
        ICryptoTransform,
        IDisposable
    {
        private readonly byte[] _key;
        private readonly byte[] _iv;
        private readonly SymmetricAlgorithm[] _algorithms;
        private ICryptoTransform[] _transforms;
        private readonly bool _encrypting;
        private readonly int _blockSize;

        public CascadeTransform(
            SymmetricAlgorithm[] transforms,
            byte[] key,
            byte[] iv,
            bool encrypting)
        {
            this._key = key;
            this._iv = iv;
            this._algorithms = transforms;
            this._encrypting = encrypting;
            // Converted from bits to bytes; a 128-bit largest block gives 16 bytes in and out.
            this._blockSize = transforms[transforms.Length - 1].BlockSize / 8;
        }

        public int InputBlockSize
        {
            get
            {
                return this._blockSize;
            }
        }

        public int OutputBlockSize
        {
            get { return this._blockSize; }
        }

        public bool CanTransformMultipleBlocks { get { return true; } }

        public bool CanReuseTransform { get { return true; } }

        public void Dispose()
        {
            if (this._transforms != null)
            {
                foreach (var it in this._transforms)
                {
                    if (it != null)
                    {
                        it.Dispose();
                    }
                }
                // Set to null so a second Dispose does nothing.
                this._transforms = null;
            }
        }

        public byte[] TransformFinalBlock(byte[] data, int offset, int length)
        {
            // Output is the same length as input since there is no padding; the length must
            // therefore fit the block size.
            var b = new byte[length];
            TransformBlock(data, offset, length, b, 0);
            return b;
        }

        public int TransformBlock(byte[] data, int offset, int length, byte[] result, int resultOffset)
        {
            // Input is copied to the output first and then transformed in place, so data and
            // result may be the same buffer.
            System.Buffer.BlockCopy(data, offset, result, resultOffset, length);
            this.EnsureTransforms();

            if (this._encrypting)
            {
                this.Encrypt(result, resultOffset, length);
            }
            else
            {
                this.Decrypt(result, resultOffset, length);
            }
            return length;
        }
    }
}
