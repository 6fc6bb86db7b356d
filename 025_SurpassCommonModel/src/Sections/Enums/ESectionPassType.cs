namespace Surpass.Common.Model.Sections.Enums
{
    public enum ESectionPassType
    {
        PassMark = 0,
        PassRange = 1,
        ProgressMark
    }
}
