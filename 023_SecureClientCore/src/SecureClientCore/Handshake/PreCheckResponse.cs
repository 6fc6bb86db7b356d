using System.Security.Cryptography.X509Certificates;

namespace SecureClientCore.Handshake
{
    /// <summary>
    /// Represents the structured response data from the Surpass Web Services PreCheck call.
    /// </summary>
    public class PreCheckResponse
    {
        /// <summary>
        /// Gets or sets the primary status code.
        /// </summary>
        public int ErrorCode { get; set; }
        
        /// <summary>
        /// Gets or sets the descriptive status message from the server.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or Sets what mode the exam driver should be.
        /// </summary>
        public int ExamDriverMode { get; set; }
        
        /// <summary>
        /// Gets or sets whether the server requires the use of the special secure browser.
        /// </summary>
        public bool RequiresSecureBrowser { get; set; }
        
        /// <summary>
        /// Gets or sets whether the server requires the use of this Secure Client executable.
        /// </summary>
        public bool RequiresSecureClient { get; set; }

        /// <summary>
        /// Gets or sets the handshake challenge.
        /// </summary>
        public string Challenge { get; set; }
    }
}
