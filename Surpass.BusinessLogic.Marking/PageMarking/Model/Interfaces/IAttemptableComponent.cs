/*
 * A serialisable, identified component that reports whether it was attempted.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces
{
    internal interface IAttemptableComponent : ISerialisableComponent, IComponent
    {
        bool Attempted { get; }
    }
}
