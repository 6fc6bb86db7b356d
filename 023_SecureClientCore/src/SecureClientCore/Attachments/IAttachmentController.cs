/*
 * Contract for launching attachment and source material files in separate processes and managing
 * their windows. Each launched file is tracked as a RunningAttachment, and RunningAttachments
 * lists them. The four events report a failure to open, a change to that list, an opened
 * attachment and a process exit. Shared source material takes a label name, while non-shared
 * material and the readonly and read-write file input variants take only a path.
 */
using System;
using System.Collections.Generic;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.ExternalTools;
using SecureClientCore.ExternalTools.ApplicationTool;
using SecureClientCore.Utility;
using static SecureClientCore.Attachments.AttachmentController;

namespace SecureClientCore.Attachments {
    public interface IAttachmentController {
        event ReportOpenAttachmentFailureHandler ReportOpenAttachmentFailure;

        event EventHandler ProcessListChanged;

        event EventHandler AttachmentOpened;

        event EventHandler<ProcessExitedEventArgs> ProcessExited;

        IEnumerable<RunningAttachment> RunningAttachments { get; }

        RunningAttachment OpenSharedSourceMaterialAttachment(string filePath, string labelName);

        RunningAttachment OpenNonSharedSourceMaterialAttachment(string filePath);

        void OpenAttachmentReadonly(string filename);

        void OpenAttachmentForFileInputReadonly(string filePath);

        void OpenAttachmentForFileInputReadWrite(string filePath);

        void OpenAttachment(string filename, Action<string, bool, bool> watchingAction);

        void ShowAllNotMinimizedAttachments();

        void BringProcessToFront(RunningAttachment runningAttachment);

        void HideActiveAttachments();

        void HideMinimizedAttachments();

        void HideMinimizedSourceMaterial(RunningAttachment runningAttachments);

        void KillAttachmentsBeforeApplicationExit();

        void SaveAndCloseCustomEditorProcesses();

        void CloseNonSharedSourceMaterials();
        
        void BringLaunchedProcessToFront(RunningAttachment runningAttachment, bool isExisting);
    }
}
