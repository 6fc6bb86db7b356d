/*
 * Converts raw or WAV audio bytes to WAV or MP3, each returning a CAudioConversionResult; the MP3
 * calls take an int bitrate.
 */
namespace SecureClientCore.Utility.Audio
{
    public interface IAudioConverter
    {
        CAudioConversionResult ConvertRaw2Wav(byte[] input);

        CAudioConversionResult ConvertRawToMp3(byte[] input, int mp3BitRate);

        CAudioConversionResult ConvertWavToMp3(byte[] input, int mp3BitRate);
    }
}
