/*
 * A weighted correct pairing of a left option index and a right option number, used to compute
 * maximum weighted marks.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.ExtendedMatching
{
    public class MatchingBoxMatch
    {
        public long LeftBoxId { get; set; }
        public long RightBoxId { get; set; }
        public int Weight { get; set; }
    }
}
