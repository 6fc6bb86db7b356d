/*
 * Says which sections to check: the current one or all previous ones. CurrentSection equals
 * CurrentOnly.
 */
namespace Surpass.Common.Model.Sections.Enums
{
    public enum ESectionsToCheck
    {
        CurrentOnly = 0,
        AllPrevious = 1,

        CurrentSection = CurrentOnly
    }
}
