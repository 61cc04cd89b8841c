/*
 * Base for a layered cipher that runs data through five Cipher32-based CascadeCipher instances in
 * turn. All keys and IVs come from a single FallbackDeriveBytes stream read in order, key then IV
 * for each layer, so changing the loop or read order changes every key. It also supplies padding
 * helpers and little-endian integer read and write helpers for subclasses framing the data.
 */
using System;
using System.Security.Cryptography;

abstract class LayeredCipherBase {
	private readonly SymmetricAlgorithm[] algorithms;

	public LayeredCipherBase(byte[] password, byte[] salt) {
		var deriveBytes = new FallbackDeriveBytes(password, salt, 1);
		var algorithms = new SymmetricAlgorithm[5];
		for (var i = 0; i < 5; ++i) {
			var algorithm = new CascadeCipher(new SymmetricAlgorithm[] { new Cipher32() });

			algorithm.Key = deriveBytes.GetBytes(algorithm.KeySize / 8);
			algorithm.IV = deriveBytes.GetBytes(algorithm.GetFirstBlockSize() / 8);

			algorithms[i] = algorithm;
		}
		this.algorithms = algorithms;
	}

	/// <summary>
	/// Integer division rounds up: length 9 gives (9 + 3) / 4 = 3, times 4 = 12.
	/// </summary>
	protected static Int32 RoundUpToMultipleOfFour(Int32 length) {
		// make the length a multiple of four for alignment
		return ((length + 3) / 4) * 4;
	}

	/// <summary>
	/// For example, 5 bytes of data plus 4 length bytes gives 9, padded to 12.
	/// </summary>
	public static Int32 GetPaddedLength(Int32 length) {
		// add four bytes for length and align to four bytes in size
		return RoundUpToMultipleOfFour(length + 4);
	}

	protected static Byte[] LongToBytes(Int64 number) {
		var data = new Byte[8];

		// force little endian
		WriteInt64(number, data, 0);

		return data;
	}

	protected static void WriteInt64(Int64 number, Byte[] destination, Int32 offset) {
		// force little endian
		unchecked {
			destination[offset] = (Byte)number;
			destination[offset + 1] = (Byte)(number >> 8);
			destination[offset + 2] = (Byte)(number >> 16);
			destination[offset + 3] = (Byte)(number >> 24);
			destination[offset + 4] = (Byte)(number >> 32);
			destination[offset + 5] = (Byte)(number >> 40);
			destination[offset + 6] = (Byte)(number >> 48);
			destination[offset + 7] = (Byte)(number >> 56);
		}
	}

	protected static Int32 ReadInt32(Byte[] source, Int32 offset) {
		// Reads little-endian; a top byte of 0x80 or more yields a negative result.
		return (source[offset]) | (source[offset + 1] << 8) | (source[offset + 2] << 16) | (source[offset + 3] << 24);
	}

	protected static void WriteInt32(Int32 number, Byte[] destination, Int32 offset) {
		unchecked {
			destination[offset] = (Byte)number;
			destination[offset + 1] = (Byte)(number >> 8);
			destination[offset + 2] = (Byte)(number >> 16);
			destination[offset + 3] = (Byte)(number >> 24);
		}
	}

	/// <summary>
	/// Layers alternate direction. Encryption runs encrypt, decrypt, encrypt, decrypt, encrypt over
	/// layers 0 to 4. Decryption starts with the flag false and walks layers 4 down to 0 doing
	/// decrypt, encrypt, decrypt, encrypt, decrypt, which undoes each step in reverse order. Each
	/// step replaces the buffer, so lengths can change between layers.
	/// </summary>
	protected Byte[] Transform(Byte[] buffer, Boolean encrypt) {
		if (encrypt) {
			foreach (var algorithm in this.algorithms) {
				if (encrypt) {
					using (var encryptor = algorithm.CreateEncryptor()) {
						buffer = encryptor.TransformFinalBlock(buffer, 0, buffer.Length);
					}
				} else {
					using (var decryptor = algorithm.CreateDecryptor()) {
						buffer = decryptor.TransformFinalBlock(buffer, 0, buffer.Length);
					}
				}

				// flip the flag
				encrypt = !encrypt;
			}
		} else {
			// decryption has to be reversed
			for (var i = 4; i >= 0; --i) {
				var algorithm = this.algorithms[i];
				if (encrypt) {
					using (var encryptor = algorithm.CreateEncryptor()) {
						buffer = encryptor.TransformFinalBlock(buffer, 0, buffer.Length);
					}
				} else {
					using (var decryptor = algorithm.CreateDecryptor()) {
						buffer = decryptor.TransformFinalBlock(buffer, 0, buffer.Length);
					}
				}

				// flip the flag
				encrypt = !encrypt;
			}
		}

		return buffer;
	}
}
