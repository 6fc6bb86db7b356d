namespace Surpass.Common.Windows.UnmanagedDlls.Enums
{
    public enum ObjectInformationClass
    {
        ObjectBasicInformation = 0,
        ObjectNameInformation = 1,
        ObjectTypeInformation = 2
    }
}
