namespace SecureClientCore.Utility.Audio
{
    /// <summary>
    /// The outcome of an audio conversion: whether it worked, the converted bytes and the encoder status.
    /// </summary>
    public class CAudioConversionResult
    {
        public bool Success { get; set; }

        public byte[] Output { get; set; }

        public ELameConversionStatus Status { get; set; }
    }
}
