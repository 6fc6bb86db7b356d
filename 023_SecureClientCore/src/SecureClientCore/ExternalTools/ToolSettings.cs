using SecureClientCore.Enums;
using SecureClientCore.Model;
using SecureClientCore.StyleProfile;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Settings for SecureClientCore.ExternalTools.ExternalToolFactory
    /// </summary>
    /// <remarks>
    /// If we wanted to allow the item AuthoredResources to specify styling for the external tool
    /// we'd need to create proper public/internal Properties out of these 
    /// </remarks>
    public class ToolSettings
    {
        /// <summary>
        /// Gets the name of the content file.
        /// </summary>
        /// <value>
        /// The name of the content file.
        /// </value>
        public string AllContentFileNames { get; set; }

        /// <summary>
        /// Gets the name of the content file.
        /// </summary>
        /// <value>
        /// The name of the content file.
        /// </value>
        public string ContentFileName { get; set; }

        /// <summary>
        /// Gets the name of the label to show to the user
        /// </summary>
        public string LabelName { get; set; }

        /// <summary>
        /// Gets or sets the dock style.
        /// </summary>
        /// <value>
        /// The dock style.
        /// </value>
        public DockStyle DockStyle { get; set; }

        /// <summary>
        /// Gets the flag for whether we show or hide app navigation.
        /// </summary>
        /// <value>
        /// The navigation bar style.
        /// </value>
        public bool EnableBrowserNavigation { get; set; }

        /// <summary>
        /// Gets the initial address to load into tool
        /// </summary>
        public ToolAddress InitialAddress { get; set; }

        /// <summary>
        /// Gets the initial data to send to the tool (if necessary).
        /// e.g. if the user clicks an image in the item and the image viewer is configured
        /// to load, we'd pass the url of the selected image
        /// </summary>
        /// <value>
        /// The initial data.
        /// </value>
        public string InitialData { get; set; }

        /// <summary>
        /// Gets the media which relates to the tool. For example, a tool can be used to display web content, or
        /// application content  
        /// </summary>
        /// <value>
        /// The media.
        /// </value>
        public ExternalToolMediaType? MediaType { get; set; }

        /// <summary>
        /// Gets the minimum size of the tool 
        /// </summary>
        /// <value>
        /// The minimum size.
        /// </value>
        public Size? MinimumSize { get; set; }

        /// <summary>
        /// Gets the PromptForSave flag.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [prompt for save]; otherwise, <c>false</c>.
        /// </value>
        public bool PromptForSave { get; set; }

        /// <summary>
        /// Gets the start left offset.
        /// How far the left edge of the tool's popup should be placed right of the left edge of the delivery
        /// </summary>
        /// <value>
        /// The start left offset.
        /// </value>
        public int? StartLeftOffset { get; set; }

        /// <summary>
        /// Gets the start top offset.
        /// How far the top edge of the tool's popup should be placed below the top edge of the delivery
        /// </summary>
        /// <value>
        /// The start top offset.
        /// </value>
        public int? StartTopOffset { get; set; }

        /// <summary>
        /// the styling to use for the tool
        /// </summary>
        public StyleProfileManifest StyleProfileManifest { get; set; }

        /// <summary>
        /// Gets the title of the tool, which becomes the window title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Type of ToolContextMenu for this ToolPopup
        /// </summary>
        public ToolContextMenuType ToolContextMenuType { get; set; }

        /// <summary>
        /// Gets the unique Id of the external tool popup
        /// </summary>
        public string ToolPopupId { get; set; }

        /// <summary>
        /// Gets the type of the tool. Media differs from type: type relates to behaviour, media to content e.g. web/app
        /// </summary>
        /// <value>
        /// The type of the tool.
        /// </value>
        public ToolType ToolType { get; private set; }

        /// <summary>
        /// Gets the type of the tool display:
        /// currently used by the ExternalAdaptive engine to cache and regain external tools content for final score presentation
        /// </summary>
        /// <value>
        /// The type of the tool display.
        /// </value>
        public ExternalToolViewType? ViewType { get; set; }

        /// <summary>
        /// Model containing information related to External Tools or Simulation content
        /// </summary>
        public ExternalToolModel Model { get; set; }

        /// <summary>
        /// Urls which should be allowed to be seen even if the whole content site is blocked
        /// For example an ExampleBrowser Tool with YouTube whitelisted would always show
        /// a YouTube video but not any other YouTube content
        /// </summary>
        public ICollection<string> WhitelistUrls { get; set; }

        /// <summary>
        /// Determines whether html resilience should be used for the tool
        /// </summary>
        public bool IsHtmlResilience { get; set; }

        /// <summary>
        /// Determines whether browser navigation will be displayed on the toolbar 
        /// </summary>
        public bool IsBrowserNavigationShown { get; set; }

        /// <summary>
        /// Determines whether source material close of external tool via button is enabled
        /// </summary>
        public bool IsSourceMaterialCloseEnabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolSettings"/> class.
        /// </summary>
        /// <param name="toolType">Type of the tool.</param>
        /// <param name="id">The popup Id.</param>
        /// <param name="promptForSave">if set to <c>true</c> [prompt for save].</param>
        public ToolSettings(ToolType toolType, string id, bool promptForSave = false)
        {
            // ToolType has a private setter and is assigned only here, so a settings object keeps
            // its type for its whole life. The factory methods dispatch on it and throw for types
            // they do not handle.
            ToolType = toolType;
            // The popup id is stored without validation, so null, empty or duplicate ids are
            // accepted. Tools report events to their host under this id.
            ToolPopupId = id;
            // PromptForSave defaults to false. The factory passes it to the diagram creator
            // manager when that tool is built.
            PromptForSave = promptForSave;
            // Every new settings object starts with the full context menu. The remaining
            // properties keep their language defaults: MediaType is null, so the factory runs its
            // address check, and InitialAddress is null, so that check would fail unless an
            // address is assigned.
            ToolContextMenuType = ToolContextMenuType.AllCapabilities;
        }
    }
}
