namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Class implementing callbacks from a JavaScript external tool into the C# secure client implementing the external tool facility
    /// </summary>
    public class ToolHostCallbacks
    {
        /// <summary>
        /// The external tool reference window
        /// </summary>
        private readonly SecureClientExternalToolPopupForm _popup;

        /// <summary>
        /// The external tool meta data
        /// </summary>
        private readonly ExternalToolMetaData _metaData;

        /// <summary>
        /// The data to set in the tool
        /// </summary>
        private readonly string _toolData;

        /// <summary>
        /// Callbacks
        /// </summary>
        /// <param name="popup">The external tool </param>
        /// <param name="metaData">The external tool's metadata</param>
        /// <param name="toolData">Data for the tool to consider</param>
        public ToolHostCallbacks(SecureClientExternalToolPopupForm popup, ExternalToolMetaData metaData,
            string toolData)
        {
            // Each instance is bound to one popup, and every callback acts on that popup.
            _popup = popup;
            _metaData = metaData;
            _toolData = toolData;
        }

        /// <summary>
        /// Getter for tool data
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The data passed in to the tool at launch time</returns>
        public string getToolData(string id)
        {
            // The id is ignored, so the same launch data is returned for any id.
            return _toolData;
        }

        /// <summary>
        /// Callback into secure client to log external tool event
        /// </summary>
        /// <param name="id">Tool id</param>
        /// <param name="message">Event message</param>
        public void logCandidateEvent(string id, string message)
        {
            // The id is not forwarded; only the message reaches the popup.
            _popup.ToolCallback_LogCandidateEvent(message);
        }

        /// <summary>
        /// Callback to resize tool
        /// </summary>
        /// <param name="id">Tool id</param>
        /// <param name="width">New width</param>
        /// <param name="height">New height</param>
        public void resizeTool(string id, int width, int height)
        {
            // Zero or negative sizes are logged and ignored, e.g. (0, 300) never reaches the
            // popup.
            if (width <= 0 || height <= 0)
            {
                LogError("width {0} or height {1} is 0 or less", width, height);
                return;
            }
            _popup.ToolCallback_Resize(width, height);
        }

        /// <summary>
        /// Callback to set the tool's window title
        /// </summary>
        /// <param name="id">Tool id</param>
        /// <param name="title">New title</param>
        public void setWindowTitle(string id, string title)
        {
            _popup.ToolCallback_SetWindowTitle(title);
        }

        /// <summary>
        /// Callback to close the tool
        /// </summary>
        /// <param name="id">Tool id</param>
        public void close(string id)
        {
            // The id is ignored; this closes the popup the instance was built with.
            _popup.ToolCallback_Close();
        }

        private void LogError(string format, params object[] args) {
            // string.Format throws if the format refers to more arguments than are passed, so
            // placeholders must match args.
            string message = string.Format(format, args);
            // The tool name from the metadata is prefixed so the log shows which external tool
            // reported the error.
            SecureClientCore.Logging.Logger.GetInstance().LogError($"External tool {_metaData.Name} reported error: {message}",
                "ToolHostCallback", "LogError", 154);
        }
    
    }
}
