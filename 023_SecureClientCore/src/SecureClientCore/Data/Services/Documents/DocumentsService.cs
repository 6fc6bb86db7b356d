/*
 * Handles the documents a candidate uploads as responses to an exam item within an exam session:
 * it validates and stores uploaded files, lists them as XML, renames, deletes and fetches them,
 * tracks upload state, and stores audio recordings as chunks and puts them back together. An
 * upload goes from file path to bytes, then through validation, which reads the item's current
 * document list through GetDocumentListForItem, and then to SaveDocument, which inserts or
 * replaces the row through the data layer. The documents strategy decides whether a list can be
 * fetched and how it is shaped. Most public methods catch and log exceptions and return a result
 * string built by the helper methods with a numeric code, where 3 marks an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using JetBrains.Annotations;
using SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.UploadDocument;
using SecureClientCore.Utility;
using System.Linq;
using System.Text;
using SecureClientCore.Utility.UploadDocument;

namespace SecureClientCore.Data.Services.Documents
{
    /// <summary>
    /// All persistence goes through the data layer; the strategy and the signature wrapper add
    /// per-deployment list handling and file content checks.
    /// </summary>
    public sealed class DocumentsService : IDocumentsService
    {
        /// <summary>
        /// Document type passed to the data layer when an audio recording's document row is
        /// created; ordinary uploads pass type 0.
        /// </summary>
        public const int Mp3DocumentTypeId = 3;
        /// <summary>
        /// Title given to every document row created for audio chunks, whatever the recording's
        /// source.
        /// </summary>
        private const string Mp3FileName = "audio.mp3";

        private readonly IData _data;
        private readonly IHelperMethods _helperMethods;
        private readonly ILogger _logger;
        private readonly IDocumentsStrategy _documentsStrategy;
        private readonly ISignatureAnalyzeWrapper _signatureAnalyzeWrapper;

        public DocumentsService(
            IData data,
            IDocumentsStrategy documentsStrategy,
            ISignatureAnalyzeWrapper signatureAnalyzeWrapper,
            IHelperMethods helperMethods,
            ILogger logger)
        {
            _data = data;
            _signatureAnalyzeWrapper = signatureAnalyzeWrapper;
            _logger = logger;
            _documentsStrategy = documentsStrategy;
            _helperMethods = helperMethods;
        }

        /// <summary>
        /// Reads the file at the local path userFileName and passes the bytes to the byte-array
        /// overload; fileName is the name stored and validated, not the path read.
        /// </summary>
        public string UploadDocument(
            int docId,
            string itemId,
            int examSessionId,
            string userFileName,
            string fileName,
            double maxFileSize)
        {
            byte[] fileData;
            try
            {
                fileData = System.IO.File.ReadAllBytes(userFileName);
            }
            catch (IOException ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "UploadDocument");

                // A read failure is reported with code -1 and the exception's own message, which
                // sets it apart from the validation and save codes.
                return _helperMethods.BuildFullReturn(ex.Message, -1);
            }

            try
            {
                return UploadDocument(docId, itemId, examSessionId, fileName, maxFileSize, fileData);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "UploadDocument");
                return _helperMethods.BuildFullReturn(ex.Message, 3);
            }
        }

        /// <summary>
        /// Validates first and saves only when validation returns key 0; otherwise the validation
        /// code and message become the result, and any exception becomes code 3 with a generic
        /// message.
        /// </summary>
        public string UploadDocument(
            int docId,
            string itemId,
            int examSessionId,
            string fileName,
            double maxFileSize,
            byte[] fileData)
        {
            try
            {
                var validate = ValidateUploadedDocument(docId, itemId, examSessionId, fileName, maxFileSize, fileData);
                if (validate.Key == 0)
                {
                    return SaveUploadedDocument(docId, itemId, examSessionId, fileName, fileData);
                }

                return _helperMethods.BuildFullReturn(validate.Value, validate.Key);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogError("Unhandled error: " + ex.Message, "DocumentsService", "UploadDocument");
                return _helperMethods.BuildFullReturn("Unexpected error occurred", 3);
            }
        }

        /// <summary>
        /// Returns (0, empty) when the upload is allowed, 4 when the name clashes with a stored
        /// document or the content type is rejected, and 2 when the size limit is exceeded; the
        /// checks run in order, so a failed content check replaces an earlier size result.
        /// </summary>
        public KeyValuePair<int, string> ValidateUploadedDocument(
            int docId,
            string itemId,
            int examSessionId,
            string fileName,
            double maxFileSize,
            byte[] fileData)
        {
            var result = new KeyValuePair<int, string>(0, string.Empty);

            // Converts bytes to mebibytes so it can be compared with maxFileSize; for example
            // 3,145,728 bytes gives 3.0, which exceeds a limit of 2.5 and yields code 2.
            double fileSize = Convert.ToDouble(fileData.Length) / 1048576;

            // The name and id check comes first and returns at once, so the size and content
            // checks run only for names that are allowed.
            if (!IsExistingItemResponseDocument(docId, fileName, itemId, examSessionId))
            {
                return new KeyValuePair<int, string>(4, TextResources.DocumentsService_UploadDocument_DocumentUploadIsNotSupportedRuleDescriptionMessageError);
            }

            if (fileSize > maxFileSize)
            {
                result = new KeyValuePair<int, string>(2, "The selected file exceeds the upload limits.");
            }

            // Only file names whose type the wrapper supports get a content signature check;
            // others pass on size alone.
            if (_signatureAnalyzeWrapper.SupportSignatureCheck(fileName))
            {
                using (var stream = new MemoryStream(fileData))
                {
                    if (_signatureAnalyzeWrapper.CheckType(stream, fileName) == false)
                    {
                        result = new KeyValuePair<int, string>(4, "The selected document is not supported by the system.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// docId 0 inserts a new document row and any other value replaces that row; the result is
        /// the document id as a string, or empty when the backend reports failure.
        /// </summary>
        public string SaveDocument(
            int docId,
            string itemId,
            int examSessionId,
            string fileName,
            byte[] fileData)
        {
            string result = string.Empty;
            if (docId == 0)
            {
                string res = _data.InsertDocument(itemId, examSessionId, fileName, fileData, 0);

                // A non-numeric backend result makes int.Parse throw, and the caller turns that
                // into code 3.
                if (res != null && int.Parse(res) > 0)
                    result = res;
            }
            else
            {
                // We update
                if (_data.ReplaceUploadedDocument(docId, itemId, examSessionId, fileName, fileData) != "0")
                {
                    // Replacement keeps the caller's id, so the id never changes after the first
                    // save.
                    result = docId.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the XML list of an item's documents; the strategy may refuse the lookup, and that
        /// is reported like an empty list with code 1, while any exception, including a null
        /// DataSet, becomes code 3.
        /// </summary>
        public string GetDocumentListForItem(string itemId, int examSessionId)
        {
            string result = string.Empty;
            try
            {
                bool noDocuments = false;

                if (_documentsStrategy.CanGetDocumentListForItem(itemId, examSessionId))
                {
                    DataSet ds = _documentsStrategy.GetDocumentListForItemDataSet(itemId, examSessionId);
                    if (ds == null)
                        throw new CCoreException(EErrorCodes.Unspecified);

                    if (_documentsStrategy.IsDocumentListForItemDataSetEmpty(ds))
                    {
                        //no documents
                        noDocuments = true;
                    }
                    else
                    {
                        StringBuilder resXml = new StringBuilder();
                        int docId;
                        string extension;
                        int hasFile;
                        string creationDate;
                        // Each row adds one Document element; titles and the item id are wrapped
                        // in CDATA so that markup characters in them do not break the XML.
                        using (DataTableReader rdr = ds.CreateDataReader())
                        {
                            resXml.Append("<ResultArea><Documents>");

                            //add document list
                            while (rdr.Read())
                            {
                                //some web services is using this, need to keep the XML structure
                                string curTitle = (string)rdr["Title"];

                                docId = Convert.ToInt32(rdr["Id"], CultureInfo.CurrentCulture);
                                creationDate = (string)rdr["CreationDate"];
                                hasFile = Convert.ToInt32(rdr["HasFile"], CultureInfo.CurrentCulture);
                                resXml.Append(@"<Document>");

                                // In this layout the stored "yyyy-MM-dd HH:mm:ss" creation date is
                                // reformatted to day/month/year with minutes, and a value in any
                                // other format throws and ends in code 3; the other layout copies
                                // the stored text unchanged.
                                if (_documentsStrategy.IncludeItemIdToDocumentListForItem())
                                {
                                    resXml.Append(@"<itemid><![CDATA[" + itemId + @"]]></itemid>");
                                    extension = (string)rdr["Extension"];
                                    resXml.Append(@"<extension>" + extension + @"</extension>");
                                    DateTime uploadDate = DateTime.ParseExact(creationDate, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                    resXml.Append(@"<uploaddate>" + uploadDate.ToString("dd/MM/yyyy HH:mm") + @"</uploaddate>");
                                }
                                else
                                {
                                    resXml.Append(@"<uploaddate>" + creationDate + @"</uploaddate>");
                                }

                                resXml.Append(@"<filename><![CDATA[" + curTitle + @"]]></filename>");
                                resXml.Append(@"<docid>" + docId.ToString() + @"</docid>");
                                resXml.Append(@"<hasfile>" + hasFile.ToString() + @"</hasfile>");
                                resXml.Append(@"</Document>");
                            }

                            //finish
                            resXml.Append(@"</Documents></ResultArea>");
                        }

                        result = resXml.ToString();
                    }
                }
                else
                {
                    noDocuments = true;
                }

                // Both the refused lookup and the empty DataSet end here, so callers cannot tell
                // them apart.
                if (noDocuments)
                {
                    result = _helperMethods.BuildFullReturn("No documents were found.", 1);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "GetDocumentListForItem");

                result = _helperMethods.BuildFullReturn("Cannot get the submitted documents.", 3);
            }

            return result;
        }

        /// <summary>
        /// The data layer returns "1" on success; any other value gives code 1, and an exception
        /// gives code 3.
        /// </summary>
        public string RenameDocument(string itemId, int examSessionId, int documentId, string newDocName)
        {
            string result;

            try
            {
                string backendResult = _data.RenameDocuments(itemId, examSessionId, documentId, newDocName);
                if (backendResult == "1")
                {
                    result = _documentsStrategy.BuildSuccessfulResultForDocument();
                }
                else
                {
                    result = _helperMethods.BuildFullReturn("Could not rename document", 1);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "RenameDocument");
                result = _helperMethods.BuildFullReturn("Renaming document failed", 3);
            }

            return result;
        }

        /// <summary>
        /// Follows the same result convention as RenameDocument: "1" from the backend means
        /// success.
        /// </summary>
        public string DeleteUploadedDocument(string itemId, int examSessionId, int documentId)
        {
            string result;

            try
            {
                string backendResult = _data.DeleteDocument(itemId, examSessionId, documentId);
                if (backendResult == "1")
                {
                    result = _documentsStrategy.BuildSuccessfulResultForDocument();
                }
                else
                {
                    result = _helperMethods.BuildFullReturn("Could not delete document", 1);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "DeleteUploadedDocument");
                result = _helperMethods.BuildFullReturn("Deletion of document failed", 3);
            }

            return result;
        }

        /// <summary>
        /// Checks the uploaded count before reading, so a missing document gives code 2 and the
        /// data layer's read is not called.
        /// </summary>
        public string GetUploadedDocument(string itemId, int examSessionId, int docId, ref byte[] fileContent)
        {
            const string Query = "File found";

            string result = string.Empty;
            try
            {
                int docCount;
                string queryResult;
                // Cleared first so the caller gets null whenever no read happened.
                fileContent = null;
                _data.GetNumberofUploadedItems(docId, itemId, examSessionId, out docCount);

                if (docCount > 0)
                {
                    queryResult = _data.GetUploadedDocument(itemId, examSessionId, docId, ref fileContent);
                    // Only the exact text "File found" from the data layer counts as a successful
                    // read; anything else gives code 1 even if bytes were filled in.
                    result = (queryResult == Query)
                        ? _helperMethods.BuildSuccessfulResult(queryResult)
                        : _helperMethods.BuildFullReturn("Cannot read uploaded document.", 1);
                }
                else
                {
                    result = _helperMethods.BuildFullReturn("No file uploaded.", 2);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "GetUploadedDocument");
                result = _helperMethods.BuildFullReturn("Cannot get uploaded document.", 3);
            }

            return result;
        }

        /// <summary>
        /// Records an upload's state together with its central document id, preferring the id the
        /// backend already holds.
        /// </summary>
        public string SetUploadedDocumentStateAndCentralDocId(int examSessionId, int documentId, int centralDocId)
        {
            string result = string.Empty;

            try
            {
                int backendDocId;
                _data.GetDocumentCentralId(documentId, examSessionId, out backendDocId);

                _logger.LogDebugEvent(
                    string.Format("Received call from client with examSessionId = {0}," +
                                  " fileId = {1}, new centralDocId = {2}, backendDocId = {3}", examSessionId,
                        documentId, backendDocId, centralDocId),
                    "DocumentsService", "SetUploadedDocumentStateAndCentralDocId");

                if (backendDocId <= 0)
                {
                    //sometimes it can happen that the central document id cannot be identified from either client or backend side
                    //in theses case, we use the javascript value from client
                    backendDocId = centralDocId;
                }

                // The data layer signals success with "ok"; that raw text is then replaced by a
                // built success or failure result.
                result = _data.SetUploadedDocumentState(examSessionId, documentId, backendDocId);

                result = (result == "ok")
                    ? this._helperMethods.BuildSuccessfulResult("Updated upload document")
                    : this._helperMethods.BuildFullReturn("Failed updating upload document state", 1);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "SetUploadedDocumentStateAndCentralDocId");

                result = this._helperMethods.BuildFullReturn("Exception updating upload document state",
                    3);

            }

            return result;
        }

        public string SetUploadedAudioChunkState(int id)
        {
            string result = string.Empty;

            try
            {
                // Success here also depends on the literal "ok" coming back from the data layer.
                result = _data.SetUploadedAudioChunkState(id, -1);

                result = (result == "ok")
                    ? _helperMethods.BuildSuccessfulResult("Updated upload state")
                    : _helperMethods.BuildFullReturn("Failed updating upload state", 1);
            }
            catch (Exception ex)
            {
                Logger.GetInstance()
                    .LogException(ex, "DocumentsService", "SetUploadedAudioChunkState");

                result = _helperMethods.BuildFullReturn("Exception updating upload state", 3);
            }

            return result;
        }

        /// <summary>
        /// Returns the id from the first docid element in the item's document list together with
        /// the parsed list; when no list is returned the id is 0 and the XmlDocument is empty.
        /// </summary>
        public Tuple<int, XmlDocument> GetSavedDocumentInfo([NotNull] string fileId, int examSessionId)
        {
            XmlDocument doc = null;
            var backendId = 0;

            doc = new XmlDocument();
            var documents = GetDocumentListForItem(fileId, examSessionId);
            if (documents.Contains("<ResultArea>"))
            {
                doc.LoadXml(documents);
                // A docid value that does not parse leaves the id at 0.
                int.TryParse(doc.SelectSingleNode("//docid").InnerText, out backendId);
            }

            return new Tuple<int, XmlDocument>(backendId, doc);
        }

        /// <summary>
        /// Stores audio chunks under one document; when saving all attempts with no document id,
        /// the first document already listed for the item is reused so that attempts add up under
        /// one row.
        /// </summary>
        public int SaveAudioChunks(
            int documentId,
            string itemId,
            int examSessionId,
            List<AudioChunk> audioChunks,
            bool saveAllAttempts)
        {
            // If no document is listed, documentId stays 0 and the private SaveDocument overload
            // creates a new audio document.
            if (documentId == 0 && saveAllAttempts)
            {
                DataSet ds;
                _data.GetDocumentListForItem(itemId, examSessionId, out ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    documentId = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());
                }
            }

            return SaveDocument(documentId, audioChunks, itemId, examSessionId, saveAllAttempts);
        }

        /// <summary>
        /// Returns the chunk contents of the document's last attempt in playback order, sorted by
        /// attempt and then chunk id, so chunks stored out of order still come back in sequence.
        /// </summary>
        public string[] DownloadAudio(int documentId)
        {
            var enumerableAudioChunks = GetGetAllDataChuncksForUploadingLastAttempt(documentId);

            return enumerableAudioChunks.OrderBy(message => message.Attempt).ThenBy(message => message.ChunkId)
                .Select(message => message.Content).ToArray();
        }

        /// <summary>
        /// Passes straight to the data layer; no result or error handling is added here.
        /// </summary>
        public void RemoveAudioChunksByKeycode(string keycode)
        {
            _data.RemoveAudioChunksByKeycode(keycode);
        }

        /// <summary>
        /// Reads all rows of the DataSet's tables through one reader and turns them into chunk
        /// objects; the reader is disposed once the list is built.
        /// </summary>
        private static List<CUploadChunk> ExtractList(DataSet set)
        {
            using (var dataTableReader = set.CreateDataReader())
            { 
                return CUploadChunkXmlSerializationHelper.ReadDocumentChunks(dataTableReader);
            }
        }

        private IEnumerable<CUploadChunk> GetGetAllDataChuncksForUploadingLastAttempt(int docId)
        {
            DataSet set;
            _data.GetAllDataChunksForUploadingLastAttempt(docId, out set);


            return ExtractList(set);
        }


        /// <summary>
        /// Turns SaveDocument's id string into the response: an empty id gives code 1, and
        /// otherwise the id is wrapped in an uploadedDocument/fileId fragment.
        /// </summary>
        private string SaveUploadedDocument(int docId, string itemId, int examSessionId, string fileName, byte[] fileData)
        {
            var res = SaveDocument(docId, itemId, examSessionId, fileName, fileData);
            string newFileId;
            if (string.IsNullOrEmpty(res))
            {
                return _helperMethods.BuildFullReturn("Error creating document in backend", 1);
            }
            else
            {
                newFileId = res;
            }

            return _helperMethods.BuildSuccessfulResult(
                string.Format("<uploadedDocument>"
                              + "<fileId>{0}</fileId></uploadedDocument>", newFileId));
        }

        /// <summary>
        /// Returns true when no stored document has this file name, or when docId is non-zero and
        /// the stored document with that name has that same id; a new upload (docId 0) whose name
        /// is already taken returns false.
        /// </summary>
        private bool IsExistingItemResponseDocument(int docId, string fileName, string itemId, int examSessionId)
        {
            //read doumentsa associated for item response
            string documentsXml = GetDocumentListForItem(itemId, examSessionId);
            // The whole list is lowercased so the XPath can match file names case-insensitively;
            // the CDATA marker must then be put back in upper case, because XML only accepts it in
            // that form.
            documentsXml = documentsXml.ToLower().Replace("<![cdata[", "<![CDATA[");

            //get node belonging to itemid
            XmlDocument documents = new XmlDocument();
            documents.LoadXml(documentsXml);
            // Element names in the path are lowercase because the markup was lowercased too; for
            // example "Essay.DOCX" is matched as "essay.docx".
            XmlNode node =
                documents.SelectSingleNode("/resultarea/documents/document[filename=\"" +
                                           fileName.ToLower().Replace("'", "\\'") + "\"]");

            //check if we found a doc node and if an id is specified
            if (docId != 0 && node != null)
            {
                // Replacing document 12 is allowed only if the node with this name holds docid 12;
                // a name clash with another document gives false.
                return node.SelectSingleNode("docid[.=\"" + docId.ToString() + "\"]") != null;
            }

            return node == null;
        }


        /// <summary>
        /// Creates the audio document when no id is given and then inserts each chunk under it,
        /// returning the id that was used.
        /// </summary>
        private int SaveDocument(int docId, List<AudioChunk> audioChunks, string itemId, int examSessionId, bool saveAllAttempts)
        {
            int documentId = docId;

            if (documentId == 0)
            {
                //Insert document
                documentId = Convert.ToInt32(_data.InsertDocument(itemId, examSessionId, Mp3FileName, null, Mp3DocumentTypeId));
            }

            foreach (AudioChunk chunk in audioChunks)
            {
                AudioChunk auidoChunk = chunk;
                // When all attempts are kept, every chunk is saved as attempt 1, and this also
                // changes the chunk objects in the caller's list.
                auidoChunk.Attempt = (saveAllAttempts) ? 1 : chunk.Attempt;
                _data.InsertAudioChunk(documentId, auidoChunk.Attempt, auidoChunk.ChunkId, auidoChunk.Content, 0);
            }

            return documentId;
        }
    }
}
