/*
 * Builds an encrypted XML snapshot of a locally stored exam's navigation state and item responses,
 * sends it to a remote assessment service, and reconciles the exam's status with the server's
 * copy. Both upload paths follow the same steps. They reload the structure XML from the local
 * database, turn each item into navigation and response fragments, and fill one <data> template.
 * They then encrypt that text with the local-data password and hash the exam instance id joined to
 * the ciphertext. After the server accepts the upload, they write the adjusted structure back to
 * the database, encrypted, under the database's StructureLock. A missing token or exam instance id
 * is fetched on demand through SetTokenAndExamInstanceIDFromServer, and callers re-check the token
 * afterwards. m_examServerState and m_clientInformation hold shared state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SecureClientCore
{
  public class CServerCommunications
  {
    /// <summary>
    /// Request template. {0} takes the candidate partition's outer XML, {1}-{6} the navigation
    /// attributes, {7} the joined item navigation elements, {8} the break state, {9} the joined
    /// item response elements and {10} the selected-sections fragment. Values are inserted as text
    /// with no escaping.
    /// </summary>
    private const string USER_NAV_WEB_REQUEST_STRING_FORMAT = "<data>{0}<navigation currentSection=\"{1}\" currentItem=\"{2}\" sectionScheduledBreakStarted=\"{3}\" sectionBreaksUsed=\"{4}\" totalScheduledBreakTimeUsed=\"{5}\" totalUnscheduledBreakTimeUsed=\"{6}\">{7}</navigation><candidateBreakState>{8}</candidateBreakState><itemResponse>{9}</itemResponse>{10}</data>";
    /// <summary>
    /// One self-closing element per item; note that userCompleted comes before viewingTime here,
    /// unlike the out-parameter order of GetItemAttributeData.
    /// </summary>
    private const string ITEM_NAV_STRING_FORMAT = "<item id=\"{0}\" userAttempted=\"{1}\" userCompleted=\"{2}\" viewingTime=\"{3}\" userMark=\"{4}\" flagged=\"{5}\" mediaPlays=\"{6}\" sessionIndex=\"{7}\" callIndex=\"{8}\"/>";
    /// <summary>
    /// Wraps an item's stored itemResponse outer XML ({2}) followed by its optional actions XML
    /// ({3}) inside a data element.
    /// </summary>
    private const string ITEM_RESPONSE_NODE_STRING_FORMAT = "<item><id>{0}</id><version>{1}</version><data>{2}{3}</data></item>";
    /// <summary>
    /// Exact success envelope the service returns; replies are tested against it with StartsWith or
    /// Contains depending on the call.
    /// </summary>
    private const string SUCCESSFUL_RETURN = "<result errorCode=\"0\"><return>true</return></result>";
    private readonly Local.ILocalExam m_localExam;
    private readonly Utility.IHelperMethods m_helperMethods;
    private readonly Data.Services.Documents.IDocumentsService _documentsService;
    private readonly Web.IAssessmentServiceResolver m_assessmentServiceResolver;
    private readonly Utility.IConnection m_connection;
    /// <summary>
    /// Every Encrypt call in this class uses this password, so uploaded payloads, section outcomes
    /// and the locally stored structure XML share one key.
    /// </summary>
    private readonly string ENCRYPTION_PASSWORD_FOR_LOCAL_DATA = "CTPSecureClient";
    /// <summary>
    /// Salt for every HashStringUTF8 call here: keycode validation and the upload payload hashes.
    /// </summary>
    private readonly string SALT = "C3R1l37";
    private readonly Surpass.Common.Encryption.FenreLia.Encryption m_encryptor = new Surpass.Common.Encryption.FenreLia.Encryption();
    private readonly UploadExamsTokenSet _tokenSet;
    /// <summary>
    /// Starts at 4 and is changed only by SetExamInstanceStatusOnServer; ExamServerState exposes
    /// it.
    /// </summary>
    private int m_examServerState = 4;
    /// <summary>
    /// Empty means no value was supplied, so a fresh CClientInformation is read on each upload;
    /// after a successful SynchroniseClientInfo it becomes "Terminated", which stops further syncs.
    /// </summary>
    private string m_clientInformation = string.Empty;

    /// <summary>
    /// Leaves every injected dependency, including the helper methods, null; only the field
    /// initialisers take effect.
    /// </summary>
    public CServerCommunications()
    {
    }

    public CServerCommunications(
      Local.ILocalExam localExam,
      Utility.IConnection connection,
      Data.Services.Documents.IDocumentsService documentsService,
      Web.IAssessmentServiceResolver assessmentServiceResolver)
    {
      m_localExam = localExam;
      // Helper methods are not injected but always built over an unmanaged DLL factory; they
      // provide the salted UTF-8 hashing.
      m_helperMethods = new Utility.CHelperMethods(new Surpass.Common.Windows.UnmanagedDlls.UnmanagedDllFactory());
      m_connection = connection;
      m_assessmentServiceResolver = assessmentServiceResolver;
      _documentsService = documentsService;
    }

    /// <summary>
    /// When the token set carries a non-empty SecureClientToken, the typed upload overload sends it
    /// as the publication token instead of the local exam token.
    /// </summary>
    public CServerCommunications(
      Local.ILocalExam localExam,
      Utility.IConnection connection,
      Data.Services.Documents.IDocumentsService documentsService,
      UploadExamsTokenSet tokenSet,
      Web.IAssessmentServiceResolver assessmentServiceResolver)
      : this(localExam, connection, documentsService, assessmentServiceResolver)
    {
      _tokenSet = tokenSet;
    }

    public virtual int ExamServerState => m_examServerState;

    public string ClientInformation
    {
      get => m_clientInformation;
      set => m_clientInformation = value;
    }

    /// <summary>
    /// Refreshes the status from the server first, so the local state read next already reflects
    /// any server-side change. It then skips the upload when the local state is 17 or 5, the states
    /// whose messages below read "completed" and "invalidated".
    /// </summary>
    public void UploadExamStatusUserNavigationAndItemResponsesToServerThread()
    {
      if (!m_connection.IsConnected)
        return;
      SetExamInstanceStatusOnServer();
      string examState = m_localExam.GetExamState(true);
      XmlDocument examStateXml = new XmlDocument();
      // Commas are replaced with '#' before parsing, the same substitution applied to every exam
      // state text in this class.
      examState = examState.Replace(',', '#');
      examStateXml.LoadXml(examState);
      int state = int.Parse(examStateXml.SelectSingleNode("//State").InnerText);
      if (state == 17 || state == 5)
        return;
      // Calls the parameterless overload; its returned status string is dropped here.
      UploadExamUserNavigationAndItemResponsesToServer();
    }

    /// <summary>
    /// Sends every item's navigation and response plus the attached documents in one admin call.
    /// Failures here throw CCoreException rather than return a status, and success also decrements
    /// each item's attachment counter.
    /// </summary>
    public void UploadExamUserNavigationAndItemResponsesToServer(
      AssessmentService.EResponseType type)
    {
      XmlDocument structureXml = m_localExam.StructureXml;
      // Selected sections are read from the in-memory document before it is reloaded from the
      // database.
      string selectedSections = extractSelectedSections(structureXml);
      string xmlString = "";
      try
      {
        if (structureXml == null)
          structureXml = new XmlDocument();
        // When the in-memory document exists, LoadXml refills that same instance, so
        // m_localExam.StructureXml is refreshed in place before the later reassignment.
        xmlString = Data.DataBaseQueries.GetInstance().GetDecryptedStructureXml(m_localExam.Keycode);
        structureXml.LoadXml(xmlString);
      }
      catch (Exception ex)
      {
        Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 325);
        // Any read, decrypt or parse failure is logged and reported as a transient error.
        throw new CCoreException(EErrorCodes.ETransientError);
      }
      XmlNodeList items = structureXml.SelectNodes("//item");
      StringBuilder itemNavigationBuilder = new StringBuilder();
      StringBuilder itemResponseBuilder = new StringBuilder();
      StringBuilder requestBuilder = new StringBuilder();
      // All items are included whatever their change flag; a single item without an itemResponse
      // node aborts the whole upload with EDataStorageError.
      foreach (XmlNode item in items)
      {
        string id, userAttempted, viewingTime, userMark, flagged, version, userCompleted, mediaPlays, sessionIndex, callIndex;
        m_localExam.GetItemAttributeData(item, out id, out userAttempted, out viewingTime, out userMark, out flagged, out version, out userCompleted, out mediaPlays, out sessionIndex, out callIndex);
        StringBuilder itemNavigation = new StringBuilder();
        itemNavigation.AppendFormat(ITEM_NAV_STRING_FORMAT, id, userAttempted, userCompleted, viewingTime, userMark, flagged, mediaPlays, sessionIndex, callIndex);
        itemNavigationBuilder.AppendFormat(itemNavigation.ToString(), Array.Empty<object>());
        XmlNode responseNode = item.SelectSingleNode("itemResponse");
        if (responseNode == null)
          throw new CCoreException(EErrorCodes.EDataStorageError);
        XmlNode actionsNode = item.SelectSingleNode("actions");
        string actions = string.Empty;
        if (actionsNode != null)
          actions = actionsNode.OuterXml;
        StringBuilder itemResponse = new StringBuilder();
        itemResponse.AppendFormat(ITEM_RESPONSE_NODE_STRING_FORMAT, id, version, responseNode.OuterXml.ToString(), actions);
        itemResponseBuilder.Append(itemResponse.ToString());
      }
      string currentSection = "";
      string currentItem = "";
      string sectionScheduledBreakStarted = "";
      string sectionBreaksUsed = "";
      string totalScheduledBreakTimeUsed = "";
      string totalUnscheduledBreakTimeUsed = "";
      string candidateBreakState = "0";
      XmlNode navigationNode = structureXml.SelectSingleNode("//itemNavigation");
      if (navigationNode == null)
        throw new CCoreException(EErrorCodes.EInternalError);
      XmlNode currentSectionNode = navigationNode.SelectSingleNode("@currentSection");
      if (currentSectionNode != null)
      {
        currentSection = currentSectionNode.Value;
      }
      else
      {
        Logging.Logger.GetInstance().LogCriticalError("The current section is missing from the item navigation.", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 360);
        throw new CCoreException(EErrorCodes.ETransientError);
      }
      // The current section is looked up only among itemNavigation's direct section children; when
      // it is absent the method returns quietly, with nothing uploaded and nothing saved.
      XmlNode sectionNode = navigationNode.SelectSingleNode("section[@id='" + currentSection + "']");
      if (sectionNode == null)
        return;
      XmlNode currentItemNode = sectionNode.SelectSingleNode("@currentItem");
      if (currentItemNode != null)
      {
        currentItem = currentItemNode.Value;
      }
      else
      {
        Logging.Logger.GetInstance().LogCriticalError("The current item is missing from the current section.", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 370);
        throw new CCoreException(EErrorCodes.ETransientError);
      }
      // This overload always needs the partition node; the parameterless one needs it only when
      // the section node is found.
      XmlNode partitionNode = navigationNode.SelectSingleNode("candidatePartition");
      if (partitionNode == null)
      {
        Logging.Logger.GetInstance().LogCriticalError("The candidate partition is missing from the item navigation.", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 378);
        throw new CCoreException(EErrorCodes.ETransientError);
      }
      sectionScheduledBreakStarted = getXMLAttribute("@sectionScheduledBreakStarted", sectionNode);
      sectionBreaksUsed = getXMLAttribute("@sectionBreaksUsed", sectionNode);
      XmlNode scheduledBreakTimeNode = structureXml.SelectSingleNode("//totalScheduledBreakTimeUsed");
      if (scheduledBreakTimeNode != null)
        totalScheduledBreakTimeUsed = scheduledBreakTimeNode.InnerText;
      XmlNode unscheduledBreakTimeNode = structureXml.SelectSingleNode("//totalUnscheduledBreakTimeUsed");
      if (unscheduledBreakTimeNode != null)
        totalUnscheduledBreakTimeUsed = unscheduledBreakTimeNode.InnerText;
      XmlNode breakStateNode = structureXml.SelectSingleNode("//candidateBreakInProgress");
      if (breakStateNode != null)
        candidateBreakState = breakStateNode.InnerText;
      // For example, two items give two <item .../> elements in {7} and two
      // <item><id>…</id>…</item> elements in {9}, all inside one <data> root.
      requestBuilder.AppendFormat(USER_NAV_WEB_REQUEST_STRING_FORMAT, partitionNode.OuterXml, currentSection, currentItem, sectionScheduledBreakStarted, sectionBreaksUsed, totalScheduledBreakTimeUsed, totalUnscheduledBreakTimeUsed, itemNavigationBuilder, candidateBreakState, itemResponseBuilder, selectedSections);
      string encryptedData = m_encryptor.Encrypt(requestBuilder.ToString(), ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);
      int examInstanceId = m_localExam.ExamInstanceId;
      // The hash covers the decimal instance id followed by the ciphertext, so id 42 gives "42" +
      // ciphertext before salting.
      string hashSource = examInstanceId.ToString() + encryptedData;
      string hash = m_helperMethods.HashStringUTF8(hashSource, SALT);
      string xml = "";
      if (m_connection.IsConnected)
      {
        string clientInfo;
        if (m_clientInformation == string.Empty)
          clientInfo = new Utility.CClientInformation().ClientInformation;
        else
          clientInfo = m_clientInformation;
        // The documents zip is rebuilt before the call so that AttachedDocuments and its filter
        // match the current state.
        m_localExam.BuildAttachedDocumentsZip();
        // An empty token triggers a keycode lookup; if it is still empty the method returns
        // without error and without touching local data.
        if (m_localExam.Token == "")
        {
          SetTokenAndExamInstanceIDFromServer();
          if (m_localExam.Token == "")
          {
            Logging.Logger.GetInstance().LogDebugEvent("Cannot send user navigation to the server, token is null", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 407);
            return;
          }
        }
        string responseLastSaved = "";
        string publicationToken = _tokenSet != null && !string.IsNullOrEmpty(_tokenSet.SecureClientToken) ? _tokenSet.SecureClientToken : m_localExam.Token;
        xml = m_assessmentServiceResolver.GetByKeycode(m_localExam.Keycode).SetExamUserNavigationAndItemResponsesForSecureClientAdmin(publicationToken, m_localExam.CandidateToken, m_localExam.ExamInstanceId, encryptedData, hash, clientInfo, m_localExam.AttachedDocumentStructureXml, m_localExam.AttachedDocuments, m_localExam.AttachedDocumentsFilter, ref responseLastSaved);
        // responseLastSaved is filled through the ref parameter. Its attachment ids are recorded
        // only when it starts with the success envelope, and a failure while recording is logged
        // so the upload itself still counts.
        if (responseLastSaved.StartsWith(SUCCESSFUL_RETURN))
        {
          try
          {
            ProcessResponseFromCentral(responseLastSaved, m_localExam.ExamInstanceId, m_localExam.Keycode);
          }
          catch (Exception ex)
          {
            Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 463);
          }
        }
      }
      else
        throw new CCoreException(EErrorCodes.ETransientError);
      // Both sides have their data tags stripped, so either "<data>true</data>" or a bare "true"
      // counts as success; any other reply is logged and raised as transient.
      if (!string.Equals(PrepareStringForChecking(xml), PrepareStringForChecking("<data>true</data>")))
      {
        Logging.Logger.GetInstance().LogCriticalError("Result from server , " + xml, nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 475);
        throw new CCoreException(EErrorCodes.ETransientError);
      }
      // Runs only after the server accepted the upload. A missing attachmentItemResponse node
      // throws before the local save, so the server holds data that the local store does not
      // reflect.
      foreach (XmlNode item in items)
      {
        XmlNode changedNode = item.SelectSingleNode("attachmentItemResponse");
        if (changedNode == null)
          throw new CCoreException(EErrorCodes.EInternalError);
        int result = -1;
        int.TryParse(changedNode.InnerText, out result);
        // For example, "3" becomes 2 and "-1" becomes 0.
        if (result == -1)
          result = 0;
        else
          --result;
        changedNode.InnerText = result.ToString();
      }
      // The adjusted document is stored as the in-memory copy and, encrypted, in the database
      // while holding the shared structure lock.
      m_localExam.StructureXml = structureXml;
      lock (Data.DataBaseQueries.GetInstance().StructureLock)
        Data.DataBaseQueries.GetInstance().UpdateStructureXml(m_localExam.Keycode, m_encryptor.Encrypt(structureXml.OuterXml.ToString(), ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true));
    }

    /// <summary>
    /// Sends navigation for every item but responses only for items that have them, then submits
    /// section outcomes and documents. It returns the server's status string: "" when there is no
    /// structure, the section cannot be found, no candidate token exists or the duration changed;
    /// null when section outcome submission fails.
    /// </summary>
    public virtual string UploadExamUserNavigationAndItemResponsesToServer()
    {
      XmlDocument structureXml = getStructureXML();
      string selectedSections = extractSelectedSections(structureXml);
      // getStructureXML gives null only when there was no in-memory document and the database read
      // failed.
      if (structureXml == null)
        return "";
      // Keeps an existing in-memory reference; getStructureXML has already reloaded that same
      // instance.
      m_localExam.StructureXml = m_localExam.StructureXml ?? structureXml;
      XmlNodeList items = structureXml.SelectNodes("//item");
      StringBuilder itemNavigationBuilder = new StringBuilder();
      StringBuilder itemResponseBuilder = new StringBuilder();
      StringBuilder requestBuilder = new StringBuilder();
      Dictionary<string, int> dictionary = new Dictionary<string, int>();
      foreach (XmlNode item in items)
      {
        // Every item must carry a numeric haschanged attribute, or int.Parse throws.
        int hasChanged = int.Parse(item.Attributes["haschanged"].Value);
        string id, userAttempted, viewingTime, userMark, flagged, version, userCompleted, mediaPlays, sessionIndex, callIndex;
        m_localExam.GetItemAttributeData(item, out id, out userAttempted, out viewingTime, out userMark, out flagged, out version, out userCompleted, out mediaPlays, out sessionIndex, out callIndex);
        string key = item.Attributes["id"].Value;
        int dataVersion = 0;
        if (item.Attributes["dataversion"] != null)
          dataVersion = int.Parse(item.Attributes["dataversion"].Value);
        // Records each item's dataversion, 0 when absent, for clearing change flags later;
        // Dictionary.Add throws on a repeated item id, so ids must be unique.
        dictionary.Add(key, dataVersion);
        StringBuilder itemNavigation = new StringBuilder();
        itemNavigation.AppendFormat(ITEM_NAV_STRING_FORMAT, id, userAttempted, userCompleted, viewingTime, userMark, flagged, mediaPlays, sessionIndex, callIndex);
        itemNavigationBuilder.AppendFormat(itemNavigation.ToString(), Array.Empty<object>());
        XmlNode responseNode = item.SelectSingleNode("itemResponse");
        // A missing response is tolerated only for an item whose haschanged is 0.
        if (responseNode == null)
        {
          if (hasChanged != 0)
          {
            Logging.Logger.GetInstance().LogDebugEvent(string.Format("UploadUserNavigationAndItemResponsesToServer, Item marked as changed but has no response. XML is:{0}", structureXml), "CServerCommunications", nameof (UploadExamUserNavigationAndItemResponsesToServer), 699);
            throw new CCoreException(EErrorCodes.EDataStorageError);
          }
        }
        else
        {
          XmlNode actionsNode = item.SelectSingleNode("actions");
          string actions = string.Empty;
          if (actionsNode != null)
            actions = actionsNode.OuterXml;
          StringBuilder itemResponse = new StringBuilder();
          itemResponse.AppendFormat(ITEM_RESPONSE_NODE_STRING_FORMAT, id, version, responseNode.OuterXml.ToString(), actions);
          itemResponseBuilder.Append(itemResponse.ToString());
        }
      }
      string currentSection = "";
      string currentItem = "";
      string sectionScheduledBreakStarted = "";
      string sectionBreaksUsed = "";
      string totalScheduledBreakTimeUsed = "";
      string totalUnscheduledBreakTimeUsed = "";
      string candidateBreakState = "0";
      XmlNode navigationNode = structureXml.SelectSingleNode("//itemNavigation");
      if (navigationNode == null)
        throw new CCoreException(EErrorCodes.EInternalError);
      XmlNode currentSectionNode = navigationNode.SelectSingleNode("@currentSection");
      if (currentSectionNode != null)
      {
        currentSection = currentSectionNode.Value;
      }
      else
      {
        Logging.Logger.GetInstance().LogCriticalError("The current section is missing from the item navigation.", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 730);
        throw new CCoreException(EErrorCodes.ETransientError);
      }
      XmlNode sectionNode = navigationNode.SelectSingleNode("section[@id='" + currentSection + "']");
      string candidatePartition = "";
      // A direct child section supplies the current item, break counters, break state and
      // partition. A section that exists only elsewhere in the document leaves those empty, with
      // the partition "" and the break state "0". A section found nowhere ends the method with "".
      if (sectionNode != null)
      {
        XmlNode currentItemNode = sectionNode.SelectSingleNode("@currentItem");
        if (currentItemNode != null)
        {
          currentItem = currentItemNode.Value;
        }
        else
        {
          Logging.Logger.GetInstance().LogCriticalError("The current item is missing from the current section.", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 745);
          throw new CCoreException(EErrorCodes.ETransientError);
        }
        sectionScheduledBreakStarted = getXMLAttribute("@sectionScheduledBreakStarted", sectionNode);
        sectionBreaksUsed = getXMLAttribute("@sectionBreaksUsed", sectionNode);
        XmlNode breakStateNode = structureXml.SelectSingleNode("//candidateBreakInProgress");
        if (breakStateNode != null)
          candidateBreakState = breakStateNode.InnerText;
        XmlNode partitionNode = navigationNode.SelectSingleNode("candidatePartition");
        if (partitionNode == null)
        {
          Logging.Logger.GetInstance().LogCriticalError("The candidate partition is missing from the item navigation.", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 760);
          throw new CCoreException(EErrorCodes.ETransientError);
        }
        candidatePartition = partitionNode.OuterXml;
      }
      else if (structureXml.SelectSingleNode("//section[@id='" + currentSection + "']") == null)
        return "";
      XmlNode scheduledBreakTimeNode = structureXml.SelectSingleNode("//totalScheduledBreakTimeUsed");
      if (scheduledBreakTimeNode != null)
        totalScheduledBreakTimeUsed = scheduledBreakTimeNode.InnerText;
      XmlNode unscheduledBreakTimeNode = structureXml.SelectSingleNode("//totalUnscheduledBreakTimeUsed");
      if (unscheduledBreakTimeNode != null)
        totalUnscheduledBreakTimeUsed = unscheduledBreakTimeNode.InnerText;
      requestBuilder.AppendFormat(USER_NAV_WEB_REQUEST_STRING_FORMAT, candidatePartition, currentSection, currentItem, sectionScheduledBreakStarted, sectionBreaksUsed, totalScheduledBreakTimeUsed, totalUnscheduledBreakTimeUsed, itemNavigationBuilder, candidateBreakState, itemResponseBuilder, selectedSections);
      string xmlString = m_encryptor.Encrypt(requestBuilder.ToString(), ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);
      int examInstanceId = m_localExam.ExamInstanceId;
      string hashSource = examInstanceId.ToString() + xmlString;
      string stringUtF8 = m_helperMethods.HashStringUTF8(hashSource, SALT);
      string result = string.Empty;
      if (m_connection.IsConnected)
      {
        string clientInfo;
        if (m_clientInformation == string.Empty)
          clientInfo = new Utility.CClientInformation().ClientInformation;
        else
          clientInfo = m_clientInformation;
        // This overload checks CandidateToken, whereas the typed overload checks Token.
        if (m_localExam.CandidateToken == "")
        {
          SetTokenAndExamInstanceIDFromServer();
          if (m_localExam.CandidateToken == "")
          {
            Logging.Logger.GetInstance().LogDebugEvent("Cannot send user navigation to the server, CandidateToken is null", nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 809);
            return "";
          }
          // The lookup may change the instance id, so the hash is recomputed from the new id.
          examInstanceId = m_localExam.ExamInstanceId;
          hashSource = examInstanceId.ToString() + xmlString;
          stringUtF8 = m_helperMethods.HashStringUTF8(hashSource, SALT);
        }
        // A ClientInformation set to "Terminated" by a caller also suppresses this sync.
        if (clientInfo != "Terminated")
        {
          string synchroniseResult = m_assessmentServiceResolver.GetByKeycode(m_localExam.Keycode).SynchroniseClientInfo(m_localExam.CandidateToken, m_localExam.ExamInstanceId, clientInfo);
          if (synchroniseResult.Contains(SUCCESSFUL_RETURN))
            m_clientInformation = "Terminated";
        }
        m_localExam.ModifyDurationOnServerForAutoUploading(m_localExam.CandidateToken);
        // When the duration changed, nothing is submitted: result stays empty, so the method
        // returns "" with no save and no error log.
        if (!m_localExam.ExamDurationChanged)
        {
          IEnumerable<XElement> sectionsWithMarkedOutcome = m_localExam.GetSectionsWithMarkedOutcome(XDocument.Parse(m_localExam.StructureXml.OuterXml));
          try
          {
            // The payload hash is reused for each section outcome. A CCoreException is logged,
            // raised as a warning event and ends the method with null; any other exception
            // propagates.
            SubmitSectionOutcomes(sectionsWithMarkedOutcome, stringUtF8);
          }
          catch (CCoreException ex)
          {
            Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 864);
            m_localExam.SetupServerMessageLogsEvent(ex.Message, Local.Enums.EExamLogEventTypeArgs.Warning);
            return null;
          }
          result = m_assessmentServiceResolver.GetDefault().SetExamUserNavigationAndItemResponses(m_localExam.CandidateToken, m_localExam.ExamInstanceId, xmlString, stringUtF8, AssessmentService.EResponseType.Submit);
          if (result.Contains(SUCCESSFUL_RETURN))
          {
            // result is replaced by the document upload status, so the local change flags are
            // cleared only if the documents also succeed.
            result = SetUploadedDocument(m_localExam.ExamInstanceId, m_localExam.Keycode);
            if (result.StartsWith(SUCCESSFUL_RETURN))
              m_localExam.SetupServerMessageLogsEvent("External documents uploaded to server successfully.", Local.Enums.EExamLogEventTypeArgs.Info);
            else
              m_localExam.SetupServerMessageLogsEvent(getDirtyDataSubmissionErrorFromResponse(result), Local.Enums.EExamLogEventTypeArgs.Warning);
          }
          else
            m_localExam.SetupServerMessageLogsEvent(getDirtyDataSubmissionErrorFromResponse(result), Local.Enums.EExamLogEventTypeArgs.Warning);
        }
      }
      else
        throw new CCoreException(EErrorCodes.ETransientError);
      if (result.Contains(SUCCESSFUL_RETURN))
      {
        lock (Data.DataBaseQueries.GetInstance().StructureLock)
        {
          // The structure is re-read under the lock so that edits made during the upload survive.
          // For example, an item captured with dataversion 3 that now has haschanged 3 is reset to
          // 0, but one now at 4 stays dirty.
          structureXml = getLatestStructureXMLAndSetNonDirty(dictionary);
          m_localExam.StructureXml = structureXml;
          Data.DataBaseQueries.GetInstance().UpdateStructureXml(m_localExam.Keycode, m_encryptor.Encrypt(structureXml.OuterXml, ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true));
        }
      }
      else if (result != string.Empty)
        Logging.Logger.GetInstance().LogCriticalError("Result from server " + result, nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 267);
      return result;
    }

    /// <summary>
    /// Returns the text of the first message with severity "1", or the whole response when there is
    /// no such message or the response is not XML.
    /// </summary>
    private string getDirtyDataSubmissionErrorFromResponse(string response)
    {
      XmlDocument xmlDocument = new XmlDocument();
      try
      {
        xmlDocument.LoadXml(response);
        XmlNode messageNode = xmlDocument.SelectSingleNode("//messages/message[@severity=\"1\"]");
        return messageNode != null ? messageNode.InnerText : response;
      }
      catch (Exception ex)
      {
        Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), nameof (getDirtyDataSubmissionErrorFromResponse), 325);
        return response;
      }
    }

    /// <summary>
    /// For each section it encrypts the section's name attribute as the outcome and parses its id
    /// attribute as an int. Server replies are ignored, so the method returns true unless an
    /// exception escapes.
    /// </summary>
    public bool SubmitSectionOutcomes(
      IEnumerable<XElement> sectionsWithMarkedOutcome,
      string hash)
    {
      foreach (XElement withMarkedOutcome in sectionsWithMarkedOutcome)
      {
        string str = withMarkedOutcome.Attribute((XName) "name").Value;
        int sectionId = int.Parse(withMarkedOutcome.Attribute((XName) "id").Value);
        string outcome = m_encryptor.Encrypt(str, ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);
        m_assessmentServiceResolver.GetDefault().SubmitSectionOutcome(m_localExam.CandidateToken, m_localExam.ExamInstanceId, sectionId, outcome, hash);
      }
      return true;
    }

    /// <summary>
    /// For example, two mSelectedSections nodes with paths A and B give
    /// &lt;selectedSections&gt;&lt;selectedSection section="A" /&gt;&lt;selectedSection section="B"
    /// /&gt;&lt;/selectedSections&gt;; with none, it returns "".
    /// </summary>
    private string extractSelectedSections(XmlDocument structure)
    {
      XmlNode sectionNavInfo = structure.SelectSingleNode("//SectionNavInfo");
      StringBuilder stringBuilder = new StringBuilder();
      if (sectionNavInfo != null)
      {
        // The path is absolute, so it matches mSelectedSections under any SectionNavInfo in the
        // document; each match needs an mSectionRelativePath attribute.
        XmlNodeList selectedSections = sectionNavInfo.SelectNodes("//SectionNavInfo/mSelectedSections");
        if (selectedSections != null && selectedSections.Count > 0)
        {
          stringBuilder.Append("<selectedSections>");
          foreach (XmlNode xmlNode in selectedSections)
            stringBuilder.AppendFormat("<selectedSection section=\"{0}\" />", xmlNode.Attributes["mSectionRelativePath"].Value);
          stringBuilder.Append("</selectedSections>");
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Clears haschanged only where it is no greater than the dataversion captured before the
    /// upload.
    /// </summary>
    private XmlDocument getLatestStructureXMLAndSetNonDirty(Dictionary<string, int> items)
    {
      XmlDocument structureXml = getStructureXML();
      foreach (XmlNode xmlNode in structureXml.SelectNodes("//item"))
      {
        int result = -1;
        string key = xmlNode.Attributes["id"].Value;
        // An id missing from the map leaves result at TryGetValue's default of 0, so for that item
        // only a haschanged of 0 or below is cleared.
        items.TryGetValue(key, out result);
        if (result == -1)
          continue;
        if (xmlNode.Attributes["haschanged"] != null && int.Parse(xmlNode.Attributes["haschanged"].Value) <= result)
          xmlNode.Attributes["haschanged"].Value = "0";
      }
      return structureXml;
    }

    /// <summary>
    /// Reloads the decrypted structure into the existing in-memory document, or into a new one.
    /// Errors are logged and swallowed, and the caller gets the document as LoadXml left it.
    /// </summary>
    private XmlDocument getStructureXML()
    {
      XmlDocument newStructure = m_localExam.StructureXml;
      string xmlString = string.Empty;
      try
      {
        xmlString = Data.DataBaseQueries.GetInstance().GetDecryptedStructureXml(m_localExam.Keycode);
        XmlDocument document = newStructure;
        if (newStructure == null)
          document = new XmlDocument();
        newStructure = document;
        newStructure.LoadXml(xmlString);
      }
      catch (Exception ex)
      {
        Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), "UploadExamUserNavigationAndItemResponsesToServer", 1107);
      }
      return newStructure;
    }

    /// <summary>
    /// Returns the server's exam state XML. When offline it returns "", and when no candidate token
    /// can be obtained it returns the local state with commas replaced. Along the way it pushes
    /// certain local states to the server and applies the server's state locally.
    /// </summary>
    public virtual string SetExamInstanceStatusOnServer()
    {
      string result = string.Empty;
      if (!m_connection.IsConnected)
        return result;
      try
      {
        if (m_localExam.CandidateToken == string.Empty)
        {
          SetTokenAndExamInstanceIDFromServer();
          if (m_localExam.CandidateToken == string.Empty)
          {
            Logging.Logger.GetInstance().LogDebugEvent("Cannot update exam state on server as token is null. Get data from Central.", nameof (CServerCommunications), "SetExamInstanceStatusOnServer", 1130);
            return m_localExam.GetExamState(true).Replace(',', '#');
          }
        }
        string hash = m_localExam.GetHash(m_localExam.ExamInstanceId.ToString());
        result = m_assessmentServiceResolver.GetByKeycode(m_localExam.Keycode).GetExamInstanceStatus(m_localExam.CandidateToken, m_localExam.ExamInstanceId, hash);
        if (result.StartsWith("<ExamState"))
        {
          string localState = m_localExam.GetExamState(true);
          XmlDocument localStateXml = new XmlDocument();
          localState = localState.Replace(',', '#');
          localStateXml.LoadXml(localState);
          int uploadedState = int.Parse(localStateXml.SelectSingleNode("//State").InnerText);
          XmlDocument serverStateXml = new XmlDocument();
          serverStateXml.LoadXml(result.Replace(',', '#'));
          XmlNode stateNode = serverStateXml.SelectSingleNode("//State");
          int count = int.Parse(stateNode.Attributes["Count"].Value);
          int serverState = int.Parse(stateNode.InnerText);
          // For example, local 6 against server 4 makes the server take 6, and the returned XML
          // has its State rewritten to 6. A local 17 is pushed only when the server holds 4 or 5.
          if ((uploadedState == 6 || uploadedState == 17) && uploadedState != serverState && (serverState == 4 || serverState == 17 || serverState == 5))
          {
            serverState = uploadedState;
            string stateHash = m_localExam.GetHash(m_localExam.ExamInstanceId.ToString() + uploadedState.ToString());
            m_assessmentServiceResolver.GetByKeycode(m_localExam.Keycode).SetExamInstanceStatusForSecureClient(m_localExam.CandidateToken, m_localExam.ExamInstanceId, uploadedState, stateHash);
            result = replaceStateInXml(result, uploadedState);
          }
          // With server state 5 and a Count of 10, the count is written to the database as the
          // exam state and the local XML update is skipped.
          if (serverState == 5 && count == 10)
          {
            m_examServerState = 10;
            Data.DataBaseQueries.GetInstance().SetExamState(m_localExam.Keycode, count);
            m_localExam.SetupServerMessageLogsEvent("Exam terminated at request of centre.", Local.Enums.EExamLogEventTypeArgs.SuccessSubmissionSecureClient);
          }
          else if (serverState == 10)
          {
            m_examServerState = serverState;
            m_localExam.UpdateExamState(result);
            m_localExam.SetupServerMessageLogsEvent("Exam terminated at request of centre.", Local.Enums.EExamLogEventTypeArgs.SuccessSubmissionSecureClient);
          }
          else
          {
            m_examServerState = serverState;
            if (serverState == 17)
              m_localExam.SetupServerMessageLogsEvent("The exam has been completed.", Local.Enums.EExamLogEventTypeArgs.SuccessSubmissionSecureClient);
            if (serverState == 5)
              m_localExam.SetupServerMessageLogsEvent("This exam has been invalidated at the request of the centre.", Local.Enums.EExamLogEventTypeArgs.SuccessSubmissionSecureClient);
            if (serverState == 7)
              m_localExam.SetupServerMessageLogsEvent("The exam has been reset at the request of the centre.", Local.Enums.EExamLogEventTypeArgs.SuccessSubmissionSecureClient);
            // Each call logs only when the local state equals its target and the server state is
            // 6.
            logExamStateintable(uploadedState, serverState, 5, "Your Workforce Administrator has invalidated this exam.");
            logExamStateintable(uploadedState, serverState, 17, "Your Workforce Administrator has set this exam as completed.");
            logExamStateintable(uploadedState, serverState, 7, "Your Workforce Administrator has reset this exam.");
            // The server XML is applied locally unless the local state is 9 or the recorded server
            // state is 20.
            if (uploadedState != 9 && m_examServerState != 20)
              m_localExam.UpdateExamState(result);
          }
          XmlDocument resultXml = new XmlDocument();
          resultXml.LoadXml(result);
          // The server can set how dirty responses are uploaded through this optional element.
          XmlNode dirtyResponsesNode = resultXml.SelectSingleNode("//UploadDirtyResponses");
          if (dirtyResponsesNode != null)
            m_localExam.UploadDirtyResponses = int.Parse(dirtyResponsesNode.InnerText);
        }
      }
      catch (CCoreException ex)
      {
        Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), "SetExamInstanceStatusOnServer", 1208);
        throw new CCoreException((EErrorCodes) ex.ErrorCode);
      }
      return result;
    }

    private void logExamStateintable(int uploadedExamStatus, int actualCentralExamStatus, int targetState, string message)
    {
      if (uploadedExamStatus != targetState)
        return;
      if (actualCentralExamStatus != 6)
        return;
      m_localExam.SetupServerMessageLogsEvent(message, Local.Enums.EExamLogEventTypeArgs.SuccessSubmissionSecureClient);
      Local.Models.CandidateInteractionLogsHandler.ClearDuplicatePuvLogs();
    }

    /// <summary>
    /// Returns the document's OuterXml, so its formatting can differ from the server's original
    /// text.
    /// </summary>
    private string replaceStateInXml(string result, int charState)
    {
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(result);
      xmlDocument.SelectSingleNode("//State").InnerText = charState.ToString();
      return xmlDocument.OuterXml;
    }

    /// <summary>
    /// Validates the keycode with a salted hash of the keycode. A &lt;data&gt; reply sets both
    /// tokens to the same value and sets the instance id. The invalid-token error marks the exam
    /// state -1 in the database. Any other reply is only logged, so callers must re-check the
    /// token.
    /// </summary>
    public void SetTokenAndExamInstanceIDFromServer()
    {
      string stringUtF8 = m_helperMethods.HashStringUTF8(m_localExam.Keycode, SALT);
      string response = m_assessmentServiceResolver.GetDefault().ValidateKeycode(m_localExam.Keycode, stringUtF8, false);
      if (response.StartsWith("<data"))
      {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(response);
        m_localExam.CandidateToken = xmlDocument.SelectSingleNode("data/token").InnerText;
        m_localExam.Token = m_localExam.CandidateToken;
        m_localExam.ExamInstanceId = int.Parse(xmlDocument.SelectSingleNode("data/examInstanceId").InnerText);
        return;
      }
      // GetHashCode on an enum returns its underlying value, so the prefix carries the numeric
      // EInvalidToken code.
      if (response.StartsWith("<result errorCode=\"" + EErrorCodes.EInvalidToken.GetHashCode().ToString() + "\""))
      {
        Data.DataBaseQueries.GetInstance().SetExamState(m_localExam.Keycode, -1);
        return;
      }
      Logging.Logger.GetInstance().LogDebugEvent("GetToken result:" + response, nameof (CServerCommunications), "SetTokenAndExamInstanceIDFromServer", 1492);
      Logging.Logger.GetInstance().LogCriticalError("Cannot get candidate token from server.", nameof (CServerCommunications), "SetTokenAndExamInstanceIDFromServer", 1476);
    }

    /// <summary>
    /// Returns the success envelope, a server reply or a failure envelope, or "" when processing an
    /// accepted reply throws.
    /// </summary>
    public string SetUploadedDocument(int examInstanceId, string keycode)
    {
      string statusFromResponse = string.Empty;
      m_localExam.BuildAttachedDocumentsZip();
      // An upload happens only when the document structure starts with "<result" and documents
      // exist. A "<result" structure with no documents counts as success, and any other structure
      // yields an EDataUploadFailed envelope.
      if (m_localExam.AttachedDocumentStructureXml.StartsWith("<result") && m_localExam.AttachedDocuments != null)
      {
        string response = "";
        try
        {
          response = m_assessmentServiceResolver.GetDefault().UploadDocumentsForExamSessionForSecureClientResilence(m_localExam.CandidateToken, examInstanceId, m_localExam.AttachedDocumentStructureXml, m_localExam.AttachedDocuments, m_localExam.AttachedDocumentsFilter);
          // Any reply beginning with "<result" is processed, and the status becomes success only
          // if processing completes.
          if (response.StartsWith("<result"))
          {
            try
            {
              ProcessResponseFromCentral(response, examInstanceId, keycode);
              statusFromResponse = SUCCESSFUL_RETURN;
            }
            catch (Exception ex)
            {
              Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), nameof (SetUploadedDocument), 1662);
            }
          }
          else
            statusFromResponse = response;
        }
        catch (CCoreException ex)
        {
          Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), nameof (SetUploadedDocument), 1670);
          // CCoreException reaches the caller, while other failures are turned into a failure
          // envelope.
          throw ex;
        }
        catch (Exception ex)
        {
          Logging.Logger.GetInstance().LogException(ex, nameof (CServerCommunications), nameof (SetUploadedDocument), 1674);
          CCoreException uploadFailed = new CCoreException(EErrorCodes.EDataUploadFailed);
          statusFromResponse = "<result errorCode=\"" + uploadFailed.ErrorCode.ToString() + "\" id=\"" + uploadFailed.Message + "\"><return>false</return></result>";
        }
        return statusFromResponse;
      }
      if (m_localExam.AttachedDocumentStructureXml.StartsWith("<result"))
      {
        statusFromResponse = SUCCESSFUL_RETURN;
      }
      else
      {
        CCoreException uploadFailed = new CCoreException(EErrorCodes.EDataUploadFailed);
        statusFromResponse = "<result errorCode=\"" + uploadFailed.ErrorCode.ToString() + "\" id=\"" + uploadFailed.Message + "\"><return>false</return></result>";
      }
      return statusFromResponse;
    }

    /// <summary>
    /// Marks each listed attachment as uploaded under its central id. Its audiochunks value is
    /// split on '&amp;', so "12&amp;x&amp;15" marks chunks 12 and 15 and skips x. A non-numeric
    /// document id throws to the caller.
    /// </summary>
    private void ProcessResponseFromCentral(string response, int examInstanceId, string keycode)
    {
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(response);
      foreach (XmlNode xmlNode in xmlDocument.SelectNodes("//attachment"))
      {
        int candidateDocumentId = int.Parse(xmlNode.Attributes["candidatedocid"].Value);
        int centralDocumentId = int.Parse(xmlNode.InnerText);
        _documentsService.SetUploadedDocumentStateAndCentralDocId(examInstanceId, centralDocumentId, candidateDocumentId);
        if (xmlNode.Attributes["audiochunks"] != null && !string.IsNullOrWhiteSpace(xmlNode.Attributes["audiochunks"].Value))
        {
          string[] strArray = xmlNode.Attributes["audiochunks"].Value.Split(new char[1]
          {
            '&'
          });
          for (int index = 0; index < strArray.Length; ++index)
          {
            int headerID;
            if (int.TryParse(strArray[index], out headerID))
              _documentsService.SetUploadedAudioChunkState(headerID);
          }
        }
      }
    }

    /// <summary>
    /// Forwards directly to the default service.
    /// </summary>
    public virtual string SubmitExam(string token, int examInstanceId, string hash) => m_assessmentServiceResolver.GetDefault().SubmitExam(token, examInstanceId, hash);

    public virtual string SubmitSectionOutcome(
      string token,
      int examInstanceId,
      int sectionId,
      Surpass.Common.Model.Sections.Enums.ESectionOutcome outcome,
      string hash)
    {
      // Encrypts the enum's name, whereas SubmitSectionOutcomes encrypts the section's name
      // attribute.
      string encryptedOutcome = m_encryptor.Encrypt(outcome.ToString(), ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);
      return m_assessmentServiceResolver.GetDefault().SubmitSectionOutcome(token, examInstanceId, sectionId, encryptedOutcome, hash);
    }

    private string getXMLAttribute(string xpath, XmlNode node)
    {
      XmlNode xmlNode = node.SelectSingleNode(xpath);
      // Returns "" when the attribute is absent.
      return xmlNode != null ? xmlNode.Value : "";
    }

    /// <summary>
    /// Removes every &lt;data&gt; and &lt;/data&gt; occurrence, not only the outer pair.
    /// </summary>
    private string PrepareStringForChecking(string value) => value.Replace("<data>", string.Empty).Replace("</data>", string.Empty);
  }
}
