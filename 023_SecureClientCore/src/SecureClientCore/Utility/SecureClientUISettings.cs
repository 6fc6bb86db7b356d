using System;
using System.Drawing;
using System.Collections.Generic;
using SecureClientCore.StyleProfile;
using SecureClientCore.Analytics;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Holds the screen layout for the delivery engine panel and the external tool panel, and
    /// decides whether split-screen delivery is allowed.
    /// </summary>
    public class SecureClientUISettings
    {
        #region Properties
        public int DeliveryEngineControlHeight { get; private set; }
        public int DeliveryEngineControlWidth { get; private set; }
        public EDockPosition DeliveryEngineDockPosition { get; set; }
        public Point DeliveryEngineLocation { get; set; }
        public int MinimumDeliveryEnginePanelWidth { get; private set; }
        public int MinimumExternalToolPanelWidth { get; private set; }
        public int MinimumScreenWidthRequiredForSplit { get; private set; }
        public int ScreenHeight { get; private set; }
        public int ScreenWidth { get; private set; }

        /// <summary>
        /// This flag controls whether the source material should be opened in a 
        /// a popup or not. In situations where an item has a section that uses both 
        /// source material and another type, the position of the selector control that contains the 
        /// source material would be displayed in a popup. In all cases, source material would always
        /// be displayed in a popup. This view however does not affect the display of source materials
        /// in standalone selector controls.
        /// </summary>
        public bool AlwaysOpenSourceMaterialInPopup { get; set; }
        /// <summary>
        /// Getter and Setter flag that determines whether or not the driver configuration
        /// should be enabled.
        /// </summary>
        public bool IsDriverConfigurationEnabled { get; set; }
        public int DigitFontSize { get; set; }
        public int TextFontSize { get; set; }
        public bool EnableAutoNavigation { get; set; }
        public bool HideNextButton { get; set; }
        public bool EnableContextMenu { get; set; }
        public bool PersistVolumeSlider { get; set; }
        public bool IgnoreSecondaryPanelCollapse { get; set; }
        public IEnumerable<Shortcut> Shortcuts { get; set; }
        #endregion

        private readonly IMachineInformation m_machineInformation;
        private readonly IConstants m_configConstants;

        /// <summary>
        /// Takes the starting dock side from the configured default split position.
        /// </summary>
        public SecureClientUISettings(IConstants configConstants, IMachineInformation machineInformation)
            : this(configConstants, machineInformation, configConstants.DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION)
        {
        }

        public SecureClientUISettings(
            IConstants configConstants,
            IMachineInformation machineInformation,
            EDockPosition deliveryEngineDockPosition
            )
        {
            // Only configConstants is checked here. machineInformation is read a few lines below,
            // so it must not be null either.
            if (configConstants == null)
            {
                const string EXCEPTION_MESSAGE = "Parameter cannot be null.";
                throw new ArgumentNullException(EXCEPTION_MESSAGE);
            }

            m_machineInformation = machineInformation;

            m_configConstants = configConstants;
            DeliveryEngineControlHeight   = configConstants.FLASH_CONTROL_HEIGHT;
            DeliveryEngineControlWidth    = configConstants.FLASH_CONTROL_WIDTH;
            DeliveryEngineDockPosition    = deliveryEngineDockPosition;
            DeliveryEngineLocation = new Point(0,0);
            ScreenHeight = machineInformation.ScreenHeight;
            ScreenWidth = machineInformation.ScreenWidth;

            // This runs before anything else reads the widths, because it uses the machine's
            // screen width.
            SetMinimumContainerWidths(machineInformation, configConstants);

            MinimumScreenWidthRequiredForSplit = configConstants.SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN;
        }

        public bool SplitScreenEnabled
        {
            get
            {
                // && binds tighter than ||, so the popup flag alone turns split screen on.
                // Otherwise it needs both the config switch and a wide enough screen. A null
                // machine counts as wide enough.
                return AlwaysOpenSourceMaterialInPopup ||

                    m_configConstants.SPLITSCREEN_ENABLED &&
                    (m_machineInformation == null || m_machineInformation.ScreenWidth 
                        >= m_configConstants.SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN);
            }
        }

        private void SetMinimumContainerWidths(IMachineInformation machineInformation, IConstants configConstants)
        {
            MinimumDeliveryEnginePanelWidth = configConstants.DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH;
            // This is the rest of the screen. For example, a 1920 px screen with an 800 px minimum
            // leaves 1120 px. It goes negative on screens narrower than the minimum.
            MinimumExternalToolPanelWidth = machineInformation.ScreenWidth - configConstants.DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH;
        }

        public void ToggleDeliveryEngineDockPosition()
        {
            // Any position other than Left becomes Left, so this toggle only moves between the two
            // sides.
            DeliveryEngineDockPosition =
                DeliveryEngineDockPosition == EDockPosition.Left ? EDockPosition.Right : EDockPosition.Left;
        }
    }
}
