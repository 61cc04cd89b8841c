// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): length units.
namespace Zalnonor.DotNetMap.Geometries.Measurement
{
    public enum LengthUnitsEnum
    {
        Unknown = 0,
        Meters = 1,
        Kilometers = 2,
        Feet = 3,
        UsSurveyFeet = 4,
        Miles = 5,
        NauticalMiles = 6,
        Degrees = 7
    }
}
