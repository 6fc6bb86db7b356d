/*
 * Defines the contract for one grade boundary: its value, grade name, modifier and user-created
 * flag, plus that flag's attribute fragment.
 */
namespace Surpass.Common.Model.Exams.Grading.Interfaces
{
    public interface IGradeBoundary
    {
        decimal Boundary { get; set; }
        string Modifier { get; set; }
        string GradeName { get; set; }
        bool IsUserCreated { get; set; }
        string UserCreatedAttribute { get; }
    }
}
