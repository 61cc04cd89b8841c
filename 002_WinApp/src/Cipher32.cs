/*
 * Provides a SymmetricAlgorithm with a fixed 32-bit block and an 80-bit key, in ECB mode without
 * padding; key and IV generation are unsupported and the IV argument is not used. Encryptor and
 * decryptor are the same CipherTransform, differing only in a direction flag, and it hands each
 * 4-byte block to ProcessBlock, which runs 24 rounds built on Permute.
 */
using System;
using System.Security.Cryptography;

internal sealed class Cipher32 : SymmetricAlgorithm
{
    public Cipher32()
    {
        this.LegalBlockSizesValue = new KeySizes[]
        {
            new KeySizes(32, 32, 0)
        };
        this.LegalKeySizesValue = new KeySizes[]
        {
            new KeySizes(80, 80, 0)
        };
        this.BlockSizeValue = 32;
        this.KeySizeValue = 80;
        this.ModeValue = CipherMode.ECB;
        this.PaddingValue = PaddingMode.None;
    }
    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return new Cipher32.CipherTransform(rgbKey, false);
    }
    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return new Cipher32.CipherTransform(rgbKey, true);
    }
    public override void GenerateIV()
    {
        throw new NotSupportedException();
    }
    public override void GenerateKey()
    {
        throw new NotSupportedException();
    }
    /// <summary>
    /// Mixes a 16-bit word in four byte steps; each step looks up the other byte XORed with a key
    /// byte in substitutionTable and XORs the result in. Key index 4*round+k wraps modulo 10 over
    /// the 80-bit key, so round 3 uses key bytes 2, 3, 4 and 5.
    /// </summary>
    private static ushort Permute(byte[] key, int round, ushort word)
    {
        int high = word >> 8;
        int low = (byte)word;
        int nextHigh = (byte)(Cipher32.substitutionTable[low ^ key[4 * round % 10]] ^ high);
        int nextLow = (byte)(Cipher32.substitutionTable[nextHigh ^ key[(4 * round + 1) % 10]] ^ low);
        int resultHigh = (byte)(Cipher32.substitutionTable[nextLow ^ key[(4 * round + 2) % 10]] ^ nextHigh);
        int resultLow = (byte)(Cipher32.substitutionTable[resultHigh ^ key[(4 * round + 3) % 10]] ^ nextLow);
        return (ushort)((resultHigh << 8) + resultLow);
    }
    private static void ProcessBlock(byte[] key, byte[] input, int inputOffset, byte[] output, int outputOffset, bool encrypt)
    {
        int step;
        int round;
        // Encryption walks rounds 0 to 23 and decryption walks 23 down to 0; each of the 12 loop
        // iterations below takes two rounds, 24 in all.
        if (encrypt)
        {
            step = 1;
            round = 0;
        }
        else
        {
            step = -1;
            round = 23;
        }
        // Bytes are read big-endian: bytes 0 and 1 form the first word, bytes 2 and 3 the second.
        ushort first = (ushort)((input[inputOffset] << 8) + input[inputOffset + 1]);
        ushort second = (ushort)((input[inputOffset + 2] << 8) + input[inputOffset + 3]);
        for (int i = 0; i < 12; i++)
        {
            // Each round XORs into one half the permuted other half plus the low byte of the round
            // number. Because the same Permute value is XORed in again when the rounds run in
            // reverse order, decryption undoes encryption.
            second ^= (ushort)(Cipher32.Permute(key, round, first) ^ (byte)round);
            round += step;
            first ^= (ushort)(Cipher32.Permute(key, round, second) ^ (byte)round);
            round += step;
        }
        // The halves are written back swapped, which lets the decrypt pass start with the half
        // that encryption changed last.
        output[outputOffset] = (byte)(second >> 8);
        output[outputOffset + 1] = (byte)second;
        output[outputOffset + 2] = (byte)(first >> 8);
        output[outputOffset + 3] = (byte)first;
    }
    private static byte[] substitutionTable;
    private sealed class CipherTransform : ICryptoTransform, IDisposable
    {
        public CipherTransform(byte[] key, bool encrypt)
        {
            this.key = key;
            this.encrypt = encrypt;
        }
        #region ICryptoTransform
        public int InputBlockSize
        {
            get { return 4; }
        }
        public int OutputBlockSize
        {
            get { return 4; }
        }
        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }
        public bool CanReuseTransform
        {
            get { return true; }
        }
        #endregion

        #region IDisposable methods
        public void Dispose()
        {
        }
        #endregion

        #region Transform methods
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // Input must be a whole number of 4-byte blocks; otherwise the method throws and
            // writes nothing.
            if (inputCount % 4 != 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            for (int i = 0; i < inputCount; i += 4)
            {
                Cipher32.ProcessBlock(this.key, inputBuffer, inputOffset + i, outputBuffer, outputOffset + i, this.encrypt);
            }
            return inputCount;
        }
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // An empty final block returns an empty array; a length not divisible by 4 throws from
            // TransformBlock.
            byte[] array = new byte[inputCount];
            this.TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
            return array;
        }
        #endregion

        private byte[] key;
        private bool encrypt;
    }
}
