namespace SecureClientCore.Model.UploadDocument
{
    /// <summary>
    /// A candidate document waiting for upload (a row of getAllUploadedDocuments) with its data chunks.
    /// </summary>
    public class CUploadDocument
    {
        public int DocId { get; set; }

        public int ExamSessionId { get; set; }

        public string ItemId { get; set; }

        public string FileName { get; set; }

        public string UserFileName { get; set; }

        public int DocumentType { get; set; }

        /// <summary>
        /// The document's sync state as stored ("NotSynced" until uploaded, "C" when it was deleted by the candidate).
        /// </summary>
        public string DocumentState { get; set; }

        public int CentralDocId { get; set; }

        public byte[] Document { get; set; }

        public CUploadChunk[] Chunks { get; set; } = new CUploadChunk[0];

        /// <summary>
        /// The name the document is stored under inside the upload zip: unique per document.
        /// </summary>
        public string FileNameForZip
        {
            get { return DocId + "_" + FileName; }
        }
    }
}
