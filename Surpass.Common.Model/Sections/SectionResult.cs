/*
 * A plain section result implementing ISectionResult. UserTheta stays null unless set, and nothing
 * here derives PassValue from the marks.
 */
using Surpass.Common.Model.Sections.Interfaces;

namespace Surpass.Common.Model.Sections
{
    public class SectionResult : ISectionResult
    {
        public int Id { get; set; }
        public decimal UserMark { get; set; }
        public decimal UserPercentage { get; set; }
        public decimal UserPercentageTotal { get; set; }
        public decimal? UserTheta { get; set; }
        public bool PassValue { get; set; }
    }
}
