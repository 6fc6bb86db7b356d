/*
 * Secured context that adds nothing and applies exactly the inherited restrictions.
 */
namespace Surpass.Common.CustomEditors.DocumentEditorForm.Behaviour
{
    internal class RestrictedBehaviourContext : SecuredBehaviourContext
    {
    }
}
