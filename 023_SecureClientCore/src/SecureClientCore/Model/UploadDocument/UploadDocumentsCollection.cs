using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using SecureClientCore.Utility.UploadDocument;

namespace SecureClientCore.Model.UploadDocument
{
    /// <summary>
    /// The documents of an exam session that wait for upload, each with its chunks, read from the document rows
    /// and the chunk rows. Filter is the zip file filter that takes exactly their files.
    /// </summary>
    public class UploadDocumentsCollection
    {
        public UploadDocumentsCollection(IDataReader documentsReader, IDataReader chunksReader)
        {
            var chunks = CUploadChunkXmlSerializationHelper.ReadDocumentChunks(chunksReader);
            UploadedDocuments = new List<CUploadDocument>();
            while (documentsReader.Read())
            {
                var document = CUploadDocumentSerializationHelper.ReadUploadDocument(documentsReader);
                document.Chunks = chunks.Where(chunk => chunk.DocId == document.DocId).OrderBy(chunk => chunk.ChunkId).ToArray();
                UploadedDocuments.Add(document);
            }

            var names = new List<string>();
            foreach (var document in UploadedDocuments)
            {
                names.Add(document.FileNameForZip);
                names.AddRange(document.Chunks.Select(chunk => CUploadChunkFileNameHelper.GetFilename(document.FileNameForZip, chunk.ChunkId)));
            }

            Filter = string.Join(";", names.Select(name => "^" + Regex.Escape(name) + "$"));
        }

        public List<CUploadDocument> UploadedDocuments { get; }

        public string Filter { get; }
    }
}
