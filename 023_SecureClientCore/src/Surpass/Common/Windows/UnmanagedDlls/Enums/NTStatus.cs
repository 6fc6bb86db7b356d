namespace Surpass.Common.Windows.UnmanagedDlls.Enums
{
    public enum NTStatus : uint
    {
        Success = 0x00000000,
        StatusSuccess = Success,
        InfoLengthMismatch = 0xC0000004
    }
}
