/*
 * Holds the wave format used by an audio writer and serialises it as three named integers, which
 * the protected constructor reads back into a new CWaveFormat.
 */
using System;
using System.Runtime.Serialization;

namespace SecureClientCore.Utility.Audio
{
    [Serializable]
    public class CAudioWriterConfig : ISerializable
    {
        protected CWaveFormat m_Format;

        protected CAudioWriterConfig(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the ones written in GetObjectData, and the bits per sample
            // value is stored under mm_nBitsPerSample.
            int nSamplesPerSec = info.GetInt32("mm_nSamplesPerSec");
            int wBitsPerSample = info.GetInt32("mm_nBitsPerSample");
            int nChannels = info.GetInt32("mm_nChannels");
            m_Format = new CWaveFormat(nSamplesPerSec, wBitsPerSample, nChannels);
        }

        public CAudioWriterConfig(CWaveFormat f)
        {
            // A new CWaveFormat is built from the three values instead of keeping f itself.
            m_Format = new CWaveFormat(f.nSamplesPerSec, f.wBitsPerSample, f.nChannels);
        }

        /// <summary>
        /// The default format is 44100 Hz, 16 bits per sample and two channels.
        /// </summary>
        public CAudioWriterConfig() : this(new CWaveFormat(44100, 16, 2))
        {
        }

        public CWaveFormat Format
        {
            get
            {
                return m_Format;
            }
            set
            {
                m_Format = value;
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("mm_nSamplesPerSec", m_Format.nSamplesPerSec);
            info.AddValue("mm_nBitsPerSample", m_Format.wBitsPerSample);
            info.AddValue("mm_nChannels", m_Format.nChannels);
        }
    }
}
