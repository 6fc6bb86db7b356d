using System.Windows.Forms;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.SplitScreen
{
    /// <summary>
    /// The split screen that holds the delivery engine and a secondary (tool) panel.
    /// </summary>
    public interface ISplitScreenControl
    {
        bool IsSecondaryPanelShown { get; }

        ISplitScreenPanel SecondaryPanel { get; set; }

        void AddDeliveryEngine(Control deliveryEngineControl, SecureClientUISettings settings);

        void AddSecondaryControl(Control control, bool showPanelIfCollapsed = false, bool shouldClearControls = true);

        void RemoveDeliveryEngine();

        void HideSecondaryPanel(bool forceClosePanel = false);

        void ShowSecondaryPanel();

        void SwitchPanels(EDockPosition newDeliveryEnginePosition, bool collapseInnerPanel = false);
    }
}
