/*
 * Interop types for MP3 encoding settings. MP3 has sequential layout so it marshals field by
 * field; MpegMode values run implicitly from 0, so MONO is 3, and since byMode is a byte, storing
 * one needs an explicit cast.
 */
using System;
using System.Runtime.InteropServices;

namespace SecureClientCore.Utility.Audio
{
    public enum VBRMETHOD
    {
        VBR_METHOD_NONE = -1,
        VBR_METHOD_DEFAULT = 0,
        VBR_METHOD_OLD = 1,
        VBR_METHOD_NEW = 2,
        VBR_METHOD_MTRH = 3,
        VBR_METHOD_ABR = 4
    }

    public enum MpegMode : uint
    {
        STEREO = 0,
        JOINT_STEREO,
        DUAL_CHANNEL,
        MONO,
        NOT_SET,
        MAX_INDICATOR
    }


    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MP3
    {
        public uint dwSampleRate; // [out,in] Sample Rate
        public byte byMode; // [out,in]
        public ushort wBitrate; // [out,in] encoding Bitrate
        public int bPrivate;
        public int bCRC;
        public int bCopyright;
        public int bOriginal;
    }
}
