/*
 * Builds the web service clients for assessment, HTML assessment, membership and invigilation. In
 * unified client mode, each getter looks up a base URL for the key code through the lookup and
 * appends a fixed service path from the shared constants. It also passes on the part of the key
 * code after the machine-name-length prefix. Outside that mode, each getter returns the service
 * class's own GetInstance result and ignores the key code. The two assessment getters also store
 * the delivery root they find on the shared constants object.
 */
using System.Security.Cryptography;

namespace SecureClientCore.Web
{
    using SecureClientCore.Utility;
    using SecureClientCore.Logging;
    using Surpass.Common.Errors;
    
    public class CServiceFactory: IServiceFactory
    {
        private readonly IKeycodeCmsLookup m_keyCodeCmsLookUp;

        /// <summary>
        /// Static and publicly assignable, so every factory reads and writes the same constants
        /// object, and replacing it affects all instances.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// Read once in the constructor, so a later change to UNIFIED_CLIENT_MODE does not switch
        /// the mode of an existing factory.
        /// </summary>
        private readonly bool m_isUnifiedClient;

        public CServiceFactory(
            IConstants constants,
            IKeycodeCmsLookup keycodeCmsLookup)
        {
            m_keyCodeCmsLookUp = keycodeCmsLookup;

            m_isUnifiedClient = constants.UNIFIED_CLIENT_MODE;
        }

        public IAssessmentService GetAssessmentService(string keyCode)
        {
            if(m_isUnifiedClient)
            {
                // Drops as many leading characters as SCStringTable.MachineName has; with an
                // 8-character name, "ABCDEFGH1234" gives "1234". A key code shorter than the name
                // throws ArgumentOutOfRangeException.
                string returnCode = keyCode.Substring(SCStringTable.MachineName.Length);

                string deliveryRoot = GetDeliveryServiceURL(keyCode);

                // Runs before the client is created, so anything reading DELIVERY_ROOT afterwards
                // sees this key code's root.
                SetDeliveryRootConstant(deliveryRoot, keyCode);

                // A null delivery root concatenates as empty, which leaves only the relative
                // service path.
                string serviceURL =  deliveryRoot + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

                Logger.GetInstance().LogEvent("SCMSG:-Failed to find valid Delivery System. CreateAssessmentService using the Service URL:" + serviceURL,
                    "SecureClientCore",
                    "SecureClient",
                    "GetAssessmentService");

                return CAssessmentServiceWeb.CreateInstance(
                    serviceURL,
                    returnCode);
            }
            else
            {
                return CAssessmentServiceWeb.GetInstance();
            }
        }
        public IAssessmentService GetAssessmentServiceHTML(string keyCode)
        {
            if (m_isUnifiedClient)
            {
                string returnCode = keyCode.Substring(SCStringTable.MachineName.Length);

                string deliveryRoot = GetDeliveryServiceURL(keyCode);

                SetDeliveryRootConstant(deliveryRoot, keyCode);

                string serviceURL = deliveryRoot + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

                Logger.GetInstance().LogEvent("SCMSG:-Failed to find valid Delivery System. CreateAssessmentService using the Service URL:" + serviceURL,
                    "SecureClientCore",
                    "SecureClient",
                    "GetAssessmentService");

                return CAssessmentServiceWebHTML.CreateInstance(
                    serviceURL,
                    returnCode);
            }
            else
            {
                // In non-unified mode both arguments are empty strings, so no URL or return code
                // comes from the key code.
                return CAssessmentServiceWebHTML.GetInstance(
                    "",
                    "");
            }
        }

        public IMembershipService GetMembershipService(string keyCode)
        {
            if(m_isUnifiedClient)
            {
                 string returnCode = keyCode.Substring(SCStringTable.MachineName.Length);

                // Membership and invigilation use the SecureAssess URL rather than the delivery
                // URL, and they leave DELIVERY_ROOT unchanged.
                return new CMembershipWebService(
                            m_keyCodeCmsLookUp.GetSecureAssessUrl(keyCode) + ConstantsFactory.GetConstants().MEMBERSHIPSERVICE_URL,
                            returnCode);
            }
            else
            {
                return CMembershipWebService.GetInstance();
            }
        }

        public IInvigilateService GetInvigilateService(string keyCode)
        {
            if (m_isUnifiedClient)
            {
                string returnCode = keyCode.Substring(SCStringTable.MachineName.Length);

                return new CInvigilateService(
                            m_keyCodeCmsLookUp.GetSecureAssessUrl(keyCode) + ConstantsFactory.GetConstants().INVIGILATESERVICE_URL,
                            returnCode);
            }
            else
            {
                return CInvigilateService.GetInstance();
            }
        }

        private string GetDeliveryServiceURL(string keyCode)
        {
            return m_keyCodeCmsLookUp.GetDeliveryServiceURLForAssessment(keyCode);
        }

        private void SetDeliveryRootConstant(string deliveryRoot, string keyCode)
        {
            // A null, empty or whitespace root keeps whatever DELIVERY_ROOT held before.
            if (string.IsNullOrWhiteSpace(deliveryRoot))
            {
                return;
            }

            ConstantsFactory.GetConstants().DELIVERY_ROOT = deliveryRoot;
        }
    }
}
