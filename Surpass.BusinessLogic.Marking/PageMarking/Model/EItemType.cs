/*
 * Item kinds with fixed numeric codes; values are not consecutive.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    public enum EItemType  
    {
        None = 0, 
        Question = 1,
        InformationPage = 3,
        Survey = 18
    }
}
