using System;
using System.Runtime.InteropServices;

namespace SecureClientCore.Utility.Audio
{
    /// <summary>
    /// PCM wave format (the WAVEFORMATEX layout): sample rate, bits per sample and channels, with the derived
    /// block align and byte rate.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class CWaveFormat
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;

        public CWaveFormat(int nSamplesPerSec, int wBitsPerSample, int nChannels)
        {
            wFormatTag = (short)WaveFormats.Pcm;
            this.nChannels = (short)nChannels;
            this.nSamplesPerSec = nSamplesPerSec;
            this.wBitsPerSample = (short)wBitsPerSample;
            cbSize = 0;
            nBlockAlign = (short)(nChannels * (wBitsPerSample / 8));
            nAvgBytesPerSec = this.nSamplesPerSec * nBlockAlign;
        }
    }
}
