/*
 * Holds the identifiers of a content download request, taken either from a URL query string or
 * from a JSON post body that the base class parses, and decides whether the request is a candidate
 * upload. Both constructors fill every field and then run IsCandidateUploadCheck over them.
 * FileName and IsAttachment combine that result with the base class's file id.
 */
using System.Web;
using ClientUtility.Utility.Xml;
using SecureClientCore.Utility;
using System;
using System.Linq;

namespace ZALNOLIA.Surpass.SecureClient
{
    internal sealed class ContentInfo : DownloadFileInfo
    {
        private readonly string _itemId;
        private readonly string _itemVersion;
        private readonly string _fileName;
        private readonly string _documentId;
        private readonly string _examSessionId;
        private readonly string _styleProfileId;
        private readonly string _token;
        private readonly bool _isCandidateUpload;
        private readonly string _suffix;

        /// <summary>
        /// Reads from the query string parsed by the base constructor; a missing key leaves its
        /// field null.
        /// </summary>
        public ContentInfo(string url):base(url)
		{
		    _itemId = m_requestVars.Get(StringConstants.itemId);
		    _suffix = m_requestVars.Get(StringConstants.suffix);
		    _documentId = m_requestVars.Get(StringConstants.documentId);
		    _itemVersion = m_requestVars.Get(StringConstants.itemVersion);
		    _examSessionId = m_requestVars.Get(StringConstants.examSessionId);
		    _styleProfileId = m_requestVars.Get(StringConstants.styleProfileId);
		    _fileName = m_requestVars.Get(StringConstants.file);
		    _token = m_requestVars.Get(StringConstants.token);
		    // Stays last because the check reads the fields assigned above; run earlier, it would
		    // see nulls and return false.
		    _isCandidateUpload = IsCandidateUploadCheck();
		}

        
        /// <summary>
        /// Reads from the object the base constructor deserialized from the post body; the URL
        /// request variables stay null on this path.
        /// </summary>
        public ContentInfo(CefSharp.IPostData postData) : base(postData)
        {
            _itemId = contentItem.ItemId;
            _suffix = contentItem.Suffix;
            _itemVersion = contentItem.ItemVersion;
            _fileName = contentItem.File;
            _documentId = contentItem.DocumentId;
            _examSessionId = contentItem.ExamSessionId;
            _token = contentItem.Token;
            _styleProfileId = contentItem.StyleProfileId;
            _isCandidateUpload = IsCandidateUploadCheck();
        }

        public string ExamSessionId
        {
            get { return _examSessionId; }
        }

        public string DocumentId
        {
            get { return _documentId; }
        }

        public string FileName
        {
            // For attachments the name becomes the file id plus the original extension, e.g. file
            // id abc and file report.pdf give abc.pdf; otherwise the supplied file name is
            // returned unchanged.
            get { return IsAttachment ? m_fileId + System.IO.Path.GetExtension(_fileName) : _fileName; }
        }

        public string ItemVersion
        {
            get { return _itemVersion; }
        }


        public string ItemId
        {
            get { return _itemId; }
        }

        public string Token
        {
            get { return _token; }
        }

        public string StyleProfileId
        {
            get { return _styleProfileId; }
        }

        public string Suffix
        {
            get { return _suffix; }
        }

        public string AttachmentFileName
        {
            get { return _fileName; }
        }

        public bool IsCandidateUpload
        {
            get { return _isCandidateUpload; }
        }

        public bool IsAttachment
        {
            get { return !string.IsNullOrEmpty(m_fileId) || _isCandidateUpload; }
        }
         
        /// <summary>
        /// Exam session, document and file must be present and item version absent; then a null
        /// item id qualifies, while an item id containing any of the three listed markers does not.
        /// E.g. session, document and file set with no item id gives true.
        /// </summary>
        private bool IsCandidateUploadCheck()
        {
            if (_examSessionId == null)
                return false;

            if (_documentId == null)
                return false;

            if (_fileName == null)
                return false;

            if (_itemVersion != null)
                return false;

            if (_itemId == null)
                return true;

            if (_itemId.Contains("ExamSessionDocuments"))
                return false;

            if (_itemId.Contains("ITD_PROD"))
                return false;

            if (_itemId.Contains("ITD_PRE"))
                return false;

            return true;
        }
    }
}
