/*
 * Holds the wave format used when writing audio and lets it round-trip through .NET binary
 * serialization, storing only sample rate, bits per sample and channel count as named integers.
 * The serialization constructor rebuilds the format from those three values, and the parameterless
 * constructor defaults to 44100 Hz, 16-bit, mono.
 */
using System;
using System.Runtime.Serialization;

namespace SecureClientCore.Utility.Audio
{
    /// <summary>
    /// Holds all data type information associated with the audio data that will be written to the file.
    /// This information is vital for .wav file writing.
    /// </summary>
    [Serializable]
    public class CAudioWriterConfig : ISerializable
    {

        #region Private Vairables

        protected CWaveFormat m_Format;

        #endregion

        #region ISerializable Members

        protected CAudioWriterConfig(SerializationInfo info, StreamingContext context)
        {
            int nSamplesPerSec = info.GetInt32("nSamplesPerSec");
            int nChannels = info.GetInt32("nChannels");
            int nBitsPerSample = info.GetInt32("nBitsPerSample");
            // Values are looked up by key name, so read order is irrelevant; arguments go as rate,
            // bits, channels, matching the public constructor.
            this.m_Format = new CWaveFormat(nSamplesPerSec, nBitsPerSample, nChannels);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match those read back in the serialization constructor.
            info.AddValue("nSamplesPerSec", this.m_Format.nSamplesPerSec);
            info.AddValue("nBitsPerSample", this.m_Format.wBitsPerSample);
            info.AddValue("nChannels", this.m_Format.nChannels);
        }


        #endregion

        #region Constructors

        public CAudioWriterConfig(CWaveFormat f)
        {
            // Builds a separate CWaveFormat from f's three values instead of keeping f itself.
            this.m_Format = new CWaveFormat(f.nSamplesPerSec, f.wBitsPerSample, f.nChannels);
        }

        public CAudioWriterConfig()
            : this(new CWaveFormat(44100, 16, 1))
        {
        }

        #endregion

        #region Properties

        public CWaveFormat Format
        {
            get
            {
                return this.m_Format;
            }
            set
            {
                // Unlike the constructor, the setter stores the given value as it is.
                this.m_Format = value;
            }
        }

        #endregion

    }
}
