using System;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using SecureClientCore.Model.UploadDocument;

namespace SecureClientCore.Utility.UploadDocument
{
    public static class CUploadDocumentSerializationHelper
    {
        /// <summary>
        /// The document's entry in the upload's document list: its ids, names, type and the zip names of its file and chunks.
        /// </summary>
        public static string SerializeUploadDocument(CUploadDocument document)
        {
            var element = new XElement("file",
                new XAttribute("name", document.FileNameForZip),
                new XAttribute("docId", document.DocId),
                new XAttribute("centralDocId", document.CentralDocId),
                new XAttribute("itemId", document.ItemId ?? string.Empty),
                new XAttribute("examSessionId", document.ExamSessionId),
                new XAttribute("fileName", document.FileName ?? string.Empty),
                new XAttribute("userFileName", document.UserFileName ?? string.Empty),
                new XAttribute("documentType", document.DocumentType),
                new XAttribute("state", document.DocumentState ?? string.Empty));
            foreach (var chunk in document.Chunks)
            {
                element.Add(new XElement("chunk",
                    new XAttribute("id", chunk.ChunkId),
                    new XAttribute("attempt", chunk.Attempt),
                    new XAttribute("name", CUploadChunkFileNameHelper.GetFilename(document.FileNameForZip, chunk.ChunkId))));
            }

            return element.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads one row of getAllUploadedDocuments.
        /// </summary>
        public static CUploadDocument ReadUploadDocument(IDataRecord record)
        {
            return new CUploadDocument
            {
                DocId = Convert.ToInt32(record["DocId"], CultureInfo.InvariantCulture),
                ExamSessionId = Convert.ToInt32(record["ExamSessionId"], CultureInfo.InvariantCulture),
                ItemId = Convert.ToString(record["ItemId"], CultureInfo.InvariantCulture),
                FileName = Convert.ToString(record["FileName"], CultureInfo.InvariantCulture),
                UserFileName = Convert.ToString(record["UserFileName"], CultureInfo.InvariantCulture),
                DocumentType = record["DocumentType"] is DBNull ? 0 : Convert.ToInt32(record["DocumentType"], CultureInfo.InvariantCulture),
                DocumentState = Convert.ToString(record["DocumentState"], CultureInfo.InvariantCulture),
                CentralDocId = record["CentralDocId"] is DBNull ? 0 : Convert.ToInt32(record["CentralDocId"], CultureInfo.InvariantCulture),
                Document = record["Document"] as byte[]
            };
        }
    }
}
