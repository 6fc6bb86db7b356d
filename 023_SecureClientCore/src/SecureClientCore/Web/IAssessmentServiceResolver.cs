/*
 * Picks an IAssessmentService by keycode or the default, with a settable URL.
 */
namespace SecureClientCore.Web
{
    public interface IAssessmentServiceResolver
    {
        IAssessmentService GetByKeycode(string keycode);
        IAssessmentService GetDefault();
        void SetUrl(string url);
    }
}
