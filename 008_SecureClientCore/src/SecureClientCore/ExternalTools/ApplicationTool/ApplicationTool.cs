/*
 * Launches the content entry marked as selected through the attachment controller and keeps the
 * returned running attachment. When that process exits on its own, it raises Close with the popup
 * id and then detaches. Closing the dialog or closing silently ends the process, and it stops
 * listening first so that no Close is raised.
 */
using System;
using System.Linq;
using SecureClientCore.Attachments;

namespace SecureClientCore.ExternalTools.ApplicationTool
{
    public class ApplicationTool : ExternalTool, IApplicationTool
    {
        private readonly IAttachmentController _attachmentController;

        /// <summary>
        /// Null until TryOpen gets a launched attachment back, which is why Kill and
        /// HideMinimizedExternalTool check it before use.
        /// </summary>
        private RunningAttachment _runningAttachment;

        public ApplicationTool(ToolSettings settings, IAttachmentController attachmentController) : base(settings)
        {
            _attachmentController = attachmentController;
        }

        public event ExternalToolEventDelegate Close;

        /// <summary>
        ///     Tries to open the tool.
        /// </summary>
        public bool TryOpen()
        {
            // A Selected value of null counts as not selected, and only the first selected entry
            // is launched.
            var tool = Settings.Model.Content.FirstOrDefault(a => a.Selected == true);

            if (tool == null)
            {
                throw new Exception("Tool metadata missing");
            }

            var path = tool.PathUri.LocalPath;

            // A null result means nothing was launched, so no Exited handler is attached and
            // TryOpen returns false.
            _runningAttachment = _attachmentController.OpenSharedSourceMaterialAttachment(path, Settings.LabelName);

            if (_runningAttachment != null)
            {
                _runningAttachment.Process.Exited += OnClosed;
            }

            return _runningAttachment != null;
        }

        /// <summary>
        ///     Bring the tool's process into focus.
        /// </summary>
        public void BringToFront()
        {
            _attachmentController.BringLaunchedProcessToFront(_runningAttachment, false);
        }

        /// <summary>
        ///     Hides the tool's process
        /// </summary>
        public void HideMinimizedExternalTool()
        {
            if (_runningAttachment != null)
            {
                _attachmentController.HideMinimizedSourceMaterial(_runningAttachment);
            }
        }

        /// <summary>
        ///     Called when closing the SPDF dialog.
        /// </summary>
        public void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
        {
            Kill();
        }

        public void CloseSilently()
        {
            Kill();
        }

        /// <summary>
        ///     Called when the process is exited with an event.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (Close != null)
            {
                Close(Settings.ToolPopupId, string.Empty, ECallBackHandlerType.SourceMaterialCloseBox);
            }

            // Here the process has already exited, so Kill only removes the handler and returns.
            Kill();
        }
        private void Kill()
        {
            if (_runningAttachment == null)
            {
                return;
            }

            // The handler is removed before killing, so the Exited event from this kill does not
            // come back through OnClosed and raise Close.
            _runningAttachment.Process.Exited -= OnClosed;

            if (_runningAttachment.Process.HasExited)
            {
                return;
            }

            _runningAttachment.Process.Kill();
        }
    }
}
