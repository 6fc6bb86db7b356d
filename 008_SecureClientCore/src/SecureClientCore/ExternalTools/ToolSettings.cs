using SecureClient.Common;
using SecureClientCore.Enums;
using SecureClientCore.Model;
using SecureClientCore.Utility;
using System.Windows.Forms;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Options read by ExternalToolFactory and the tools it creates. Everything except ToolType can
    /// be changed after construction.
    /// </summary>
    public class ToolSettings
    {
        /// <summary>
        /// promptForSave defaults to false. The id becomes ToolPopupId, which tools send as the
        /// source of their callback events.
        /// </summary>
        public ToolSettings(ToolType toolType, string id, bool promptForSave = false)
        {
            ToolType = toolType;
            PromptForSave = promptForSave;
            ToolPopupId = id;
            // The context menu starts as None until a caller sets it.
            ToolContextMenuType = ToolContextMenuType.None;
        }

        public string AllContentFileNames { get; set; }

        /// <summary>
        /// Used to specify the resource within the initial material to display/load- this MUST be unique for all ExternalToolSetting objects created for the same client sitting.
        /// So if the Initial Material is a zip file, the ContentFileName must be the actual file for that zip file. If this field is not set the file will default 
        /// to the first file encountered in the zip file. If the initial material is a xml file representing a combined set of one or more Multiple Image media types then this will be the actual XML media file. 
        /// </summary>
        public string ContentFileName { get; set; }

        /// <summary>
        /// This is the user friendly name assigned to the external tool. This name will be used as the section/tab title when the calling application is a web based application
        /// </summary>
        public string LabelName { get; set; }

        public DockStyle DockStyle { get; set; }

        /// <summary>
        /// Whether or not to allow browser navigation
        /// </summary>
        public bool EnableBrowserNavigation { get; set; }

        /// <summary>
        /// The URL address on tool initialization
        /// </summary>
        public ToolAddress InitialAddress { get; set; }

        /// <summary>
        /// The initial content in the diagram editor on initialisation
        /// </summary>
        public string InitialData { get; set; }

        /// <summary>
        /// Null means no media type was given. In that case the factory still validates
        /// InitialAddress.
        /// </summary>
        public ExternalToolMediaType? MediaType { get; set; }


        /// <summary>
        /// Previously used during resizing and dragging, now unknown use
        /// </summary>
        public System.Drawing.Size? MinimumSize { get; set; }

        /// <summary>
        /// Whether or not to prompt for saving on exit
        /// </summary>
        public bool PromptForSave { get; set; }

        /// <summary>
        /// Offset the popup X position in by a unit
        /// </summary>
        public int? StartLeftOffset { get; set; }

        /// <summary>
        /// Offset the popup Y position in by a unit
        /// </summary>
        public int? StartTopOffset { get; set; }

        public StyleProfile.StyleProfileManifest StyleProfileManifest { get; set; }

        /// <summary>
        /// This is the friendly title of the tool. This title will actually be obtained from the media files (XML) 
        /// in case of tool type MultipleImageViewer and ExternalToolViewer. For tool type DiagramEditor this value will be used as the popup title
        /// </summary>
        public string Title { get; set; }

        public ToolContextMenuType ToolContextMenuType { get; set; }

        /// <summary>
        /// Tools pass this value as the first argument of ExternalToolEvent, so listeners use it to
        /// tell tools apart.
        /// </summary>
        public string ToolPopupId { get; set; }

        /// <summary>
        /// Fixed at construction, because the factory decides the tool class from this value.
        /// </summary>
        public ToolType ToolType { get; private set; }

        public ExternalToolViewType? ViewType { get; set; }

        /// <summary>
        /// Required for ExternalToolsViewer tools, whose Model and Model.Localisation are both read
        /// without null checks.
        /// </summary>
        public ExternalToolModel Model { get; set; }

        public System.Collections.Generic.ICollection<string> WhitelistUrls { get; set; }

        public bool IsHtmlResilience { get; set; }

        public bool IsBrowserNavigationShown { get; set; }

        public bool IsSourceMaterialCloseEnabled { get; set; }
    }
}
