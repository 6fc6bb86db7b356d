namespace Surpass.Common.Model.Sections.Enums
{
    public enum ESectionPassType
    {
        PassMark = 0,
        PassRange = 1,
        ProgressMark,

        // The section is passed on the user's mark against its pass level value.
        UserMark = PassMark,
        // Used when the section names no pass type; it leads to the range check.
        Failed = 3
    }
}
