using System;
using System.Runtime.InteropServices;

namespace SecureClientCore.Utility.Audio
{
    /// <summary>
    /// ACC Structure, C#-style
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ACC
    {
        /// <summary>
        /// Sequential layout: field order and sizes define the native memory layout, so do not
        /// reorder.
        /// </summary>
        public uint dwSampleRate; // [out,in] Sample Rate
        public byte byMode; // [out,in]
        public ushort wBitrate; // [out,in] encoding Bitrate
        public byte byEncodingMethod; // [out,in]
    }
}
