/*
 * Secured context that also hides the Save capability, on top of the inherited restrictions
 * applied during SetBehaviour.
 */
namespace Surpass.Common.CustomEditors.DocumentEditorForm.Behaviour
{
    internal class ReadOnlyBehaviourContext : SecuredBehaviourContext
    {
        protected override void DisableBehaviour()
        {
            base.DisableBehaviour();

            RichEditControl.Options.Behavior.Save = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
        }
    }
}
