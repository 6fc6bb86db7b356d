/*
 * Enumerates callback kinds; values are implicit integers from zero, so reordering members
 * renumbers them.
 */
namespace SecureClientCore.ExternalTools
{
    public enum ECallBackHandlerType
    {
        ToolPopupAutoSave,
        ToolPopupOpened,
        ToolPopupClosed,
        ToolPdfFileSelectionChanged,
        Loaded,
        Unloaded,
        Processed,
        DataSubmission,
        AutoSave
    }
}
