using System;
using System.Globalization;
using System.Linq;
using System.Web;
using CefSharp;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    /// <summary>
    /// Answers candidateUpload.ashx: the page posts a file the candidate uploads for an item. The
    /// request's address names the item, the exam session, the document, the file name and the largest
    /// size allowed; the posted bytes are the file. The file is stored through the documents service,
    /// and its answer (the payload XML) goes back to the page.
    /// </summary>
    public sealed class AshxCandidateUploadRequestHandler : AshxRequestHandler
    {
        public AshxCandidateUploadRequestHandler(ILocalExam localExam, IHelperMethods helperMethods, IDocumentsService documentsService)
            : base(localExam, helperMethods, documentsService)
        {
        }

        protected internal override bool ProcessRequestCore(IRequest request)
        {
            var contentInfo = new ContentInfo(request.Url);
            var query = HttpUtility.ParseQueryString(new Uri(request.Url).Query);

            if (string.IsNullOrEmpty(contentInfo.ItemId) || string.IsNullOrEmpty(contentInfo.ExamSessionId) || string.IsNullOrEmpty(contentInfo.FileName))
            {
                ProcessErrorMessage("Candidate upload request without item, exam session or file: " + request.Url);
                return false;
            }

            byte[] fileData = request.PostData == null
                ? new byte[0]
                : request.PostData.Elements.Where(e => e.Type == PostDataElementType.Bytes && e.Bytes != null).SelectMany(e => e.Bytes).ToArray();

            int documentId;
            int.TryParse(contentInfo.DocumentId, out documentId);

            double maxFileSize;
            if (!double.TryParse(query.Get("maxFileSize"), NumberStyles.Float, CultureInfo.InvariantCulture, out maxFileSize))
            {
                maxFileSize = double.MaxValue;
            }

            string result = DocumentsService.UploadDocument(documentId, contentInfo.ItemId, int.Parse(contentInfo.ExamSessionId), contentInfo.FileName, maxFileSize, fileData);

            var stream = GenerateStreamFromString(result ?? string.Empty);
            ResponseLength = stream.Length;
            MimeType = "text/xml";
            StatusCode = 200;
            Stream = stream;

            return true;
        }
    }
}
