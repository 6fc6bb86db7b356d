namespace ZALNOLIA.Surpass.SecureClient.LocalHttpServer
{
    public interface IHtmlPackageServerManager
    {
        int Port { get; }

        bool IsRunning { get; }

        void Initialize();

        string RegisterHtmlPackage(string itemId, int itemVersion);

        void UnregisterHtmlPackage(string itemId, int itemVersion);

        string GetLocalhostUrl(string itemId, int itemVersion, string fileName = "index.html");

        void ClearAll();

        void Stop();
    }
}
