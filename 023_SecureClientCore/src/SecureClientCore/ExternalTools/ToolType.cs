namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Possible external tool types
    /// </summary>
    public enum ToolType
    {
        DiagramCreator,

        /// <summary>
        /// OpenSeaDragon based multi image viewer
        /// </summary>
        MultipleImageViewer,

        ExternalToolsViewer,

        DocumentEditor,
        Application,
        /// <summary>
        /// ApplicationTool aliases Application (4); all values are implicit, so member order fixes
        /// them.
        /// </summary>
        ApplicationTool = Application,
        DisplayMedia,
        ExternalItemTool,
        WritingTool,
        QuestionsAssetTool
    }
}
