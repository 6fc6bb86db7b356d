/*
 * Builds the aliased-terms XML for an assessment and writes it to AliasingXml.xml in the folder
 * that holds the delivery path. UpdateAliasingFile sets up the aliasing manager on its first call:
 * initialiseAliasingManager reads setdata.dat from that folder for the client name and the
 * languages XML, then points the manager at the client and shared resource folders. The client
 * name also picks the per-client folder that exam terms are read from. Errors during the update
 * are logged and give an empty string, but errors during setup are thrown to the caller.
 */
using Aliasing.LIB;
using SecureClientCore.Logging;
using System;
using System.IO;
using System.Xml;

namespace SecureClientCore
{
    public class CSecureClientAliasingController
    {
        private readonly IAliasingManager m_aliasingManager = CAliasingManager.Instance;
        /// <summary>
        /// Set only when setup finishes, so a failed setup is tried again on the next call.
        /// </summary>
        private bool m_initialised;
        private string m_clientName;

        public string ClientName { get { return m_clientName; } }

        public string UpdateAliasingFile(string assessmentDeliveryPath, string langCode, string examDeliveryStyleName, 
            bool includeExamTerms, string contentManifestXmlPath = "")
        {
            string xmlGuid;

            if (!m_initialised)
                initialiseAliasingManager(assessmentDeliveryPath);

            try
            {
                // Drops the last backslash-separated segment and keeps a trailing backslash, e.g.
                // C:\Exams\A\deliver.xml gives C:\Exams\A\. A path with no backslash gives an
                // empty folder.
                char[] delimiter = new char[] { '\\' };
                string[] pathArray = assessmentDeliveryPath.Split(delimiter);

                string assessmentFolder = @"";

                for (int i = 0; i < (pathArray.Length -1); i++)
                {
                    assessmentFolder += pathArray[i] + @"\";
                }

                if (includeExamTerms)
                {
                    // E.g. folder C:\Exams\A\, client Acme and style Std give
                    // C:\Exams\A\Acme\Std\.
                    string clientAssessmentFolder = (assessmentFolder + m_clientName + @"\" + examDeliveryStyleName + @"\");
                    xmlGuid = m_aliasingManager.GetAliasTermsAsXmlString(langCode, includeExamTerms, clientAssessmentFolder, true, contentManifestXmlPath);

                }
                else
                    xmlGuid = m_aliasingManager.GetAliasTermsAsXmlString(langCode, includeExamTerms);

                // Replaces any earlier AliasingXml.xml in the same folder.
                StreamWriter writer = new StreamWriter(assessmentFolder + @"AliasingXml.xml");
                writer.Write(xmlGuid);
                writer.Close();
            }
            catch(Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, @"Aliasing", 
                    @"UpdateAliasingFile");
                // Callers get an empty string when building or writing failed.
                xmlGuid = string.Empty;
            }
            return xmlGuid;
        }

        private void initialiseAliasingManager(string assessmentDeliveryPath)
        {
            string resourcePath;
            string clientPath;

            char[] delimiter = new char[] { '\\' };
            string[] pathArray = assessmentDeliveryPath.Split(delimiter);

            string assessmentPath = @"";

            for (int i = 0; i < (pathArray.Length - 1); i++)
            {
                assessmentPath += pathArray[i] + @"\";
            }


            string aliasingXmlPath = (assessmentPath + @"setdata.dat");

            if (!File.Exists(aliasingXmlPath))
                throw new CCoreException(EErrorCodes.E_ALIASING_FILE_DOES_NOT_EXIST);

            try
            {
                XmlDocument xDoc = new XmlDocument();

                xDoc.Load(aliasingXmlPath);

                XmlNode aliasingNode = xDoc.SelectSingleNode(@"//aliasing");
                // A missing aliasing node or client_name attribute throws here; the catch turns it
                // into E_ALIAS_COULD_NOT_LOAD_ALIASING_XML_FILE.
                m_clientName = aliasingNode.Attributes[@"client_name"].Value;

                string aliasingXml = xDoc.SelectSingleNode(@"//languages").OuterXml;

               clientPath = assessmentPath + @"SECURECLIENT\Resources\Xml\Aliasing\" + m_clientName + @"\";
               resourcePath = assessmentPath + @"SECURECLIENT\Resources\Xml\Aliasing\Resources\";

               m_aliasingManager.ClientPath = clientPath;
               m_aliasingManager.SharedPath = resourcePath;
               m_aliasingManager.LanguageXml = aliasingXml;
                
                
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, @"Aliasing", 
                    @"CSecureClientAliasingController");
                throw new CCoreException(EErrorCodes.E_ALIAS_COULD_NOT_LOAD_ALIASING_XML_FILE);
            }

            resourcePath = assessmentPath + @"SECURECLIENT\Resources\Xml\Aliasing\Resources\";
            // Runs only after the load succeeded, so clientPath is always set; the delivery paths
            // match the client and shared paths.
            m_aliasingManager.ClientDeliveryPath = clientPath;
            m_aliasingManager.SharedDeliveryPath = resourcePath;

            m_initialised = true;
        }
    }
}
