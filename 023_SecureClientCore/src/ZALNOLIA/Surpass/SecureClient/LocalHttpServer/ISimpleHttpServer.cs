namespace ZALNOLIA.Surpass.SecureClient.LocalHttpServer
{
    public interface ISimpleHttpServer : System.IDisposable
    {
        int Port { get; }

        bool IsRunning { get; }

        void Start();

        void Stop();

        void RegisterPath(string virtualPath, string physicalPath);

        void UnregisterPath(string virtualPath);

        void ClearPaths();
    }
}
