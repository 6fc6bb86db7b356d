/*
 * Describes an algorithm result that carries two decimal values and an integer status code, all
 * settable.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces {
    public interface IAlgorithmResponse
    {
        decimal AbilityEstimate { get; set; }
        decimal StandardError { get; set; }
        int StatusCode { get; set; }
    }
}
