/*
 * Result model of a hotspot question: the candidate's answer point, the answer area, and whether
 * the answer was correct.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Hotspot.AnswerArea;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class HotspotResultModel : BaseResultModel
    {
        public Point AnswerPoint { get; set; }
        public HotSpotAnswerArea AnswerArea { get; set; }
        public bool IsCorrect { get; set; }
    }
}
