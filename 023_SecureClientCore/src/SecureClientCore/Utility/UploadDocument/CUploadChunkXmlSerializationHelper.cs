using System;
using System.Collections.Generic;
using System.Data;
using SecureClientCore.Model.UploadDocument;

namespace SecureClientCore.Utility.UploadDocument
{
    public static class CUploadChunkXmlSerializationHelper
    {
        /// <summary>
        /// Reads the chunk rows (DocId, ChunkId, Attempt, Content) of a chunk query.
        /// </summary>
        public static List<CUploadChunk> ReadDocumentChunks(IDataReader reader)
        {
            var chunks = new List<CUploadChunk>();
            while (reader.Read())
            {
                chunks.Add(new CUploadChunk
                {
                    DocId = Convert.ToInt32(reader["DocId"]),
                    ChunkId = Convert.ToInt32(reader["ChunkId"]),
                    Attempt = reader["Attempt"] is DBNull ? 0 : Convert.ToInt32(reader["Attempt"]),
                    Content = reader["Content"] is DBNull ? string.Empty : Convert.ToString(reader["Content"])
                });
            }

            return chunks;
        }
    }
}
