/*
 * Caches whether offline distribution is enabled, fetched from the membership service for a
 * keycode and an invigilate token. Initialize queries only while the cached value is null, so
 * later calls reuse it until Reset clears it. The configuration service reads the value and treats
 * null as not allowed. Any failure during the fetch clears the cache and rethrows.
 */
namespace SecureClient.AdminConsole
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using SecureClient.AdminConsole.Interfaces;
    using SecureClientCore;
    using SecureClientCore.Logging;
    using SecureClientCore.Web;

    using XDocument = Surpass.Common.Utility.Xml.XDocument.XDocumentZalnolia;

    public class SecureAssessSettingsStorage : ISecureAssessSettingsStorage
    {
        #region Fields

        private readonly IServiceFactory _serviceFactory;

        #endregion

        #region Constructors and Destructors

        public SecureAssessSettingsStorage(IServiceFactory serviceFactory)
        {
            if (serviceFactory == null)
            {
                throw new ArgumentNullException(nameof(serviceFactory));
            }

            this._serviceFactory = serviceFactory;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null means the value has not been fetched yet, or the reply held no boolean; either way,
        /// the next Initialize asks the server again.
        /// </summary>
        public bool? IsOfflineDistributionEnabled { get; private set; }

        #endregion

        #region Implemented Interfaces

        #region ISecureAssessSettingsStorage

        public void Initialize(string keycode, string invigilateToken)
        {
            try
            {
                if (!IsOfflineDistributionEnabled.HasValue)
                {
                    string response = this._serviceFactory.GetMembershipService(keycode).GetOfflineDistributionSettingForToken(invigilateToken);
                    System.Xml.Linq.XDocument xDoc = XDocument.SafeParse(response);

                    // The root's errorCode attribute must be present and numeric; a missing
                    // attribute raises an exception that is handled like any other failure. Zero
                    // means success, and any other value throws ERROR_INVALID_STATE.
                    int errorCode = int.Parse(xDoc.Root.Attribute("errorCode").Value, CultureInfo.InvariantCulture);
                    if (errorCode == 0)
                    {
                        // Reads the first return element under the first result element. For
                        // example, "true" or "False" parses, while "1" leaves the cache null.
                        XElement node = xDoc.XPathSelectElement("//result[1]/return[1]");
                        bool result;

                        if (bool.TryParse(node.Value, out result))
                        {
                            this.IsOfflineDistributionEnabled = result;
                        }
                    }
                    else
                    {
                        throw new CCoreException(EErrorCodes.ERROR_INVALID_STATE);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex);

                // Clearing the cache before rethrowing means the caller sees no cached value after
                // a failure.
                this.Reset();
                throw;
            }
        }

        public void Reset()
        {
            this.IsOfflineDistributionEnabled = null;
        }

        #endregion

        #endregion
    }
}
