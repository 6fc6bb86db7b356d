using SecureClientCore.Logging;
using SecureClientCore.Sync;
using System;


namespace ZALNOLIA.Surpass.SecureClient.LocalHttpServer
{
    /// <summary>
    /// Manages HTML package serving through a local HTTP server
    /// This class coordinates between the local exam file system and the HTTP server
    /// </summary>
    public class HtmlPackageServerManager : IHtmlPackageServerManager, IDisposable
    {
        /// <summary>
        /// DefaultPort is not read in this class; the port in generated URLs comes from the server.
        /// </summary>
        private const int DefaultPort = 8765;
        /// <summary>
        /// Example: itemId "A1" and version 3 give "/htmlpackage/A1_3/". The trailing slash makes
        /// the server's prefix match stop at the folder boundary.
        /// </summary>
        private const string VirtualPathTemplate = "/htmlpackage/{0}_{1}/";

        private readonly ISimpleHttpServer _httpServer;
        private readonly SecureClientCore.Local.ILocalExam _localExam;
        private bool _isInitialized;

        /// <summary>
        /// Initializes a new instance of the HtmlPackageServerManager class
        /// </summary>
        /// <param name="localExam">Local exam file manager</param>
        /// <param name="httpServer">Simple HTTP server instance</param>
        public HtmlPackageServerManager(SecureClientCore.Local.ILocalExam localExam, ISimpleHttpServer httpServer)
        {
            _localExam = localExam ?? throw new ArgumentNullException(nameof(localExam));
            _httpServer = httpServer ?? throw new ArgumentNullException(nameof(httpServer));
            // Port is read once here, so every URL this manager builds uses the port the server
            // had at construction.
            Port = _httpServer.Port;            
        }

        /// <summary>
        /// Gets the port number the HTTP server is using
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the server is currently running
        /// </summary>
        public bool IsRunning
        {
            get { return _httpServer.IsRunning; }
        }

        /// <summary>
        /// Initializes and starts the HTTP server if not already started
        /// </summary>
        public void Initialize()
        {
            // Initialize can be called again without restarting the server. Stop clears the flag,
            // so a later Initialize starts it again.
            if (_isInitialized)
                return;

            _httpServer.Start();
            _isInitialized = true;
        }

        /// <summary>
        /// Registers an HTML package to be served through the HTTP server
        /// </summary>
        /// <param name="itemId">Item identifier</param>
        /// <param name="itemVersion">Item version number</param>
        /// <returns>The virtual URL path to access the HTML package</returns>
        public string RegisterHtmlPackage(string itemId, int itemVersion)
        {
            // Get the physical file path from the local exam manager
            string htmlPackageFilePath = _localExam.GetHtmlPackageFilePath(itemId, itemVersion);

            // A missing package is logged and reported as null rather than thrown, so callers must
            // handle a null URL.
            if (string.IsNullOrEmpty(htmlPackageFilePath))
            {
                Logger.GetInstance().LogCriticalError($"Cannot find HTML package path, {itemId}, {itemVersion}", "StartTestArgs", "constructor");
                return null;
            }

            // Create a unique virtual path based on item ID and version
            string virtualPath = string.Format(VirtualPathTemplate, itemId, itemVersion);

           

            // Register the physical file path with the HTTP server
            _httpServer.RegisterPath(virtualPath, htmlPackageFilePath);
           

            // Return the URL to access the exam page
            return $"http://localhost:{Port}{virtualPath}";
        }

        /// <summary>
        /// Unregisters an HTML package from being served
        /// </summary>
        /// <param name="itemId">Item identifier</param>
        /// <param name="itemVersion">Item version number</param>
        public void UnregisterHtmlPackage(string itemId, int itemVersion)
        {
            // This must match VirtualPathTemplate exactly, or the path to remove differs from the
            // one registered and the package stays served.
            string virtualPath = $"/htmlpackage/{itemId}_{itemVersion}/";
            _httpServer.UnregisterPath(virtualPath);
        }

        /// <summary>
        /// Gets the URL to access an HTML package in the browser
        /// </summary>
        /// <param name="itemId">Item identifier</param>
        /// <param name="itemVersion">Item version number</param>
        /// <param name="fileName">File name (default: index.html)</param>
        /// <returns>Full URL to access the package</returns>
        public string GetLocalhostUrl(string itemId, int itemVersion, string fileName = "index.html")
        {
            // This only builds a URL. It is served only after RegisterHtmlPackage has mapped the
            // same item and version.
            string virtualPath = $"/htmlpackage/{itemId}_{itemVersion}/";
            return $"http://localhost:{Port}{virtualPath}{fileName}";
        }

        /// <summary>
        /// Removes all registered HTML packages from the server
        /// </summary>
        public void ClearAll()
        {
            // The server keeps running; only the path mappings are dropped.
            _httpServer.ClearPaths();
        }

        /// <summary>
        /// Stops the HTTP server
        /// </summary>
        public void Stop()
        {
            _httpServer.Stop();
            _isInitialized = false;
        }

        /// <summary>
        /// Releases all resources used by the manager
        /// </summary>
        public void Dispose()
        {
            // Stop runs first so the server is stopped before it is disposed. The server's own
            // Dispose calls Stop again, which returns at once.
            Stop();
            _httpServer?.Dispose();
        }
    }
}
