/*
 * Default context: after the base class stores the form's controls, it hides the skins ribbon page
 * and the info page group, adding no other restrictions of its own.
 */
namespace Surpass.Common.CustomEditors.DocumentEditorForm.Behaviour
{
    internal class DefaultBehaviourContext : BehaviourContext
    {
        public override void SetBehaviour(DocumentEditorForm editorForm)
        {
            base.SetBehaviour(editorForm);

            SetBehaviour();
        }

        private void SetBehaviour()
        {
            DisableVisualItems();
        }

        private void DisableVisualItems()
        {
            SetPageVisibility(RibbonControl, "ribbonPageSkins", false);
            SetPageGroupVisibility(RibbonControl, "infoRibbonPageGroup1", false);
        }
    }
}
