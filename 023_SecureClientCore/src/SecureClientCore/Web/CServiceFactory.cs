/*
 * Builds assessment, membership and invigilation service clients for a keycode. In unified client
 * mode, the keycode's characters after the first 11 become the API key, and the endpoint is a root
 * looked up from the keycode plus a service path from the shared constants. Otherwise each getter
 * returns the client class's own GetInstance result and ignores the keycode. Before building their
 * URL, the assessment getters store any non-blank delivery root in the shared constants.
 */
using Autofac;
using SecureClientCore.Logging;
using SecureClientCore.Sync;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using System.Net.Http;
using System.Web.Services.Protocols;

namespace SecureClientCore.Web
{
    /// <summary>
    /// Represents a Factory for creating web service objects.
    /// </summary>
    public class CServiceFactory : IServiceFactory
    {
        /// <summary>
        /// Static, so every factory instance shares it; the assessment getters write DELIVERY_ROOT
        /// through it.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private readonly IKeycodeCmsLookup m_keyCodeCmsLookUp;
        private readonly bool m_isUnifiedClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="CServiceFactory"/> class.
        /// </summary>
        public CServiceFactory(IConstants constants, IKeycodeCmsLookup keycodeCmsLookup)
        {
            m_keyCodeCmsLookUp = keycodeCmsLookup;
            // Read once at construction, so a later change to the constants does not switch this
            // factory's branches.
            m_isUnifiedClient = constants.UNIFIED_CLIENT_MODE;
        }

        public IAssessmentService GetAssessmentService(string keyCode)
        {
            if (m_isUnifiedClient)
            {
                // The keycode needs at least 11 characters or Substring throws
                // ArgumentOutOfRangeException; a 16-character keycode yields a 5-character key,
                // and an 11-character one an empty key.
                string apiKey = keyCode.Substring(11);
                var deliveryRoot = getDeliveryRoot(keyCode);
                // Runs before the client is created, so DELIVERY_ROOT is already updated when
                // CreateInstance runs.
                ensureDeliveryRootDoesNotOverrideKeycodeCmsRoot(deliveryRoot, keyCode);
                // A null or empty delivery root concatenates as empty, leaving only the service
                // path as the URL.
                string keycodeCmsUrl = deliveryRoot + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

                Logger.GetInstance().LogEvent("Keycode CMS Root from bootstrap to initialise assessment service : " + keycodeCmsUrl,
                    "",
                    "",
                    "Initialising service with specific keycode CMS root");
                return CAssessmentServiceWeb.CreateInstance(keycodeCmsUrl, apiKey);
            }
            // The keycode is not read on this branch, so a null keycode does not fail here.
            return CAssessmentServiceWeb.GetInstance();
        }
        public IAssessmentService GetAssessmentServiceHTML(string keyCode)
        {
            if (m_isUnifiedClient)
            {
                string apiKey = keyCode.Substring(11);
                var deliveryRoot = getDeliveryRoot(keyCode);
                ensureDeliveryRootDoesNotOverrideKeycodeCmsRoot(deliveryRoot, keyCode);
                string keycodeCmsUrl = deliveryRoot + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

                Logger.GetInstance().LogEvent("Keycode CMS Root from bootstrap to initialise assessment service : " + keycodeCmsUrl,
                    "",
                    "",
                    "Initialising service with specific keycode CMS root");
                return CAssessmentServiceWebHTML.CreateInstance(keycodeCmsUrl, apiKey);
            }
            return CAssessmentServiceWebHTML.GetInstance("", "");
        }

        public IMembershipService GetMembershipService(string keyCode)
        {
            if (m_isUnifiedClient)
            {
                string apiKey = keyCode.Substring(11);
                // Uses the secure-assess root instead of the delivery root and leaves
                // DELIVERY_ROOT unchanged; each call builds a new client.
                string keyCodeCmsUrl = m_keyCodeCmsLookUp.GetSecureAssessUrl(keyCode) + ConstantsFactory.GetConstants().MEMBERSHIPSERVICE_URL;

                return new CMembershipWebService(keyCodeCmsUrl, apiKey);
            }
            return CMembershipWebService.GetInstance();
        }

        public IInvigilateService GetInvigilateService(string keyCode)
        {
            if (m_isUnifiedClient)
            {
                string apiKey = keyCode.Substring(11);
                return new CInvigilateService(m_keyCodeCmsLookUp.GetSecureAssessUrl(keyCode) + ConstantsFactory.GetConstants().INVIGILATESERVICE_URL, apiKey);
            }
            return CInvigilateService.GetInstance();
        }

        private string getDeliveryRoot(string cmsRootUrl)
        {
            // Callers pass the keycode, not a URL, despite the parameter name.
            return m_keyCodeCmsLookUp.GetDeliveryServiceURLForAssessment(cmsRootUrl);
        }

        /// <summary>
        /// Stores the delivery root when one was found for the keycode.
        /// </summary>
        private void ensureDeliveryRootDoesNotOverrideKeycodeCmsRoot(string deliveryRoot, string keyCode)
        {
            // A blank or null root leaves the stored DELIVERY_ROOT as it was.
            if (!string.IsNullOrWhiteSpace(deliveryRoot))
            {
                ConstantsFactory.GetConstants().DELIVERY_ROOT = deliveryRoot;
            }
        }

    }
}
