/*
 * Identifies a rescored item by id and version.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Interfaces
{
    public interface IRescoredPageRule
    {
        string ItemId { get; set; }

        int ItemVersion { get; set; }
    }
}
