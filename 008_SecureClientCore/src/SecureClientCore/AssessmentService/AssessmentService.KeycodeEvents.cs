/*
 * Adds six public completion events, each typed by its own handler delegate, to a partial SOAP
 * HTTP client proxy class; nothing here raises them.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public event ValidateKeycodeCompletedEventHandler ValidateKeycodeCompleted;
        /// <summary>
        /// Distinct from ValidateKeycodeCompleted, with its own handler list.
        /// </summary>
        public event ValidateKeycodeForHtmlCompletedEventHandler ValidateKeycodeForHtmlCompleted;
        /// <remarks/>
        public event ConfirmCandidateDetailsCompletedEventHandler ConfirmCandidateDetailsCompleted;
        public event ConfirmCandidateDetailsForHtmlCompletedEventHandler ConfirmCandidateDetailsForHtmlCompleted;
        /// <summary>
        /// The three ConfirmCandidateDetails events keep separate handler lists, so subscribing to
        /// one does not subscribe to the others.
        /// </summary>
        public event ConfirmCandidateDetailsForSecureClientCompletedEventHandler ConfirmCandidateDetailsForSecureClientCompleted;
        public event GetExamScriptForSecureClientCompletedEventHandler GetExamScriptForSecureClientCompleted;
    }
}
