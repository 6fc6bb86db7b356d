/*
 * Options the base form reads: Mode gates saving, and OnFormLoad checks both flags.
 */
namespace Surpass.Common.CustomEditors.CustomEditorForm.Parameters
{
    public class CustomEditorFormParameters
    {
        public CustomEditorFormModes Mode { get; set; }

        public bool IsRecordingEnabled { get; set; }

        public bool AutoSaveEnabled { get; set; }
    }
}
