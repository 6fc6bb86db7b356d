namespace ZALNOLIA.Surpass.SecureClient
{
    public interface IAdminConsoleFormCreator
    {
        void LaunchAdminConsole(SecureClientForm scForm);
    }
}
