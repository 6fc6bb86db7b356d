namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Has no fields of its own beyond the base result.
    /// </summary>
    public class CustomQuestionTypeResultsModel : BaseResultModel
    {
        // Intentionally left blank, for now...
    }
}
