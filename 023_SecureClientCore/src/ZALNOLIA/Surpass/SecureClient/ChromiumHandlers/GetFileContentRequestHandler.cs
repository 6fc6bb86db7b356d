/*
 * Answers a request for item content with the decrypted bytes of a file in the local exam's
 * content folder. The folder and file are chosen from pieces of the request URL. If the file
 * exists inside that folder, the handler sets the stream, length, MIME type and status 200.
 * ProcessRequestCore returns true whether or not a file was served. Clear force-closes the browser
 * given at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CefSharp;
using MimeTypes;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public sealed class GetFileContentRequestHandler : AshxRequestHandler
    {
        private IBrowser _browser;

        public GetFileContentRequestHandler(ILocalExam localExam, IHelperMethods helperMethods, IBrowser browser, IDocumentsService documentsService) : base(localExam, helperMethods, documentsService)
        {
            // The browser is required, because Clear closes it.
            if (browser == null)
            {
                throw new ArgumentNullException(nameof(browser));
            }
            _browser = browser;
        }

        protected internal override bool ProcessRequestCore(IRequest request)
        {
            Uri uri = new Uri(request.Url);

            // The whole URL is split on '?' and everything up to and including a piece equal to
            // "dSrc" (in any case) is dropped. Without that marker all later lookups yield null or
            // nothing.
            IEnumerable<string> urlArguments = request.Url.Split(new char[] { '?' })
                .SkipWhile(a => !a.Equals("dSrc", StringComparison.InvariantCultureIgnoreCase))
                .Skip(1);
            // Take pieces after the marker as P0, P1, ..., Pn. P0 is skipped here, identifier
            // becomes P1 and itemIdentifier becomes P2.
            urlArguments = urlArguments.Skip(1);
            string identifier = string.Empty;
            identifier = urlArguments.FirstOrDefault();

            urlArguments = urlArguments.Skip(1);
            string itemIdentifier = urlArguments.FirstOrDefault();
            // Count() is taken on [P2..Pn], so Take keeps P3..P(n-1) as folders and drops Pn. For
            // example, with n = 4 the count is 3, Take(1) runs on [P3, P4], and only P3 remains. A
            // negative count gives no folders.
            urlArguments = urlArguments.Skip(1)
                .Take(urlArguments.Count() - 2);

            // Segments cover only the URL path, never the query, so the file name comes from the
            // last path segment.
            string extractedFullName = Enumerable.Reverse(uri.Segments).FirstOrDefault();

            StringBuilder answerAssetsAccumulator = new StringBuilder();

            foreach (string a in urlArguments)
            {
                if (a != extractedFullName)
                {
                    // Folder pieces are joined with backslashes. For example, ["img", "sub"] gives
                    // "img\sub\". Any piece equal to the file name is left out.
                    answerAssetsAccumulator.Append(a + "\\");
                }
            }

            string contentPath = LocalExam.GetItemContentPath(identifier, itemIdentifier, false);
            string filePath = contentPath;
            // The folders and file name are appended straight to contentPath, with no separator
            // inserted.
            filePath += answerAssetsAccumulator.ToString() + extractedFullName;
            // The file must exist and must resolve inside the content folder. Otherwise none of
            // the response fields are set here.
            if (File.Exists(filePath) && Path.GetFullPath(filePath).StartsWith(Path.GetFullPath(contentPath), StringComparison.OrdinalIgnoreCase))
            {
                MemoryStream stream = new MemoryStream();

                // The file's bytes are obtained through LocalExam already decrypted. They are
                // copied into a fresh stream that outlives this using block.
                using (MemoryStream msDecData = new MemoryStream(LocalExam.GetDecryptedItemContentFromFileSystem(identifier, itemIdentifier, filePath)))
                {
                    msDecData.CopyTo(stream);
                }

                ResponseLength = stream.Length;
                MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(filePath));
                StatusCode = 200;
                stream.Position = 0;
                Stream = stream;
            }

            return true;
        }

        protected override void Clear()
        {
            if (_browser != null)
            {
                // Passing true forces the close. Nulling the field afterwards makes a second Clear
                // do nothing.
                _browser.CloseBrowser(true);
            }
            _browser = null;
        }
    }
}
