/*
 * Extension check that a request model is not null and that its test form and section IDs are zero
 * or greater.
 */
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Validators
{
	internal static class ExternalAdaptiveRequestModelValidator
	{
		internal static bool IsValid(this ExternalAdaptiveRequestModel model)
		{
			if (model == null)
			{
				return false;
			}
			return model.SectionID >= 0 && model.TestFormID >= 0;
		}
	}
}
