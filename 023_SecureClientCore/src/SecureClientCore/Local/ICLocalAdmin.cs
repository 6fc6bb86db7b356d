/*
 * Lists stored exams and failed keycodes as strings, and deletes exams by keycode.
 */
namespace SecureClientCore.Local
{
    public interface ICLocalAdmin
    {
        string GetExams();
        string GetFailedExamKeyCodes();
        void DeleteExams(string[] examKeycodes);
    }
}
