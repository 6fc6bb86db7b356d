namespace Surpass.Common.DesktopManagement
{
    public interface ITaskbarManager
    {
        void Hide();
        void Show();
    }
}
