using SecureClientCore.Logging;
using SecureClientCore.Web;
using System;
using System.Xml;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// Wraps a service reply whose root element carries a numeric value attribute as the error code,
    /// with its inner text as the message.
    /// </summary>
    class CResult
    {
        public XmlDocument Result;
        public int ErrorCode = -1;
        public string ErrorMessage = "";
        public CResult(string answer)
        {
            XmlNode errorNode;
            // If the reply is not XML or has no value attribute, ErrorCode stays -1 and Result
            // stays null. Callers treat that as a failure.
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(answer);
                errorNode = xmlDoc.DocumentElement;
                int.TryParse(errorNode.Attributes["value"].Value, out ErrorCode);

                ErrorMessage = errorNode.InnerText;
                Result = xmlDoc;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, Category.Administration, SubCategory.Validation, (int)SubCategoryCode.ResultXMLDoesntConformValidation);
                ErrorMessage = "Invalid response received from Service";
            }
        }
    }
}
