/*
 * Maps an item id to the path of its workspace.
 */
namespace SecureClientCore.Utility
{
    public interface IItemWorkspaceManager
    {
        string GetItemWorkspacePath(string itemId);
    }
}
