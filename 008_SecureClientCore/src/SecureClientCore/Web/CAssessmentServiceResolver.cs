/*
 * Chooses which assessment service a caller uses. Per keycode, a non-zero delivery platform from
 * the data layer selects the factory's HTML service and zero selects the standard one. The service
 * injected at construction is the default, and SetUrl repoints its inner service's URL and proxy.
 */
using SecureClientCore.Data;
using SecureClientCore.Utility;

namespace SecureClientCore.Web
{
	public class CAssessmentServiceResolver : IAssessmentServiceResolver
	{
		private readonly IData m_data;
		private readonly IServiceFactory m_serviceFactory;
		private readonly IAssessmentService m_assessmentService;

		public CAssessmentServiceResolver(IData data, IServiceFactory serviceFactory, IAssessmentService assessmentService)
		{
			m_data = data;
			m_serviceFactory = serviceFactory;
			m_assessmentService = assessmentService;
		}

		public IAssessmentService GetByKeycode(string keycode)
		{
			// Any non-zero platform value picks the HTML variant, and the factory is asked again
			// on every call.
			return m_data.GetExamDeliveryPlatform(keycode) != 0 ? m_serviceFactory.GetAssessmentServiceHTML(keycode) : m_serviceFactory.GetAssessmentService(keycode);
		}

		public IAssessmentService GetDefault()
		{
			return m_assessmentService;
		}

		public void SetUrl(string url)
		{
			if (m_assessmentService != null)
			{
				// The exact type match skips subclasses, and any other implementation is left
				// unchanged.
				if (m_assessmentService.GetType() == typeof(CAssessmentServiceWebHTML))
				{
					(m_assessmentService as CAssessmentServiceWebHTML).AssessmentService.Url = url;
					(m_assessmentService as CAssessmentServiceWebHTML).AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(url);
				}
				else if (m_assessmentService.GetType() == typeof(CAssessmentServiceWeb))
				{
					(m_assessmentService as CAssessmentServiceWeb).AssessmentService.Url = url;
					(m_assessmentService as CAssessmentServiceWeb).AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(url);
				}
			}
		}
	}
}
