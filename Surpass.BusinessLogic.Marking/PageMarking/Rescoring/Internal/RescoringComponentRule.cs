/*
 * Base for component rescoring rules; Id receives the targeted component's id.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal
{
    internal class RescoringComponentRule
    {
        public string Id { get; set; }
    }
}
