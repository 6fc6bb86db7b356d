namespace Surpass.Common.Windows.UnmanagedDlls.Enums
{
    public enum SystemInformationClass
    {
        SystemHandleInformation = 16
    }
}
