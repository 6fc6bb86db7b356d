using MimeTypes;
using SecureClientCore.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ZALNOLIA.Surpass.SecureClient.LocalHttpServer
{
    /// <summary>
    /// Simple HTTP server implementation using HttpListener to serve local files
    /// Provides functionality to serve HTML packages through localhost URLs
    /// </summary>
    public class SimpleHttpServer : ISimpleHttpServer, IDisposable
    {
        private readonly HttpListener _listener;
        private Thread _listenerThread;
        private readonly Dictionary<string, string> _virtualPathMappings;
        private readonly object _lock = new object();
        private bool _isRunning;

        /// <summary>
        /// Initializes a new instance of the SimpleHttpServer class
        /// </summary>
        /// <param name="port">Port number for the server to listen on</param>
        public SimpleHttpServer(int port = 8765)
        {
            Port = port;
            _listener = new HttpListener();              
            // Only requests addressed to localhost on this port match the prefix.
            _listener.Prefixes.Add($"http://localhost:{port}/");
            // Keys are case-insensitive, so "/HtmlPackage/A1_3/" and "/htmlpackage/a1_3/" are one
            // entry. This agrees with the OrdinalIgnoreCase match in ResolvePhysicalPath.
            _virtualPathMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // A background thread does not keep the process alive after the foreground threads
            // end.
            _listenerThread = new Thread(ListenForRequests) { IsBackground = true, Name = "HttpServerListenerThread" };
        }

        /// <summary>
        /// Gets the port number the server is listening on
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the server is currently running
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (_lock)
                {
                    return _isRunning;
                }
            }
        }

        /// <summary>
        /// Starts the HTTP server and begins accepting requests
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_isRunning)
                    return;

                try
                { 
                    // Start the listener
                    _listener.Start();
                    // A Thread can be started only once, so a restart after Stop needs a new
                    // Thread object.
                    if (_listenerThread.ThreadState != ThreadState.Unstarted)
                        _listenerThread = new Thread(ListenForRequests) { IsBackground = true, Name = "HttpServerListenerThread" };
                    _listenerThread.Start();

                    // The listener loop reads IsRunning under the same lock. Its first check
                    // therefore waits until Start leaves the lock and sees true.
                    _isRunning = true;
                }
                catch (Exception ex)
                {
                   Logger.GetInstance().LogException(ex, "SimpleHttpServer", "Start");
                    throw;
                }
            }
        }

        /// <summary>
        /// Stops the HTTP server and closes all connections
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (!_isRunning)
                    return;

                try
                {
                    // The flag is cleared before the listener stops. GetContext then throws, and
                    // the loop's next IsRunning check ends the loop instead of waiting again.
                    _isRunning = false;
                    _listener.Stop();
                }
                catch (Exception ex)
                {
                    // The error is not rethrown. _isRunning is already false, so the server counts
                    // as stopped.
                    Logger.GetInstance().LogException(ex, "SimpleHttpServer", "Stop");
                    // Ignore exceptions during shutdown
                }
            }
        }

        /// <summary>
        /// Registers a virtual path to serve files from a physical directory
        /// </summary>
        /// <param name="virtualPath">Virtual path to be mapped (e.g., "/api")</param>
        /// <param name="physicalPath">Physical file system path (e.g., "C:\HtmlPackages\Package1")</param>
        public void RegisterPath(string virtualPath, string physicalPath)
        {
            lock (_lock)
            {                
                // Example: "htmlpackage/A1_3" is stored as "/htmlpackage/A1_3/". Without the
                // trailing slash, the key "/htmlpackage/A1_3" would also prefix-match
                // "/htmlpackage/A1_30/".
                if (!virtualPath.StartsWith("/"))
                {
                    virtualPath = "/" + virtualPath;
                }

                if (!virtualPath.EndsWith("/"))
                {
                    virtualPath += "/";
                }

                // Registering an existing key replaces its physical path instead of throwing.
                _virtualPathMappings[virtualPath] = physicalPath;
            }
        }

        /// <summary>
        /// Unregisters a previously registered virtual path
        /// </summary>
        /// <param name="virtualPath">Virtual path to unregister</param>
        public void UnregisterPath(string virtualPath)
        {
            lock (_lock)
            {
                if (!virtualPath.StartsWith("/"))
                {
                    virtualPath = "/" + virtualPath;
                }

                if (!virtualPath.EndsWith("/"))
                {
                    virtualPath += "/";
                }

                if (_virtualPathMappings.ContainsKey(virtualPath))
                {
                    _virtualPathMappings.Remove(virtualPath);
                }
            }
        }

        /// <summary>
        /// Clears all registered virtual path mappings
        /// </summary>
        public void ClearPaths()
        {
            lock (_lock)
            {
                _virtualPathMappings.Clear();
            }
        }

        /// <summary>
        /// Listens for incoming HTTP requests and processes them
        /// </summary>
        private void ListenForRequests()
        {
            // The loop ends only once Stop has cleared _isRunning.
            while (IsRunning)
            {
                try
                {
                    // Wait for an incoming request
                    HttpListenerContext context = _listener.GetContext();

                    // Process the request in a separate thread
                    ThreadPool.QueueUserWorkItem(c => ProcessRequest(context));
                }
                catch (HttpListenerException)
                {
                    // Listener was closed
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the loop keeps accepting requests.
                    Logger.GetInstance().LogException(ex, "SimpleHttpServer", "ListenForRequests");
                }
            }
        }

        /// <summary>
        /// Processes a single HTTP request
        /// </summary>
        /// <param name="context">HTTP listener context</param>
        private void ProcessRequest(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;

                // Only handle GET requests
                if (request.HttpMethod != "GET")
                {
                    // Every method other than GET, HEAD included, gets 405 with an empty body.
                    Logger.GetInstance().LogCriticalError("Method type is not supported for this. We only support GET requests.", "SimpleHttpServer", "ProcessRequest");
                    response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                    response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
                    response.AddHeader("Pragma", "no-cache");
                    response.AddHeader("Expires", "0");
                    response.AddHeader("X-Content-Type-Options", "nosniff");
                    response.Close();
                    return;
                }

                // Get the requested URL path
                string requestedPath = Uri.UnescapeDataString(request.Url.AbsolutePath);

                // Look up the physical file path based on virtual path mapping
                string physicalFilePath = ResolvePhysicalPath(requestedPath);

                // A null path covers both an unmapped URL and one that escapes its base folder.
                // Both, like a missing file or a directory, return 404.
                if (physicalFilePath != null && File.Exists(physicalFilePath))
                {
                    // Serve the file
                    ServeFile(response, physicalFilePath);
                }
                else
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;

                    byte[] notFoundBytes = Encoding.UTF8.GetBytes("File not found");
                    response.ContentLength64 = notFoundBytes.Length;
                    response.OutputStream.Write(notFoundBytes, 0, notFoundBytes.Length);
                }

                // Both the 404 and the served-file paths rely on this Close to finish the
                // response.
                response.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "SimpleHttpServer", "ProcessRequest");
                Logger.GetInstance().LogCriticalError($"Error processing HTTP request: {ex.Message}", "SimpleHttpServer", "ProcessRequest");

                // Attempt to return a server error response
                try
                {
                    // Setting the status can throw once headers are already sent, hence the inner
                    // try.
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    context.Response.Close();
                }
                catch
                {
                    // Ignore errors when trying to send error response
                }
            }
        }

        /// <summary>
        /// Resolves a requested URL path to a physical file path
        /// </summary>
        /// <param name="urlPath">Requested URL path</param>
        /// <returns>Physical file path or null if no mapping matches</returns>
        private string ResolvePhysicalPath(string urlPath)
        {
            lock (_lock)
            {
                // The first matching key wins, and Dictionary order is not defined. Registered
                // prefixes should therefore not nest, such as "/a/" and "/a/b/".
                foreach (var mapping in _virtualPathMappings)
                {
                    if (urlPath.StartsWith(mapping.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        // Get the relative path after the virtual path prefix
                        string relativePath = urlPath.Substring(mapping.Key.Length);

                        // Replace URL slashes with file system slashes
                        relativePath = relativePath.Replace('/', Path.DirectorySeparatorChar);

                        // If empty, default to index.html
                        if (string.IsNullOrEmpty(relativePath))
                        {                           
                            // Example: "/htmlpackage/A1_3/" maps to "<base>\index.html".
                            // "/htmlpackage/A1_3" with no slash matches no key and gets 404.
                            return Path.Combine(mapping.Value, "index.html");
                        }

                        // Combine the physical directory with the relative path, keeping it inside that directory
                        return CombineWithinBase(mapping.Value, relativePath);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Combines a base directory with a relative path and returns the full path only if it stays inside the base directory
        /// </summary>
        /// <param name="basePath">Physical base directory</param>
        /// <param name="relativePath">Relative path below the base directory</param>
        /// <returns>Full file path or null if it lies outside the base directory</returns>
        private static string CombineWithinBase(string basePath, string relativePath)
        {
            // An empty base resolves to the current directory.
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // The appended separator stops "C:\pkg" from accepting "C:\pkg2\x" as inside the base.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            // GetFullPath collapses "..", so "..\..\x" resolves outside fullBase and fails the
            // check. A rooted relative path makes Path.Combine drop the base, and the check
            // rejects that too.
            string fullPath = Path.GetFullPath(Path.Combine(fullBase, relativePath));

            // The comparison ignores case, so a path differing from the base only in letter case
            // still passes.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Serves a file from the physical file system to the HTTP response
        /// </summary>
        /// <param name="response">HTTP response object</param>
        /// <param name="filePath">Physical file path to serve</param>
        private void ServeFile(HttpListenerResponse response, string filePath)
        {
            try
            {
                // Read the file
                byte[] fileBytes = File.ReadAllBytes(filePath);

                // Set content type based on file extension
                response.ContentType = GetContentType(filePath);

                // Add cache control headers
                response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
                response.AddHeader("Pragma", "no-cache");
                response.AddHeader("Expires", "0");

                // This is the whole lowercased path, not only the extension; the checks below test
                // its suffix.
                string ext = filePath.ToLowerInvariant();

                // nosniff is sent only for these types, so the browser may still sniff other file
                // types.
                if (ext.EndsWith(".html") || ext.EndsWith(".htm") || ext.EndsWith(".ashx") || ext.EndsWith(".js") || ext.EndsWith(".css"))
                {
                    response.AddHeader("X-Content-Type-Options", "nosniff");
                }

                // The whole file is held in memory, so ContentLength64 is exact before the body is
                // written.
                response.ContentLength64 = fileBytes.Length;
                response.StatusCode = (int)HttpStatusCode.OK;

                // Write file to response
                response.OutputStream.Write(fileBytes, 0, fileBytes.Length);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "SimpleHttpServer", "ServeFile");
                // If reading fails nothing has been written yet, so the caller's Close sends a 500
                // with no body.
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
        }

        /// <summary>
        /// Gets the appropriate MIME type for a file based on its extension
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>MIME content type</returns>
        private static string GetContentType(string filePath)
        {
            string extension = filePath.ToLowerInvariant();

            // These fixed types are checked before the library lookup and take precedence over it.
            if (extension.EndsWith(".html") || extension.EndsWith(".htm"))
                return "text/html";

            // .bin, .dat and .data are always sent as raw bytes.
            if (extension.EndsWith(".bin") || extension.EndsWith(".dat") || extension.EndsWith(".data"))
                return "application/octet-stream";

            if (extension.EndsWith(".jpg") || extension.EndsWith(".jpeg") || extension.EndsWith(".jfif"))
                return "image/jpeg";

            if (extension.EndsWith(".css"))
                return "text/css";

            if (extension.EndsWith(".js") || extension.EndsWith(".mjs"))
                return "application/javascript";

            if (extension.EndsWith(".json"))
                return "application/json";

            // Path.GetExtension returns "" for a name with no extension.
            string mimeType = MimeTypeMap.GetMimeType(Path.GetExtension(filePath));

            if (!string.IsNullOrEmpty(mimeType))
                return mimeType;

            // The fallback applies when the lookup gives null or an empty string.
            return "application/octet-stream";
        }

        /// <summary>
        /// Releases all resources used by the server
        /// </summary>
        public void Dispose()
        {
            // Stop clears the running flag before Close, so the listener loop ends rather than
            // retrying.
            Stop();
            try 
            { 
                // Close errors are logged and not rethrown, so Dispose does not throw from here.
                _listener?.Close();
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, "SimpleHttpServer", "Dispose"); 
                // ignore
            }
        }
    }
}
