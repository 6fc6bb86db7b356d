namespace Surpass.Common.Model.Sections.Enums
{
    public enum ESectionOutcome
    {
        Fail = 0,
        Continue = 1,
        Pass = 2
    }
}
