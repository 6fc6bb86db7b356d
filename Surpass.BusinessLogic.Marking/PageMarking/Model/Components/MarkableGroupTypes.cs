/*
 * Fixed numeric codes for component groups that are marked as one unit.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components
{
    public enum MarkableGroupTypes
    {
        ExtendedMatching = 21,
        Hotspot = 24,
        SelectFromAList = 29
    }    
}
