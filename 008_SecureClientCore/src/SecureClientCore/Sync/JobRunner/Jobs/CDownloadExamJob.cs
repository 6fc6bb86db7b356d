/*
 * Downloads one exam's content for a keycode into local storage. The job authenticates to get a
 * sync token, fetches the style profile, then retrieves and decrypts the exam script, then
 * downloads each listed item package that is not already stored. Run wraps RunForReal so that a
 * thrown exception becomes a logged CSyncError and is not propagated, then sleeps a random delay.
 * RunForReal stops at the first step that returns false; each step records its own error in
 * m_errors. ExamInstanceId, PreCachedExamDetails, DownloadInfo and the ConfigObject credentials
 * must be set before Run.
 */
using Ionic.Zlib;
using SecureClientCore.Data;
using SecureClientCore.Errors;
using SecureClientCore.Hashing;
using SecureClientCore.Localising;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.Item;
using SecureClientCore.Model.ItemBank;
using SecureClientCore.Model.Paper;
using SecureClientCore.Model.ToycPaper;
using SecureClientCore.StyleProfile;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Utility.SecureClientUtilities;
using SecureClientCore.Web;
using System;
using System.Xml;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CDownloadExamJob : CJob
    {
        /// <summary>
        /// -1 marks an instance id that was never assigned, and RunForReal refuses to run while it
        /// holds that value.
        /// </summary>
        public int ExamInstanceId = -1;
        /// <summary>
        /// Must contain ItemFilterPass1, ItemFilterPass2 and EnvironmentDetails elements, whose
        /// outer XML is stored with the exam.
        /// </summary>
        public XmlDocument PreCachedExamDetails;
        /// <summary>
        /// Holds the itm elements whose ic and vn attributes give each item's code and version to
        /// fetch.
        /// </summary>
        public XmlDocument DownloadInfo;
        /// <summary>
        /// Supplies the user name and password that GetSyncToken validates.
        /// </summary>
        public CSyncJobRunnerConfigSync ConfigObject { get; set; }

        protected IServiceFactory m_serviceFactory;
        protected IData m_dataAccess;
        protected IAssessmentService m_assessmentService;
        private readonly IStyleProfileController m_styleProfile;
        /// <summary>
        /// Set by GetSyncToken and passed to every later service call, so that call must come
        /// first.
        /// </summary>
        protected string m_token;
        private readonly IHelperMethods m_helperMethods;
        /// <summary>
        /// Combined with the exam instance id by HashStringUTF8 to form the hash sent with the exam
        /// script request.
        /// </summary>
        private readonly string SALT = "<SALT>";
        /// <summary>
        /// Used to decrypt both the exam script and the encrypted Information block nested inside
        /// it.
        /// </summary>
        private readonly string PASS = "<PASSWORD>";

        /// <summary>
        /// These three values are passed unchanged to DownloadStyleProfile.
        /// </summary>
        public int SecureAssessStyleProfileId { get; set; }
        public int ItemBankStyleProfileId { get; set; }
        public int ItemBankStyleProfileVersion { get; set; }
        public CDownloadExamJob(IStyleProfileController styleProfile)
        {
            m_styleProfile = styleProfile;
            m_priority = EJobPriorities.Normal;
            m_helperMethods = new CHelperMethods(new Surpass.Common.Windows.UnmanagedDlls.UnmanagedDllFactory());
        }

        /// <summary>
        /// A thrown exception is logged and recorded as a CSyncError with code -1 and the
        /// exception's message, so failures reach callers through Errors rather than as exceptions.
        /// </summary>
        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            try
            {
                RunForReal(dataRef, serviceFactoryRef);
                // Runs whenever RunForReal returns without throwing, including early returns after
                // an error was added.
                waitForRandomTime();
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, Category.SecureClient, SubCategory.Other, (int)SubCategoryCode.GeneralDownloadError);
                var error = new CSyncError(-1, e.Message, KeyCode, e);
                m_errors.Add(error);
                return;
            }

        }

        /// <summary>
        /// Sleeps a whole number of seconds from JobConfigObject's range. Random.Next excludes the
        /// upper bound, so a minimum of 2 and a maximum of 5 gives a wait of 2, 3 or 4 seconds.
        /// </summary>
        private void waitForRandomTime()
        {
            // With no config object, the range is set to 0..0 and kept on the property; for that
            // range Random.Next returns 0, so the job does not wait.
            if (JobConfigObject == null)
            {
                JobConfigObject = new CJobConfigObject()
                {
                    JobDelayInSecondsMin = 0,
                    JobDelayInSecondsMax = 0
                };
            }

            System.Threading.Thread.Sleep(new Random().Next(JobConfigObject.JobDelayInSecondsMin, JobConfigObject.JobDelayInSecondsMax) * 1000);
        }

        /// <summary>
        /// The order of steps matters. The data layer is pointed at the keycode's suffix before
        /// anything is inserted, and the token is needed by the style profile, exam script and item
        /// downloads. The download flag is set only after every step returns true.
        /// </summary>
        protected void RunForReal(IData myData, IServiceFactory myServiceFactory)
        {
            // Rejects the job before any service or database call when its inputs were never
            // supplied.
            if (PreCachedExamDetails == null || ExamInstanceId == -1 || DownloadInfo == null)
            {
                m_errors.Add(new CSyncError(ErrorCodes.ItemNotPresent, "Supplied XML file not correct in DownloadExamJob.", KeyCode));
                return;
            }

            m_dataAccess = myData;

            m_assessmentService = myServiceFactory.GetAssessmentService(KeyCode);
            if (m_assessmentService == null)
            {
                var error = new CSyncError(ErrorCodes.EndPointError, "Automatically assigned endpoint not present in xml.", KeyCode);
                m_errors.Add(error);
                return;
            }

            // Selects the data store by the keycode's last two characters: for example, keycode
            // ABCD12 uses suffix 12. A keycode shorter than two characters makes Substring throw,
            // and Run catches that.
            m_dataAccess.ChangeToPointAtSuffix(KeyCode.Substring(KeyCode.Length - 2));

            m_serviceFactory = myServiceFactory;

            if (!GetSyncToken())
            {
                return;
            }

            if (!downloadStyleProfile())
                return;

            if (!GetInformationFromAssessmentXml())
            {
                return;
            }

            if (!DownloadExamItems(DownloadInfo))
            {
                return;
            }

            m_dataAccess.SetExamContentDownloadFlag(KeyCode, true);
        }



        /// <summary>
        /// Validates the configured credentials with the membership service. Any non-zero error
        /// code fails the job with an authorisation error, including the -1 that CResult keeps when
        /// the reply cannot be loaded.
        /// </summary>
        protected bool GetSyncToken()
        {
            var loginResult = new CResult(m_serviceFactory.GetMembershipService(KeyCode).ValidateUser(ConfigObject.UserName, ConfigObject.Password));

            var errorCode = loginResult.ErrorCode;
            if (errorCode != 0)
            {
                var error = new CSyncError(ErrorCodes.AuthorisationError, "Failed to authenticate user during sync job runner.", KeyCode);
                m_errors.Add(error);

                return false;
            }


            // Takes the first Token element anywhere in the reply. If none exists,
            // SelectSingleNode returns null and this line throws into Run's handler.
            m_token = loginResult.Result.SelectSingleNode("//Token").InnerText;


            return true;
        }

        /// <summary>
        /// Requests the exam script and stores the pre-cached filters and environment details as
        /// the exam record. It then decrypts twice: the outer layer yields a structure document,
        /// and that document's Information text is itself encrypted. The inner plaintext is wrapped
        /// in an Information root before parsing, so it loads as XML even when it holds several
        /// sibling elements.
        /// </summary>
        protected bool GetInformationFromAssessmentXml()
        {
            var itemFilterXmlPass1 = PreCachedExamDetails.SelectSingleNode("//ItemFilterPass1").OuterXml;
            var itemFilterXmlPass2 = PreCachedExamDetails.SelectSingleNode("//ItemFilterPass2").OuterXml;
            var envDetails = PreCachedExamDetails.SelectSingleNode("//EnvironmentDetails").OuterXml;

            // The server receives both the plain instance id and this salted hash of its decimal
            // text.
            var examInstanceIdString = m_helperMethods.HashStringUTF8(ExamInstanceId.ToString(), SALT);

            var examXmlResult = new CResult(m_assessmentService.GetExamScriptForSecureClient(m_token, ExamInstanceId, examInstanceIdString));
            if (examXmlResult.ErrorCode == 0)
            {
                // The exam row is inserted before decryption, so a later decryption or parse
                // failure leaves the exam inserted without its structure XML.
                m_dataAccess.InsertExam(KeyCode, itemFilterXmlPass1, false, itemFilterXmlPass2, envDetails);
            }
            else
            {
                var errorXml = new CSyncError(ErrorCodes.ItemNotPresent, "Exam Xml not present in DownloadExamJob.", KeyCode);
                m_errors.Add(errorXml);

                return false;
            }

            // The still-encrypted script text is what InsertStructureXml stores; the decrypted
            // forms are only used to read the values below.
            var structureXml = examXmlResult.Result.InnerText;

            var decryption = new Surpass.Common.Encryption.FenreLia.Encryption();

            var decryptedStructure = decryption.Decrypt(structureXml, PASS, false);

            var decryptedStructureDoc = new XmlDocument();
            decryptedStructureDoc.LoadXml(decryptedStructure);

            var decryptedInformation = decryption.Decrypt(decryptedStructureDoc.SelectSingleNode("//Information").InnerText, PASS, false);

            decryptedInformation = "<Information>" + decryptedInformation + "</Information>";

            var informationDoc = new XmlDocument();
            informationDoc.LoadXml(decryptedInformation);

            // A non-numeric SectionCount throws, whereas a non-numeric DurationMinutes leaves
            // durationMinutes at 0 through TryParse.
            int sectionCount = int.Parse(informationDoc.SelectSingleNode("//SectionCount").InnerText);
            var structureImageName = informationDoc.SelectSingleNode("//StructureImageName").InnerText;
            var timeStarted = informationDoc.SelectSingleNode("//TimeStarted").InnerText;
            int durationMinutes;
            int.TryParse(informationDoc.SelectSingleNode("//DurationMinutes").InnerText, out durationMinutes);

            var examDueEndDate = DateTime.Parse(timeStarted);
            examDueEndDate = examDueEndDate.AddDays(durationMinutes);

            m_dataAccess.InsertStructureXml(KeyCode, structureXml, structureImageName, sectionCount, examDueEndDate);


            return true;
        }

        /// <summary>
        /// For each itm entry, finds the item's stored content id and links it to the keycode,
        /// downloading and storing the package only when no content exists for that code, version
        /// and suffix. The loop stops with an error at the first entry that lacks ic or vn, has a
        /// non-integer vn, returns a null download, or cannot be found after storing. Links made
        /// for earlier entries remain.
        /// </summary>
        [Obsolete]
        protected bool DownloadExamItems(XmlDocument itemList)
        {
            m_dataAccess.SetDefaultDistributionMethod();
            foreach (XmlNode nodeItem in itemList.SelectNodes("//itm"))
            {
                var itemCode = "";
                var itemVersion = -1;

                var xmlAttributeForItemCode = nodeItem.SelectSingleNode("@ic");
                if (xmlAttributeForItemCode == null)
                {
                    var error = new CSyncError(ErrorCodes.InvalidXml, "Exam Xml had no item code present!", KeyCode);
                    m_errors.Add(error);
                    return false;
                }

                itemCode = xmlAttributeForItemCode.Value;

                var xmlAttributeForVersionNumber = nodeItem.SelectSingleNode("@vn");
                if (xmlAttributeForVersionNumber == null)
                {
                    var error = new CSyncError(ErrorCodes.InvalidXml, "Exam Xml had no item code present!", KeyCode);
                    m_errors.Add(error);
                    return false;
                }

                if (!int.TryParse(xmlAttributeForVersionNumber.Value, out itemVersion))
                {
                    var error = new CSyncError(ErrorCodes.InvalidXml, "Exam Xml had no item code present!", KeyCode);
                    m_errors.Add(error);
                    return false;
                }

                var itemContentId = m_dataAccess.GetItemContentId(itemCode, itemVersion, KeyCode.GetLastTwoChars());
                // An item already stored under the same code, version and suffix is linked without
                // being downloaded again.
                if(itemContentId != -1)
                {
                    m_dataAccess.InsertItemIdKeycodeLink(KeyCode, itemContentId);
                    continue;
                }

                var itemZipedByteArray = m_assessmentService.DownloadItemPackage(m_token, itemCode, itemVersion, KeyCode.GetLastTwoChars());

                if (itemZipedByteArray == null)
                {
                    var error = new CSyncError(ErrorCodes.CouldNotDownloadDependency, "Exam Xml had no item code present!", KeyCode);
                    m_errors.Add(error);
                    return false;
                }

                // A new key is generated for each downloaded item and handed to StoreItem along
                // with the package bytes.
                var key = new Utility.AdvancedEncryptionKeyProvider(m_dataAccess).GenerateKey();

                CSyncError error1;

                m_dataAccess.StoreItem(itemCode, itemVersion, KeyCode.GetLastTwoChars(), itemZipedByteArray, true, key);

                // The id is read back after storing, so if StoreItem saved nothing, the -1 check
                // catches it.
                itemContentId = m_dataAccess.GetItemContentId(itemCode, itemVersion, KeyCode.GetLastTwoChars());
                if (itemContentId == -1)
                {
                    error1 = new CSyncError(ErrorCodes.CouldNotSaveData, "Exam Xml had no item code present!", KeyCode);
                    m_errors.Add(error1);
                    return false;
                }

                m_dataAccess.InsertItemIdKeycodeLink(KeyCode, itemContentId);
            }

            return true;
        }

        /// <summary>
        /// A null style profile controller counts as success. Only a CCoreException fails this step
        /// here; other exceptions reach Run's handler.
        /// </summary>
        private bool downloadStyleProfile()
        {
            try
            {
                if (m_styleProfile != null)
                    m_styleProfile.DownloadStyleProfile(m_token, KeyCode, SecureAssessStyleProfileId, ItemBankStyleProfileId, ItemBankStyleProfileVersion);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, Category.SecureClient, SubCategory.Other, (int)SubCategoryCode.GeneralDownloadError);
                var error = new CSyncError(ErrorCodes.CouldNotDownloadDependency, "Failed to download stylesheet", KeyCode);
                m_errors.Add(error);
                return false;
            }

            return true;
        }
    }




}
