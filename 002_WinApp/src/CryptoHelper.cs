/*
 * Checks a signature against bytes that Cipher.cda derives from a value and a nonce through one
 * shared transform, and builds protected bytes by concatenating per-item encodings and passing
 * them to FrameCodec. The transform is built lazily from keyBytes and exponent under a lock, so
 * the first Verify call on a non-empty value pays the setup cost. IsEmpty decides which inputs
 * Verify refuses, and emptyMode picks how it refuses them.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

internal static partial class CryptoHelper
{
    /// <summary>
    /// Assigned once by EnsureInitialized and only used after that call.
    /// </summary>
    private static BlockCipherTransform transform;

    private static readonly Block exponent = Block.dnd(65537uL);

    /// <summary>
    /// Computed when the type initializes and used as the modulus bytes by EnsureInitialized.
    /// </summary>
    private static readonly byte[] keyBytes = CryptoHelper.bbz();

    private static readonly object initLock = new object();

    /// <summary>
    /// Checked outside and again inside the lock, so two threads racing into EnsureInitialized
    /// build the transform only once.
    /// </summary>
    private static bool initialized;

    private static void EnsureInitialized()
    {
        if (CryptoHelper.initialized)
        {
            return;
        }
        lock (CryptoHelper.initLock)
        {
            if (CryptoHelper.initialized)
            {
                return;
            }
            Block modulus = new Block(1, CryptoHelper.keyBytes);
            BitSource key = new BitSource(false, modulus, CryptoHelper.exponent);
            CryptoHelper.transform = new BlockCipherTransform(true, key, false);
            // Set only after transform is assigned, so a true flag means the transform exists.
            CryptoHelper.initialized = true;
        }
    }

    /// <summary>
    /// A null signature returns false before value is looked at. For an empty value, emptyMode 0
    /// returns false, 1 throws ArgumentNullException, 2 throws NullReferenceException, and any
    /// other number throws ArgumentOutOfRangeException. Otherwise the computed bytes must match
    /// signature byte for byte.
    /// </summary>
    public static bool Verify(object value, byte[] signature, ulong nonce, int emptyMode)
    {
        bool result;
        if (signature == null)
        {
            result = false;
        }
        else
        {
            if (CryptoHelper.IsEmpty(value))
            {
                switch (emptyMode)
                {
                    default:
                        throw new ArgumentOutOfRangeException(StringTable.ctw(-2106700686));
                    case 0:
                        result = false;
                        break;
                    case 1:
                        throw new ArgumentNullException(StringTable.ctw(-2106700674));
                    case 2:
                        throw new NullReferenceException(StringTable.ctw(-2106700674));
                }
            }
            else
            {
                // Setup happens only here, so calls that stop at the checks above never build the
                // transform.
                CryptoHelper.EnsureInitialized();
                byte[] bytes = Cipher.cda(value, nonce, (ITransformer)CryptoHelper.transform, (RandomNumberGenerator)null);
                result = CryptoHelper.AreEqual(signature, bytes);
            }
        }
        return result;
    }

    /// <summary>
    /// Different lengths are unequal at once; otherwise the first differing byte returns false.
    /// first must not be null, which Verify checks for the signature.
    /// </summary>
    private static bool AreEqual(byte[] first, byte[] second)
    {
        bool result;
        if (first.Length != second.Length)
        {
            result = false;
        }
        else
        {
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    result = false;
                    return result;
                }
            }
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Both arguments must be non-null. Items are encoded one by one and written in array order, so
    /// an empty array yields zero data bytes. The nonce is cast to long, so for example 2^63
    /// becomes long.MinValue. FrameCodec.Unwrap with the key produces the result.
    /// </summary>
    public static byte[] SerializeAndProtect(object[] values, byte[] key, ulong nonce)
    {
        if (values == null)
        {
            throw new ArgumentNullException(StringTable.ctw(-2106700645));
        }
        if (key == null)
        {
            throw new ArgumentNullException(StringTable.ctw(-2106700660));
        }
        byte[] data;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            object[] array = values;
            for (int i = 0; i < array.Length; i++)
            {
                object item = array[i];
                byte[] itemBytes = Cipher.cda(item);
                memoryStream.Write(itemBytes, 0, itemBytes.Length);
            }
            data = memoryStream.ToArray();
        }
        FrameCodec codec = new FrameCodec(data, (long)nonce);
        return codec.Unwrap(key);
    }

    /// <summary>
    /// Null is empty. Strings are not looked into, so any string counts as non-empty. Another
    /// enumerable is empty when any item is empty, checked recursively: { 1, null } is empty, but a
    /// list with no items is not. Any other object is non-empty.
    /// </summary>
    internal static bool IsEmpty(object value)
    {
        if (value == null)
        {
            return true;
        }
        if (!(value is string))
        {
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                foreach (object item in enumerable)
                {
                    if (CryptoHelper.IsEmpty(item))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
