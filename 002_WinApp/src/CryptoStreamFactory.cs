/*
 * Builds a stream that wraps the caller's stream with a block transform keyed by a modulus and the
 * fixed exponent 65537. The modulus is the caller's bytes followed by the decoded base64 text, and
 * the block size comes from the transform's capacity.
 */
using System;
using System.IO;

internal static class CryptoStreamFactory {
    static readonly Block exponent = Block.FromUInt64(65537ul);
    /// <summary>
    /// A single cache instance is shared by every stream this factory creates.
    /// </summary>
    static readonly EntryCache entryCache = new EntryCache();

    public static Stream CreateCryptoStream(Stream stream, byte[] bytes1, string memory) {
        var bytes2 = Convert.FromBase64String(memory);

        // Concatenation order matters, e.g. 128 raw bytes plus 128 decoded bytes give a 256-byte
        // modulus.
        byte[] key = new byte[bytes1.Length + bytes2.Length];
        Buffer.BlockCopy(bytes1, 0, key, 0, bytes1.Length);
        Buffer.BlockCopy(bytes2, 0, key, bytes1.Length, bytes2.Length);

        var modulus = new Block(1, key);
        var source = new BitSource(false, modulus, exponent);
        var transform = new BlockTransform(new BlockCipherTransform(false, source, false));
        var parameters = new CacheOptions();
        parameters.SetBlockSize(transform.Capacity());

        return new CryptoStream(new InputStreamWrapper(stream, transform), parameters, entryCache, false);
    }
}
