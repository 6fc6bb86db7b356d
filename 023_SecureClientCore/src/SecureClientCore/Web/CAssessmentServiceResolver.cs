/*
 * Chooses which assessment service handles a keycode, and repoints the injected default service at
 * a new address. GetByKeycode asks the data layer for the exam's delivery platform and requests
 * either the HTML or the standard service from the factory. SetUrl updates the default service's
 * Url and proxy in place.
 */
using System.Net;

using SecureClientCore.Data;
using SecureClientCore.Utility;
using SecureClientCore.Configuration;

namespace SecureClientCore.Web
{
    public class CAssessmentServiceResolver : IAssessmentServiceResolver
    {
        #region Private Variables
        private readonly IData m_data;
        private readonly IServiceFactory m_serviceFactory;
        private readonly IAssessmentService m_assessmentService;
        #endregion

        public CAssessmentServiceResolver(IData data, IServiceFactory serviceFactory, IAssessmentService assessmentService)
        {
            m_data = data;
            m_serviceFactory = serviceFactory;
            m_assessmentService = assessmentService;
        }

        public IAssessmentService GetByKeycode(string keycode)
        {
            // Any non-zero delivery platform value selects the HTML service; only zero gives the
            // standard web service.
            if (m_data.GetExamDeliveryPlatform(keycode) != 0)
            {
                return m_serviceFactory.GetAssessmentServiceHTML(keycode);
            }
            
            return m_serviceFactory.GetAssessmentService(keycode);
        }

        public IAssessmentService GetDefault()
        {
            return m_assessmentService;
        }

        public void SetUrl( string url )
        {
            if (m_assessmentService != null)
            {
                // GetType is compared exactly, so a subclass of either type, like a null service,
                // leaves everything unchanged. For both known types, the Url and a proxy built for
                // that Url are set on the wrapped AssessmentService.
                if (m_assessmentService.GetType() == typeof(CAssessmentServiceWebHTML))
                {
                    ((CAssessmentServiceWebHTML)m_assessmentService).AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(url);
                    ((CAssessmentServiceWebHTML)m_assessmentService).AssessmentService.Url = url;
                }
                else if (m_assessmentService.GetType() == typeof(CAssessmentServiceWeb))
                {
                    ((CAssessmentServiceWeb)m_assessmentService).AssessmentService.Url = url;
                    ((CAssessmentServiceWeb)m_assessmentService).AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(url);
                }
            }

        }    
    }
}
