/*
 * Describes a file signature as a list of byte chunks, each compared at a fixed position in a
 * seekable stream. The signature matches only when every chunk matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Surpass.Common.Signature {
    /// <summary>
    /// A byte pattern expected at Offset. When FromEnd is true, the offset is counted back from the
    /// end of the stream.
    /// </summary>
    public struct SignatureChunk {
        public bool FromEnd { get; set; }
        public long Offset { get; set; }
        public byte[] Data { get; set; }
    }

    public class Signature : List<SignatureChunk> {
        public Signature() {
        }

        public Signature(int offset, byte[] data) {
            Add(new SignatureChunk { Offset = offset, Data = data });
        }

        /// <summary>
        /// Compares the chunks in list order and stops at the first mismatch. A signature with no
        /// chunks always returns true.
        /// </summary>
        public bool IsMatch(Stream instream) {
            if (!instream.CanRead || !instream.CanSeek || instream.Length <= 0) throw new ArgumentException("instream");
            foreach (var item in this) {
                var data = item.Data;
                var size = data.Length;
                // A stream too short for a chunk throws instead of returning false. For example,
                // any stream shorter than 19 bytes throws on the Mdb signature.
                if (instream.Length < item.Offset + size) throw new ArgumentException("instream");
                var buffer = new byte[size];

                // With FromEnd set, Data.Length 4 and Offset 2, the read starts at Length − 6, so
                // the chunk ends 2 bytes before the end.
                if (!item.FromEnd) instream.Seek(item.Offset, SeekOrigin.Begin);
                else instream.Seek(-(size + item.Offset), SeekOrigin.End);

                instream.Read(buffer, 0, size);
                // The stream is rewound after every read, so callers can test many signatures on
                // the same stream one after another.
                instream.Seek(0, SeekOrigin.Begin);
                if (!buffer.SequenceEqual(data)) return false;
            }
            return true;
        }
    }
}
