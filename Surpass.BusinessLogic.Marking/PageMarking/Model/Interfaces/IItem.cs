namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces
{
    /// <summary>
    /// Marks a class as one item (option, gap or list) inside a page component.
    /// </summary>
    internal interface IItem
    {
    }
}
