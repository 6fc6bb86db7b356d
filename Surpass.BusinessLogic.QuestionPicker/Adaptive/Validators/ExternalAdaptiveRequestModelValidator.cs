/*
 * Accepts a request model only when it is non-null and both SectionID and TestFormID are zero or
 * more; for example, SectionID -1 fails.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Validators
{
    using Models.Request;

    internal static class ExternalAdaptiveRequestModelValidator
    {
        internal static bool IsValid(this ExternalAdaptiveRequestModel model)
        {
            return model != null && model.SectionID >= 0 && model.TestFormID >= 0;
        }
    }
}
