using System.Collections.Generic;
using System.Windows.Forms;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.SplitScreen
{
    /// <summary>
    /// One side panel of the split screen, as the split screen control uses it.
    /// </summary>
    public interface ISplitScreenPanel
    {
        EDockPosition DockPosition { get; }

        bool IsCollapsed { get; }

        void AddControl(Control control);

        void ClearControls(params Control[] controlsToIgnore);

        IEnumerable<Control> GetControls(params Control[] controlsToIgnore);

        void Hide();

        void Show();
    }
}
