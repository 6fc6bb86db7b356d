/*
 * Restricted profile: applies the secured restrictions unchanged, without hiding Save.
 */
namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Behaviour
{
    internal class RestrictedBehaviourContext : SecuredBehaviourContext
    {
    }
}
