/*
 * Hosts a diagram-drawing page in a browser control and turns its autosave and quit callbacks into
 * external tool events. The constructor subscribes to the manager's callbacks and exposes the
 * manager to page script. A user close is first cancelled and passed to the page's close script.
 * The page's quit callback then records any returned data and raises close again; that close goes
 * through and unsubscribes, and OnClosed reports the data unless the close was silent.
 */
using System;

namespace SecureClientCore.ExternalTools.DiagramCreator
{
    public class DiagramCreatorTool : WebBrowserBasedExternalTool
    {
        public const string DiagramCreatorCloseJavaScript = "closeDiagramCreator();";
        private readonly IDiagramCreatorToolManager _toolManager;
        private bool _closePopupSilently;
        private bool _closeToolWithoutSavePrompt;
        private string _dataToSendBack;

        public DiagramCreatorTool(
            IWebBrowserControl webBrowserControl,
            ToolSettings settings,
            IDiagramCreatorToolManager toolManager)
            : base(webBrowserControl, settings)
        {
            // Settings for any other tool type throw here, before any callback is subscribed or
            // script object registered.
            if (settings.ToolType != ToolType.DiagramCreator)
                throw new ArgumentException(
                    $"tool type should be {nameof(ToolType.DiagramCreator)} but instead of {settings.ToolType.ToString()}",
                    nameof(toolManager));

            _toolManager = toolManager;
            _toolManager.ToolCallback_AutoSave += ToolManager_ToolCallback_AutoSave;
            _toolManager.ToolCallback_Quit += ToolManager_ToolCallback_Quit;

            // Page script reaches the manager under this name, which is how the autosave and quit
            // callbacks arrive.
            WebBrowserControl.RegisterJsObject("diagram_creator_tool_proxy", _toolManager);
        }

        /// <summary>
        /// Closes popup WITHOUT raising event sent to ZALNOLIACore.
        /// </summary>
        public override void CloseSilently()
        {
            _closePopupSilently = true;
            // Also set so that OnClosing lets this close through instead of handing it back to the
            // page.
            _closeToolWithoutSavePrompt = true;
            _dataToSendBack = null;

            RaiseCloseEvent();
        }

        public override void OnClosed()
        {
            if (_closePopupSilently == false)
                RaiseExternalToolEvent(_dataToSendBack, ECallBackHandlerType.OnDiagramCreatorClose);
        }

        public override bool ShouldBeReused(ToolSettings newSettings)
        {
            // This tools do not support reusing in this phase
            return false;
        }

        public override void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
        {
            // Ask the tool to close itself; it calls back to quit when done.
            if (popupClosingEventArgs.UserClosing && !_closeToolWithoutSavePrompt)
            {
                // The result is not awaited; the page finishes closing by calling quit, which
                // raises close again.
                WebBrowserControl.EvaluateScriptAsync(DiagramCreatorCloseJavaScript);
                popupClosingEventArgs.Cancel = true;
                return;
            }

            // Handlers are removed only on the pass that lets the close proceed.
            _toolManager.ToolCallback_Quit -=
                ToolManager_ToolCallback_Quit;
            _toolManager.ToolCallback_AutoSave -=
                ToolManager_ToolCallback_AutoSave;
            popupClosingEventArgs.Cancel = false;
        }

        private void ToolManager_ToolCallback_AutoSave(string dataReceivedFromTool = null)
        {
            RaiseExternalToolEvent(dataReceivedFromTool, ECallBackHandlerType.OnAutoSave);
        }

        private void ToolManager_ToolCallback_Quit(string dataReceivedFromTool = null)
        {
            _closeToolWithoutSavePrompt = true;
            // Kept for OnClosed, which sends it with the close event.
            _dataToSendBack = dataReceivedFromTool;

            RaiseCloseEvent();
        }
    }
}
