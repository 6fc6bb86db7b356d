/*
 * Service contract over candidate documents and audio chunks for an item within an exam session.
 * Most operations return a string, which callers must read for the outcome. Uploads come in two
 * forms, one taking the file bytes and one taking a file name, each with a maximum file size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SecureClientCore.Model;

namespace SecureClientCore.Data.Services.Documents
{
    public interface IDocumentsService
    {
        string DeleteUploadedDocument(string itemId, int examSessionId, int documentId);

        string GetDocumentListForItem(string itemId, int examSessionId);

        /// <summary>
        /// File bytes come back through the ref array, while the string return carries the outcome.
        /// </summary>
        string GetUploadedDocument(string itemId, int examSessionId, int docId, ref byte[] fileContent);

        string RenameDocument(string itemId, int examSessionId, int documentId, string newDocName);

        string SaveDocument(int docId, string itemId, int examSessionId, string fileName, byte[] fileData);

        string SetUploadedDocumentStateAndCentralDocId(int examSessionId, int documentId, int centralDocId);

        string SetUploadedAudioChunkState(int id);

        string UploadDocument(int docId, string itemId, int examSessionId, string fileName, double maxFileSize, byte[] fileData);

        string UploadDocument(int docId, string itemId, int examSessionId, string userFileName, string fileName, double maxFileSize);

        /// <summary>
        /// Takes the same arguments as the byte-array UploadDocument but returns an int paired with
        /// a string.
        /// </summary>
        KeyValuePair<int, string> ValidateUploadedDocument(int docId, string itemId, int examSessionId, string fileName, double maxFileSize, byte[] fileData);

        Tuple<int, XmlDocument> GetSavedDocumentInfo(string fileId, int examSessionId);

        int SaveAudioChunks(int documentId, string itemId, int examSessionId, List<AudioChunk> audioChunks, bool saveAllAttempts);

        string[] DownloadAudio(int documentId);

        void RemoveAudioChunksByKeycode(string keycode);
    }
}
