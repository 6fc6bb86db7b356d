/*
 * Result model for question types without a dedicated model; it carries an essay-style text
 * response and sets its type to None.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Model;
using Surpass.BusinessLogic.Marking.Results.Model;

namespace Surpass.BusinessLogic.Marking.Results
{
    public class UnsupportedQuestionTypesResultModel : BaseResultModel
    {
        public UnsupportedQuestionTypesResultModel()
        {
            Type = EItemType.None;
        }
        public ItemResponseEssayModel response { get; set; }
    }
}
