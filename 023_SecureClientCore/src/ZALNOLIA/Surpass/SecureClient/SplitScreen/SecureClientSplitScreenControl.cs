/*
 * Hosts a delivery engine control next to a secondary panel inside two nested split containers.
 * The inner container's first panel holds the delivery engine, the outer container's first panel
 * is the left secondary slot, and the inner container's second panel is the right secondary slot.
 * AddDeliveryEngine must run first, directly or through the two-argument constructor, because it
 * stores Settings and creates SecondaryPanel; several public methods throw
 * InvalidOperationException without it. Secondary content is added, shown, hidden, toggled and
 * moved between sides through the ISplitScreenPanel wrapper, and mouse clicks on it move focus
 * into an embedded Chromium browser when one is found. The debug buttons and keyboard shortcuts do
 * nothing until EnableDebugControls is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using CefSharp;
using CefSharp.WinForms;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.SplitScreen
{
    public partial class SecureClientSplitScreenControl : UserControl, ISplitScreenControl
    {
        /// <summary>
        /// Win32 message ids for key-down; ProcessCmdKey acts on shortcuts only for these, and
        /// WM_SYSKEYDOWN is the one sent while Alt is held.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        public SecureClientSplitScreenControl()
        {
            InitializeComponent();
            // Both debug boxes start hidden; the array built next is passed to the panel wrapper's
            // ClearControls and GetControls calls.
            DebugControlsBoxLeft.Visible = DebugControlsBoxRight.Visible = false;
            DebugControls = new Control[] {DebugControlsBoxLeft, DebugControlsBoxRight};
        }

        public SecureClientSplitScreenControl(Control deliveryEngineControl, SecureClientUISettings settings) : this()
        {
            AddDeliveryEngine(deliveryEngineControl, settings);
        }

        /// <summary>
        /// Set only by EnableDebugControls; it gates the keyboard shortcuts and stops the click
        /// handlers from being subscribed twice.
        /// </summary>
        public bool DebugControlsEnabled { get; private set; }

        /// <summary>
        /// False when no secondary panel exists yet, so callers need not check for null first.
        /// </summary>
        public bool IsSecondaryPanelShown =>
            (SecondaryPanel == null) ? false : SecondaryPanel.IsCollapsed == false;

        public ISplitScreenPanel SecondaryPanel { get; set; }

        private Control[] DebugControls { get; set; }

        private SplitterPanel DeliveryEnginePanel => InnerSplitContainer.Panel1;

        private SecureClientUISettings Settings { get; set; }

        /// <summary>
        /// Replaces any existing delivery engine control and builds the secondary panel on the side
        /// opposite settings.DeliveryEngineDockPosition. For example, Left places the secondary
        /// panel in InnerSplitContainer.Panel2. Settings is assigned before SecondaryPanel is built
        /// because GetSplitScreenPanel reads it.
        /// </summary>
        public void AddDeliveryEngine(Control deliveryEngineControl, SecureClientUISettings settings)
        {
            Settings = settings;
            if (deliveryEngineControl == null)
                throw new ArgumentNullException(nameof(deliveryEngineControl));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            DeliveryEnginePanel.Controls.Clear();
            // Stops the delivery engine panel from shrinking below the configured width.
            InnerSplitContainer.Panel1MinSize = settings.MinimumDeliveryEnginePanelWidth;
            var dockPosition = settings.DeliveryEngineDockPosition;
            DeliveryEnginePanel.Controls.Add(deliveryEngineControl);
            SecondaryPanel = GetSplitScreenPanel(dockPosition);
        }

        /// <summary>
        ///     Adds a control to the SecondaryPanel
        /// </summary>
        /// <param name="control">Control to add</param>
        /// <param name="showPanelIfCollapsed">
        ///     Whether the panel should display even when the user elected to hide it. Should be used
        ///     sparingly, such as when the user clicks on a link in the (external) report view
        /// </param>
        /// <param name="shouldClearControls">
        ///     If true, the induvidual controls will be cleared
        /// </param>
        public void AddSecondaryControl(Control control, bool showPanelIfCollapsed = false, bool shouldClearControls = true)
        {
            ThrowIfNoSecondaryPanel();

            if (shouldClearControls)
                SecondaryPanel.ClearControls(DebugControls);

            // TabStop lets the panel take focus when clicked, and the remove-then-add pair keeps
            // exactly one MouseDown subscription when the same panel or control is added again.
            var splitterPanel = GetSplitterPanel(SecondaryPanel);
            splitterPanel.TabStop = true;
            splitterPanel.MouseDown -= OnSecondaryControlMouseDownEventHandler;
            splitterPanel.MouseDown += OnSecondaryControlMouseDownEventHandler;

            control.TabStop = true;
            control.MouseDown -= OnSecondaryControlMouseDownEventHandler;
            control.MouseDown += OnSecondaryControlMouseDownEventHandler;
            SecondaryPanel.AddControl(control);

            // The panel is forced open only when the caller asks for it and it is currently
            // collapsed.
            if (showPanelIfCollapsed && SecondaryPanel.IsCollapsed)
                ShowSecondaryPanel();

            WireLeftPanelZoomSupport();
        }

        /// <summary>
        /// Keyboard input should reach the browser, so an embedded Chromium control is focused in
        /// preference to the splitter panel itself.
        /// </summary>
        private void OnSecondaryControlMouseDownEventHandler(object sender, MouseEventArgs e)
        {
            var chromiumBrowserWrapperControl = GetEmbeddedChromiumControl();
            if (chromiumBrowserWrapperControl != null)
            {
                chromiumBrowserWrapperControl.FocusBrowser();
                return;
            }
            GetSplitterPanel(SecondaryPanel).Focus();
        }

        /// <summary>
        /// Checks each direct child and then that child's descendants before moving on, returning
        /// the first wrapper found in control order or null.
        /// </summary>
        private ChromiumBrowserWrapperControl GetEmbeddedChromiumControl()
        {
            foreach (Control control in GetSplitterPanel(SecondaryPanel).Controls)
            {
                if (control is ChromiumBrowserWrapperControl embeddedChromiumControl)
                    return embeddedChromiumControl;
                var innerChromiumControl = GetInnerChromiumControl(control);
                if (innerChromiumControl != null) return innerChromiumControl;
            }
            return null;
        }

        /// <summary>
        /// Recursive depth-first search below one control; it returns null for a control with no
        /// children.
        /// </summary>
        private ChromiumBrowserWrapperControl GetInnerChromiumControl(Control control)
        {
            foreach (Control control1 in control.Controls)
            {
                if (control1 is ChromiumBrowserWrapperControl embeddedChromiumControl)
                    return embeddedChromiumControl;
                var innerChromiumControl = GetInnerChromiumControl(control1);
                if (innerChromiumControl != null) return innerChromiumControl;
            }
            return null;
        }

        public void EnableDebugControls()
        {
            // The guard makes repeated calls harmless: handlers are attached once and the boxes
            // shown once.
            if (!DebugControlsEnabled)
            {
                LeftFlipButton.Click += OnLeftFlipButtonClick;
                RightFlipButton.Click += OnRightFlipButtonClick;
                LeftCollapseButton.Click += OnLeftCollapseButton;
                RightCollapseButton.Click += OnRightCollapseButton;
                DebugControlsBoxLeft.Visible = DebugControlsBoxRight.Visible = true;
                DebugControlsEnabled = true;
            }
        }

        /// <summary>
        ///     Hides the secondary panel
        /// </summary>
        /// <param name="forceClosePanel">
        ///     forces the panel to close. Only set to true if you are certain there will be no unsaved user
        ///     data
        /// </param>
        public void HideSecondaryPanel(bool forceClosePanel = false)
        {
            // Collapses both secondary slots only when Settings exists and collapse is either
            // allowed or forced; otherwise the layout stays as it is. The panel's controls are
            // cleared in both cases.
            if (Settings != null && (Settings.IgnoreSecondaryPanelCollapse == false || forceClosePanel))
            {
                OuterSplitContainer.Panel1Collapsed = true;
                InnerSplitContainer.Panel2Collapsed = true;
            }

            SecondaryPanel?.ClearControls();
        }

        public void RemoveDeliveryEngine()
        {
            DeliveryEnginePanel.Controls.Clear();
        }

        public void ShowSecondaryPanel()
        {
            ThrowIfNoSecondaryPanel();
            SecondaryPanel.Show();
            if (SecondaryPanel.DockPosition == EDockPosition.Left)
                InnerSplitContainer.Panel2Collapsed = false;
        }

        /// <summary>
        /// Passing the secondary panel's current side as the new delivery engine position moves the
        /// secondary panel to the other side. For example, a secondary panel on the Right becomes
        /// one in OuterSplitContainer.Panel1 on the Left. Nothing happens while the panel is
        /// collapsed or missing.
        /// </summary>
        public void SwitchPanels()
        {
            if (IsSecondaryPanelShown)
            {
                var newDeliveryEnginePosition = SecondaryPanel.DockPosition;
                SwitchPanels(newDeliveryEnginePosition, true);
            }
        }

        public void SwitchPanels(EDockPosition newDeliveryEnginePosition, bool collapseInnerPanel = false)
        {
            ThrowIfNoSecondaryPanel();

            // Remembers visibility so the new panel can be reopened only if the old one was
            // showing; Settings must be non-null here.
            var wasCollapsed = SecondaryPanel.IsCollapsed;
            if (wasCollapsed == false)
                if (!Settings.IgnoreSecondaryPanelCollapse)
                    SecondaryPanel.Hide();
            // Controls are taken from the old panel before it is cleared, otherwise the content
            // would be lost instead of moved.
            var controls = SecondaryPanel.GetControls(DebugControls);
            var splitScreenPanel = SecondaryPanel;
            var screenPanel = GetSplitScreenPanel(newDeliveryEnginePosition, collapseInnerPanel);
            foreach (var control in controls) screenPanel.AddControl(control);
            splitScreenPanel.ClearControls(DebugControls);
            SecondaryPanel = screenPanel;
            if (wasCollapsed == false) SecondaryPanel.Show();
        }

        /// <summary>
        /// Showing goes straight to the wrapper, while hiding goes through HideSecondaryPanel so
        /// the IgnoreSecondaryPanelCollapse setting and control clearing apply.
        /// </summary>
        public void ToggleSecondaryPanel()
        {
            ThrowIfNoSecondaryPanel();

            if (SecondaryPanel.IsCollapsed)
                SecondaryPanel.Show();
            else
                HideSecondaryPanel();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // With debug enabled, Ctrl plus Alt and/or Shift plus H toggles the secondary panel
            // and plus S switches sides; returning true marks the key as handled.
            if (DebugControlsEnabled && (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN))
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.Alt | Keys.H:
                    case Keys.Control | Keys.Shift | Keys.H:
                    case Keys.Control | Keys.Alt | Keys.Shift | Keys.H:
                        ToggleSecondaryPanel();
                        return true;
                    case Keys.Control | Keys.Alt | Keys.S:
                    case Keys.Control | Keys.Shift | Keys.S:
                    case Keys.Control | Keys.Alt | Keys.Shift | Keys.S:
                        SwitchPanels();
                        return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ThrowIfNoSecondaryPanel()
        {
            if (SecondaryPanel == null)
                throw new InvalidOperationException("Secondary panel has not been initialized");
        }

        /// <summary>
        /// Only hides the boxes; DebugControlsEnabled stays true, so the keyboard shortcuts keep
        /// working.
        /// </summary>
        private void OnHideMenuItemClick(object sender, EventArgs e)
        {
            DebugControlsBoxLeft.Visible = DebugControlsBoxRight.Visible = false;
        }

        /// <summary>
        ///     Create the appropriate implementation of <see cref="ISplitScreenPanel" /> based on the desired position (left or
        ///     right)
        /// </summary>
        /// <param name="pos">Where to place the deliveryEngine panel</param>
        /// <returns>Created panel</returns>
        private ISplitScreenPanel GetSplitScreenPanel(EDockPosition pos, bool collapseInnerPanel = false)
        {
            // The secondary panel always takes the side opposite pos: Left maps to
            // InnerSplitContainer.Panel2 and Right maps to OuterSplitContainer.Panel1. With
            // collapseInnerPanel set and a Left secondary side, the inner second panel is
            // expanded.
            var secondaryPosition = pos == EDockPosition.Left ? EDockPosition.Right : EDockPosition.Left;
            if (collapseInnerPanel && secondaryPosition == EDockPosition.Left)
                InnerSplitContainer.Panel2Collapsed = false;

            var splitterPanel = secondaryPosition == EDockPosition.Left
                ? OuterSplitContainer.Panel1
                : InnerSplitContainer.Panel2;

            // The minimum size combines the configured tool panel width with the delivery engine
            // height.
            splitterPanel.MinimumSize = new Size(Settings.MinimumExternalToolPanelWidth,
                Settings.DeliveryEngineControlHeight);
            // The parent of a SplitterPanel is its split container, which both designer containers
            // create as NonFlickerSplitContainer.
            return new SplitScreenPanelWrapper(splitterPanel, secondaryPosition,
                (NonFlickerSplitContainer)splitterPanel.Parent);
        }

        private SplitterPanel GetSplitterPanel(ISplitScreenPanel splitScreenPanel)
        {
            // The type test also fails for null, so a missing panel throws
            // InvalidOperationException here too.
            if (!(splitScreenPanel is SplitScreenPanelWrapper screenPanelWrapper))
                throw new InvalidOperationException("SecondaryPanel does not wrap a SplitterPanel");
            return screenPanelWrapper.SplitterPanel;
        }

        /// <summary>
        /// After each page finishes loading, reads the browser's current zoom level and forwards it
        /// through ChromiumKeyboardHandler, then installs that handler for key input. Returns early
        /// when no embedded browser is present.
        /// </summary>
        public void WireLeftPanelZoomSupport()
        {
            var surpassBrowser = GetEmbeddedChromiumControl()?.Browser;
            if (surpassBrowser == null)
                return;
            surpassBrowser.LoadingStateChanged += delegate(object sender, LoadingStateChangedEventArgs args)
            {
                if (!args.IsLoading)
                    try
                    {
                        // GetBrowser and GetHost can yield null before the browser is fully
                        // created, so each step is checked; any exception while reading zoom is
                        // swallowed so a load event cannot crash the UI.
                        var browser = surpassBrowser.GetBrowser();
                        IBrowserHost browserHost;
                        if (browser == null)
                            browserHost = null;
                        else
                            browserHost = browser.GetHost();
                        var browserHost1 = browserHost;
                        if (browserHost1 != null)
                        {
                            var zoomLevel = browserHost1.GetZoomLevel();
                            ChromiumKeyboardHandler.SendHtmlSourceMaterialZoomMessage(surpassBrowser, zoomLevel);
                        }
                    }
                    catch (Exception)
                    {
                    }
            };
            surpassBrowser.KeyboardHandler = new ChromiumKeyboardHandler();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the designer's context menu, so it is disposed with this control.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void OnLeftFlipButtonClick(object sender, EventArgs e)
        {
            // Puts the delivery engine on the left, which moves the secondary panel to the right
            // slot.
            SwitchPanels(EDockPosition.Left, true);
        }

        private void OnRightFlipButtonClick(object sender, EventArgs e)
        {
            SwitchPanels(EDockPosition.Right, true);
        }

        private void OnLeftCollapseButton(object sender, EventArgs e)
        {
            HideSecondaryPanel();
        }

        private void OnRightCollapseButton(object sender, EventArgs e)
        {
            HideSecondaryPanel();
        }
    }
}
