/*
 * Conversion outcome codes: 0 success, 1 failure, 2 needs another attempt.
 */
namespace SecureClientCore.Utility.Audio
{
    public enum ELameConversionStatus
    {
        Success = 0,
        Fail = 1,
        RequiresReattempt = 2
    }
}
