/*
 * Decides, for each request the embedded Chromium browser makes, whether a custom in-process
 * handler serves it or Chromium's default network handling takes it. GetResourceRequestHandler
 * tests the request URL against a fixed chain of substring checks, and the first branch that
 * matches wins. A match yields a handler built from the injected communications, helper, document
 * and package-server services, wrapped in GenericResourceRequestHandler. Returning null leaves the
 * request to Chromium.
 */
using ZALNOLIA.Surpass.SecureClient.ChromiumHandlers;
using CefSharp;
using SecureClientCore;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.LocalHttpServer;

namespace ZALNOLIA.Surpass.SecureClient
{
    internal sealed class SecureClientResourceHandlerFactory : IResourceRequestHandlerFactory
    {
        private const string GetContentFileHandler = @"getcontent.ashx";
        private const string GetFileContent = "/getfilecontent/";
        private const string CandidateUploadFileHandler = @"candidateUpload.ashx";
        /// <summary>
        /// This factory is static, so one instance is created for the type and shared by every
        /// factory instance. It is read only to get the CDN domain.
        /// </summary>
        private static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly ICommunications _communications;
        private readonly IDocumentsService _documentsService;
        private readonly IHelperMethods _helperMethods;
        private readonly IHtmlPackageServerManager _htmlPackageServerManager;

        public SecureClientResourceHandlerFactory(ICommunications communications, IHelperMethods helperMethods,
            IDocumentsService documentsService, IHtmlPackageServerManager htmlPackageServerManager)
        {
            _communications = communications;
            _helperMethods = helperMethods;
            _documentsService = documentsService;
            _htmlPackageServerManager = htmlPackageServerManager;
        }

        /// <summary>
        /// Returning true makes CefSharp call GetResourceRequestHandler for every request.
        /// </summary>
        bool IResourceRequestHandlerFactory.HasHandlers => true;

        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // If this stays null at the end, the method returns null and the request gets default
            // handling.
            IResourceHandler resourceHandler = null;

            // This test is case-sensitive. A URL such as ".../getcontent.ashx/getfilecontent/a"
            // goes to default handling here. A URL such as ".../GetContent.ashx/getfilecontent/a"
            // skips this test and matches the case-insensitive test on the next line.
            if (request.Url.Contains(GetContentFileHandler) && request.Url.Contains(GetFileContent))
                return null;

            if (request.Url.IndexOf(GetContentFileHandler, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The exam comes from _communications.LocalExam at request time, so each handler
                // gets whatever exam that object holds then.
                resourceHandler = new AshxGetContentRequestHandler(_communications.LocalExam, _helperMethods, browser,
                    _documentsService, _htmlPackageServerManager);
            }
            else if (request.Url.IndexOf(GetFileContent, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Unlike the getcontent handler, this one receives no HTML package server manager.
                resourceHandler = new GetFileContentRequestHandler(_communications.LocalExam, _helperMethods, browser,
                    _documentsService);
            }
            else if (request.Url.IndexOf(CandidateUploadFileHandler, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                resourceHandler =
                    new AshxCandidateUploadRequestHandler(_communications.LocalExam, _helperMethods, _documentsService);
            }

            else if (request.Url.Contains(@"ga.asmx"))
                return null;

            else if (request.Url.Contains(@"SecureClientHandler.ashx") && !request.Url.Contains(@"AssessmentHandler.ashx"))
            {
                if (request.Url.Contains(@"SecureClientHandler.ashx"))
                {
                    // This branch runs only when the URL names SecureClientHandler.ashx and does
                    // not contain AssessmentHandler.ashx. It passes the whole communications
                    // object rather than just its exam.
                    resourceHandler = new AsmxRequestHandler(_communications);
                }
            }

            else if (request.Url.Contains(GetContentFileHandler) ||
                     (!request.Url.Contains(@".ashx") && !request.Url.Contains(@"account.zalnolia.com")))
            {
                // Covers URLs with no ".ashx" that are not on the account host, for example a
                // plain stylesheet URL.
                resourceHandler = new SecureClientResourceHandler();
            }
            else if (request.Url.Contains(ConstantsFactory.GetConstants().CQT_CDN_DOMAIN) &&
                     request.Url.Contains(@"account.zalnolia.com"))
            {
                // Used only when the URL contains both the CDN domain constant and the account
                // host. Other .ashx or account-host URLs fall through with no handler.
                resourceHandler = new CDNContentRequestHandler();
            }

            // The chosen resource handler is wrapped so Chromium gets a request handler; otherwise
            // null hands the request to the default pipeline.
            return resourceHandler != null ? new GenericResourceRequestHandler(resourceHandler) : null;
        }
    }
}
