namespace Surpass.Common.DesktopManagement
{
    /// <summary>
    /// What a process opened for an attachment is. The process wrappers name it ProcessAttachmentTypeEnum.
    /// </summary>
    public static class LockDownTypeEnum
    {
        public enum AttachmentTypeEnum
        {
            Unknown,
            Editor,
            Executable_File
        }
    }
}
