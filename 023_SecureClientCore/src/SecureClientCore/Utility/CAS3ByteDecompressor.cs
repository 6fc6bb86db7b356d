using System.Collections.Generic;
using System.IO;

using Ionic.Zlib;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Rebuilds a byte array that was split at mapped lengths, with each piece ZLIB compressed on its own.
    /// </summary>
    internal class CAS3ByteDecompressor
    {
        #region Variables

        private long m_currentSplitOffset;
        private List<int> m_map;
        private List<byte[]> m_parts;
        private int m_mapPosition;
        private byte[] m_input;
        private MemoryStream m_memStream;
        private CBigEndianBinaryReader m_binR;
        #endregion

        #region Constructors

        public CAS3ByteDecompressor()
        {
        }

        #endregion

        /// <summary>
        /// Reads the map of piece lengths, unzips every piece and joins them into one byte array.
        /// </summary>
        public byte[] Decompress(byte[] input)
        {
            m_memStream = new MemoryStream(input);
            m_input = input;
            m_map = new List<int>();

            m_binR = new CBigEndianBinaryReader(m_memStream);
            m_parts = new List<byte[]>();

            //Read map chunks of data
            int splitPoint = 0;
            // The header is a list of big-endian Int32 compressed piece lengths ended by -1, and
            // the pieces follow straight after it. For example, 10, 20, -1 gives pieces of 10 and
            // 20 bytes, then the rest of the stream is a third piece.
            while (splitPoint != -1)
            {
                splitPoint = m_binR.ReadInt32();
                if (splitPoint != -1)
                {
                    m_map.Add(splitPoint);
                }
            }

            m_currentSplitOffset = m_binR.BaseStream.Position;

            int i = 0;
            m_mapPosition = 0;
            ExtractDataBlock();
            
            // The long total is the sum of the decompressed lengths, not the compressed ones.
            long size = 0;
            for (i = 0; i < m_parts.Count; i += 1)
            {
                size += m_parts[i].Length;
            }
            byte[] result = new byte[size];
            int n = 0;
            int j = 0;
            for (j = 0; j < m_parts.Count; j += 1)
            {
                System.Buffer.BlockCopy(m_parts[j], 0, result, n, m_parts[j].Length);
                n += (m_parts[j].Length);
            }

            return result;
        }

        /// <summary>
        /// Recursively reads and unzips the piece at the current map position until the map is used up,
        /// then adds the remaining data as the last piece.
        /// </summary>
        private void ExtractDataBlock()
        {
            // A map of N lengths always yields N+1 pieces. If the first Int32 is -1, the whole
            // remainder is one piece.
            if (m_mapPosition == m_map.Count)
            {
                AddPart();
                return;
            }

            int _length = m_map[m_mapPosition];
            m_mapPosition += 1;
            byte[] _splitPieces = m_binR.ReadBytes(_length);
            _splitPieces = DeflateStream.UncompressBuffer(_splitPieces);
            m_currentSplitOffset += _length;
            m_parts.Add(_splitPieces);
            // Recursion depth grows by one per map entry.
            ExtractDataBlock();
        }

        //Unzips the rest of the stream and adds it as the final part.
        private void AddPart()
        {
            // Convert.ToInt32 throws OverflowException if more than int.MaxValue bytes remain.
            byte[] _partZlib = m_binR.ReadBytes(System.Convert.ToInt32(m_binR.BaseStream.Length - m_binR.BaseStream.Position));
            _partZlib = DeflateStream.UncompressBuffer(_partZlib);
            m_parts.Add(_partZlib);
        }
    }
}
