/*
 * Declares turning item XML and response data into an item result model, with optional marks,
 * algorithm data and rescoring rule.
 */
namespace Surpass.BusinessLogic.Marking.Results.Interfaces
{
    public interface IResultMarkingService
    {
        ItemResultModel DeserializeResult(string itemXml, string ItemResponseData, decimal? userMark = null, decimal? totalMark = null, string algorithmResponseData = null, Surpass.BusinessLogic.Marking.PageMarking.Rescoring.RescoredPageRule rescoringRule = null);
    }
}
