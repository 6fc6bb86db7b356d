/*
 * Exposes read-only exam section data that the factory and mapper receive: an id, two mode flags
 * and extended session data.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces
{
    public interface IExamSection
    {
        int SectionId { get; }

        bool IsBranching { get; }

        bool IsAdaptive { get; }

        IExtendedExamSessionData ExtendedData { get; }
    }
}
