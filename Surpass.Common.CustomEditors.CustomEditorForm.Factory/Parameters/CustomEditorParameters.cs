namespace Surpass.Common.CustomEditors.Parameters
{
    public class CustomEditorParameters
    {
        public CustomEditorModes Mode { get; set; }

        /// <summary>
        /// When false, the editor window is excluded from screen capture.
        /// </summary>
        public bool IsRecordingEnabled { get; set; }

        public bool AutoSaveEnabled { get; set; }
    }
}
