/*
 * Encrypts a byte range in place with the XXTEA block algorithm. The range is packed into
 * little-endian 32-bit words and the key into four words. The words are mixed over several rounds
 * and then written back to the same positions.
 */
using System;

internal static class XxteaCipher {
    static uint Mx(uint sum, uint y, uint z, int p, uint e, uint[] k) {
        // This is the XXTEA mixing function, and the key word is chosen by (p & 3) ^ e.
        return ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[p & 3 ^ e] ^ z));
    }

    public static void Encrypt(byte[] array, int index, int count, byte[] key) {
        // Null or empty input returns silently without checking the other arguments.
        if (array == null || array.Length == 0) {
            return;
        }

        // At least two whole words are required, e.g. count 12 gives 3 words, while count 6 or 10
        // throws.
        if (index + count > array.Length || count % 4 != 0 || count < 8) {
            throw new ArgumentException("Invalid parameters");
        }

        // Keys longer than 16 bytes are rejected here along with null, and a shorter key leaves
        // its trailing key words zero.
        if (key == null || key.Length > 16) {
            throw new ArgumentNullException("key");
        }
        // Convert the bytes to a uint arrays to be processed
        uint[] data = new uint[count / 4];
        ToWords(array, index, count, data, 0);

        // Convert the key to uint arrays
        uint[] tempUintKey = new uint[4];
        ToWords(key, 0, key.Length, tempUintKey, 0);

        EncryptWords(data, tempUintKey);

        ToBytes(data, 0, data.Length, array, index);
    }

    static void EncryptWords(uint[] values, uint[] keys) {
        int n = values.Length - 1;
        if (n < 1) {
            return;
        }

        uint z = values[n], y, e, sum = 0;
        // Fewer words mean more rounds, e.g. 2 words give 6 + 52/2 = 32 rounds and 8 words give
        // 12.
        int p, rounds = 6 + 52 / (n + 1);

        unchecked {
            while (0 < rounds--) {
                // This is the standard TEA delta, added once per round, and bits 2 and 3 of the
                // sum then pick e.
                sum += 0x9E3779B9;
                e = sum >> 2 & 3;
                for (p = 0; p < n; p++) {
                    y = values[p + 1];
                    z = values[p] += Mx(sum, y, z, p, e, keys);
                }
                y = values[0];
                // The last word wraps around, taking values[0] as its neighbour, with p equal to n
                // here.
                z = values[n] += Mx(sum, y, z, p, e, keys);
            }
        }
    }

    /// <summary>
    /// Packs bytes little-endian, e.g. bytes 01 02 03 04 become 0x04030201; a count not divisible
    /// by 4 ends in a trailing word padded with zero bytes.
    /// </summary>
    static uint[] ToWords(byte[] array, int index, int count, uint[] data, int dataIndex) {
        if (index + count > array.Length) {
            throw new ArgumentException();
        }

        // The word count rounds up, e.g. 10 bytes need 3 words.
        int len = (count + 3) / 4;
        if (dataIndex + len > data.Length) {
            throw new ArgumentException();
        }

        int end = index + count;
        for (int i = index; i < end; i += 4) {
            data[dataIndex + (i - index) / 4] = (uint)(array[i + 0] | (i + 1 < end ? array[i + 1] : 0) << 8 | (i + 2 < end ? array[i + 2] : 0) << 16 | (i + 3 < end ? array[i + 3] : 0) << 24);
        }
        return data;
    }

    /// <summary>
    /// This is the inverse of ToWords: each word is written least significant byte first, so
    /// 0x04030201 becomes 01 02 03 04.
    /// </summary>
    static void ToBytes(uint[] data, int index, int count, byte[] array, int arrayIndex) {
        if (index + count > data.Length) {
            throw new ArgumentException();
        }

        int len = count * 4;
        if (arrayIndex + len > array.Length) {
            throw new ArgumentException();
        }

        int end = arrayIndex + len;
        for (int i = arrayIndex; i < end; i += 4) {
            uint d = data[(i - arrayIndex) / 4 + index];
            array[i + 0] = (byte)(d >> 0);
            array[i + 1] = (byte)(d >> 8);
            array[i + 2] = (byte)(d >> 16);
            array[i + 3] = (byte)(d >> 24);
        }
    }
}
