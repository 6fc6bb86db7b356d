/*
 * Default profile: runs the common ribbon setup, then turns off the help and skins ribbon pages,
 * leaving the control's editing, saving and file capabilities as they are.
 */
namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Behaviour
{
    internal class DefaultBehaviourContext : BehaviourContext
    {
        public override void SetBehaviour(SpreadsheetEditorForm editorForm)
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
            SetPageVisibility(RibbonControl, "helpRibbonPage", false);
            SetPageVisibility(RibbonControl, "ribbonPageSkins", false);
        }
    }
}
