namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    /// <summary>
    /// Office document extensions (without the dot) and the runner that opens them.
    /// </summary>
    public enum OfficeExtensions
    {
        doc = (int)RunnerType.WordDocumentEditor,
        docx = (int)RunnerType.WordDocumentEditor,
        xls = (int)RunnerType.ExcelDocumentEditor,
        xlsx = (int)RunnerType.ExcelDocumentEditor
    }
}
