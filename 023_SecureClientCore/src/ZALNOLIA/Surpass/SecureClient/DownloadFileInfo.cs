/*
 * Reads the shared request identifiers, the file id and manage-upload id, from either a URL query
 * string or the first element of a CefSharp post body, for derived classes to build on.
 */
using CefSharp;
using SecureClientCore.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using ClientUtility.Utility.Xml;

namespace ZALNOLIA.Surpass.SecureClient
{
    internal class DownloadFileInfo
    {
        protected readonly NameValueCollection m_requestVars;
        protected readonly string m_fileId;
        protected readonly string m_manageUploadId;
        protected readonly GetContentItem contentItem;


        public DownloadFileInfo(string url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            // Only the query part is parsed; a URL the Uri constructor cannot parse throws here.
            m_requestVars = HttpUtility.ParseQueryString(new Uri(url).Query);
            m_fileId = m_requestVars.Get(StringConstants.fileId);
            m_manageUploadId = m_requestVars.Get(StringConstants.manageUploadId);
        }

        public DownloadFileInfo(IPostData postData)
        {
            if(postData == null)
                throw new ArgumentNullException(nameof(postData));

            // Only the first post element's body is read; an empty element list makes ElementAt
            // throw.
            string body = postData.Elements.ToList().Take(1).ElementAt(0).GetBody();

            string[] stringSeparators = new string[] { "json=" };
            string[] result; 

            // Splitting on json= with empty entries removed leaves the payload first, e.g.
            // json={...} yields just {...}.
            result = body.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

            contentItem = JsonConvert.DeserializeObject<GetContentItem>(result.First());

            // A null deserialization result leaves both ids null.
            if(contentItem != null)
            {
                m_fileId = contentItem.FileId;
                m_manageUploadId = contentItem.ManageUploadId;
            }
        }             

        public string FileId { get { return m_fileId; } }
        public string ManageUploadId { get { return m_manageUploadId; } }
    }
}
