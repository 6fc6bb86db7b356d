/*
 * Caches, per instance, whether offline distribution is enabled, as read from the membership
 * service's XML reply for a keycode and token. Initialize queries only while the cached value is
 * null. Any failure, such as a parse error, a missing element or a non-zero Status, clears the
 * cache and rethrows. Reset clears it, so a later Initialize fetches again.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.XPath;
using SecureClient.AdminConsole.Interfaces;
using SecureClientCore;
using SecureClientCore.Logging;
using SecureClientCore.Sync;
using SecureClientCore.Web;
using Surpass.Common.Utility.Xml;

namespace SecureClient.AdminConsole
{
    public class SecureAssessSettingsStorage : ISecureAssessSettingsStorage
    {
        private readonly IServiceFactory _serviceFactory;

        public SecureAssessSettingsStorage(IServiceFactory serviceFactory)
        {
            if (serviceFactory == null)
                throw new ArgumentNullException("serviceFactory");

            this._serviceFactory = serviceFactory;
        }

        public bool? IsOfflineDistributionEnabled { get; private set; }
        
        public void Initialize(string keycode, string invigilateToken)
        {
            try
            {
                // Once set, the value is kept, and later calls skip the fetch even for a different
                // keycode or token.
                if (IsOfflineDistributionEnabled == null)
                {
                    var xml = Surpass.Common.Utility.Xml.XDocument.XDocumentZalnolia.SafeParse(_serviceFactory.GetMembershipService(keycode).GetOfflineDistributionSettingForToken(invigilateToken));
                    // Status 0 means success. If the setting text is not a boolean, the property
                    // stays null with no error, and the next call queries again.
                    if (int.Parse(xml.Root.Attribute("Status").Value, CultureInfo.InvariantCulture) == 0)
                    {
                        bool result;
                        if (bool.TryParse(xml.XPathSelectElement("Settings/Setting/Value").Value, out result))
                        {
                            IsOfflineDistributionEnabled = result;
                        }
                    }
                    else
                    {
                        throw new CCoreException(EErrorCodes.ErrorInReading);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "SecureAssessSettingsStorage.cs", "Initialize", 101);

                Reset();
                throw;
            }
        }

        public void Reset()
        {
            IsOfflineDistributionEnabled = null;
        }
    }
}
