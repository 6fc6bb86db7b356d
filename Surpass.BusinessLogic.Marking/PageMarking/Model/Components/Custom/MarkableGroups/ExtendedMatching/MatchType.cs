/*
 * Lists the matching shapes of extended matching questions, each with a Description text equal to
 * its name.
 */
using System.ComponentModel;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.ExtendedMatching
    {
    public enum MatchType
    {
        [Description("One2One")]
        One2One = 0,
        [Description("One2Many")]
        One2Many = 1,
        [Description("Many2One")]
        Many2One = 2,
        [Description("Many2Many")]
        Many2Many = 3
    }
}
