/*
 * Three menus only; AllCapabilities equals BrowserDefault (0) and Extended equals Developer (1).
 */
namespace SecureClientCore.ExternalTools
{
    public enum ToolContextMenuType {
        BrowserDefault, 
        Developer,
        Disabled,
        AllCapabilities = BrowserDefault,
        Extended = Developer
    }
}
