/*
 * Opens the selected source-material file through the attachment controller and follows the
 * resulting process. When that process exits, Close is raised. TryOpen must run first, because the
 * other members act on the attachment it stores. Closing, silent closing and process exit all end
 * in one routine that detaches the exit handler and kills the process if it is still running.
 */
using SecureClientCore.Attachments;
using System;
using System.Linq;

namespace SecureClientCore.ExternalTools.ApplicationTool
{
    public class ApplicationTool : ExternalTool, IApplicationTool
    {
        private readonly IAttachmentController _attachmentController;
        private RunningAttachment _runningAttachment;

        public ApplicationTool(
            ToolSettings settings,
            IAttachmentController attachmentController) : base(settings)
        {
            _attachmentController = attachmentController;
        }

        public event ExternalToolEventDelegate Close;

        public bool TryOpen()
        {
            // Only the first selected entry is opened. Selection is tested with == true because
            // Selected is nullable.
            var file = Settings.Model.Content.FirstOrDefault(x => x.Selected == true);

            if (file == null)
            {
                throw new Exception("No Source Material Selected");
            }

            // LocalPath turns the file URI into an operating-system path.
            var path = file.PathUri.LocalPath;

            _runningAttachment = _attachmentController.OpenSharedSourceMaterialAttachment(
                path,
                Settings.LabelName);

            // The exit handler is attached only when an attachment came back; a null result makes
            // TryOpen return false.
            if (!(_runningAttachment is null))
            {
                _runningAttachment.Process.Exited += Process_Exited;
            }

            return _runningAttachment != null;
        }

        public void BringToFront()
        {
            _attachmentController.BringLaunchedProcessToFront(_runningAttachment, true);
        }

        public void HideMinimizedExternalTool()
        {
            if (_runningAttachment != null)
            {
                _attachmentController.HideMinimizedSourceMaterial(_runningAttachment);
            }
        }

        public void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
        {
            KillSourceMaterialProcess();
        }

        public void CloseSilently()
        {
            KillSourceMaterialProcess();
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            if (Close != null)
            {
                Close(Settings.ToolPopupId, string.Empty, ECallBackHandlerType.Processed);
            }

            KillSourceMaterialProcess();
        }

        private void KillSourceMaterialProcess()
        {
            if (_runningAttachment is null)
            {
                return;
            }

            // The handler is detached before Kill, so an exit caused here does not raise Close
            // again.
            _runningAttachment.Process.Exited -= Process_Exited;

            if (_runningAttachment.Process.HasExited)
            {
                return;
            }

            _runningAttachment.Process.Kill();
        }
    }
}
