/*
 * Manages documents attached to exam items, including uploaded files and recorded audio chunks, on
 * top of a data layer, a documents strategy and a file-signature checker. An upload runs in order:
 * the path overload reads the file, the byte overload validates it, and then
 * SaveDocumentInternally stores it through SaveDocument. Validation needs the item's document list
 * as XML from GetDocumentListForItem, which GetSavedDocumentInfo also parses. Most public methods
 * catch exceptions and return strings built by the helper methods instead of throwing. Audio is
 * stored per chunk against a document row that is created on demand and is read back ordered by
 * attempt and chunk id.
 */
using SecureClient.Common;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.Html;
using SecureClientCore.Model.Local;
using SecureClientCore.Model.UploadDocument;
using SecureClientCore.Utility.UploadDocument;
using SecureClientCore.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace SecureClientCore.Data.Services.Documents
{
    public sealed class DocumentsService : IDocumentsService
    {
        /// <summary>
        /// Document type id written with the placeholder audio document that SaveAudioChunksToDB
        /// inserts when no document exists yet.
        /// </summary>
        public const int Mp3DocumentTypeId = 3;
        /// <summary>
        /// File name given to that audio document; it is inserted with null content because the
        /// audio itself lives in the chunk rows.
        /// </summary>
        private const string Mp3FileName = "audio.mp3";

        private readonly IData _data;
        private readonly IHelperMethods _helperMethods;
        private readonly ILogger _logger;
        private readonly IDocumentsStrategy _documentsStrategy;
        private readonly ISignatureAnalyzeWrapper _signatureAnalyzeWrapper;

        public DocumentsService(IData data, IDocumentsStrategy documentsStrategy,
                                ISignatureAnalyzeWrapper signatureAnalyzeWrapper,
                                IHelperMethods helperMethods, ILogger logger)
        {
            _data = data;
            _helperMethods = helperMethods;
            _logger = logger;
            _documentsStrategy = documentsStrategy;
            _signatureAnalyzeWrapper = signatureAnalyzeWrapper;
        }

        #region IDocumentsService Members

        /// <summary>
        /// Reads the upload from a local path and passes the bytes to the byte-array overload. A
        /// read failure is logged and its exception message is returned through BuildFullReturn
        /// without a code. Any other exception from the overload is returned with code 3.
        /// </summary>
        public string UploadDocument(int docId, string itemId, int examSessionId,
                                     string userFileName, string fileName, double maxFileSize)
        {
            #region Initialize

            byte[] bytesFileContent;

            #endregion

            #region Body

            try
            {
                bytesFileContent = File.ReadAllBytes(userFileName);
            }
            catch (IOException exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "UploadDocument", 66);
                return _helperMethods.BuildFullReturn(exc.Message);
            }

            try
            {
                return UploadDocument(docId, itemId, examSessionId, fileName,
                                        maxFileSize, bytesFileContent);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "DocumentsService", "UploadDocument", 631);
                return _helperMethods.BuildFullReturn(ex.Message, 3);
            }

            #endregion
        }
        
        /// <summary>
        /// Validates first and saves only when the validation key is 0. A non-zero key, such as 2
        /// or 4 from ValidateUploadedDocument, is returned with its message. Exceptions, including
        /// a non-numeric id from SaveDocument, become a failure string with code 3.
        /// </summary>
        public string UploadDocument(int docId, string itemId, int examSessionId, string fileName,
                                     double maxFileSize, byte[] fileData)
        {
            #region Body

            try
            {
                KeyValuePair<int, string> kvp = ValidateUploadedDocument(docId, itemId, examSessionId,
                                                                        fileName, maxFileSize, fileData);

                if (kvp.Key != 0)
                {
                    return _helperMethods.BuildFullReturn(kvp.Value, kvp.Key);
                }

                return SaveDocumentInternally(docId, itemId, examSessionId, fileName, fileData);
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogError("Error: " + e.Message, "DocumentsService",
                                              "UploadDocument", 175);
                return _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }

            #endregion
        }

        /// <summary>
        /// Returns key 0 with an empty message when the upload passes. A duplicate name returns key
        /// 4 and skips the other checks. Otherwise the size check and then the signature check run
        /// in that order, so a failed signature check replaces a size result.
        /// </summary>
        public KeyValuePair<int, string> ValidateUploadedDocument(int docId, string itemId, int examSessionId,
                                                                  string fileName, double maxFileSize, byte[] fileData)
        {
            #region Initialize

            KeyValuePair<int, string> kvp = new KeyValuePair<int, string>(0, string.Empty);

            #endregion

            #region Body

            // Converts bytes to megabytes using 1048576 bytes per MB. For example, 3145728 bytes
            // gives 3.0, which exceeds a maxFileSize of 2.5.
            double sizeInMb = Convert.ToDouble(fileData.Length) / 1048576;

            if (!IsFileNameUniqueForItem(docId, fileName, itemId, examSessionId))
            {
                kvp = new KeyValuePair<int, string>(4,
                                                    Constants.CONST_DUPLICATED_FILENAME);
            }
            else
            {
                if (sizeInMb > maxFileSize)
                {
                    kvp = new KeyValuePair<int, string>(2,
                                                        Constants.CONST_MAX_FILESIZE_EXCEEDED);
                }

                // The signature check runs only for file names the wrapper supports; other types
                // pass on name and size alone.
                if (_signatureAnalyzeWrapper.SupportSignatureCheck(fileName))
                {
                    // The bytes are wrapped in a MemoryStream so the wrapper can inspect the
                    // content without writing a file.
                    using(MemoryStream msCheckFile = new MemoryStream(fileData))
                    {
                        if (!_signatureAnalyzeWrapper.CheckType(msCheckFile, fileName))
                        {
                            kvp = new KeyValuePair<int, string>(4,
                                                                                Constants.CONST_NOT_AN_ALLOWED_FILETYPE);
                        }
                    }
                }
            }

            #endregion

            #region Return

            return kvp;

            #endregion
        }

        /// <summary>
        /// Returns the stored document id as a string, or an empty string when nothing was stored.
        /// SaveDocumentInternally relies on that empty string to detect failure.
        /// </summary>
        public string SaveDocument(int docId, string itemId, int examSessionId, string fileName,
                                   byte[] fileData)
        {
            #region Initialize

            string resultDocId = string.Empty;

            #endregion

            #region Body

            // An id of 0 means a new document, which is inserted with type 0. Any other id
            // replaces that existing document.
            if (docId == 0)
            {
                string strResult = _data.InsertDocument(itemId, examSessionId, fileName,
                                                        fileData, 0);

                // Only a positive parsed id counts as success. A non-numeric result throws here,
                // and the upload overload catches it.
                if ((strResult != null) && (int.Parse(strResult) > 0))
                {
                    resultDocId = strResult;
                }
            }
            else if (_data.ReplaceUploadedDocument(docId, itemId, examSessionId, fileName, fileData) == Constants.CONST_SUCCESS)
            {
                resultDocId = docId.ToString();
            }

            #endregion

            return resultDocId;
        }

        /// <summary>
        /// Builds a Documents/Aws XML string with one Document element per row. The result is the
        /// failure return when the strategy refuses the request or the data set is empty, and the
        /// failure return with code 3 on any exception, including a null data set.
        /// </summary>
        public string GetDocumentListForItem(string itemId, int examSessionId)
        {
            #region Initialize

            int fileScore = 0;
            string allowedDate = string.Empty, fileDate = string.Empty;
            int fileSize = 0;
            string fileName;

            string strReturn = string.Empty;

            #endregion

            #region Body

            try
            {
                bool failed = false;

                if (_documentsStrategy.CanGetDocumentListForItem(itemId, examSessionId))
                {
                    DataSet dsDocInfo = _documentsStrategy.GetDocumentListForItemDataSet(itemId, examSessionId);

                    if (dsDocInfo == null)
                    {
                        throw new CCoreException(EErrorCodes.SecureClientDocumentException);
                    }

                    if (_documentsStrategy.IsDocumentListForItemDataSetEmpty(dsDocInfo))
                    {
                        failed = true;
                    }
                    else
                    {
                        StringBuilder sbResult = new StringBuilder();

                        using (DataTableReader docReader = dsDocInfo.CreateDataReader())
                        {
                            sbResult.Append("<Documents>");
                            sbResult.Append("<Aws>");

                            while (docReader.Read())
                            {
                                fileName = (string)docReader["Filename"];
                                // Score and FileSize are converted using the current culture,
                                // while AllowedDate is read as a string.
                                fileScore = Convert.ToInt32(docReader["Score"], CultureInfo.CurrentCulture);
                                allowedDate = (string)docReader["AllowedDate"];
                                fileSize = Convert.ToInt32(docReader["FileSize"], CultureInfo.CurrentCulture);

                                sbResult.Append("<Document>");

                                // When the strategy asks for it, each Document also carries the
                                // item id and file date. AllowedDate is then re-parsed from the
                                // CDATA date format and written in the SQL date format, so a date
                                // that does not match the CDATA format throws and fails the whole
                                // list.
                                if (_documentsStrategy.IncludeItemIdToDocumentListForItem())
                                {
                                    sbResult.Append("<Item id=\"" + itemId + "\"/>");

                                    fileDate = (string)docReader["FileDate"];
                                    sbResult.Append("<FileDate>" + fileDate + "</FileDate>");

                                    DateTime dt = DateTime.ParseExact(allowedDate, Constants.CONST_DATE_FORMAT_CDATA,
                                                                                System.Globalization.CultureInfo.InvariantCulture);
                                    sbResult.Append("<AllowedDate>" + dt.ToString(Constants.CONST_SQL_DATE_FORMAT) + "</AllowedDate>");              
                                }
                                else
                                {
                                    sbResult.Append("<AllowedDate>" + allowedDate + "</AllowedDate>");
                                }

                                // Values are appended as they are read from the row;
                                // IsFileNameUniqueForItem later searches these Name elements.
                                sbResult.Append("<Name>" + fileName + "</Name>");
                                sbResult.Append("<Score>" + fileScore.ToString() + "</Score>");
                                sbResult.Append("<FileSize>" + fileSize.ToString() + "</FileSize>");
                                sbResult.Append("</Document>");
                            }
                            sbResult.Append("</Aws>");
                            sbResult.Append("</Documents>");
                        }

                        strReturn = sbResult.ToString();
                    }
                }
                else
                {
                    failed = true;
                }

                if (failed)
                {
                    strReturn = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
                }
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "GetDocumentListForItem", 16);
                strReturn = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }
            #endregion

            return strReturn;
        }

        /// <summary>
        /// Success is reported only when the data layer returns
        /// ConstantsData.CONST_FILE_DOESNT_EXIST. In that case the strategy builds the result, and
        /// any other return string becomes the failure return.
        /// </summary>
        public string RenameDocument(string itemId, int examSessionId, int documentId, string newDocName)
        {
            #region Body

            string strReturn;

            try
            {
                strReturn = _data.RenameDocuments(itemId, examSessionId, documentId, newDocName);
                if (strReturn != ConstantsData.CONST_FILE_DOESNT_EXIST)
                {
                    return _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
                }
                strReturn = _documentsStrategy.BuildSuccessfulResultForDocument();
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "RenameDocument", 773);
                strReturn = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }

            #endregion

            return strReturn;
        }

        /// <summary>
        /// Follows the same result mapping as RenameDocument: the success result comes from the
        /// strategy only when the data layer returns ConstantsData.CONST_FILE_DOESNT_EXIST.
        /// </summary>
        public string DeleteUploadedDocument(string itemId, int examSessionId, int documentId)
        {
            #region Body

            string strReturn;

            try
            {
                strReturn = _data.DeleteDocument(itemId, examSessionId, documentId);
                if (strReturn != ConstantsData.CONST_FILE_DOESNT_EXIST)
                {
                    return _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
                }
                strReturn = _documentsStrategy.BuildSuccessfulResultForDocument();
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "DeleteUploadedDocument", 872);
                strReturn = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }

            #endregion

            return strReturn;
        }

        /// <summary>
        /// The content comes back through the ref parameter, which is cleared first so a failed
        /// lookup does not leave the caller's earlier bytes in place.
        /// </summary>
        public string GetUploadedDocument(string itemId, int examSessionId, int docId, ref byte[] fileContent)
        {
            #region Initialize

            string strReturn = string.Empty, strDBReturn;
            int maxAttempt;

            #endregion

            #region Body

            try
            {
                fileContent = null;

                strDBReturn = _data.GetUploadedDocument(itemId, examSessionId, docId, ref fileContent);

                // When the data layer returns this constant, the attempt count decides the result.
                // A count above 0 gives a successful result wrapping the database string, and 0
                // gives the invalid-attempt return with code 2.
                if (strDBReturn == ConstantsData.CONST_FILE_DOESNT_EXIST)
                {
                    _data.GetNumberofUploadedItems(docId, itemId, examSessionId, out maxAttempt);

                    if (maxAttempt > 0)
                    {
                        strReturn = _helperMethods.BuildSuccessfulResult(strDBReturn);
                    }
                    else
                    {
                        strReturn = _helperMethods.BuildFullReturn(ConstantsData.CONST_INVALID_ATTEMPT, 2);
                    }
                }
                else
                {
                    strReturn = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
                }
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "GetUploadedDocument", 649);
                strReturn = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }

            #endregion

            return strReturn;
        }

        /// <summary>
        /// Stores the upload state together with a central document id. A positive central id
        /// already recorded locally takes precedence over the one passed in, and the swap is
        /// logged. The data result maps to success or failure in the same way as
        /// SetUploadedAudioChunkState.
        /// </summary>
        public string SetUploadedDocumentStateAndCentralDocId(int examSessionId, int documentId, int centralDocId)
        {
            #region Initialize

            string stringResult = string.Empty;

            #endregion

            #region Body

            try
            {
                _data.GetDocumentCentralId(documentId, examSessionId, out int existingCentralDocId);
                // A value of 0 or below is treated as no stored central id, so the caller's
                // centralDocId is used.
                if (existingCentralDocId > 0)
                {
                    _logger.LogDebugEvent($"Session Id:{examSessionId}, Document Id:{documentId} Document Central Id: {existingCentralDocId} already exist in local database and is being used. 11107774 was sent from web service: {centralDocId}", "DocumentsService", "SetUploadedDocumentStateAndCentralDocId", 1147);
                    centralDocId = existingCentralDocId;
                }

                stringResult = _data.SetUploadedDocumentState(examSessionId, documentId, centralDocId);
                stringResult = stringResult == ConstantsData.CONST_FILE_DOESNT_EXIST
                               ? _helperMethods.BuildSuccessfulResult(Constants.CONST_SUCCESS)
                               : _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "SetUploadedDocumentStateAndCentralDocId", 1148);
                stringResult = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }

            #endregion

            return stringResult;
        }

        /// <summary>
        /// Marks one audio chunk row by passing -1 as the second argument to the data layer. The
        /// result counts as success only when that call returns
        /// ConstantsData.CONST_FILE_DOESNT_EXIST.
        /// </summary>
        public string SetUploadedAudioChunkState(int id)
        {
            #region Initialize

            string stringResult = string.Empty;

            #endregion

            #region Body

            try
            {
                stringResult = _data.SetUploadedAudioChunkState(id, -1);
                stringResult = stringResult == ConstantsData.CONST_FILE_DOESNT_EXIST
                               ? _helperMethods.BuildSuccessfulResult(Constants.CONST_SUCCESS)
                               : _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc, "DocumentsService", "SetUploadedAudioChunkState", 1149);
                stringResult = _helperMethods.BuildFullReturn(Constants.CONST_FAILURE, 3);
            }

            #endregion

            return stringResult;
        }

        /// <summary>
        /// Returns the document id read from the item's list XML together with the loaded document.
        /// When the list contains the record-not-found marker, the result is id 0 with an empty
        /// XmlDocument.
        /// </summary>
        public Tuple<int, XmlDocument> GetSavedDocumentInfo(string fileId, int examSessionId)
        {
            #region Initialize

            XmlDocument xmlChecksumStatus = new XmlDocument();
            string strReturn = GetDocumentListForItem(fileId, examSessionId);
            int documentId = 0;

            #endregion

            #region Body

            if (strReturn.Contains(Constants.CONST_RECORD_NOT_FOUND_XML))
                return new Tuple<int, XmlDocument>(documentId, xmlChecksumStatus);

            xmlChecksumStatus.LoadXml(strReturn);
            // TryParse leaves documentId at 0 when the node text is not an integer.
            int.TryParse(xmlChecksumStatus.SelectSingleNode(Constants.CONST_DOCUMENT_XML_NAME).InnerText, out documentId);

            #endregion

            #region Return

            return new Tuple<int, XmlDocument>(documentId, xmlChecksumStatus);

            #endregion
        }

        /// <summary>
        /// With saveAllAttempts set and no documentId, the chunks attach to the first document
        /// already listed for the item, if one exists. If none is found, the id stays 0 and
        /// SaveAudioChunksToDB creates one. The id used is returned.
        /// </summary>
        public int SaveAudioChunks(int documentId, string itemId, int examSessionId, List<AudioChunk> audioChunks, bool saveAllAttempts)
        {
            var doItemInsert = documentId == 0 && saveAllAttempts;

            if (doItemInsert)
            {
                _data.GetDocumentListForItem(itemId, examSessionId, out DataSet dsDocInfo);
                if (dsDocInfo.Tables[0].Rows.Count > 0)
                {
                    documentId = Convert.ToInt32(dsDocInfo.Tables[0].Rows[0][ConstantsData.CONST_DOCUMENT_ID].ToString());
                }
            }

            return SaveAudioChunksToDB(documentId, audioChunks, itemId, examSessionId, saveAllAttempts);
        }
        
        /// <summary>
        /// Returns chunk contents in attempt order and then chunk id order, so chunk 2 of attempt 1
        /// comes before chunk 1 of attempt 2.
        /// </summary>
        public string[] DownloadAudio(int documentId)
        {
            return GetUploadedChunksLastAttempt(documentId)
                        .OrderBy(a=> a.Attempt)
                        .ThenBy(a=> a.ChunkId)
                        .Select(a => a.Content)
                        .ToArray();
        }

        public void RemoveAudioChunksByKeycode(string keycode)
        {
            this._data.RemoveAudioChunksByKeycode(keycode);
        }

        #endregion

        #region Private methods
        
        /// <summary>
        /// Reads the data set's rows into chunk objects through the serialization helper; the
        /// reader is disposed once the list is built.
        /// </summary>
        private static List<CUploadChunk> ExtractDataChunks(DataSet dsDocData)
        {
            using (DataTableReader docReader = dsDocData.CreateDataReader())
            {
                return CUploadChunkXmlSerializationHelper.ReadDocumentChunks(docReader);
            }
        }

        private IEnumerable<CUploadChunk> GetUploadedChunksLastAttempt(int documentId)
        {
            _data.GetAllDataChunksForUploadingLastAttempt(documentId, out DataSet dsDocData);

            return ExtractDataChunks(dsDocData);
        }

        /// <summary>
        /// Wraps SaveDocument so that an empty id becomes the failure return and a stored id is
        /// formatted into the save-document result string.
        /// </summary>
        private string SaveDocumentInternally(int docID, string itemID, int examSessionID, string fileName, byte[] fileData)
        {
            #region Initialize

            string documentId = SaveDocument(docID, itemID, examSessionID, fileName, fileData);

            #endregion
            
            #region Body

            if (string.IsNullOrEmpty(documentId))
            {
                return _helperMethods.BuildFullReturn(Constants.CONST_FAILURE);
            }

            #endregion

            #region Return

            return _helperMethods.BuildSuccessfulResult(string.Format(Constants.CONST_RESULT_SAVE_DOCUMENT, documentId));

            #endregion

        }

        /// <summary>
        /// Checks the new name against the Name elements of the item's document list XML. Both the
        /// list text and the name are lower-cased, so names that differ only in case collide. An
        /// ampersand in the name is written as &amp;amp; before the name is placed between the
        /// XPath constants.
        /// </summary>
        private bool IsFileNameUniqueForItem(int docId, string fileName, string itemId, int examSessionId)
        {
            #region Initialize

            var isUnique = true;
            var xmlChecksumStatus = new XmlDocument();
            string resultDocs = GetDocumentListForItem(itemId, examSessionId);

            #endregion

            #region Body

            resultDocs = resultDocs.ToLower();
            xmlChecksumStatus.LoadXml(resultDocs);
            string xpath = Constants.CONST_XPATH_NAME_NODE + fileName.ToLower().Replace("&", "&amp;") + Constants.CONST_XPATH_CLOSED_BRACE;
            var foundNode = xmlChecksumStatus.SelectSingleNode(xpath);
            // A match is accepted only when the upload replaces a document (docId not 0) and the
            // matched node's parent also holds that docId. A match for a new upload is always a
            // duplicate.
            if (foundNode != null)
            {
                //find the current node - if nodes doc ids don't match, the found node is from a different record and we have a collision
                if (docId != 0)
                {
                    var item1 = foundNode.ParentNode.SelectSingleNode(Constants.CONST_XPATH_DOC + docId + Constants.CONST_XPATH_CLOSED_BRACE);
                    if (item1 == null)
                    {
                        isUnique = false;
                    }
                }
                else
                {
                    isUnique = false;
                }
            }

            #endregion

            #region Return

            return isUnique;

            #endregion
        }

        /// <summary>
        /// Creates the audio document on demand, converting the inserted id returned as a string
        /// into an int. Each chunk is then inserted under that id, and the final value 0 is passed
        /// for every chunk.
        /// </summary>
        private int SaveAudioChunksToDB(int documentID, List<AudioChunk> audioChunks, string itemID, int examSessionID, bool saveAllAttempts)
        {
            if (documentID == 0)
            {
                documentID = Convert.ToInt32(_data.InsertDocument(itemID, examSessionID, Mp3FileName,
                                                                  null, Mp3DocumentTypeId));
            }

            foreach (var audioChunk in audioChunks)
            {
                // When every attempt is saved, the chunk's Attempt is overwritten with 1 on the
                // caller's object before the insert, so the stored attempt number is always 1.
                audioChunk.Attempt = (saveAllAttempts) ? 1 : audioChunk.Attempt;
                _data.InsertAudioChunk(documentID, audioChunk.Attempt, audioChunk.ChunkId, audioChunk.Content, 0);
            }

            return documentID;
        }
        #endregion
    }
}
