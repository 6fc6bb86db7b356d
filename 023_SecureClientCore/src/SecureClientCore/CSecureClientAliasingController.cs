/*
 * Gets alias terms as XML from the aliasing manager and writes them beside the delivery file as
 * AliasingManifest.xml. On the first UpdateAliasingFile call, Initialise reads
 * SRC\aliasing_definition_file.xml next to the delivery path for the client title and languages,
 * and sets the manager's paths. Because m_initialised stays true afterwards, later calls reuse
 * that setup even if they pass a different delivery path.
 */
using System;
using Aliasing.LIB;
using SecureClientCore.Logging;
using System.IO;
using System.Xml;

namespace SecureClientCore
{
    public class CSecureClientAliasingController
    {
        /// <summary>
        /// Holds the object from CAliasingManager.Instance, so the paths and language XML set in
        /// Initialise are set on that object.
        /// </summary>
        private readonly IAliasingManager m_aliasingManager = CAliasingManager.Instance;

        private bool m_initialised;
        private string m_clientName;

        /// <summary>
        /// The folder (under the delivery's SRC folder, beside Shared) holding each client's aliasing files.
        /// </summary>
        private static class Constants
        {
            public const string clientFolder = @"\Clients";
        }

        public string ClientName
        {
            get { return m_clientName; }
        }

        /// <summary>
        /// Updates the aliasing file and returns the aliased terms as an xml string.
        /// </summary>
        /// <param Name="assessmentDeliveryPath">The authored delivery style path.</param>
        /// <param Name="examDeliveryStyleName">The name of the exam delivery style to be used when calculating 
        /// the path to be used when looking for the aliased exam.</param>
        /// <param Name="contentManifestXmlPath">The path to the content manifest xml file.</param>
        /// <returns>An xml string containing the aliased terms</returns>
        public string UpdateAliasingFile(string assessmentDeliveryPath, string langCode, string examDeliveryStyleName, bool includeExamTerms, string contentManifestXmlPath = "")
        {
            // Initialise runs outside the try, so its CCoreException reaches the caller instead of
            // being logged. A failed Initialise leaves m_initialised false, so it is tried again
            // on the next call.
            if(!m_initialised)
                Initialise(assessmentDeliveryPath);

            try
            {
                // Assessment Delivery Relative Path
                var splitChar = new[] { '\\' };
                // Keeps every segment but the last, each followed by a backslash:
                // "C:\Del\Style\model.xml" gives "C:\Del\Style\". A path with no backslash gives
                // "".
                string[] str = assessmentDeliveryPath.Split(splitChar);
                string clientAliasingPath = "";
                for (int i = 0; i < str.Length - 1; i++)
                {
                    clientAliasingPath += str[i] + @"\";
                }

                // Relative path client\style\AliasingOfExamDeliveryStyle.xml; it is only used,
                // prefixed with the delivery folder, when includeExamTerms is true.
                string aliasingForExamDeliveryStyleFile = m_clientName + @"\" + examDeliveryStyleName + @"\" + @"AliasingOfExamDeliveryStyle.xml";

                string stringAliasingResult;
                if(includeExamTerms)
                    stringAliasingResult = m_aliasingManager.GetAliasTermsAsXmlString(langCode, true, clientAliasingPath + aliasingForExamDeliveryStyleFile, false, contentManifestXmlPath);
                else
                    stringAliasingResult = m_aliasingManager.GetAliasTermsAsXmlString(langCode, true);

                // The manifest is overwritten on each call with the same string this method
                // returns.
                var stringWriter = new StreamWriter(clientAliasingPath + @"\AliasingManifest.xml");
                stringWriter.Write(stringAliasingResult);
                stringWriter.Close();
                return stringAliasingResult;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CSecureClientAliasingController", "UpdateAliasingFile");
                // An empty string is the only failure signal the caller gets here.
                return string.Empty;
            }
        }

        private void Initialise(string deliveryModelPathAndFile)
        {
            var srcFloder = "SRC";
            var srcFolderPath = deliveryModelPathAndFile;
            var splitChar = new[] {'\\'};
            var str = srcFolderPath.Split(splitChar);

            var deliveryModelPath = "";
            for (var i = 0; i < str.Length - 1; i++)
            {
                deliveryModelPath += str[i] + @"\";
            }

            // For "C:\Del\model.xml" this is "C:\Del\SRC\aliasing_definition_file.xml".
            var aliasingFile = deliveryModelPath + srcFloder + @"\aliasing_definition_file.xml";
            if (!File.Exists(aliasingFile))
                throw new CCoreException(EErrorCodes.AliasingDefinitionFileNotFound);

            string languageXml;
            try
            {
                var xmlAliasingDefintionFile = new XmlDocument();
                xmlAliasingDefintionFile.Load(aliasingFile);

                var clientNode = xmlAliasingDefintionFile.SelectSingleNode("aliasing/client");
                // A missing client node or title attribute throws inside the try and is reported
                // as AliasingDefinitionFileLoadFailed.
                m_clientName = clientNode.Attributes["title"].Value;

                languageXml = xmlAliasingDefintionFile.SelectSingleNode("aliasing/languages").OuterXml;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CSecureClientAliasingController", "Initialise");
                throw new CCoreException(EErrorCodes.AliasingDefinitionFileLoadFailed);
            }

            // With client title T this is "C:\Del\SRC\Clients\T\"; the shared path is
            // "C:\Del\SRC\Shared\".
            var clientPath = deliveryModelPath + srcFloder + Constants.clientFolder + "\\" + m_clientName + "\\";
            var shredPath = deliveryModelPath + srcFloder + @"\Shared\";

            m_aliasingManager.LanguageXml = languageXml;
            m_aliasingManager.ClientPath = clientPath;
            m_aliasingManager.ClientDeliveryPath = clientPath;
            m_aliasingManager.SharedPath = shredPath;
            m_aliasingManager.SharedDeliveryPath = shredPath;

            // Set last, so any exception above leaves the controller uninitialised.
            m_initialised = true;
        }
    }
}
