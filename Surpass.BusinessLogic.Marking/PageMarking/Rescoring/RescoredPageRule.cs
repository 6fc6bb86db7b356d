using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Interfaces;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring
{
    /// <summary>
    /// Base for the public rescore rules. ItemId and ItemVersion must equal the page's id and
    /// version, or Convert throws.
    /// </summary>
    public class RescoredPageRule : IRescoredPageRule
    {
        /// <summary>
        /// Item id.
        /// </summary>
        public string ItemId { get; set;}

        /// <summary>
        /// Item version.
        /// </summary>
        public int ItemVersion { get; set; }
    }
}
