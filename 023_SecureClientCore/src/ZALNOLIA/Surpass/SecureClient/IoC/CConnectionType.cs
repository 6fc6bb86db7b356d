namespace ZALNOLIA.Surpass.SecureClient.IoC
{
    /// <summary>
    /// Names of the container registrations that exist twice: once for the HTML (Chromium) delivery
    /// and once for the web service (WCF) delivery.
    /// </summary>
    public static class CConnectionType
    {
        public const string CassessmentServiceWeb = nameof(CassessmentServiceWeb);
        public const string CassessmentServiceWebHtml = nameof(CassessmentServiceWebHtml);
        public const string CAssessmentServiceResolverWeb = nameof(CAssessmentServiceResolverWeb);
        public const string CAssessmentServiceResolverWebHtml = nameof(CAssessmentServiceResolverWebHtml);
        public const string AdminConsoleExamsService = nameof(AdminConsoleExamsService);
        public const string AdminConsoleExamsServiceHtml = nameof(AdminConsoleExamsServiceHtml);
        public const string AdminConsoleFormCreatorHtml = nameof(AdminConsoleFormCreatorHtml);
        public const string IAdminCommunicationService = nameof(IAdminCommunicationService);
        public const string IAdminCommunicationServiceHTML = nameof(IAdminCommunicationServiceHTML);
        public const string ICommunicationService = nameof(ICommunicationService);
        public const string ICommunicationServiceHTML = nameof(ICommunicationServiceHTML);
        public const string LocalCExam = nameof(LocalCExam);
        public const string LocalCExamHtml = nameof(LocalCExamHtml);
        public const string LocalCExamHtmlOnline = nameof(LocalCExamHtmlOnline);
        public const string DocumentService = nameof(DocumentService);
        public const string DocumentServiceHtml = nameof(DocumentServiceHtml);
        public const string SecureClientFormDependencies = nameof(SecureClientFormDependencies);
        public const string SecureClientFormDependenciesHtml = nameof(SecureClientFormDependenciesHtml);
        public const string SecureClientSystemMonitor = nameof(SecureClientSystemMonitor);
        public const string SecureClientSystemMonitorHtml = nameof(SecureClientSystemMonitorHtml);
        public const string SimpleHttpServer = nameof(SimpleHttpServer);
        public const string SimpleHttpServerHtml = nameof(SimpleHttpServerHtml);
        public const string HttpPackageServer = nameof(HttpPackageServer);
        public const string HttpPackageServerHtml = nameof(HttpPackageServerHtml);
    }
}
