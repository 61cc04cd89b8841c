/// <summary>
/// Shares one zero-length array per element type instead of allocating new ones.
/// </summary>
internal static class EmptyArray<T> {
	public static readonly T[] Value = new T[0];
}
