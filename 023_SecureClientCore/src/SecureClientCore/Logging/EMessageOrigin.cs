namespace SecureClientCore.Logging
{
    /// <summary>
    /// Where a logged message comes from.
    /// </summary>
    public enum EMessageOrigin
    {
        /// <summary>The ActionScript (Flash) side of the delivery page.</summary>
        FlashAS
    }
}
