namespace SecureClientCore.Model.UploadDocument
{
    /// <summary>
    /// One stored data chunk of a document (recorded audio is saved in chunks), its content as stored text.
    /// </summary>
    public class CUploadChunk
    {
        public int DocId { get; set; }

        public int ChunkId { get; set; }

        public int Attempt { get; set; }

        public string Content { get; set; }
    }
}
