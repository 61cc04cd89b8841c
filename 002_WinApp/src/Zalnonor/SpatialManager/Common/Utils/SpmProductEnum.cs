namespace Zalnonor.SpatialManager.Common.Utils
{
    /// <summary>
    /// The products of the family, as the licence dialogs name them.
    /// </summary>
    public enum SpmProductEnum
    {
        Desktop,
        SpMap
    }
}
