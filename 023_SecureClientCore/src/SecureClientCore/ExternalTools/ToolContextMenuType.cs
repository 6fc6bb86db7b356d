namespace SecureClientCore.ExternalTools
{
    public enum ToolContextMenuType {
        BrowserDefault, 
        Developer,
        Disabled
    }
}
