namespace SecureClientCore.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using SecureClientCore.Analytics;
    using SecureClientCore.StyleProfile;

    /// <summary>
    /// The settings used in the UI.
    /// </summary>
    public class SecureClientUISettings
    {
        /// <summary>
        /// The reference to the machine information.
        /// </summary>
        private readonly IMachineInformation m_machineInformation;

        /// <summary>
        /// The m config constants.
        /// </summary>
        private readonly IConstants m_configConstants;

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureClientUISettings"/> class.
        /// </summary>
        /// <param name="configConstants">
        /// The constants.
        /// </param>
        /// <param name="machineInformation">
        /// The machine Information.
        /// </param>
        public SecureClientUISettings(IConstants configConstants, IMachineInformation machineInformation)
            : this(configConstants, machineInformation, configConstants.DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureClientUISettings"/> class.
        /// </summary>
        /// <param name="configConstants">
        /// The constants.
        /// </param>
        /// <param name="machineInformation">
        /// The machine Information.
        /// </param>
        /// <param name="deliveryEngineDockPosition">
        /// The delivery engine dock position.
        /// </param>
        public SecureClientUISettings(IConstants configConstants, IMachineInformation machineInformation, EDockPosition deliveryEngineDockPosition)
        {
            // The two-argument constructor already reads configConstants before reaching this
            // body. This check only guards direct calls to this overload.
            if (null == configConstants)
            {
                throw new ArgumentNullException("configConstants");
            }

            // machineInformation must be non-null here, because its screen size is read
            // immediately below.
            m_machineInformation = machineInformation;

            DeliveryEngineControlHeight = configConstants.FLASH_CONTROL_HEIGHT;
            // The screen size is captured once. SplitScreenEnabled reads the live machine
            // information instead of these stored values.
            ScreenWidth = machineInformation.ScreenWidth;
            ScreenHeight = machineInformation.ScreenHeight;

            // This runs before m_configConstants is assigned, so the constants are passed in as an
            // argument.
            this.setMinimumWidthForPanels(machineInformation, configConstants);

            m_configConstants = configConstants;

            DeliveryEngineDockPosition = deliveryEngineDockPosition;
            DeliveryEngineControlWidth = configConstants.FLASH_CONTROL_WIDTH;
            DeliveryEngineLocation = new Point(0, 0);
            // This is a stored copy. SplitScreenEnabled compares against the constant directly,
            // not this property.
            MinimumScreenWidthRequiredForSplit = configConstants.SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN;
        }

        /// <summary>
        /// Gets the delivery engine control height.
        /// </summary>
        public int DeliveryEngineControlHeight { get; private set; }

        /// <summary>
        /// Gets the delivery engine control width.
        /// </summary>
        public int DeliveryEngineControlWidth { get; private set; }

        /// <summary>
        /// Gets or sets the delivery engine dock position.
        /// </summary>
        public EDockPosition DeliveryEngineDockPosition { get; set; }

        /// <summary>
        /// Gets or sets the delivery engine location.
        /// </summary>
        public Point DeliveryEngineLocation { get; set; }

        /// <summary>
        /// Gets the minimum delivery engine panel width.
        /// </summary>
        public int MinimumDeliveryEnginePanelWidth { get; private set; }

        /// <summary>
        /// Gets the minimum external tool panel width.
        /// </summary>
        public int MinimumExternalToolPanelWidth { get; private set; }

        /// <summary>
        /// Gets the minimum screen width required for split.
        /// </summary>
        public int MinimumScreenWidthRequiredForSplit { get; private set; }

        /// <summary>
        /// Gets the screen height.
        /// </summary>
        public int ScreenHeight { get; private set; }

        /// <summary>
        /// Gets the screen width.
        /// </summary>
        public int ScreenWidth { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether always open source material in popup.
        /// </summary>
        public bool AlwaysOpenSourceMaterialInPopup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is driver configuration enabled.
        /// </summary>
        public bool IsDriverConfigurationEnabled { get; set; }

        /// <summary>
        /// Gets or sets the digit font size.
        /// </summary>
        public int DigitFontSize { get; set; }

        /// <summary>
        /// Gets or sets the text font size.
        /// </summary>
        public int TextFontSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether auto navigation is enabled.
        /// </summary>
        public bool EnableAutoNavigation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the author's flag for hiding the next button defined.
        /// </summary>
        public bool HideNextButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the author's flag for enabling the context menu to be available.
        /// </summary>
        public bool EnableContextMenu { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether persist the volume slider between navigations.
        /// </summary>
        public bool PersistVolumeSlider { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ignore the collpase request from the delivery engine.
        /// </summary>
        public bool IgnoreSecondaryPanelCollapse { get; set; }

        /// <summary>
        /// Gets or sets the shortcuts.
        /// </summary>
        public IEnumerable<Shortcut> Shortcuts { get; set; }

        /// <summary>
        /// Gets a value indicating whether split screen enabled.
        /// </summary>
        public bool SplitScreenEnabled
        {
            get
            {
                // The popup preference overrides every other condition and disables split screen.
                if (AlwaysOpenSourceMaterialInPopup)
                {
                    return false;
                }

                if (m_configConstants.SPLITSCREEN_ENABLED == false)
                {
                    return false;
                }

                if (null != m_machineInformation)
                {
                    // A width equal to the minimum is enough. With a minimum of 1280, a width of
                    // 1280 enables split screen and 1279 does not.
                    return (m_machineInformation.ScreenWidth < m_configConstants.SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN) == false;
                }

                // Without machine information, split screen stays disabled.
                return false;
            }
        }

        /// <summary>
        /// Sets the minimum width for panels.
        /// </summary>
        /// <param name="machineInformation">The machine information.</param>
        /// <param name="configConstants">The constants.</param>
        private void setMinimumWidthForPanels(IMachineInformation machineInformation, IConstants configConstants)
        {
            MinimumDeliveryEnginePanelWidth = configConstants.DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH;
            // The external tool panel gets whatever width the delivery engine minimum leaves. For
            // example, 1920 - 800 = 1120. There is no clamping, so a screen narrower than the
            // minimum gives a negative width.
            MinimumExternalToolPanelWidth = machineInformation.ScreenWidth - configConstants.DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH;
        }

        /// <summary>
        /// Toggles the dock position.
        /// </summary>
        public void ToggleDeliveryEngineDockPosition()
        {
            // Any value other than Left becomes Left, so Left and Right swap with each other.
            DeliveryEngineDockPosition = DeliveryEngineDockPosition == EDockPosition.Left ? EDockPosition.Right : EDockPosition.Left;
        }
    }
}
