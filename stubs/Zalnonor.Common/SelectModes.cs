// Stand-in for the vendor's common library (Zalnonor.Common): how a selection combines with the current one.
namespace Zalnonor.Common
{
    public enum SelectModes
    {
        /// <summary>The selection replaces the current one.</summary>
        New,

        /// <summary>The selection is added to the current one.</summary>
        Add,
    }
}
