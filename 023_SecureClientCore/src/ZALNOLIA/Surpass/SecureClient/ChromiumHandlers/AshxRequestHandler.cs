/*
 * Adapts synchronous request handling to CefSharp's asynchronous resource-handler contract.
 * ProcessRequestAsync returns ContinueAsync at once and runs the subclass's ProcessRequestCore on
 * the thread pool. The result decides whether the callback continues or, after Clear, is
 * cancelled. Exceptions are logged and routed through ProcessErrorMessage, which subclasses can
 * override.
 */
using System;
using System.Threading.Tasks;
using CefSharp;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public abstract class AshxRequestHandler : ChromeResourceHandler
    {
        protected readonly IDocumentsService DocumentsService;
        private readonly ILocalExam _localExam;
        private readonly IHelperMethods _helperMethods;

        protected AshxRequestHandler(ILocalExam localExam, IHelperMethods helperMethods, IDocumentsService documentsService)
        {
            if (localExam == null) throw new ArgumentNullException(nameof(localExam));
            if (helperMethods == null) throw new ArgumentNullException(nameof(helperMethods));
            if (documentsService == null) throw new ArgumentNullException(nameof(documentsService));
            _localExam = localExam;
            _helperMethods = helperMethods;
            DocumentsService = documentsService;
        }

        protected ILocalExam LocalExam => _localExam;
        protected IHelperMethods HelperMethods => _helperMethods;

        /// <summary>
        /// An exception counts as failure because success keeps its initial false. The using block
        /// disposes the callback after Continue or Cancel, so it must not be used once the task
        /// ends.
        /// </summary>
        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            Task.Run(() =>
            {
                using (callback)
                {
                    // ReSharper disable once NotAccessedVariable
                    var id = request.Identifier;
                    var success = false;

                    try
                    {
                        success = ProcessRequestCore(request);
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex);
                        ProcessException(ex);
                    }

                    if (success)
                    {
                        callback.Continue();
                    }
                    else
                    {
                        Clear();
                        callback.Cancel();
                    }
                }
            });

            return CefReturnValue.ContinueAsync;
        }


        protected internal abstract bool ProcessRequestCore(IRequest request);

        /// <summary>
        /// Passes the full exception text as the debug message, and only its Message as the text
        /// that gets logged.
        /// </summary>
        protected virtual void ProcessException(Exception ex)
        {
            if (ex != null)
            {
                ProcessErrorMessage(ex.ToString(), ex.Message);
            }
        }

        protected virtual void ProcessErrorMessage(string message)
        {
            ProcessErrorMessage(message, message);
        }

        /// <summary>
        /// Logs only exceptionMessage, and skips it when null or empty; debugMessage is ignored
        /// unless a subclass uses it.
        /// </summary>
        protected virtual void ProcessErrorMessage(string debugMessage, string exceptionMessage)
        {
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                Logger.GetInstance().LogError(exceptionMessage);
            }
        }

        /// <summary>
        /// Hook for releasing resources when a request is cancelled; it does nothing by default.
        /// </summary>
        protected virtual void Clear()
        {
        }
    }
}
