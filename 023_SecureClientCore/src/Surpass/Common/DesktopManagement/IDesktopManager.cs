namespace Surpass.Common.DesktopManagement
{
    public interface IDesktopManager
    {
        string DesktopName { get; }
        void Create();
        void Close();
        void Switch();
        void SwitchToOriginalDesktop();
    }
}
