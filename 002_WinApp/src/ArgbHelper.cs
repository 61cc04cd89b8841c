/// <summary>
/// Keeps only the top byte of a packed ARGB int, clearing the lower 24 bits.
/// </summary>
static class ArgbHelper
{
    public static int ExtractAlpha(int argb)
    {
        return argb & unchecked((int)0xFF000000);
    }
}
