/*
 * Declares six public events on a partial SOAP HTTP client class, which callers subscribe to for
 * completion notices of service operations, each typed by its own handler delegate.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// C# events do not replay, so a handler attached after a completion has been raised never
        /// sees that completion.
        /// </summary>
        public event PingCompletedEventHandler PingCompleted;
        
        public event GetStyleProfileByIDCompletedEventHandler GetStyleProfileByIDCompleted;

        public event SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler SyncSecureLocalLogsintoSecureAsessCentralserverCompleted;

        public event GetGAMeasurementIDFromConfigurationCompletedEventHandler GetGAMeasurementIDFromConfigurationCompleted;

        public event GetNextItemForBranchingSectionCompletedEventHandler GetNextItemForBranchingSectionCompleted;

        public event GetItemLanguageVersionsCompletedEventHandler GetItemLanguageVersionsCompleted;
    }
}
