/*
 * A serialisable component with a settable string id.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces
{
    internal interface IComponent : ISerialisableComponent
    {
        string Id { get; set; }
    }
}
