namespace Surpass.Common.Model.Sections.Enums
{
    public enum ESectionOutcome
    {
        Fail = 0,
        Continue = 1,
        Pass = 2,

        Failed = Fail,
        // No threshold decided the section, so the candidate continues.
        NoValue = Continue,
        Passed = Pass
    }
}
