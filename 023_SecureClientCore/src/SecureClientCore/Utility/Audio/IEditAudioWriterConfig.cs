/*
 * A config panel that also gets and sets a CAudioWriterConfig.
 */
namespace SecureClientCore.Utility.Audio
{
    public interface IEditAudioWriterConfig : IConfigControl
    {
        CAudioWriterConfig Config { get; set; }
    }
}
