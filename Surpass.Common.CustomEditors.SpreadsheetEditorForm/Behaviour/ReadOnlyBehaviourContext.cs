/*
 * Read-only profile: applies every secured restriction and also hides the Save capability on the
 * control.
 */
namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Behaviour
{
    using DevExpress.XtraSpreadsheet;

    internal class ReadOnlyBehaviourContext : SecuredBehaviourContext
    {
        protected override void DisableBehaviour()
        {
            base.DisableBehaviour();
            SpreadSheetControl.Options.Behavior.Save = DocumentCapability.Hidden;
        }
    }
}
