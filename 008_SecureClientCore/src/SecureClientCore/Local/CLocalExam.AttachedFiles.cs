/*
 * Manages the files a candidate attaches to an exam response, from preparing each attachment on
 * disk to uploading it to the document service, and also clears exam folders and leftover
 * processes. SetupAttachFile registers a file in AttachedFilesStorage and then either restores it
 * from the document service or copies it in. CheckAnyProcessRunning polls the attachment
 * controller's running attachments and sends each finished, editable one to SaveSecureFileAttach,
 * which uploads the bytes and records the returned upload id. BuildPreNavigateReturn reports
 * attachments still open, and the removal and deletion methods act only in particular exam states.
 * Saves are serialised on _saveLockObject, and monitoring holds lockRoot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.Data;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Logging;
using Surpass.BusinessLogic.Marking;
using Surpass.Common.DesktopManagement;
using SecureClientCore.Local;
using SecureClientCore.Attachments;
using SecureClientCore.Utility;

namespace SecureClientCore.Local { 
    /// <summary>
    /// Represents a local exam instance.
    /// </summary>
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {

        #region Methods

        /// <summary>
        /// Removes the current test files.
        /// </summary>
        public void RemoveCurrentTestFiles()
        {
            // Files are removed only when the exam state for this keycode is UserInvalidatedIsr;
            // any other state, or no data access, leaves the folder untouched.
            if (m_data != null && m_data.GetExamState(m_keycode) == ExamStateDefinition.UserInvalidatedIsr)
            {
                // The storage path is joined directly to the keycode, so it must already end with
                // a separator, e.g. "C:\store\" + "ABC123".
                var path = $"{m_helperMethods.GetLocalStoragePath()}{m_keycode}";
                var di = new DirectoryInfo(path);

                if (Directory.Exists($"{m_helperMethods.GetLocalStoragePath()}{m_keycode}"))
                {
                    // Hidden flags are cleared across the whole tree before the clean-up job runs,
                    // so the job sees and deletes every item.
                    RecursiveResetFileAttributes(di);

                    var cleanJob = new Sync.JobRunner.Jobs.CCleanUpJob(true)
                    {
                        KeyCode = m_keycode
                    };

                    cleanJob.DeleteItems();
                }
            }
        }

        /// <summary>
        /// Clears only the Hidden flag on the directory, on its files and, recursively, on every
        /// subdirectory; ANDing with the complement keeps other attributes such as ReadOnly.
        /// </summary>
        private void RecursiveResetFileAttributes(DirectoryInfo directory)
        {
            directory.Attributes &= ~FileAttributes.Hidden;

            var files = directory.GetFiles();

            for (var i = 0; i < files.Length; i++)
            {
                var file = files[i];
                file.Attributes &= ~FileAttributes.Hidden;
            }

            var directories = directory.GetDirectories();

            for (var i = 0; i < directories.Length; i++)
            {
                var subDirectory = directories[i];
                RecursiveResetFileAttributes(subDirectory);
            }
        }

        /// <summary>
        /// Cleans the previously running process.
        /// </summary>
        /// <param name="key">The key.</param>
        public void CleanPreviouslyRunningProcess(string key = null)
        {
            // The processes log is a file named "processes" directly inside m_processesLogPath,
            // which therefore needs a trailing separator.
            var processesPath = $"{m_processesLogPath}processes";

            if (File.Exists(processesPath))
            {
                var xmlString = File.ReadAllText(processesPath);
                var doc = new XmlDocument();
                doc.LoadXml(xmlString);

                // Each processDetails node must carry keycode and pid attributes; a missing
                // attribute throws NullReferenceException and a non-numeric pid throws
                // FormatException.
                var nodes = doc.SelectNodes("//processes/processDetails");

                foreach (XmlNode node in nodes)
                {
                    var keycode = node.Attributes["keycode"].Value;
                    // Access is regained for every recorded keycode, including the one being kept,
                    // before the kill decision is made.
                    RegainSecureFileAccess(keycode);

                    var pid = int.Parse(node.Attributes["pid"].Value);

                    // Processes recorded under the given key survive; with key null every recorded
                    // process is killed.
                    if (keycode != key)
                    {
                        KillProcess(pid);
                    }
                }
            }

            // When a key is supplied the log directory is kept, so the surviving entries stay on
            // record; only a call with key null deletes the directory and everything in it.
            if (key != null)
            {
                return;
            }

            if (Directory.Exists(m_processesLogPath))
            {
                Directory.Delete(m_processesLogPath, true);
            }
        }

        /// <summary>
        /// Setups the attach file.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="extension">The extension.</param>
        /// <param name="reviewMode">if set to <c>true</c> [review mode].</param>
        public void SetupAttachFile(string fileId,
                                    string extension,
                                    bool reviewMode)
        {
            // Each attachment gets its own folder named after the file id, e.g. fileId "F1" with
            // extension "docx" gives "<location>F1/F1.docx".
            var storage = SecureFileAttachLocation + fileId + "/";
            var path = $@"{storage}{fileId}.{extension}";

            // An existing storage entry is updated rather than duplicated, so setting up the same
            // id again only changes its path.
            if (AttachedFilesStorage.ContainsFileId(fileId))
            {
                AttachedFilesStorage.GetByFileId(fileId).Path = path;
            }
            else
            {
                AttachedFilesStorage.Add(new AttachedFile(fileId, path));
            }

            m_storage.CreateDirectoryWithLogging(storage);

            // For an existing local copy, the restore call passes true and so only looks up its
            // upload id; a missing copy is copied from SecureFileAttachOrignalPath when set,
            // otherwise downloaded.
            if (File.Exists(path))
            {
                RestoreFileAttachOnFileSystem(path, true);
            }
            else
            {
                if (SecureFileAttachOrignalPath != null)
                {
                    File.Copy(SecureFileAttachOrignalPath, path);
                }
                else
                {
                    RestoreFileAttachOnFileSystem(path);
                }
            }

            // Outside review mode the file is made read-only; File.SetAttributes replaces all
            // attributes with ReadOnly rather than adding it.
            if (!reviewMode)
            {
                if (!new FileInfo(path).IsReadOnly)
                {
                    File.SetAttributes(path, FileAttributes.ReadOnly);
                }
            }
        }

        /// <summary>
        /// Checks any process running.
        /// </summary>
        /// <returns><c>true</c> if any process running, <c>false</c> otherwise.</returns>
        public bool CheckAnyProcessRunning()
        {
           return SecureFileProcessMonitoringAndSaveFile();
        }

        /// <summary>
        /// Builds the pre-navigate return.
        /// </summary>
        /// <returns>System.String.</returns>
        public string BuildPreNavigateReturn(bool processesRunning,
                                             bool timeUp = false)
        {
            // Attachment elements and the return code are appended after this fixed prefix.
            var sb = new StringBuilder("<s>" +
                   "<hw cpuId=\"CPU-ID-PLACEHOLDER\" diskId=\"DISK-ID-PLACEHOLDER\" motherboardId=\"BOARD-ID-PLACEHOLDER\" macAddress=\"000000000000\" ipAddress=\"203.0.113.10\" />" +
                   $"<custOrgParamXMLHolder>" +
                   $@"</custOrgParamXMLHolder>" +
                   $"</s>");

            if (processesRunning)
            {
                // The running attachments are copied into a local list first, so the loop does not
                // enumerate the controller's collection while processes are killed.
                var tobj = new List<RunningAttachment>();
                tobj.AddRange(m_attachmentController.RunningAttachments);

                foreach (var item in tobj)
                {
                    // Read-only attachments are killed and left out of the output whether or not
                    // time is up.
                    if (item.ReadOnly)
                    {
                        KillProcess(item.Process);
                        continue;
                    }

                    // StudentResponse is the file name without extension, e.g. "C:\a\F1.docx"
                    // gives "F1".
                    sb.Append($@"<openedAttachment StudentResponse=""{Path.GetFileNameWithoutExtension(item.FilePath)}"" AttachmentProcess=""{item.Process.ApplicationName}"" AttachmentProcessId=""{item.Process.Id}""/>");
                    
                    // When time is up, editable attachments are reported first and then killed;
                    // otherwise they stay open.
                    if (timeUp)
                    {
                        KillProcess(item.Process);
                    }
                }

                // The files-still-open return code is appended once, after all attachments, and
                // only when processesRunning is true.
                sb.Append(ReturnCodeConstants.FilesStillOpenClientConstant);
            }

            return sb.ToString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Saves the responses of attachments whose processes are no longer running and reports whether any are still open.
        /// </summary>
        /// <returns>bool.</returns>
        private bool SecureFileProcessMonitoringAndSaveFile()
        {
            // Becomes true as soon as one process that is not a custom editor is still alive.
            bool OpenProgramsDetected = false;
            lock (lockRoot)
            {
                var processesToSave = new List<RunningAttachment>();
                foreach (var runningAttachment in m_attachmentController.RunningAttachments.ToList())
                {
                    bool needRemove = true;

                    // Refresh discards cached process information, so HasExited reflects the
                    // current state.
                    runningAttachment.Process.Refresh();

                    bool hasExited;

                    try
                    {
                        hasExited = runningAttachment.Process.HasExited;
                    }
                    catch (Exception ex)
                    {
                        // A process whose state cannot be read is logged and treated as exited, so
                        // it goes on to be saved.
                        Logger.GetInstance().LogException(ex);
                        hasExited = true;
                    }

                    // Custom editor wrappers are queued for saving even while running, because
                    // they are saved and closed here rather than waited on; they never set
                    // OpenProgramsDetected.
                    var isCustomEditor = runningAttachment.Process is CustomEditorProcessWrapper;

                    if (!hasExited && !isCustomEditor)
                    {
                        needRemove = false;
                        OpenProgramsDetected = true;
                    }

                    if (needRemove)
                    {
                        processesToSave.Add(runningAttachment);                        
                    }                    
                }

                foreach (var item in processesToSave)
                {
                    try
                    {
                        if (item.Process is CustomEditorProcessWrapper)
                        {
                            // The wrapper is saved and closed before the file is read; if either
                            // step throws, the upload is skipped for this item.
                            item.Process.Save();
                            item.Process.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogWarning($"Failed to close process with error: {ex.Message}");
                        continue;
                    }

                    // Only editable attachments are uploaded, with makeReport true so a report can
                    // be sent.
                    if (!item.ReadOnly)
                    {
                        SaveSecureFileAttach(item.FilePath, false, true);
                    }
                }
            }

            return OpenProgramsDetected;
        }

        /// <summary>
        /// Saves the secure file attach.
        /// </summary>
        /// <param name="fullFilePath">The full file path.</param>
        /// <param name="isSaveOnFileOpen">if set to <c>true</c> [is save on file open].</param>
        public void SaveSecureFileAttach(string fullFilePath, bool isSaveOnFileOpen = false, bool makeReport = false)
        {
            lock (_saveLockObject)
            {
                m_logger.LogDebugEvent($"fullFilePath is: { fullFilePath}");
                // The file id is the name after the last backslash with its extension removed,
                // e.g. "C:\x\F1.docx" gives "F1"; a name with no dot makes LastIndexOf return -1
                // and Substring throw.
                var fileName = fullFilePath.Split('\\').Last();
                var end = fileName.LastIndexOf(".");
                var fileId = fileName.Substring(0, end);
                
                var docFileInfo = new FileInfo(fullFilePath);
                // A read-only file is not uploaded; access is regained and the method returns
                // early.
                if (docFileInfo.IsReadOnly)
                {                   
                    m_logger.LogWarning($"File {docFileInfo.FullName} is read only and was not saved");
                    RegainSecureFileAccess(fullFilePath);
                    return;
                }

                var attachedFile =
                    AttachedFilesStorage.GetByPath(fullFilePath);
                
                byte[] fileContent = null;
                try
                {
                    // Saves made on file open read through FileSystemHelper's stream helper
                    // instead of ReadAllBytes; a read failure is logged and nothing is uploaded.
                    fileContent =
                        isSaveOnFileOpen ? FileSystemHelper.GetBytesFromFileUsingFileStream(fullFilePath)
                                       : File.ReadAllBytes(fullFilePath);
                }
                catch (Exception exception)
                {
                    m_logger.LogError(exception.Message);
                    return;
                }
                
                
                // With no storage entry, the id from the file name is used and upload id 0 is
                // sent; an empty ManageUploadId falls back to the same id.
                var fileIdSave = attachedFile != null ? attachedFile.FileId : fileId;
                var uploadedId = attachedFile != null ? attachedFile.UploadedId : 0;

                var manageUploadId = attachedFile != null
                    && !string.IsNullOrEmpty(attachedFile.ManageUploadId)
                    ? attachedFile.ManageUploadId
                    : fileIdSave;

                string userName = null;

                if (m_commandLineArgs.IsHtmlResilence == true)
                {
                    // In HTML resilience mode the user name is the part of the id before the first
                    // underscore, e.g. "u1_F1" gives "u1"; in other modes it stays null.
                    userName = fileIdSave.Split('_')[0];
                    _documentsService.SaveDocument(uploadedId, manageUploadId, ExamInstanceId, fileName, fileContent);                   
                    htmlResilenceAttachedSaved(userName);
                }
                else
                {
                    _documentsService.SaveDocument(uploadedId, manageUploadId, ExamInstanceId, fileName, fileContent);
                }

                // Item1 is the new upload id and Item2 the document XML; storing Item1 on the
                // entry means the next save of this file passes it to SaveDocument.
                var documentInfo = _documentsService.GetSavedDocumentInfo(manageUploadId, ExamInstanceId);

                if (attachedFile != null)
                {
                    attachedFile.UploadedId = documentInfo.Item1;
                }
               
                
                // A report is sent only when requested and when a bmq callback is set; the
                // responseAttachment node must exist, or the cast yields null and SetAttribute
                // throws.
                if (makeReport == true && bmq != null)
                {
                    var document = documentInfo.Item2;

                    var responseNode = (XmlElement)document.SelectSingleNode("/documentData/manage/responseAttachment");
                    responseNode.SetAttribute("userName", userName);
                    responseNode.SetAttribute("manageUploadId", fileIdSave);

                    bmq(document.OuterXml);
                }

                // Access is regained on both the plain save path and the report path.
                RegainSecureFileAccess(fullFilePath);
            }
        }


        /// <summary>
        /// Restores the file attach on file system.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="checkBelowAttachmentSize">the flag for check below attachment.</param>
        private void RestoreFileAttachOnFileSystem(string path, bool checkBelowAttachmentSize = false)
        {
            // Derives the item id the same way as SaveSecureFileAttach: the file name after the
            // last backslash, without its extension.
            var itemFullPath = path.Split('\\');
            var docName = itemFullPath[itemFullPath.Length - 1];
            var end = docName.LastIndexOf(".");

            var docNameExtRemoved = docName.Substring(0, end);

            var itemId = docNameExtRemoved;
            var examInstanceId = ExamInstanceId;          
            var response = _documentsService.GetDocumentListForItem(itemId, examInstanceId);

            var uploadId = 0;

            // Only a response containing an XML declaration is parsed; anything else leaves
            // uploadId at 0.
            if (response.Contains("<?xml version=\"1.0\" encoding=\"utf-8\"?>"))
            {
                var doc = new XmlDocument();
                doc.LoadXml(response);

                // Reads the first uploadId attribute under documentDetails; if parsing fails,
                // TryParse leaves uploadId at 0. When checkBelowAttachmentSize is true only the id
                // is taken; otherwise the uploaded bytes are fetched and replace the local file.
                if (int.TryParse(doc.SelectSingleNode("//documentDetails/@uploadId").InnerText, out uploadId))
                {
                    if (checkBelowAttachmentSize == false)
                    {
                        byte[] response2 = null;
                        _documentsService.GetUploadedDocument(itemId, examInstanceId, uploadId, ref response2);

                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }

                        File.WriteAllBytes(path, response2);
                    }                    
                }
            }

            // The path must already be registered in AttachedFilesStorage, as SetupAttachFile does
            // before calling this method; the id, possibly 0, is stored on that entry.
            this.AttachedFilesStorage.GetByPath(path).UploadedId = uploadId;
        }

        #endregion

        /// <summary>
        /// Immediates the delete exam items.
        /// </summary>
        public void ImmediateDeleteExamItems()
        {
            if (m_data != null)
            {
                var examState = m_data.GetExamState(m_keycode);

                // Items are deleted only for BYOD runs whose exam is neither submitted nor
                // completed.
                if (m_commandLineArgs.ByodEnabled
                    && examState != ExamStateDefinition.Submitted
                    && examState != ExamStateDefinition.Completed)
                {
                    var documentReferences = new List<string>();

                    // Every item id under contextData/manage/references/exam/items is collected; a
                    // missing element anywhere along this chain throws NullReferenceException.
                    foreach (var documentElement in StructureXDocument
                        .Element("contextData")
                        .Element("manage")
                        .Element("references")
                        .Element("exam")
                        .Element("items")
                        .Elements("item"))
                    {
                        documentReferences.Add(documentElement.Attribute("id").Value);
                    }

                    // All collected ids are deleted for this keycode in one call.
                    m_data.DeleteExamItems(m_keycode, documentReferences.ToArray());
                }
            }
        }

    }
}
