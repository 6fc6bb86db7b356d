namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Adds nothing to the base option model.
    /// </summary>
    public class EitherOrOptionsResultModel : BaseOptionModel
    {
        // Intentionally left blank, for now...
    }
}
