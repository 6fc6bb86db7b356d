/*
 * Downloads one exam instance into the local store for a keycode. After checking that the exam
 * details, instance id and download info were supplied, it points the data layer at the keycode's
 * store, gets an assessment service and signs in to get an access token. That token drives the
 * later steps in a fixed order: style profile download, fetching and decrypting the exam script,
 * then downloading each item package. Any failing step records a CSyncError and stops the chain,
 * and the content-download flag is set only when every step succeeds. Run wraps all of this,
 * turning exceptions into errors and pausing a random delay when no exception escaped.
 */
using System;
using System.Security;
using SecureClientCore.Sync.ConfigObjects;
using System.Xml;
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Web;
using SecureClientCore;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using Surpass.Common.Encryption.FenreLia;
using SecureClientCore.StyleProfile;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CDownloadExamJob : CJob
    {
        public CSyncJobRunnerConfigSync ConfigObject { get; set; }
        /// <summary>
        /// A value of -1 means no instance was given, and RunForReal then refuses to run.
        /// </summary>
        public int ExamInstanceId = -1;
        /// <summary>
        /// Must hold the structure, distribution plan and constraints nodes read by
        /// GetInformationFromAssessmentXml; if one is absent, OuterXml is called on null and the
        /// exception ends up in Run's catch.
        /// </summary>
        public XmlDocument PreCachedExamDetails;
        public XmlDocument DownloadInfo;
        protected IServiceFactory m_serviceFactory = null;
        protected IData m_dataAccess = null;
        protected IAssessmentService m_assessmentService = null;
        private readonly IStyleProfileController m_styleProfile;
        public int SecureAssessStyleProfileId { get; set; }
        public int ItemBankStyleProfileId { get; set; }
        public int ItemBankStyleProfileVersion { get; set; }
        /// <summary>
        /// Filled by GetSyncToken and passed to every later service call, so GetSyncToken has to
        /// run before any of them.
        /// </summary>
        protected string m_token = null;
        /// <summary>
        /// SALT hashes the instance id sent with the script request, and PASS decrypts both layers
        /// of the returned script.
        /// </summary>
        private readonly string SALT = CoreConstants.EncryptionSaltToUseWhenHashingExamInstanceIds;
        private readonly string PASS = CoreConstants.EncryptionPasswordToUseWhenHashingExamInstanceIds;
        private readonly IHelperMethods m_helperMethods;

        public CDownloadExamJob(IStyleProfileController styleProfile) : base()
        {
            m_styleProfile = styleProfile;
            m_priority = EJobPriorities.DOWNLOAD_EXAM;
            m_helperMethods = new CHelperMethods(new Surpass.Common.Windows.UnmanagedDlls.UnmanagedDllFactory());
        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            try
            {
                RunForReal(dataRef, serviceFactoryRef);

                // With no config the range is 1 to 1. Random.Next excludes its upper bound but
                // returns the minimum when both are equal, so the pause is one second. A range of
                // 2 to 5 would give 2, 3 or 4 seconds.
                if (JobConfigObject == null)
                    JobConfigObject = new CJobConfigObject { JobDelayInSecondsMin = 1, JobDelayInSecondsMax = 1 };
                System.Threading.Thread.Sleep((new Random()).Next(JobConfigObject.JobDelayInSecondsMin, JobConfigObject.JobDelayInSecondsMax) * CoreConstants.IN_MILLISECONDS);
            }
            catch (Exception e)
            {
                // Exceptions from any step, such as a null node lookup while parsing XML, stop
                // here: they are logged and stored as an error with code -1 instead of reaching
                // the runner.
                Logger.GetInstance().LogException(e, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, CoreConstants.ERROR_EXAM_DOWNLOAD_FAILED);
                CSyncError error = new CSyncError(-1, e.Message, KeyCode, e);
                m_errors.Add(error);
            }
            return;
        }

        protected void RunForReal(IData myData, IServiceFactory myServiceFactory)
        {
            if (PreCachedExamDetails == null || ExamInstanceId == -1 || DownloadInfo == null)
            {
                m_errors.Add(new CSyncError(ERROR_TYPES.EXAM_DETAILS_MISSING, CoreConstants.ERROR_EXAM_DETAILS_MISSING, KeyCode));
                return;
            }

            m_dataAccess = myData;
            // Selects the store from the part of KeyCode starting at
            // KEYCODE_SUFFIX_STARTING_LOCATION; every later data call relies on this switch.
            m_dataAccess.ChangeToPointAtSuffix(KeyCode.Substring(CoreConstants.KEYCODE_SUFFIX_STARTING_LOCATION));
            m_serviceFactory = myServiceFactory;
            m_assessmentService = m_serviceFactory.GetAssessmentService(KeyCode);
            if (m_assessmentService == null)
            {
                CSyncError error = new CSyncError(ERROR_TYPES.GET_SERVICE_ERROR, CoreConstants.ERROR_UNABLE_TO_FIND_SERVICE, KeyCode);
                m_errors.Add(error);
                return;
            }

            // Token, style profile, exam script and items must run in this order, because the last
            // three use m_token.
            if (!GetSyncToken()) return;

            bool deliveryMethodStyleProfileSuccess = GetDeliveryMethodsStyleProfile();

            if (!deliveryMethodStyleProfileSuccess) return;

            bool storeExamDetails = GetInformationFromAssessmentXml();

            if (!storeExamDetails) return;

            bool itemsDownloadSuccess = DownloadExamItems(DownloadInfo);

            if (!itemsDownloadSuccess) return;
            // Reached only when all four steps returned true.
            m_dataAccess.SetExamContentDownloadFlag(KeyCode, true);
        }

        protected bool GetSyncToken()
        {
            // The reply is parsed by CResult. Any code other than NO_ERROR fails sign-in,
            // including the -1 that stays when the reply was not valid XML.
            CResult validateUserResult = new CResult(m_serviceFactory.GetMembershipService(KeyCode).ValidateUser(ConfigObject.UserName, ConfigObject.Password));
            if (validateUserResult.ErrorCode != ERROR_TYPES.NO_ERROR)
            {
                m_errors.Add(new CSyncError(ERROR_TYPES.AUTHENTICATION_FAILED, CoreConstants.ERROR_INVALID_CREDENTIALS, KeyCode));
                return false;
            }

            // A reply without a node at ACCESS_TOKEN_XPATH throws here, and Run's catch handles
            // it.
            m_token = validateUserResult.Result.SelectSingleNode(CoreConstants.ACCESS_TOKEN_XPATH).InnerText;

            return true;
        }

        protected bool GetInformationFromAssessmentXml()
        {
            // Three sections of the pre-cached details are kept as raw XML and passed to
            // InsertExam.
            string structureXml = PreCachedExamDetails.SelectSingleNode(CoreConstants.EXAM_STRUCTURE_NODE).OuterXml;
            string itemsIds = PreCachedExamDetails.SelectSingleNode(CoreConstants.DISTRIBUTION_PLANS_NODE).OuterXml;
            string contentDependencies = PreCachedExamDetails.SelectSingleNode(CoreConstants.CONSTRAINTS_NODE).OuterXml;
            // The plain id and its salted hash are both sent when requesting the script.
            string encryptedId = m_helperMethods.HashStringUTF8(ExamInstanceId.ToString(), SALT);
            CResult examAssessment = new CResult(m_assessmentService.GetExamScriptForSecureClient(m_token, ExamInstanceId, encryptedId));
            if (examAssessment.ErrorCode != ERROR_TYPES.NO_ERROR)
            {
                CSyncError error = new CSyncError(ERROR_TYPES.AUTHENTICATION_FAILED, CoreConstants.ERROR_UNABLE_TO_FIND_SERVICE, KeyCode);
                m_errors.Add(error);
                return false;
            }
            // The exam row is inserted before any decryption, so it stays stored even if
            // decryption or parsing below throws.
            m_dataAccess.InsertExam(KeyCode, structureXml, ERROR_TYPES.NO_ERROR, itemsIds, contentDependencies);
            string examXml = examAssessment.Result.InnerText;
            string decryptedXml = "";
            string delayedReleaseDateString;
            string delayedReleaseStartString;
            int examDuration;
            DateTime delayedReleaseDate;
            XmlDocument examXMLDoc;

            Encryption encryption = new Encryption();
            // The script is encrypted twice: the first decryption yields XML whose node at
            // EXAM_STRUCTURE_WRAPPER_XPATH holds a second payload, encrypted with the same
            // password.
            decryptedXml = encryption.Decrypt(examXml, PASS, false);
            XmlDocument examXmlDoc = new XmlDocument();
            examXmlDoc.LoadXml(decryptedXml);
            decryptedXml = encryption.Decrypt(examXmlDoc.SelectSingleNode(CoreConstants.EXAM_STRUCTURE_WRAPPER_XPATH).InnerText, PASS, false);
            // The inner payload is wrapped in a container element together with
            // EXAM_STRUCTURE_WRAPPER, so it loads as one document with a single root.
            decryptedXml = $"<container>{decryptedXml}{CoreConstants.EXAM_STRUCTURE_WRAPPER}</container>";
            examXMLDoc = new XmlDocument();
            examXMLDoc.LoadXml(decryptedXml);
            int delayedReleaseEnabled = int.Parse(examXMLDoc.SelectSingleNode(CoreConstants.DELAYED_RELEASE_ENABLED_XPATH).InnerText);
            delayedReleaseDateString = examXMLDoc.SelectSingleNode(CoreConstants.DELAYED_RELEASE_DATE_XPATH).InnerText;
            delayedReleaseStartString = examXMLDoc.SelectSingleNode(CoreConstants.DELAYED_RELEASE_DELAY_DAYS_XPATH).InnerText;
            // A duration that fails to parse leaves examDuration at 0, so the date is not moved;
            // the enabled flag above uses int.Parse instead and throws on bad text.
            int.TryParse(examXMLDoc.SelectSingleNode(CoreConstants.SCORM_DURATION_XPATH).InnerText, out examDuration);
            // The stored date is the delay-start value plus examDuration days: a start of day D
            // with duration 10 gives D plus ten days.
            delayedReleaseDate = DateTime.Parse(delayedReleaseStartString);
            delayedReleaseDate = delayedReleaseDate.AddDays(examDuration);

            // The script text is stored still encrypted, together with the raw release-date string
            // and the computed date.
            m_dataAccess.InsertStructureXml(KeyCode, examXml, delayedReleaseDateString, delayedReleaseEnabled, delayedReleaseDate);
            return true;
        }

        [Obsolete]
        protected bool DownloadExamItems(XmlDocument itemList)
        {
            m_dataAccess.SetDefaultDistributionMethod();
            bool retVal = true;
            // Each item node needs an id and a version that parses. The first missing or bad value
            // records an error and breaks the loop, leaving earlier items stored and linked.
            foreach (XmlNode node in itemList.SelectNodes(CoreConstants.ITEM_BY_ID_NODE))
            {
                string itemIdString = "";
                int itemVersion = -1;
                XmlNode itemIdNode = node.SelectSingleNode(CoreConstants.ITEM_ID_NODE_WITH_ALTERNATES);
                if (itemIdNode == null)
                {
                    CSyncError error = new CSyncError(ERROR_TYPES.ITEM_ID_NODE_MISSING, CoreConstants.ERROR_ITEM_ID_NODE_MISSING, KeyCode);
                    m_errors.Add(error);
                    retVal = false;
                    break;
                }
                else
                {
                    // Value is read rather than InnerText; for an element node, Value is null.
                    itemIdString = itemIdNode.Value;
                }
                XmlNode versionNode = node.SelectSingleNode(CoreConstants.ITEM_VERSION_NODE);
                if (versionNode == null)
                {
                    CSyncError error = new CSyncError(ERROR_TYPES.ITEM_VERSION_NODE_MISSING, CoreConstants.ERROR_ITEM_ID_NODE_MISSING, KeyCode);
                    m_errors.Add(error);
                    retVal = false;
                    break;
                }
                else if (!int.TryParse(versionNode.Value, out itemVersion))
                {
                    CSyncError error = new CSyncError(ERROR_TYPES.ITEM_VERSION_NODE_MISSING, CoreConstants.ERROR_ITEM_ID_NODE_MISSING, KeyCode);
                    m_errors.Add(error);
                    retVal = false;
                    break;
                }

                // An item already in the local store (content id other than -1) is only linked to
                // this keycode and is not downloaded again.
                int contentId = m_dataAccess.GetItemContentId(itemIdString, itemVersion, KeyCode.GetLastTwoChars());
                if (contentId != -1)
                {
                    m_dataAccess.InsertItemIdKeycodeLink(KeyCode, contentId);
                    continue;
                }

                byte[] content = m_assessmentService.DownloadItemPackage(m_token, itemIdString, itemVersion, KeyCode.GetLastTwoChars());

                if (content == null)
                {
                    CSyncError error = new CSyncError(ERROR_TYPES.SERVICE_CALL_ERROR, CoreConstants.ERROR_ITEM_ID_NODE_MISSING, KeyCode);
                    m_errors.Add(error);
                    retVal = false;
                    break;
                }

                // A key is generated through the data layer for each new item and handed to
                // StoreItem with the package.
                SecureString keyFactory = new AdvancedEncryptionKeyProvider(m_dataAccess).GenerateKey();

                m_dataAccess.StoreItem(itemIdString, itemVersion, KeyCode.GetLastTwoChars(), content, true, keyFactory);

                // Looked up again after storing to get the new content id for the link; -1 here
                // means the store did not take the item.
                contentId = m_dataAccess.GetItemContentId(itemIdString, itemVersion, KeyCode.GetLastTwoChars());

                if (contentId == -1)
                {
                    CSyncError error = new CSyncError(ERROR_TYPES.DATE_BASE_ERROR, CoreConstants.ERROR_ITEM_ID_NODE_MISSING, KeyCode);
                    m_errors.Add(error);
                    retVal = false;
                    break;
                }

                m_dataAccess.InsertItemIdKeycodeLink(KeyCode, contentId);
            }
            return retVal;
        }

        /// <summary>
        /// Without a style-profile controller this step is skipped and counts as success. Only
        /// CCoreException is caught here; any other exception reaches Run's catch.
        /// </summary>
        private bool GetDeliveryMethodsStyleProfile()
        {
            try
            {
                if (m_styleProfile != null)
                {
                    m_styleProfile.DownloadStyleProfile(m_token, KeyCode, SecureAssessStyleProfileId, ItemBankStyleProfileId, ItemBankStyleProfileVersion);
                }
            }
            catch (CCoreException ce)
            {
                Logger.GetInstance().LogException(ce, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, CoreConstants.ERROR_STYLE_PROFILE_DOWNLOAD_FAILED);
                CSyncError error = new CSyncError(ERROR_TYPES.DATE_BASE_ERROR, ce.Message, KeyCode);
                m_errors.Add(error);
                return false;
            }
            return true;
        }
    }
}
