/*
 * Finds a working route to a test web address and holds it as a WebProxy. It tries the system's
 * automatic proxy first, then a manual server and port, then the same server with user
 * credentials. Each constructor gets its settings from a different source, such as nothing, saved
 * XML, explicit arguments or credentials, and then runs one or more of these probes at once. Each
 * probe records a text result, and a success stores the proxy and its kind in shared fields. The
 * Proxy getters only run the whole chain if no probe has stored a proxy yet. ProxyXml turns the
 * settings back into XML that the saved-XML constructor can read again.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using ZALNOLIA.Utilities.Encryption;
using System.Xml;
using System.Xml.XPath;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace IxviVex
{
    public class CWebProxyProvider : IDisposable
    {
        /// <summary>
        /// The kinds of route found: none means the system or default route worked, manual means
        /// the plain server and port worked, and authenticated means the server and port worked
        /// with a NetworkCredential. ProxyXml maps these to the useProxy and validationRequired
        /// flags.
        /// </summary>
        enum proxyType
        {
            none, manual, authenticated
        }

        /// <summary>
        /// Placeholders 0 to 5 are filled by ProxyXml in order: enabled flag, server, port,
        /// validation flag, user, and encrypted password. The saved-XML constructor reads back only
        /// server, port, user and password.
        /// </summary>
        private string m_proxyXmlTemplate = "<proxy><useProxy>{0}</useProxy><server>{1}</server><port>{2}</port><validationRequired>{3}</validationRequired><user>{4}</user><password>{5}</password></proxy>";

        /// <summary>
        /// Each of the three result fields holds "Connection Success" or "Error: " plus the
        /// exception message from the last run of its probe, and stays empty if that probe never
        /// ran.
        /// </summary>
        private string m_autoProxyResult = "";
        private string m_manualProxyResult = "";
        private string m_authenticationProxyResult = "";
        private string m_testAddress = "";
        private string m_proxyAddress = "";
        /// <summary>
        /// A port of -1 means no port has been given yet; setUpWebProxy skips the manual and
        /// authenticated probes while it stays -1. The automatic probe and a failed TryParse can
        /// set it to 0 instead.
        /// </summary>
        private int m_proxyPort = -1;
        private string m_proxyUserName = "";
        private string m_proxyPassword = "";
        private string m_proxyDomain = "";
        private string m_encryptionPassword = "";

        private proxyType m_proxyType;

        private WebProxy m_proxy;
        private CEncryption m_Encryption = new CEncryption();

        #region public properties
        /// <summary>
        /// Returns the stored proxy if a probe has already stored one; otherwise it runs the full
        /// auto, manual, authenticated chain, which throws a WebException when every candidate
        /// fails.
        /// </summary>
        public WebProxy Proxy
        {
            get
            {
                if (m_proxy == null)
                {
                    setUpWebProxy();
                }
                return m_proxy;
            }
        }

        /// <summary>
        /// Like Proxy, but the authenticated candidate is stored without a test request and failure
        /// throws nothing. If no candidate succeeds, this can return null.
        /// </summary>
        public WebProxy IgnoreConnectionCheckWhenGettingAuthenticatedProxy
        {
            get
            {
                {
                    if (m_proxy == null)
                    {
                        setUpWebProxy(true);
                    }
                    return m_proxy;
                }
            }
        }

        public string ProxyXml
        {
            get
            {
                string proxyEnabled = "false";
                string proxyAuthenticationRequired = "false";

                // Automatic detection (none) leaves both flags "false"; only the authenticated
                // kind sets validationRequired.
                switch (m_proxyType)
                {
                    case proxyType.manual:
                        proxyEnabled = "true";
                        break;

                    case proxyType.authenticated:
                        proxyEnabled = "true";
                        proxyAuthenticationRequired = "true";
                        break;
                }

                char domainSlash = '\u002f';

                string userName = m_proxyUserName;
                if (!String.IsNullOrEmpty(m_proxyDomain))
                {
                    // The domain and user are joined with a slash, for example domain "dom" and
                    // user "usr" give "dom/usr". The saved-XML constructor splits on that same
                    // slash.
                    userName = m_proxyDomain + domainSlash + m_proxyUserName;
                }

                StringBuilder sb=new StringBuilder();

                // The password is stored only in encrypted form, using the caller's encryption
                // password, so the same password is needed to decrypt it when the XML is loaded
                // again.
                sb.AppendFormat(m_proxyXmlTemplate, proxyEnabled, m_proxyAddress, m_proxyPort.ToString(), proxyAuthenticationRequired, userName, m_Encryption.Encrypt(m_proxyPassword, m_encryptionPassword, false));

                return sb.ToString();

            }
        }

        public string proxyAddress
        {
            get
            {
                return m_proxyAddress;
            }
        }

        public string proxyPort
        {
            get
            {
                return m_proxyPort.ToString();
            }
        }

        public string proxyUsername
        {
            get
            {
                return m_proxyUserName;
            }
        }

        public string proxyPassword
        {
            get
            {
                return m_proxyPassword;
            }
        }

        public string proxyDomain
        {
            get
            {
                return m_proxyDomain;
            }
        }

        public string autoProxyResult
        {
            get
            {
                return m_autoProxyResult;
            }
        }

        public string manualProxyResult
        {
            get
            {
                return m_manualProxyResult;
            }
        }

        public string authenticationProxyResult
        {
            get
            {
                return m_authenticationProxyResult;
            }
        }
        #endregion public properties

        //constructor if settings have not been configured
        public CWebProxyProvider(string testAddress, string encryptionPassword)
        {
            // With no saved settings, only the automatic probe runs here. It may fill in the proxy
            // address and port from the system proxy, and a success also stores the proxy.
            if (String.IsNullOrEmpty(testAddress))
            {
                throw new Exception("The test address is required and not supplied");
            }

            if (String.IsNullOrEmpty(encryptionPassword))
            {
                throw new Exception("The encryptionPassword is required and not supplied");
            }
            m_encryptionPassword = encryptionPassword;
            m_testAddress = testAddress;

            testForAutoProxy();
        }

        //constructor if already configured
        public CWebProxyProvider(string testAddress, string proxyXmlData, string encryptionPassword)
        {
            // Restores settings written by ProxyXml and then tests them. The manual probe runs
            // first, and the authenticated probe runs only if it fails.
            if (String.IsNullOrEmpty(testAddress))
            {
                throw new Exception("The test address is required and not supplied");
            }
            m_testAddress = testAddress;

            if (String.IsNullOrEmpty(proxyXmlData))
            {
                throw new Exception("The proxyXmlData is required and not supplied");
            }

            if (String.IsNullOrEmpty(encryptionPassword))
            {
                throw new Exception("The encryptionPassword is required and not supplied");
            }
            m_encryptionPassword = encryptionPassword;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(proxyXmlData);

            XmlNode server = null;
            XmlNode port = null;
            XmlNode user = null;
            XmlNode password = null;

            if (doc.DocumentElement != null)
            {
                bool settingValid = true;

                try
                {
                    // The "//" paths match the element anywhere in the document, not only directly
                    // under the root. Server and port must have text; user and password may be
                    // empty.
                    server = doc.DocumentElement.SelectSingleNode("//server");
                    if (String.IsNullOrEmpty(server.InnerText))
                    {
                        settingValid = false;
                    }
                }
                catch
                {
                    settingValid = false;
                }

                try
                {
                    port = doc.DocumentElement.SelectSingleNode("//port");
                    if (String.IsNullOrEmpty(port.InnerText))
                    {
                        settingValid = false;
                    }
                }
                catch
                {
                    settingValid = false;
                }

                try
                {
                    user = doc.DocumentElement.SelectSingleNode("//user");
                }
                catch
                {
                    settingValid = false;
                }

                try
                {
                    password = doc.DocumentElement.SelectSingleNode("//password");
                }
                catch
                {
                    settingValid = false;
                }

                if (settingValid)
                {
                    m_proxyAddress = server.InnerText;
                    // If the port text is not a number, TryParse leaves the port at 0 rather than
                    // throwing.
                    Int32.TryParse(port.InnerText, out m_proxyPort);
                    // The user text is split only when its slash comes after the first character.
                    // For example "dom/usr" gives domain "dom" and user "usr", while "usr" is kept
                    // whole.
                    if (user.InnerText.IndexOf('\u002f') > 0)
                    {
                        m_proxyUserName = user.InnerText.Split('\u002f')[1];
                        m_proxyDomain = user.InnerText.Split('\u002f')[0];

                    }
                    else
                    {
                        m_proxyUserName = user.InnerText;
                    }

                    if (String.IsNullOrEmpty(password.InnerText))
                    {
                        m_proxyPassword = String.Empty;
                    }
                    else
                    {
                        // Decryption uses the same encryption password and flag that ProxyXml used
                        // to encrypt, so both must match for the round trip to work.
                        m_proxyPassword = m_Encryption.Decrypt(password.InnerText, m_encryptionPassword, false);
                    }
                }
                else
                {
                    throw new Exception("The proxyXmlData is supplied but is invalid");
                }
            }
            else
            {
                throw new Exception("The proxyXmlData is supplied but is invalid");
            }

            if (!testForManualProxy())
            {
                testForAuthenticatedProxy();
            }
        }

        /// <summary>
        /// Sets up an unauthenticated manual proxy and tests only that. The boolean result is not
        /// returned, so callers read manualProxyResult to learn the outcome.
        /// </summary>
        public CWebProxyProvider(string testAddress, string proxyAddress, int proxyPort, string encryptionPassword)
        {
            if (String.IsNullOrEmpty(testAddress))
            {
                throw new Exception("The test address is required and not supplied");
            }
            m_testAddress = testAddress;

            if (String.IsNullOrEmpty(proxyAddress))
            {
                throw new Exception("The proxyAddress is required and not supplied");
            }
            m_proxyAddress = proxyAddress;
            m_proxyPort = proxyPort;

            if (String.IsNullOrEmpty(encryptionPassword))
            {
                throw new Exception("The encryptionPassword is required and not supplied");
            }
            m_encryptionPassword = encryptionPassword;

            testForManualProxy();
        }

        /// <summary>
        /// Sets up a proxy with credentials and tests only the authenticated path. The domain is
        /// stored without checking, while the user name and password must not be empty.
        /// </summary>
        public CWebProxyProvider(string testAddress, string proxyAddress, int proxyPort, string userName, string password, string domain, string encryptionPassword)
        {
            if (String.IsNullOrEmpty(testAddress))
            {
                throw new Exception("The test address is required and not supplied");
            }
            m_testAddress = testAddress;

            if (String.IsNullOrEmpty(proxyAddress))
            {
                throw new Exception("The proxyAddress is required and not supplied");
            }
            m_proxyAddress = proxyAddress;
            m_proxyPort = proxyPort;

            if (String.IsNullOrEmpty(encryptionPassword))
            {
                throw new Exception("The encryptionPassword is required and not supplied");
            }
            m_encryptionPassword = encryptionPassword;

            m_proxyDomain = domain;

            if (String.IsNullOrEmpty(userName))
            {
                throw new Exception("The userName is required and not supplied");
            }
            m_proxyUserName = userName;

            if (String.IsNullOrEmpty(password))
            {
                throw new Exception("The password is required and not supplied");
            }
            m_proxyPassword = password;

            testForAuthenticatedProxy();
        }

        /// <summary>
        /// Sends a request to the test address through Proxy, with a 5-second timeout, and returns
        /// whether a response came back. Any exception, including one thrown while Proxy runs the
        /// full chain, becomes false.
        /// </summary>
        public bool checkForServerConnection()
        {
            try
            {
                WebRequest request = WebRequest.Create(m_testAddress);
                request.Timeout = 5000;
                WebResponse response = null;
                WebProxy webProxy = Proxy;
                request.Credentials = buildCredentialCache();
                request.Proxy = webProxy;
                response = request.GetResponse();
                response.Close();

                m_proxy = webProxy;

                return true;
            }
            catch (WebException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

       

        #region dll import and functions

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue); //fix from here: http://stackoverflow.com/a/2031428/3325499
        /// <summary>
        /// Asks the Windows WinINet library whether the machine has a connection. The
        /// connection-type flags it reports are discarded and only the boolean is returned.
        /// </summary>
        public bool checkForNetworkConnection()
        {
            int Desc;
            bool result = InternetGetConnectedState(out Desc, 0);
            return result;
        }

        #endregion

        /// <summary>
        /// Tries the candidates in a fixed order and stops at the first that works. Manual needs an
        /// address and a port other than -1, and authenticated also needs a user name and password.
        /// With ignoreErrors set, the authenticated probe skips its test request and an overall
        /// failure is not thrown.
        /// </summary>
        private void setUpWebProxy(bool ignoreErrors = false)
        {
            try
            {
                bool foundProxy = false;

                //does auto proxy work?
                foundProxy = testForAutoProxy();

                if (foundProxy)
                {
                    //currently not configuring the outbound proxy
                    m_proxyType = proxyType.none;
                    return;
                }

                //does the manual server/port work?
                if (!String.IsNullOrEmpty(m_proxyAddress) && (m_proxyPort != -1))
                {
                    foundProxy = testForManualProxy();
                    if (foundProxy)
                    {
                        m_proxyType = proxyType.manual;
                        return;
                    }
                }

                if (!String.IsNullOrEmpty(m_proxyAddress) && (m_proxyPort != -1) && !String.IsNullOrEmpty(m_proxyUserName) && !String.IsNullOrEmpty(m_proxyPassword))
                {
                    foundProxy = testForAuthenticatedProxy(ignoreErrors);
                    if (foundProxy)
                    {
                        m_proxyType = proxyType.authenticated;
                        return;
                    }
                }

                if (!ignoreErrors)
                {
                    // This WebException is caught by the catch just below and thrown again as a
                    // new one with the same message.
                    throw new WebException("There was an error generating a proxy object");
                }

            }
            catch (WebException wex)
            {
                // A new exception is built that carries the same message, inner exception, status
                // and response, so callers still see the original details.
                throw new WebException(wex.Message, wex.InnerException, wex.Status, wex.Response);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        private bool testForAutoProxy()
        {
            try
            {
                WebRequest request = WebRequest.Create(m_testAddress);
                request.Timeout = 5000;
                WebResponse response = null;
                
                // The request keeps its default proxy setting; the system proxy is only asked
                // which proxy it would use for the test address. When the address is bypassed, it
                // returns the address itself.
                IWebProxy webProxy = WebRequest.GetSystemWebProxy();
                
                request.Credentials = CredentialCache.DefaultCredentials;

                Uri uri = null;
                if ((webProxy != null))
                {
                    uri = webProxy.GetProxy(request.RequestUri);
                    // Proxy details are copied from the system only when no address has been set
                    // yet and the system names a proxy different from the test address. Manually
                    // supplied settings are never overwritten here.
                    if (String.IsNullOrEmpty(m_proxyAddress) && uri.AbsoluteUri != m_testAddress)
                    {
                        m_proxyAddress = uri.Host;
                        Int32.TryParse(uri.Port.ToString(), out m_proxyPort);
                        m_proxyUserName = uri.UserInfo;
                    }
                    else if (String.IsNullOrEmpty(m_proxyAddress))
                    {
                        m_proxyAddress = "";
                        m_proxyPort = 0;
                        m_proxyUserName = "";
                    }
                }
                else if (String.IsNullOrEmpty(m_proxyAddress))
                {
                    m_proxyAddress = "";
                    m_proxyPort = 0;
                }


                response = request.GetResponse();
                response.Close();

                // A real proxy URI is wrapped in a WebProxy. If the system gave none, or gave the
                // test address itself, an empty WebProxy with no address is stored instead.
                m_proxy = (uri != null && uri != request.RequestUri) ? new WebProxy(uri) : new WebProxy();

                m_autoProxyResult = "Connection Success";

                return true;
            }
            catch (WebException ex)
            {
                m_autoProxyResult = "Error: " + ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                m_autoProxyResult = "Error: " + ex.Message;
                return false;
            }
        }

        private bool testForManualProxy()
        {
            try
            {
                WebRequest request = WebRequest.Create(m_testAddress);
                request.Timeout = 5000;


                WebResponse response = null;

                // The request goes through the stored address and port with no proxy credentials.
                // On success the proxy and the manual kind are stored, and on failure the earlier
                // stored proxy is left as it was.
                WebProxy webProxy = new WebProxy(m_proxyAddress, m_proxyPort);

                request.Credentials = buildCredentialCache();
                request.Proxy = webProxy;
                response = request.GetResponse();
                response.Close();

                m_proxy = webProxy;

                m_manualProxyResult = "Connection Success";
                m_proxyType = proxyType.manual;
                return true;
            }
            catch (WebException ex)
            {
                m_manualProxyResult = "Error: " + ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                m_manualProxyResult = "Error: " + ex.Message;
                return false;
            }
        }

        private bool testForAuthenticatedProxy(bool ignoreErrors = false)
        {
            try
            {
                // The credentials are attached to the proxy itself, not to the request, and the
                // domain may be empty or null.
                WebProxy webProxy = new WebProxy(m_proxyAddress, m_proxyPort);
                NetworkCredential networkCredentials = new NetworkCredential(m_proxyUserName, m_proxyPassword, m_proxyDomain);
                webProxy.Credentials = networkCredentials;


                // When errors are ignored, no request is sent, so the proxy and the authenticated
                // kind are stored without any connection test.
                if (!ignoreErrors)
                {
                    // Note: It has been found that this request unfortunatley checks for internet connection before checking for the proxy
                    // it will throw an exception 509 bandlimit exceeded which the code then picks up and tells the front end this is not a valid proxy setup
                    // to deal with this you can simple check for internet connectivity before calling this class? (This class is also called via another auth mechanism that checks for internet access before the proxy?)
                    WebRequest request = WebRequest.Create(m_testAddress);
                    request.Timeout = 5000;
                    request.Credentials = buildCredentialCache();
                    request.Proxy = webProxy;
                    WebResponse response = request.GetResponse();
                    response.Close();
                }
                m_proxy = webProxy;

                m_authenticationProxyResult = "Connection Success";
                m_proxyType = proxyType.authenticated;
                return true;
            }
            catch (WebException we)
            {
                m_authenticationProxyResult = "Error: " + we.Message;
                return false;
            }
            catch (Exception ex)
            {
                m_authenticationProxyResult = "Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns a new CredentialCache without adding any entries, so requests that use it carry
        /// no credentials of their own.
        /// </summary>
        private CredentialCache buildCredentialCache()
        {
            CredentialCache wrCache = new CredentialCache();


            return wrCache;
        }

       
        #region IDisposable Members

        /// <summary>
        /// Drops the references to the encryption helper and the stored proxy. After this, Proxy
        /// would run the detection chain again, and ProxyXml would fail because the encryption
        /// helper is null.
        /// </summary>
        public void Dispose()
        {
            if (m_Encryption != null)
            {
                m_Encryption = null;
            }

            if (m_proxy != null)
            {
                m_proxy = null;
            }
        }

        #endregion
    }
}
