namespace SecureClientCore.ExternalTools
{
    public enum ECallBackHandlerType
    {
        ToolPopupAutoSave,
        ToolPopupOpened,
        ToolPopupClosed,
        ToolPdfFileSelectionChanged
    }
}
