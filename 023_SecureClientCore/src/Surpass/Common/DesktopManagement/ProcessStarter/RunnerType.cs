namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    /// <summary>
    /// The process starter to use. RunnerTypeDetector matches an executable's name (without extension)
    /// against these names; any other executable gets Default, the secondary viewer.
    /// </summary>
    public enum RunnerType
    {
        Default,
        SecondaryViewer = Default,
        Unknown,
        ExcelApplication,
        WordApplication,
        ExcelDocumentEditor,
        WordDocumentEditor,
        ExcelDocumentEditorWithRecordingEnabled,
        WordDocumentEditorWithRecordingEnabled
    }
}
