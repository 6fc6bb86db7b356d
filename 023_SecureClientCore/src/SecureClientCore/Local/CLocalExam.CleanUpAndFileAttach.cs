/*
 * Cleans up a local exam's stored data and manages the local copies of attachment files that
 * candidates edit in other applications. SetupAttachFile places a per-file copy under the secure
 * attach folder, registers its path in AttachedFilesStorage and may refresh it from the documents
 * service through ApplyWriteAttribute. SaveSecureFileAttach later reads that copy back, uploads it
 * and stores the returned upload id on the same registered entry. CheckProcessRunning walks the
 * attachment controller's running processes, saving and closing custom editors and uploading
 * writable files, and reports whether any other process is still open. The deletion methods remove
 * exam items or the exam's local folder, clearing read-only flags first because read-only entries
 * can block deletion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Surpass.Common.DesktopManagement;
using SecureClientCore.Attachments;
using SecureClientCore.Logging;
using SecureClientCore.Sync.JobRunner.Jobs;
using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        /// <summary>
        /// Deletes nothing when there is no data store, when the exam is in FIXED_MODE or
        /// INVIGILATION_ARCHIVED state, or when BYOD is off; otherwise every collected item id is
        /// passed in a single call.
        /// </summary>
        public void ImmediateDeleteExamItems()
        {
            if (m_data is null) return;

            var state = m_data.GetExamState(m_keycode);
            if ((state == ExamState.FIXED_MODE) || (state == ExamState.INVIGILATION_ARCHIVED))
                return;

            if (!m_commandLineArgs.ByodEnabled)
                return;

            var itemIds = new List<string>();
            // Element returns only the first match, so only items of the first Section are
            // collected; a missing element or id attribute raises a NullReferenceException here.
            foreach (var item in StructureXDocument.Element("ExamStructure").Element("Sections").Element("Section").Element("Items").Elements("Item"))
                itemIds.Add(item.Attribute("id").Value);

            m_data.DeleteExamItems(m_keycode, itemIds.ToArray());
        }

        public void RemoveCurrentTestFiles()
        {
            if (m_data is null) return;

            var state = m_data.GetExamState(m_keycode);

            // The folder path is the storage path with the keycode appended directly, e.g.
            // "C:\store\" plus "K1" gives "C:\store\K1", so the storage path supplies the trailing
            // separator.
            var downloadedExamsDirectoryInfo = new DirectoryInfo(m_helperMethods.GetLocalStoragePath() + m_keycode);
            if (Directory.Exists(m_helperMethods.GetLocalStoragePath() + m_keycode))
            {
                CleanUpReadOnlyAttribute (downloadedExamsDirectoryInfo);

                // Deletion is delegated to a cleanup job scoped to this keycode, and runs only
                // after the read-only flags below have been cleared.
                new CCleanUpJob(true) { KeyCode = m_keycode }.DeleteItems();
            }
        }

        /// <summary>
        /// Depth-first: clears ReadOnly on the directory, then on its files, then recurses into
        /// each subdirectory; masking keeps other flags, so ReadOnly|Archive becomes Archive.
        /// </summary>
        private void CleanUpReadOnlyAttribute(DirectoryInfo directoryInfo)
        {
            directoryInfo.Attributes = directoryInfo.Attributes & ~FileAttributes.ReadOnly;

            var files = directoryInfo.GetFiles();

            for (var i = 0; i < files.Length; i++)
            {
                var file = files[i];
                file.Attributes = file.Attributes & ~FileAttributes.ReadOnly;
            }

            var directories = directoryInfo.GetDirectories();

            for (var i = 0; i < directories.Length; i++)
            {
                var subDirectory = directories[i];
                CleanUpReadOnlyAttribute(subDirectory);
            }
        }

        /// <summary>
        /// With a null key, every recorded process is killed and the whole log folder is deleted
        /// afterwards; with a key, the process recorded under that key survives and the folder is
        /// kept.
        /// </summary>
        public void CleanPreviouslyRunningProcess(string key = null)
        {
            var jsonFilePath = m_processesLogPath + "\\data.json";
            if (File.Exists(jsonFilePath))
            {
                var jsonText = File.ReadAllText(jsonFilePath);
                var doc = new XmlDocument();
                // The file is parsed as XML with a LIST_DATA root despite its .json name; content
                // that is not XML raises XmlException.
                doc.LoadXml(jsonText);
                foreach (XmlNode node in doc.SelectNodes("LIST_DATA/runningProcess"))
                {
                    var nodeKey = node.Attributes["Key"].Value;
                    RegainSecureFileAccess(nodeKey);
                    // A non-numeric ID raises FormatException after file access for that node has
                    // already been regained.
                    var id = int.Parse(node.Attributes["ID"].Value);
                    if (nodeKey != key)
                        KillProcess(id);
                }
            }

            if (key != null)
                return;

            if (Directory.Exists(m_processesLogPath))
                Directory.Delete(m_processesLogPath, true);
        }

        /// <summary>
        /// For fileId "abc" and extension "docx" the copy lives at SecureFileAttachLocation +
        /// "abc\abc.branded.docx".
        /// </summary>
        public void SetupAttachFile(string fileId, string extension, bool reviewMode)
        {
            var directoryFileAttach = SecureFileAttachLocation + fileId + "\\";
            var attachFileName = fileId + ".branded." + extension;
            var directoryNameWithAttachFile = directoryFileAttach + attachFileName;

            // Registration must precede ApplyWriteAttribute, which looks the entry up by this path
            // to store the upload id.
            if (AttachedFilesStorage.ContainsFileId(fileId))
            {
                var attachedFile = AttachedFilesStorage.GetByFileId(fileId);
                attachedFile.Path = directoryNameWithAttachFile;
            }
            else
            {
                AttachedFilesStorage.Add(new AttachedFile(fileId, directoryNameWithAttachFile));
            }

            m_storage.CreateDirectoryWithLogging(directoryFileAttach);

            if (!File.Exists(directoryNameWithAttachFile))
            {
                // A fresh copy of the original file is made only when none exists, then
                // overwritten by a previously uploaded version if the documents service has one.
                File.Copy(SecureFileAttachOrignalPath, directoryNameWithAttachFile);
                ApplyWriteAttribute(directoryNameWithAttachFile, true);
            }
            else
            {
                ApplyWriteAttribute(directoryNameWithAttachFile);
            }

            // Outside review mode the copy is marked read-only; SetAttributes replaces the whole
            // attribute set with ReadOnly alone.
            if (!reviewMode && !(new FileInfo(directoryNameWithAttachFile).IsReadOnly))
                File.SetAttributes(directoryNameWithAttachFile, FileAttributes.ReadOnly);

        }

        /// <summary>
        /// Besides answering, this saves and closes custom editors and uploads writable files as a
        /// side effect.
        /// </summary>
        public bool CheckAnyProcessRunning()
        {
            return CheckProcessRunning();
        }

        /// <summary>
        /// Returns a script alert string; with no running processes, or processesRunning false, it
        /// is alert(""). Messages for several writable files are appended with no separator.
        /// </summary>
        public string BuildPreNavigateReturn(bool processesRunning, bool timeUp = false)
        {
            var message = new StringBuilder("alert(\"");
            if (processesRunning)
            {
                var runningAttachments = new List<RunningAttachment>();
                // Iterates over a copy, so changes to the controller's list during the loop do not
                // affect it.
                runningAttachments.AddRange(m_attachmentController.RunningAttachments);
                foreach (RunningAttachment att in runningAttachments)
                {
                    if (!att.ReadOnly)
                    {
                        // GetFileNameWithoutExtension strips only the last extension, so
                        // "abc.branded.docx" shows as "abc.branded".
                        message.Append(string.Format("Cannot save your {0} file while {1} has it open. Please ensure that you have closed {1} process with Id {2}", Path.GetFileNameWithoutExtension(att.FilePath), att.Process.ApplicationName, att.Process.Id));
                        if (!timeUp)
                            continue;

                        KillProcess(att.Process);
                        continue;
                    }

                    // Processes holding read-only attachments are always killed; those with
                    // writable files only when timeUp is set.
                    KillProcess(att.Process);
                }
            }

            message.Append("\");");
            return message.ToString();
        }

        /// <summary>
        /// Serialized by _saveLockObject. Each return path ends with RegainSecureFileAccess,
        /// including the early exits for a read-only file or a failed read.
        /// </summary>
        public void SaveSecureFileAttach(string fullFilePath, bool isSaveOnFileOpen = false, bool makeReport = false)
        {
            lock (_saveLockObject)
            {
                m_logger.LogDebugEvent($"Saving {fullFilePath}");
                var file = fullFilePath.Split('\\')[fullFilePath.Split('\\').Length - 1];
                var lastIndex = file.LastIndexOf(".", StringComparison.Ordinal);

                // For "C:\a\abc#2.branded.docx" this gives "abc#2.branded"; a file name without a
                // dot makes lastIndex -1 and Substring throws.
                var fileNameWithOutExt = file.Substring(0, lastIndex);

                var file_info = new FileInfo(fullFilePath);

                if (file_info.IsReadOnly)
                {
                    m_logger.LogWarning($"Unable to save file {file_info.FullName} as file may be in use");
                    RegainSecureFileAccess(fullFilePath);
                    return;
                }

                var fa = AttachedFilesStorage.GetByPath(fullFilePath);
                byte[] buffer = null;

                try
                {
                    buffer = isSaveOnFileOpen ? FileSystemHelper.GetBytesFromFileUsingFileStream(fullFilePath) : File.ReadAllBytes(fullFilePath);
                }
                catch (Exception e)
                {
                    m_logger.LogError(e.Message);
                    RegainSecureFileAccess(fullFilePath);
                    return;
                }

                // Files not registered in AttachedFilesStorage fall back to the name without
                // extension and upload id 0.
                var fileId = fa != null ? fa.FileId : fileNameWithOutExt;
                var uploadedId = fa != null ? fa.UploadedId : 0;

                var uploadedName = (fa != null) && (!string.IsNullOrEmpty(fa.ManageUploadId)) ? fa.ManageUploadId : fileId;

                _documentsService.SaveDocument(uploadedId, uploadedName, ExamInstanceId, file, buffer);

                // The part before '#' is the base id, so "abc#2" gives "abc".
                var baseFileId = fileId.Split('#')[0];

                if(m_commandLineArgs.IsHtmlResilence)
                {                 
                    UpdateHtmlResilienceAttachment(baseFileId);
                }

                // Item1 of the result becomes the entry's new upload id; Item2 is the XML document
                // used for the report.
                var saveResult = _documentsService.GetSavedDocumentInfo(uploadedName, ExamInstanceId);
    
                if (fa != null)
                    fa.UploadedId = saveResult.Item1;

                if (makeReport && ReportSecureFileAttachResponse != null)
                {
                    var doc = saveResult.Item2;

                    // The report's Checksum element gets Path set to the base id and UploadedId
                    // set to the full file id.
                    var xmlElement = (XmlElement)doc.SelectSingleNode("Qualifications/Checksum");
                    xmlElement.SetAttribute("Path", baseFileId);
                    xmlElement.SetAttribute("UploadedId", fileId);

                    ReportSecureFileAttachResponse(doc.OuterXml);
                }

                RegainSecureFileAccess(fullFilePath);
            }
        }

        /// <summary>
        /// Derives the document name from the file name without its last extension, e.g.
        /// "abc.branded.docx" gives "abc.branded".
        /// </summary>
        private void ApplyWriteAttribute(string file, bool overWrite = false)
        {
            var uploadId = 0;
            var file1 = file;
            string[] array = file1.Split('\\');
            var text = array[array.Length - 1];
            var num = text.LastIndexOf(".", StringComparison.Ordinal);
            var text2 = text.Substring(0, num);
          
            var documentsBlob = _documentsService.GetDocumentListForItem(text2, ExamInstanceId);
            // The id is parsed only when the returned blob literally contains a nil ExamItemId;
            // otherwise uploadId stays 0.
            if (documentsBlob.Contains("<ExamItemId>nil</ExamItemId>"))
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(documentsBlob);

                if (int.TryParse(xmlDocument.SelectSingleNode("ContentItem/Id").InnerText, out uploadId))
                {
                    // With overWrite, the uploaded document replaces the local file's contents.
                    if (overWrite)
                    {
                        byte[] fileBytes = null;
                        _documentsService.GetUploadedDocument(text2, ExamInstanceId, uploadId, ref fileBytes);

                        if (File.Exists(file1))
                        {
                            File.Delete(file1);
                        }

                        File.WriteAllBytes(file1, fileBytes);
                    }
                    
                }
            }

            // Writes the id, 0 included, to the registered entry, so the path must already be
            // registered, as SetupAttachFile does first.
            AttachedFilesStorage.GetByPath(file1).UploadedId = uploadId;

        }

        /// <summary>
        /// Returns true when some attachment is still open in a process that is not a
        /// CustomEditorProcessWrapper; those attachments are left untouched.
        /// </summary>
        private bool CheckProcessRunning()
        {
	        var msBoxShow = false;
            var tmpProcList = new List<RunningAttachment>();
            lock (lockRoot)
            {
                //Copy the original list to avoid concurrency issues

                foreach (var runningAttachment in m_attachmentController.RunningAttachments.ToList())
                {
                    var addAttachment = true;

                    // Refreshes before reading HasExited so the exit state is re-read.
                    runningAttachment.Process.Refresh();
                    bool hasExited;
                    try
                    {
                        hasExited = runningAttachment.Process.HasExited;
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().LogException(e);
                        // A process whose state cannot be read counts as exited, so its attachment
                        // goes on to be saved.
                        hasExited = true;
                    }


                    if (hasExited == false)
                    {
                        if (runningAttachment.Process is CustomEditorProcessWrapper == false)
                        {
                            addAttachment = false;
                            msBoxShow = true;
                        }
                    }

                    // Kept entries are exited processes plus every custom editor, running or not.
                    if (addAttachment)
                        tmpProcList.Add(runningAttachment);
                }

                foreach (var r in tmpProcList)
                {
                    try
                    {
                        if (r.Process is CustomEditorProcessWrapper)
                        {
                            r.Process.Save();
                            r.Process.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().LogWarning("Unable to save document attempting kill method. Exception: " + e.Message);
                        // A failed editor save or close skips the upload for that attachment.
                        continue;
                    }

                    // Writable files are uploaded with makeReport true, so a checksum report is
                    // sent when a handler is attached.
                    if (r.ReadOnly == false)
                        SaveSecureFileAttach(r.FilePath, false, true);
                }
            }
            return msBoxShow;
        }
    }
}
