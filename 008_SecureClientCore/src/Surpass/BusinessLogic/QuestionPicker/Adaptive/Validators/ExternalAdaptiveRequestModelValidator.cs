/*
 * Extension check on an adaptive request model: it passes only when the model is non-null and both
 * its section and test form ids are at least 1.
 */
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Validators
{
    internal static class ExternalAdaptiveRequestModelValidator
    {
        /// <summary>
        /// A null model returns false rather than throwing. For example, SectionID 0 with
        /// TestFormID 5 fails.
        /// </summary>
        internal static bool IsValid(this ExternalAdaptiveRequestModel request)  
            => request != null && request.SectionID >= 1 && request.TestFormID >= 1;

    }
}
