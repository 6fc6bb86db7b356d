using System;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Event data for a failed navigation. Every property has a setter, so any subscriber can
    /// overwrite the constructor values, including Cancel.
    /// </summary>
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        #region Private Fields

        private string _urlValue;
        private string _frameValue;
        private int _statusCodeValue;
        private bool _cancelValue;

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserNavigateErrorEventArgs" /> class.
        /// </summary>
        /// <param name="url">URL where the navigate triggers the error.</param>
        /// <param name="frame">Frame where the navigate triggers the error.</param>
        /// <param name="statusCode">Http status code of the error.</param>
        /// <param name="cancel"><see langword="true" /> to cancel the navigation, otherwise <see langword="false" />.</param>
        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
        {
            // No argument is validated. A null url or frame is stored and returned as-is, and
            // statusCode is kept without a range check, so zero passes through unchanged.
            _urlValue = url;
            _frameValue = frame;
            _statusCodeValue = statusCode;
            _cancelValue = cancel;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the URL that generates the error.
        /// </summary>
        public string Url
        {
            get { return _urlValue; }
            set { _urlValue = value; }
        }

        /// <summary>
        /// Gets the name of the Frame that generates the error.
        /// </summary>
        public string Frame
        {
            get { return _frameValue; }
            set { _frameValue = value; }
        }

        /// <summary>
        /// Gets the Http status code.
        /// </summary>
        public int StatusCode
        {
            get { return _statusCodeValue; }
            set { _statusCodeValue = value; }
        }

        /// <summary>
        /// <see langword="true" /> to cancel the navigation, otherwise <see langword="false" />.
        /// </summary>
        public bool Cancel
        {
            get { return _cancelValue; }
            set { _cancelValue = value; }
        }

        #endregion

    }
}
