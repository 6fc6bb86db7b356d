/*
 * A config panel that also gets and sets a CWaveFormat.
 */
namespace SecureClientCore.Utility.Audio
{
    public interface IEditFormat : IConfigControl
    {
        CWaveFormat Format { get; set; }
    }
}
