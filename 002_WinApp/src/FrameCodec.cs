/*
 * Reads length-prefixed payloads decoded by the inherited Transform, either frame by frame from a
 * stream or from one whole image. Both paths expect the decoded data to begin with a 4-byte
 * length, followed by that many payload bytes and then padding up to the padded length.
 */
using System;

internal sealed class FrameCodec : LayeredCipherBase {
	/// <summary>
	/// Readobject con lunghezza
	/// </summary>
	public byte[] ReadFrame(SeekableStream stream, IByteSource crc) {
		byte[] header = new byte[4];
		ReadFully(stream, header, 0, header.Length);
		// The header is decoded on its own first, to learn the payload length and so how many more
		// bytes to read.
		int length = LayeredCipherBase.ReadInt32(this.Transform(header, false), 0);
		if (length < 0) {
			throw new FormatException();
		}
		int paddedLength = LayeredCipherBase.GetPaddedLength(length);
		if (paddedLength < 4 || length > paddedLength - 4) {
			throw new FormatException();
		}
		byte[] buffer = new byte[paddedLength];
		ReadFully(stream, buffer, 4, paddedLength - 4);
		// Putting the raw header back in front makes the whole padded block decode as one unit,
		// prefix included.
		Buffer.BlockCopy(header, 0, buffer, 0, 4);
		byte[] plain = this.Transform(buffer, false);
		if (plain == null || plain.Length < 4 || length > plain.Length - 4) {
			throw new FormatException();
		}
		byte[] result = new byte[length];
		Buffer.BlockCopy(plain, 4, result, 0, length);
		return result;
	}

	/// <summary>
	/// Readobject con lunghezza
	/// </summary>
	public byte[] Unwrap(byte[] image) {
		byte[] plain = this.Transform(image, false);
		if (plain == null || plain.Length < 4) {
			throw new FormatException();
		}
		int length = LayeredCipherBase.ReadInt32(plain, 0);
		if (length < 0 || length > plain.Length - 4) {
			throw new FormatException();
		}
		byte[] result = new byte[length];
		Buffer.BlockCopy(plain, 4, result, 0, length);
		return result;
	}

	/// <summary>
	/// A null count means fill from offset to the end of the buffer; reading stops only when Read2
	/// returns zero or less.
	/// </summary>
	private static void ReadFully(SeekableStream stream, byte[] buffer, int offset, int? count) {
		int remaining = count.HasValue ? count.Value : buffer.Length - offset;
		int read;
		while ((read = stream.Read2(buffer, offset, remaining)) > 0) {
			offset += read;
			remaining -= read;
		}
	}
}
