/*
 * Serves content to the embedded Chromium browser from one of three local sources: a candidate's
 * uploaded document from the documents service, a style-profile file under the application folder,
 * or an item's content file. HTML and XML item files are decrypted, and some HTML is wrapped in a
 * generated page. ProcessRequestCore reads a ContentInfo from the POST body or the URL, picks a
 * source, copies the bytes into a MemoryStream and, in most branches, passes it to
 * ProcessFileResponseStream. That method sets Stream, MimeType, StatusCode, ResponseLength and the
 * headers. The boolean result tells the base handler whether to continue or cancel the browser
 * callback, and IsPathInsideFolder keeps computed paths under their root folder.
 */
using System.Collections.Generic;
using System.IO;
using CefSharp;
using HtmlAgilityPack;
using MimeTypes;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using System;
using System.Text;
using System.Xml;
using ZALNOLIA.Surpass.SecureClient.LocalHttpServer;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public sealed class AshxGetContentRequestHandler : AshxRequestHandler
    {
        internal const string AccessControlAllowOriginHeader = "Access-Control-Allow-Origin";
        internal const string ContentDispositionHeader = "Content-Disposition";
        internal const string ContentDispositionHeaderValueTemplate = "attachment; filename=\"{0}\"";
        internal const string AcceptRanges = "Accept-Ranges";
        internal const string ContentLength = "Content-Length";
        internal const string Bytes = "bytes";

        /// <summary>
        /// Closed and released by Clear when the base handler cancels a failed request; it is
        /// non-null from construction until then.
        /// </summary>
        private IBrowser _browser;
        private readonly IHtmlPackageServerManager _htmlPackageServerManager;
        private static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// The browser is required, while htmlPackageServerManager may be null, in which case HTML
        /// package registration is skipped.
        /// </summary>
        public AshxGetContentRequestHandler(ILocalExam localExam, IHelperMethods helperMethods, IBrowser browser, IDocumentsService documentsService, IHtmlPackageServerManager htmlPackageServerManager) : base(localExam, helperMethods, documentsService)
        {
            if (browser != null) _browser = browser; else throw new ArgumentNullException(nameof(browser));
            _htmlPackageServerManager = htmlPackageServerManager;
        }

        /// <summary>
        ///     Read items from the local file system.
        ///     Presenting resources in local file structures has
        ///     the added benefit of supplying images for items when
        ///     rendering them as HTML.
        /// </summary>
        protected internal override bool ProcessRequestCore(IRequest request)
        {
            var success = true;
            ContentInfo contentInfo;
            // POST requests carry their parameters in the body and all other methods carry them in
            // the URL; both are parsed into the same ContentInfo.
            if (request.Method == "POST")
            {
                contentInfo = new ContentInfo(request.PostData);
            }
            else
            {
                contentInfo = new ContentInfo(request.Url);
            }

            if (contentInfo.IsCandidateUpload)
            {
                byte[] fileData = null;

                // ExamSessionId and DocumentId must be numeric, because int.Parse throws otherwise
                // and the exception reaches the base handler, which cancels the request. The
                // service returns an XML status header and fills fileData through the ref
                // argument.
                string header = DocumentsService.GetUploadedDocument(contentInfo.ItemId, int.Parse(contentInfo.ExamSessionId), int.Parse(contentInfo.DocumentId), ref fileData);
                var xmlMessage = new XmlDocument();
                xmlMessage.LoadXml(header);
                // A missing errorCode attribute counts as 0, so a header without one is treated as
                // success and fileData is served.
                var retCode = int.Parse(xmlMessage.SelectSingleNode("return/full/@errorCode")?.Value ?? "0");

                if (retCode == 0)
                {
                    MemoryStream ms = new MemoryStream(fileData);

                    ProcessFileResponseStream(ms, contentInfo);
                }
                else
                {
                    ProcessErrorMessage(header);
                    success = false;
                }
            }
            else if (contentInfo.StyleProfileId != null && contentInfo.FileName != null && contentInfo.Suffix != null)
            {
                // This branch runs only when profile id, file name and suffix are all present. The
                // path is the trimmed base directory, then the profiles path appended with no
                // separator added, then \suffix\id\filename.
                var styleProfilePath =
                    ConstantsFactory.GetConstants().Style_Profiles_Path;
                var styleProfilePart = string.Format(@"{0}\{1}\{2}", styleProfilePath.TrimEnd('\\'), contentInfo.Suffix,
                    contentInfo.StyleProfileId);
                var path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + styleProfilePart + @"\" + contentInfo.FileName;
                var styleProfilesRoot = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + styleProfilePath.TrimEnd('\\');

                // The containment check resolves ".." segments, so a file name that climbs out of
                // the profiles root is refused. If the check fails or the file is absent, nothing
                // is set and the method still returns true.
                if (IsPathInsideFolder(styleProfilesRoot, path) && File.Exists(path))
                {
                    var responseStream = new MemoryStream();

                    using (var fileStream = File.OpenRead(path))
                    {
                        fileStream.CopyTo(responseStream);
                    }

                    // Sets the response directly, without the CORS, Accept-Ranges and
                    // Content-Length headers that ProcessFileResponseStream adds, and takes the
                    // MIME type from the resolved path.
                    ResponseLength = responseStream.Length;
                    MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(path));
                    StatusCode = (int)System.Net.HttpStatusCode.OK;

                    // CopyTo left the position at the end, so the stream is rewound for the
                    // browser to read it from the start.
                    responseStream.Position = 0;
                    Stream = responseStream;
                }
            }
            else
            {
                // Looks up the content folder first with the flag false and, only if the file is
                // not there, again with true. CombineInsideFolder gives an empty string for a null
                // or escaping file name, which File.Exists reports as missing.
                var itemPath = LocalExam.GetItemContentPath(contentInfo.ItemId, contentInfo.ItemVersion, false);
                var filepath = CombineInsideFolder(itemPath, contentInfo.FileName);
                if (!File.Exists(filepath))
                {
                    itemPath = LocalExam.GetItemContentPath(contentInfo.ItemId, contentInfo.ItemVersion, true);
                    filepath = CombineInsideFolder(itemPath, contentInfo.FileName);
                }

                // an HTML package item is unpacked with its item: the local package server serves it from now on
                if (_htmlPackageServerManager != null && !string.IsNullOrEmpty(LocalExam.GetHtmlPackageFilePath(contentInfo.ItemId, int.Parse(contentInfo.ItemVersion))))
                {
                    _htmlPackageServerManager.RegisterHtmlPackage(contentInfo.ItemId, int.Parse(contentInfo.ItemVersion));
                }

                // XML files go to the decrypting branch further down; every other file is served
                // as stored, decrypted as HTML or wrapped.
                if (!contentInfo.FileName.ToLower().EndsWith(ConstantsFactory.GetConstants().XML_FILE_EXTENSION))
                {
                    try
                    {
                        var responseStream = new MemoryStream();
                        var fileAdded = false;

                        // An attachment found by ManageUploadId takes precedence over the item
                        // file; when none is found, the item file is used.
                        if (!string.IsNullOrEmpty(contentInfo.ManageUploadId))
                        {
                            var fileAttach = LocalExam.GetBytesFileAttach(contentInfo.ManageUploadId);

                            if (fileAttach != null)
                            {
                                responseStream.Write(fileAttach, 0, fileAttach.Length);
                                fileAdded = true;
                            }
                        }

                        if (!fileAdded)
                        {
                            // The two HTML cases are split by comparing FileName's length with the
                            // formatted source-material name. If that name has 20 characters, a
                            // 20-character FileName is decrypted here and a 25-character one
                            // reaches the wrapping step below. The decrypted file on disk is
                            // deleted once it has been read.
                            if (contentInfo.FileName.ToLower().EndsWith(ConstantsFactory.GetConstants().HTML_FILE_EXTENSION) && string.Format(ConstantsFactory.GetConstants().ITEM_HTML_SOURCE_MATERIAL, contentInfo.ItemId).Length >= contentInfo.FileName.Length)
                            {
                                using (var decryptedSourceMaterial = new MemoryStream(LocalExam.GetDecryptedItemHtmlFromFileSystem(contentInfo.ItemId, contentInfo.ItemVersion, filepath)))
                                {
                                        decryptedSourceMaterial.CopyTo(responseStream);
                                }
                                DeleteFile(filepath);
                            }
                            else
                            {
                                if (File.Exists(filepath))
                                {
                                    using (var fileStream = File.OpenRead(filepath))
                                    {
                                        fileStream.CopyTo(responseStream);
                                    }
                                }
                                else
                                {
                                    var helperErrorMessage =
                                        string.Format(Properties.Resources.Err_AshxGetContentRequestHandler_File_Not_Found, contentInfo.ItemId, contentInfo.ItemVersion)+
                                        SecureClientCore.HelperClasses.ConstantHelper.GetHelperInformation(HelperMethods, this.GetType().Name, contentInfo.Token,
                                            contentInfo.ItemId, contentInfo.ItemVersion, contentInfo.FileName);
                                    ProcessErrorMessage(helperErrorMessage);
                                    success = false;
                                    // A missing file whose name ends with the image subfolder
                                    // constant is still logged but reported as success, so the
                                    // browser callback continues with an empty response.
                                    if (contentInfo.FileName.ToLower().EndsWith(ConstantsFactory.GetConstants().IMAGE_SUBFOLDER))
                                    {
                                        success = true;
                                    }
                                }
                            }
                        }

                        // Longer HTML names have their content wrapped in a generated page with a
                        // fixed viewport, a padding block and a paperclip image that scrolls to
                        // the attachments area. The source file is deleted unless its markup holds
                        // an element whose class contains "filetable".
                        if (contentInfo.FileName.ToLower().EndsWith(ConstantsFactory.GetConstants().HTML_FILE_EXTENSION) && string.Format(ConstantsFactory.GetConstants().ITEM_HTML_SOURCE_MATERIAL, contentInfo.ItemId).Length < contentInfo.FileName.Length)
                        {
                            // Reads whatever was gathered above, attachment bytes or file content,
                            // as UTF-8 from position 0.
                            string responseText = BeginReadStream(responseStream);

                            int padding = new CConstantsFactory().GetConstants()
                                .HTML_SOURCE_MATERIAL_PADDING;

                            StringBuilder stringBuilder = new StringBuilder();

                            stringBuilder.AppendLine("<!DOCTYPE html >");
                            stringBuilder.AppendLine("<html><head>");
                            stringBuilder.AppendLine(@"<meta name=""viewport"" content=""width=device-width, initial-scale=1, minimum-scale=1, maximum-scale=1, minimal-ui"">");
                            stringBuilder.AppendLine(@"<meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />");

                            stringBuilder.AppendLine
                                (@"<style type=""text/css""> body { display:flex; overflow: auto; margin: 0px; } </style>");

                            stringBuilder.AppendFormat(@"<div style=""visibility: hidden; height: {0}px; width: 50px; display: inline-block"">xxx</div>", padding);
                            stringBuilder.AppendLine();
                            stringBuilder.AppendLine("</head><body>");
                            stringBuilder.AppendLine(@"<script type=""text/javascript"">window.onload = function (){ var viewportmeta = document.querySelector('meta[name=""viewport""]'); if (viewportmeta) { viewportmeta.setAttribute('content', 'width=device-width, maximum-scale=1.0, user-scalable=1'); }}</script>");
                            stringBuilder.AppendLine(@"<div class=""divAttachment"" style=""position: fixed; bottom: 10px; right: 50px;"">");
                            stringBuilder.AppendLine(@"<div class=""imgAttachment"" style=""border: 1px solid #ccc; border-radius: 5px; padding: 5px; background-color: white; width: 50px; height: 50px; cursor: pointer;  text-align: center; "">");
                            stringBuilder.AppendLine(@"<img src=""" + ConstantsFactory.GetConstants().IMAGE_PREFIX_LOCALHOST + @"/images/Paperclip.png"" width=""30px"" height=""30px"" onclick=""document.getElementById('ifrmTakeHomeAttachments').scrollIntoView();var iframe = parent.$('.ifrmTakeHomeAttachments'); iframe = iframe.length ? iframe : $('iframe'); var pdocument = iframe.contents(); pdocument.find('#pAttachments').css({'background-color': '#f75707'});"" style=""margin-left:10px;margin-top:10px;"">");
                            stringBuilder.Append(responseText);
                            stringBuilder.AppendLine("<div id='ifrmTakeHomeAttachments'>");
                            stringBuilder.AppendLine(@"<script></script>");
                            stringBuilder.AppendLine("</body></html>");
                            // responseStream is replaced here, so everything after this works with
                            // the wrapped page and not with the raw bytes.
                            responseStream = ConvertToStream(stringBuilder.ToString());

                            HtmlDocument doc = new HtmlDocument();
                            doc.LoadHtml(responseText);

                            if (doc.DocumentNode.SelectNodes(@"//*[contains(@class,'filetable')]") == null)
                            {
                                DeleteFile(filepath);
                            }
                        }
                        ProcessFileResponseStream(responseStream, contentInfo);
                    }
                    catch (IOException ex)
                    {
                        // Only an IOException is handled here; any other exception propagates to
                        // the base handler, which logs it and cancels the request.
                        Logger.GetInstance().LogException(ex);
                        var helperErrorMessage = string.Format(Properties.Resources.Err_AshxGetContentRequestHandler_File_IOException, contentInfo.ItemId, contentInfo.ItemVersion, ex.Message) +
                                                 SecureClientCore.HelperClasses.ConstantHelper.GetHelperInformation(
                            HelperMethods, this.GetType().Name, contentInfo.Token, contentInfo.ItemId, contentInfo.ItemVersion, contentInfo.FileName);
                        ProcessErrorMessage(helperErrorMessage);
                        success = false;
                    }
                }
                else
                {
                    try
                    {
                        var responseStream = new MemoryStream();

                        // Decryption receives the item folder, not the file path. A null result
                        // leaves the stream empty, and a 200 response with length 0 is still sent;
                        // the file at filepath is deleted either way.
                        var responseFile = LocalExam.GetDecryptedItemXmlFromFileSystem(contentInfo.ItemId, contentInfo.ItemVersion, itemPath);
                        if (responseFile != null)
                        {
                            responseStream.Write(responseFile, 0, responseFile.Length);
                        }

                        DeleteFile(filepath);
                        ProcessFileResponseStream(responseStream, contentInfo);
                    }
                    catch (IOException ex)
                    {
                        Logger.GetInstance().LogException(ex);
                        var helperErrorMessage = string.Format(Properties.Resources.Err_AshxGetContentRequestHandler_File_IOException, contentInfo.ItemId, contentInfo.ItemVersion, ex.Message) +
                                                 SecureClientCore.HelperClasses.ConstantHelper.GetHelperInformation(
                            HelperMethods, this.GetType().Name, contentInfo.Token, contentInfo.ItemId, contentInfo.ItemVersion, contentInfo.FileName);
                        ProcessErrorMessage(helperErrorMessage);
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Forces the browser closed and drops the reference, so a second call does nothing; the
        /// base handler calls this only when a request fails.
        /// </summary>
        protected override void Clear()
        {
            if (_browser != null)
            {
                _browser.CloseBrowser(true);
            }
            _browser = null;
        }

        /// <summary>
        /// Returns the combined path only if it stays inside baseFolder; a null file name, or one
        /// that escapes, gives an empty string. A null baseFolder resolves against the current
        /// directory.
        /// </summary>
        private static string CombineInsideFolder(string baseFolder, string fileName)
        {
            if (fileName == null)
            {
                return string.Empty;
            }
            var path = Path.Combine(baseFolder ?? string.Empty, fileName);
            return IsPathInsideFolder(baseFolder, path) ? path : string.Empty;
        }

        /// <summary>
        /// Both paths are made absolute and the base gets exactly one trailing separator, so
        /// "C:\Items\A" becomes "C:\Items\A\". Then "C:\Items\A\..\B\x.png" resolves to
        /// "C:\Items\B\x.png" and fails, and "C:\Items\AB\x.png" fails too instead of matching by
        /// prefix. The comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rewinds because the stream was just written to; the reader is not disposed, so the
        /// stream stays open.
        /// </summary>
        private static string BeginReadStream(Stream stream)
        {
            stream.Position = 0;
            return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
        }

        private static MemoryStream ConvertToStream(string text)
        {
            var responseTextBytes = Encoding.UTF8.GetBytes(text);
            return new MemoryStream(responseTextBytes);
        }

        /// <summary>
        /// Takes the MIME type from FileName's extension even when AttachmentFileName differs.
        /// Rewinds the stream so the browser reads the whole body from the start.
        /// </summary>
        private void ProcessFileResponseStream(Stream responseStream, ContentInfo contentInfo)
        {
            Headers.Set("Access-Control-Allow-Origin", "*");

            if (contentInfo.IsAttachment)
            {
                Headers.Set("Content-Disposition", string.Format("attachment; filename=\"{0}\"", contentInfo.AttachmentFileName));
            }

            MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(contentInfo.FileName));

            responseStream.Position = 0;
            StatusCode = (int)System.Net.HttpStatusCode.OK;
            Headers.Set(@"Accept-Ranges", @"bytes");
            ResponseLength = responseStream.Length;
            Headers.Set(@"Content-Length", ResponseLength.ToString());
            Stream = responseStream;
        }

        /// <summary>
        /// A missing file is not an error. Only an IOException is caught and reported, and it
        /// leaves the request's success unchanged; other failures, such as denied access, propagate
        /// to the base handler.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (IOException ex)
            {
                Logger.GetInstance().LogException(ex);
                ProcessErrorMessage(ex.Message);
            }
        }
    }
}
