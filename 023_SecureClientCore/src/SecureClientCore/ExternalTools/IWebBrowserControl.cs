/*
 * Browser control contract for external tools: navigation and history commands, script evaluation,
 * JavaScript object binding and source material loading, with AddressChanged raised when the
 * address changes. Dock lets it fill a WinForms container.
 */
using System.Windows.Forms;

namespace SecureClientCore.ExternalTools
{
    public interface IWebBrowserControl
    {
        event System.EventHandler AddressChanged;

        bool NavigationEnabled { get; set; }

        bool BrowserLoaded { get; }

        string Address { get; }

        DockStyle Dock { get; set; }

        void EvaluateScriptAsync(string code);

        void Navigate(ToolAddress toolAddress = null);

        void Home();

        void Forward();

        void Back();

        void Reload();

        void LoadHtmlSourceMaterial(ToolAddress toolAddress);

        void UpdateSourceMaterialWhitelistAndHomeAddress(ToolSettings toolSettings);

        void RegisterJsObject(string name, object objectToBind);
    }
}
