/*
 * Audio sample encodings, valued as WAVE format tags: PCM 1, float 3.
 */
namespace SecureClientCore.Utility.Audio
{
    public enum WaveFormats
    {
        Pcm = 1,
        Float = 3
    }
}
