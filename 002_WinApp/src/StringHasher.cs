internal sealed class StringHasher {
	/// <summary>
	/// FNV-1a 32-bit over UTF-16 code units; null hashes to 0, while an empty string gives the
	/// offset basis 2166136261.
	/// </summary>
	internal static uint Hash(string key) {
		uint hash = 0;
		if (key != null) {
			hash = 2166136261u;
			for (int index = 0; index < key.Length; index++) {
				hash = (key[index] ^ hash) * 16777619u;
			}
		}
		return hash;
	}
}
