namespace Zalnonor.SpatialManager.Common
{
    /// <summary>
    /// The applications of the suite whose name a header shows.
    /// </summary>
    public enum ApplicationNames
    {
        None,
        Desktop,
        Fd,
        SpatialManager,
        Spm
    }
}
