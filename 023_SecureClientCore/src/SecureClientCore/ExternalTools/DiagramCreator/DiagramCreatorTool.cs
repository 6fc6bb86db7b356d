/*
 * Hosts the diagram editor page in a web browser control and turns its script callbacks into tool
 * events. The constructor rejects settings for any other tool type, subscribes to the manager's
 * auto-save and quit events, and exposes the manager to page script as "toolCallbacks". A user
 * close is first cancelled and handed to the page's close script. OnClosing lets a user close
 * through only after the quit callback or CloseSilently sets _closeToolWithoutSavePrompt. OnClosed
 * then submits the quit data, unless the close was silent.
 */
using System;

namespace SecureClientCore.ExternalTools.DiagramCreator
{
    /// <summary>
    /// Tool used to open the Diagram Creator
    /// </summary>
    public class DiagramCreatorTool : WebBrowserBasedExternalTool
    {
        private readonly IDiagramCreatorToolManager _toolManager;
        /// <summary>
        /// Set only by CloseSilently, and makes OnClosed skip the data submission.
        /// </summary>
        private bool _closePopupSilently;
        /// <summary>
        /// Once true, OnClosing no longer intercepts user closes; both the quit callback and
        /// CloseSilently set it.
        /// </summary>
        private bool _closeToolWithoutSavePrompt;
        /// <summary>
        /// Holds data from the quit callback, which OnClosed submits; a silent close resets it to
        /// null.
        /// </summary>
        private string _dataToSendBack;

        public DiagramCreatorTool(IWebBrowserControl webBrowserControl, 
                                  ToolSettings settings,
                                  IDiagramCreatorToolManager toolManager)
                                            : base(webBrowserControl, settings)
        {
            if (settings.ToolType != ToolType.DiagramCreator)
            {
                throw new ArgumentException($"{nameof(DiagramCreatorTool)} may only accept a {nameof(settings)} object where the ToolType is {ToolType.DiagramCreator}", nameof(settings));
            }

            _toolManager = toolManager;

            toolManager.ToolCallback_AutoSave += ToolManager_AutoSaveCallback;

            toolManager.ToolCallback_Quit += ToolManager_QuitCallback;

            WebBrowserControl.RegisterJsObject("toolCallbacks", _toolManager);
        }

        public override void CloseSilently()
        {
            _closePopupSilently = true;

            _closeToolWithoutSavePrompt = true;

            _dataToSendBack = null;

            RaiseCloseEvent();
        }

        public const string DiagramCreatorCloseJavaScript = "closeDiagramCreator();";

        public override void OnClosed()
        {
            if (_closePopupSilently == false)
            {
                RaiseExternalToolEvent(_dataToSendBack, ECallBackHandlerType.DataSubmission);
            }
        }

        /// <summary>
        /// Determines if this tool should be reused when given the same data to display.
        /// This is because we want to prompt to save the diagram on close
        /// </summary>
        public override bool ShouldBeReused(ToolSettings newSettings)
        {
            return false;
        }

        public override void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
        {
            // Cancelling leaves the popup open while the page runs its own close step; a later
            // user close is intercepted again until the flag is set.
            if (popupClosingEventArgs.UserClosing && !_closeToolWithoutSavePrompt)
            {
                WebBrowserControl.EvaluateScriptAsync(DiagramCreatorCloseJavaScript);
                popupClosingEventArgs.Cancel = true;
            }
            else
            {
                // Handlers are removed only on the path where the close proceeds, so a cancelled
                // close keeps the auto-save and quit callbacks wired.
                _toolManager.ToolCallback_AutoSave -= ToolManager_AutoSaveCallback;

                _toolManager.ToolCallback_Quit -= ToolManager_QuitCallback;

                popupClosingEventArgs.Cancel = false;
            }
        }

        private void ToolManager_AutoSaveCallback(string dataResponse = null)
        {
            RaiseExternalToolEvent(dataResponse, ECallBackHandlerType.AutoSave);
        }

        private void ToolManager_QuitCallback(string dataResponse = null)
        {
            _closeToolWithoutSavePrompt = true;
            _dataToSendBack = dataResponse;
            RaiseCloseEvent();
        }
    }
}
