/*
 * Parses a service reply string into an XML document plus the error code and message held on its
 * root element.
 */
using System;
using System.Xml;
using SecureClientCore;
using SecureClientCore.Logging;
using Surpass.Common.Encryption.FenreLia;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    class CResult
    {
        public XmlDocument Result;
        /// <summary>
        /// Stays -1 when the reply cannot be loaded as XML.
        /// </summary>
        public int ErrorCode = -1;
        public string ErrorMessage = "";
        public CResult(string xmlString)
        {
            try
            {
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(xmlString);
                XmlNode errorNode = tempDoc.DocumentElement;
                // A missing attribute throws and lands in the catch. A non-numeric value leaves
                // ErrorCode at 0, because TryParse sets its out value to 0 on failure.
                int.TryParse(errorNode.Attributes[CoreConstants.ERROR_CODE_LOCATION].Value, out ErrorCode);
                ErrorMessage = errorNode.InnerText;
                Result = tempDoc;
            }
            catch (Exception e)
            {
                // On failure Result stays null, so callers must check ErrorCode before reading
                // Result; ErrorMessage is replaced by the generic sync-problem text.
                Logger.GetInstance().LogException(e, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, CoreConstants.ERROR_PARSING_XML);
                ErrorMessage = CoreConstants.ERROR_PROBLEM_WITH_SYNC;
            }
        }
    }
}
