/*
 * Result model of an information page; its constructor replaces the base class's Question type
 * with InformationPage.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Model;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class ItemResponseInformationPageModel : BaseResultModel
    {
        public ItemResponseInformationPageModel()
        {
            Type = EItemType.InformationPage;
        }
    }
}
