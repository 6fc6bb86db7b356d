/*
 * File entry with a settable full path, an extension and a page check.
 */
namespace SecureClientCore.Data.FileStorage {
    public interface IFileInfo {
        string FullName { get; set; }

        string Extension { get; }

        bool IsPage();
    }
}
