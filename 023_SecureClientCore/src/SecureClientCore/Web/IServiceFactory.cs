/*
 * Hands out assessment, membership and invigilation clients per keycode, plus a separate HTML
 * assessment client.
 */
namespace SecureClientCore.Web
{
    public interface IServiceFactory
    {
        IAssessmentService GetAssessmentService(string keyCode);
        IMembershipService GetMembershipService(string keyCode);
        IInvigilateService GetInvigilateService(string keyCode);
        IAssessmentService GetAssessmentServiceHTML(string keyCode);
    }
}
