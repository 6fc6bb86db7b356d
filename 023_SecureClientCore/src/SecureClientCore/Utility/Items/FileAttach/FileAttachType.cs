/*
 * How a file attachment is handled: Managed 0 or Manual 1.
 */
namespace SecureClientCore.Utility.Items.FileAttach
{
    public enum FileAttachType
    {
        Managed = 0,
        Manual = 1
    }
}
