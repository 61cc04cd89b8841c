namespace Zalnonor.SpatialManager.Common.Utils
{
    /// <summary>
    /// The program's editions, from the evaluation (the refused licence state's) up.
    /// </summary>
    public enum EditionEnum
    {
        SpMap_Manager_Evaluation,
        SpMap_Locate,
        SpMap_Gis,
        SpMap_Manager,
        Pro,
        Enterprise
    }
}
