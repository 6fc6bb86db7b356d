/*
 * Sets up a local exam from a keycode in two ways. The first SetUpExam overload parses the
 * server's keycode-validation XML, records the exam locally when it is new, fetches or refreshes
 * the exam script, the attachment list and the exam download, and reports failures through
 * download progress instead of throwing. The second overload reopens an exam already held in the
 * local database: it decrypts the stored structure, checks state, platform, exam id and delivery
 * window, and returns an XML response string. Both set the shared fields m_keycode, m_keycodeRoot,
 * m_ItemsRoot and m_ExamInstanceId, which later calls such as SubmitExam and GetResultForExam
 * depend on.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using AlvoNo;
using SecureClientCore.Data;
using SecureClientCore.Data.Arguments;
using SecureClientCore.Marking;
using SecureClientCore.Model;
using SecureClientCore.Model.Admin;
using SecureClientCore.Utility;
using SecureClientCore.Server;
using SecureClientCore.Utility.Monitor;
using ZALNOLIAProcessMonitor;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using SecureClientCore.Algorithms;
using System.Xml.XPath;
using SecureClientCore.Model.Html;
using HtmlAgilityPack;
using System.Xml.Linq;
using SecureClientCore.Utility.ExecutionWithRetries;
using TelreVik;
using SecureClientCore.Model.Audio;
using Surpass.Common.Model;
using Surpass.Common.Model.Exams;
using Surpass.Common.Model.Exams.Results.Interfaces;
using Surpass.Common.Model.Exams.Results;
using Surpass.Common.Model.Exams.Results.Extensions;
using Surpass.BusinessLogic.Marking;
using Surpass.Common.Utility.Xml;
using SecureClientCore.Model.HotSpot;
using Surpass.Common.Errors.Extensions;
using Surpass.Common.AssessmentStyleProfiles;
using SecureClientCore.CustomEditorSupport;
using SecureClientCore.Local.CustomEditorSupport;
using SecureClientCore.Local.CustomEditorSupport.BusinessLogic;
using SecureClientCore.Local.Marking.MarkingTimeReferences;
using SecureClientCore.Local.Marking;
using SecureClientCore.Marking.ExamResultFeedbackItems;
using SecureClientCore.Local.Storage;
using SecureClientCore.Local.Objects;
using SecureClientCore.Local.Objects.Serializable;
using SecureClientCore.Local.Objects.Serializable.Extensions;
using SecureClientCore.Local.Enums;
using SecureClientCore.Marking.MarkingReferences;
using SecureClientCore.Local.Marking.GetMarkingReference;
using SecureClientCore.Local.Models.ExamAudio;
using SecureClientCore.Local.Objects.MarkingReferences;
using SecureClientCore.Local.Marking.Reference;
using SecureClientCore.Local.Helpers.ExamAudio;
using SecureClientCore.Local.AntiCheat;
using System.IO.Packaging;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
		/// <summary>
		/// Returns nothing, so callers learn of failure only through ReportErrorOnDownloadProgress.
		/// Each missing required node (TOKEN, EXAM_INSTANCE_ID, CANDIDATE, INVIGILATORS,
		/// CLIENT_EXAM_SETUP_OPTIONS) throws a CCoreException that the handlers at the end catch.
		/// examInstanceIdInt is used only for the attachment request; every other server call uses
		/// m_ExamInstanceId, which is parsed from the XML.
		/// </summary>
		public void SetUpExam(string username, string validateKeyCodeXml, string keycode, int examInstanceIdInt, string returnFromCandidateDetailsConfirm)
		{
			try
			{
				// Stays 0 unless the existing-exam branch reads the state from the database; later
				// it decides whether UpdateExamState runs.
				int examState = 0;

				m_keycode = keycode;

				m_keycodeRoot = m_helperMethods.GetLocalStoragePath() + m_keycode;
				m_ItemsRoot = m_keycodeRoot + MediaTypeStaticLocations.STRING_STRG_LOC + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;
				// The item directory is cleaned before the validation XML is parsed, so this runs
				// even when setup fails further on.
				m_storage.CleanItemDirectory(m_ItemsRoot);

				XmlDocument updateXmlResult = new XmlDocument();
				// Malformed XML throws XmlException here, which the dedicated handler reports as
				// CONNECTION_ERROR.
				updateXmlResult.LoadXml(validateKeyCodeXml);

				XmlNode tokenNode = updateXmlResult.SelectSingleNode("RESULTS/TOKEN");
				if (tokenNode == null)
				{
					m_logger.LogCriticalError("Download exam failed to retrieve Token", "SetUpExam", "CLocalExam", 876);
					throw new CCoreException(EErrorCodes.CONNECTION_FAILED_TO_FIND_TOKEN_NODE);
				}

				m_token = tokenNode.InnerText;
				// The token is kept both on this instance and in _candidateTokenStorage.
				_candidateTokenStorage.Token = tokenNode.InnerText;

				XmlNode examInstanceNode = updateXmlResult.SelectSingleNode("RESULTS/EXAM_INSTANCE_ID");
				if (examInstanceNode == null)
				{
					m_logger.LogCriticalError("Download exam failed to retrieve exam Id", "SetUpExam", "CLocalExam", 148);
					throw new CCoreException(EErrorCodes.CONNECTION_FAILED_TO_FIND_EXAM_INSTANCE_ID_NODE);
				}
				// TryParse leaves 0 on failure, so text such as "abc" and a literal "0" both end
				// in the same missing-id error.
				int.TryParse(examInstanceNode.InnerText, out m_ExamInstanceId);
				if (m_ExamInstanceId == 0)
				{
					m_logger.LogCriticalError("Download exam failed to parse the Exam id", "SetUpExam", "CLocalExam", 961);
					throw new CCoreException(EErrorCodes.CONNECTION_FAILED_TO_FIND_EXAM_INSTANCE_ID_NODE);
				}

				string candidateList = "";
				XmlNode candidateNode = updateXmlResult.SelectSingleNode("RESULTS/CANDIDATE");
				if (candidateNode == null)
				{
					m_logger.LogCriticalError("Download exam failed to retrieve Candidate", "SetUpExam", "CLocalExam", 962);
					throw new CCoreException(EErrorCodes.CONNECTION_FAILED_TO_FIND_CANDIDATE_NODE);
				}

				// OuterXml keeps the CANDIDATE element itself, not just its content, and that is
				// what InsertExam stores.
				candidateList = candidateNode.OuterXml;

				XmlNode SecureAssessStyeProfileIdNode = updateXmlResult.SelectSingleNode("RESULTS/SECUREASSESS_STYLE_PROFILE_ID");
				// These style-profile nodes are optional and default to 0 when absent. When a node
				// is present but not numeric, Convert.ToInt32 throws, and the general handler
				// catches it.
				this.SecureAssessStyeProfileId = SecureAssessStyeProfileIdNode == null ? 0 : Convert.ToInt32(SecureAssessStyeProfileIdNode.InnerText);

				XmlNode itemBankStyleProfileIdNode = updateXmlResult.SelectSingleNode("RESULTS/ITEMBANK_STYLE_PROFILE_ID");
				this.ItemBankStyleProfileId = itemBankStyleProfileIdNode == null ? 0 : Convert.ToInt32(itemBankStyleProfileIdNode.InnerText);

				XmlNode itemBankStyeProfileVersionNode = updateXmlResult.SelectSingleNode("RESULTS/ITEMBANK_STYLE_PROFILE_VERSION");
				this.ItemBankStyeProfileVersion = itemBankStyeProfileVersionNode == null ? 0 : Convert.ToInt32(itemBankStyeProfileVersionNode.InnerText);


				string invigilatorList = "";
				XmlNode invigilatorNode = updateXmlResult.SelectSingleNode("RESULTS/INVIGILATORS");
				if (invigilatorNode == null)
				{
					m_logger.LogCriticalError("Download exam failed to retrieve Invigilator", "SetUpExam", "CLocalExam", 963);
					throw new CCoreException(EErrorCodes.CONNECTION_FAILED_TO_FIND_INVIGILATOR_NODE);
				}

				invigilatorList = invigilatorNode.OuterXml;

				// Cache mode is always 0 on this path; the keycode-only overload reads it back
				// from the EXAM_CACHE_MODE column.
				m_examCacheMode = 0;

				string examSetupOptions = "";
				XmlNode examSetupOptionsNode = updateXmlResult.SelectSingleNode("RESULTS/CLIENT_EXAM_SETUP_OPTIONS");
				if (examSetupOptionsNode == null)
				{
					m_logger.LogCriticalError("Download exam failed to retrieve ExamSetupOptions", "SetUpExam", "CLocalExam", 665);
					throw new CCoreException(EErrorCodes.CONNECTION_FAILED_TO_FIND_CLIENT_EXAM_SETUP_OPTIONS);
				}
				examSetupOptions = examSetupOptionsNode.OuterXml;

				// Defaults to "0" when the node is absent, whereas the keycode-only overload falls
				// back to "EnGB".
				ExamLanguage = GetNodeValue(updateXmlResult, "RESULTS/EXAM_INTERFACE_LANGUAGE", "0");

				// -1 means no local row was found; it also stays -1 when IS_PROCESSED cannot be
				// parsed.
				int lastStateBeforeDisconnect = -1;

				bool examExists = false;
				bool examAlreadyDownloaded = false;
				bool filesAlreadyDownloaded = false;

				// Only the first row is read. bool.TryParse accepts only "True"/"False" in any
				// case, so any other text leaves a flag false.
				DataTable examExistsTable = m_data.CheckExamExists(m_keycode);

				if (examExistsTable.Rows.Count > 0)
				{
					int.TryParse(examExistsTable.Rows[0]["IS_PROCESSED"].ToString(), out lastStateBeforeDisconnect);
					bool.TryParse(examExistsTable.Rows[0]["EXAM_DOWNLOAD_COMPLETE"].ToString(), out examExists);
					bool.TryParse(examExistsTable.Rows[0]["EXAM_STRUCTURE_DOWNLOAD_COMPLETE"].ToString(), out examAlreadyDownloaded);
					bool.TryParse(examExistsTable.Rows[0]["FILE_ATTACHMENTS_COMPLETE"].ToString(), out filesAlreadyDownloaded);
				}

				// The salted hash of the instance id is sent with the plain id when requesting the
				// exam script.
				string sEncryptedExamInstanceId = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString(), CLocalExamBase.m_salt);

				// New-exam branch. Example: no row gives examExists false and
				// lastStateBeforeDisconnect -1, so the exam is inserted and downloaded. A row with
				// EXAM_DOWNLOAD_COMPLETE false but a numeric IS_PROCESSED goes to the else branch
				// instead, which does work only for marked or deleted exams.
				if (!examExists && lastStateBeforeDisconnect == -1)
				{
					// The row is inserted before the connection check, so it exists even when the
					// following throw happens.
					m_data.InsertExam(m_keycode, candidateList, m_examCacheMode, invigilatorList, examSetupOptions);

					if (!CConnection.GetInstance().IsConnected)
						throw new CCoreException(EErrorCodes.SSC_CONNECTION_FAILED);

					string getExamScript = m_assessmentServiceResolver.GetByKeycode(keycode).GetExamScriptForSecureClient(Token, m_ExamInstanceId, sEncryptedExamInstanceId);

					// Only a response starting with this exact declaration and RESULTS tag is
					// stored. Anything else is logged as an invalid response and setup carries on
					// without storing a structure.
					if (getExamScript.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><RESULTS>"))
					{
						StoreStructureXml(getExamScript, false);
						SetupServerMessageLogsEvent(getExamScript, EExamLogEventTypeArgs.GETEXAMSCRIPT);
					}
					else
					{
						SetupServerMessageLogsEvent(getExamScript, EExamLogEventTypeArgs.INVALID_SERVER_RESPONSE_GETEXAMSCRIPTFORSC);
					}

					// Timing data is processed whether or not the script response was accepted.
					TimeExtensionManager.ProcessExamTimingData(keycode, null, true);
				}
				else
				{
					examState = m_data.GetExamState(m_keycode);

					// This is the last state when app disconnect in this case is checking if user was online and has the newest copy of the exam
					if ((examState == (int)EExamState.EXAM_MARKED) || (examState == (int)EExamState.DELETE)) 
					{
						// The refresh runs only while connected; offline, the local structure is
						// left as it is.
						if (CConnection.GetInstance().IsConnected)
						{
							string currentExamStructureFromServerXml = 
								m_assessmentServiceResolver.GetByKeycode(keycode).GetExamScriptForSecureClient(Token, m_ExamInstanceId, sEncryptedExamInstanceId);

							if (currentExamStructureFromServerXml.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><RESULTS>"))
							{
								// we need to re-download exam items and restructure the data accordingly
								DownloadExamItemsAndCandidateDocuments(username, false, false);

								// Get existing exam structure from local DB
								var localExamStructureFromDB = DataBaseQueries.GetInstance().GetDecryptedStructureXml(m_keycode);

								// Decrypt the exam content received from the server
								XmlDocument xmlServerExamStructure = new XmlDocument();
								// The server response carries the encrypted payload as the text of
								// RESULTS, so InnerText yields the cipher text that is decrypted
								// next.
								xmlServerExamStructure.LoadXml(currentExamStructureFromServerXml);
								string decryptedExamStructureFromServerXml = m_Encryptor.Decrypt(xmlServerExamStructure.InnerText, m_EncryptionPasswordForLocalData, true);

								// Parse the server content to assign new scheduled duration value
								var updatedScheduledDurationForExam = getUpdatedScheduledDurationForExam(decryptedExamStructureFromServerXml);
								// Null means the server payload had no parseable
								// SCHEDULE_DURATION_IN_MINUTES, and the local duration is kept.
								if (updatedScheduledDurationForExam != null)
								{
									// The result is reserialized by XDocument.ToString, which
									// omits the XML declaration; LoadXml below accepts it either
									// way.
									localExamStructureFromDB = updateScheduledDurationToNewValue(localExamStructureFromDB, updatedScheduledDurationForExam);
								}

								// Populate the same into XML to replace EXAM_INSTANCE node
								XmlDocument xmlLocalExamStructureFromDB = new XmlDocument();
								// The local structure is loaded into its own XmlDocument so that
								// EXAM_INSTANCE can be swapped in place.
								xmlLocalExamStructureFromDB.LoadXml(localExamStructureFromDB);

								// EXAM_INSTANCE node to be removed from local DB exam content
								// Below code finds the index of EXAM_INSTANCE node within its parent cantaing multiple children
								XmlNode examInstanceNodeToBeReplaced = xmlLocalExamStructureFromDB.SelectSingleNode(@"//" + "EXAM_INSTANCE");
								// Example: parent children [A, EXAM_INSTANCE, B] give index 1;
								// after removal [A, B]; InsertBefore Item(1)=B restores [A,
								// EXAM_INSTANCE, B]. If EXAM_INSTANCE is missing, SelectSingleNode
								// returns null and ParentNode throws, which the general handler
								// reports.
								int replaceContentIndex = 0;
								for (int index = 0; index < examInstanceNodeToBeReplaced.ParentNode.ChildNodes.Count; index++)
								{
									if (examInstanceNodeToBeReplaced.ParentNode.ChildNodes[index] == examInstanceNodeToBeReplaced)
									{
										replaceContentIndex = index;
										break;
									}
								}

								// Remove EXAM_INSTANCE node Content After Finding its index
								examInstanceNodeToBeReplaced.ParentNode.RemoveChild(examInstanceNodeToBeReplaced);

								// Create EXAM_INSTANCE node to be replaced with decrypted text taken from latest exam content from server
								xmlServerExamStructure.LoadXml(decryptedExamStructureFromServerXml);
								XmlNode examInstanceNodeFromLatestServerContent = xmlServerExamStructure.SelectSingleNode(@"//" + "EXAM_INSTANCE");
								// A node from another XmlDocument must be imported before
								// insertion; the deep copy brings its whole subtree.
								XmlNode importedExamInstanceNode = xmlLocalExamStructureFromDB.ImportNode(examInstanceNodeFromLatestServerContent, true);
								
								XmlNode resultNode = xmlLocalExamStructureFromDB.SelectSingleNode("RESULTS");

								// Insert EXAM_INSTANCE node at its original position corresponding with the one that was removed earlier
								resultNode.InsertBefore(importedExamInstanceNode, resultNode.ChildNodes.Item(replaceContentIndex));

								// Start building new string for updated exam contents
								string fullXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><RESULTS>";
								// The rebuilt string has the same envelope as a server response,
								// with the declaration and RESULTS wrapping the encrypted local
								// RESULTS. StoreStructureXml therefore gets the same shape as on
								// first download, but with true instead of false.
								fullXml += m_Encryptor.Encrypt(xmlLocalExamStructureFromDB.SelectSingleNode(@"//" + "RESULTS").OuterXml, m_EncryptionPasswordForLocalData, true);
								fullXml += "</RESULTS>";

								// Update DB with new values
								StoreStructureXml(fullXml, true);
								SetupServerMessageLogsEvent(currentExamStructureFromServerXml, EExamLogEventTypeArgs.GETEXAMSCRIPT);
							}
							else
							{
								SetupServerMessageLogsEvent(currentExamStructureFromServerXml, EExamLogEventTypeArgs.INVALID_SERVER_RESPONSE_GETEXAMSCRIPTFORSC);
							}
						}
					}
				}

				// Exceptions from the attachment request are logged and swallowed. A null or empty
				// result skips storing without an error, and a non-empty result with the wrong
				// prefix throws.
				if (!filesAlreadyDownloaded)
				{
					//The below code is used to download the attachment for the exam. 
					string allAttachmentResult = null;
					try
					{
						allAttachmentResult = this.m_assessmentServiceResolver.GetByKeycode(keycode).GetFileAttachItemsData(Token, examInstanceIdInt);
					}
					catch (Exception exp)
					{
						m_logger.LogError(exp.ToString(), "SetUpExam", "CLocalExam", 964);
					}

					if (!string.IsNullOrEmpty(allAttachmentResult))
					{
						if (!allAttachmentResult.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><RESULTS>"))
						{
							m_logger.LogCriticalError("Get File Attachments Data failed, no result to parse:" + allAttachmentResult, "SetUpExam", "CLocalExam", 965);
							throw new CCoreException("Get File Attachments Data failed, no result to parse:" + allAttachmentResult, EErrorCodes.CONNECTION_FAILED_TO_ASSOCIATED_KEYCODE);
						}
						m_data.SetFilesListXml(keycode, allAttachmentResult);
					}
				}

				// DownloadExam runs only when the structure is not yet flagged complete; its last
				// argument is true only on the desktop platform.
				if (!examAlreadyDownloaded)
				{
					this.IsAdvDownload = false;
					DownloadExam(username, true, getCurrentDeliveryPlatform() == EDeliveryPlatform.DESKTOP);

				}

				if (returnFromCandidateDetailsConfirm.Contains("<CANDIDATE_DETAILS_CONFIRMED>1</CANDIDATE_DETAILS_CONFIRMED>"))
				{
					// The state is updated only when the confirmation flag is present and the exam
					// is in none of these five states; for a newly inserted exam, examState is
					// still 0.
					if ((examState != (int)EExamState.EXAM_SUBMITTED_TO_SERVER) &&
						(examState != (int)EExamState.EXAM_SUBMITTED_DOWNLOADED_RESULTS_FORTICKERTAPE_OFFLINE) &&
						(examState != (int)EExamState.EXAM_MARKED) &&
						(examState != (int)EExamState.DELETE) &&
						(examState != (int)EExamState.EXAM_SUBMITTED_MARKERS_COMPLETE)
						)
					{
						UpdateExamState(returnFromCandidateDetailsConfirm);
					}
				}
				// Progress 0,0 and setupCompleted are reached only when nothing above threw.
				ReportDownloadProgress(0, 0);
				this.setupCompleted();
			}
			catch (CCoreException cCoreException)
			{
				// Handler order matters: a CCoreException keeps its own error code, while
				// XmlException and any other exception are reported as CONNECTION_ERROR.
				m_logger.LogCriticalError(cCoreException.Message, "SetUpExam", "CLocalExam", 698);
				ReportErrorOnDownloadProgress(cCoreException.Message, cCoreException.ErrorCode);
			}
			catch (XmlException xmlException)
			{
				m_logger.LogCriticalError(xmlException.Message, "SetUpExam", "CLocalExam", 967);
				ReportErrorOnDownloadProgress(xmlException.Message, (int)EErrorCodes.CONNECTION_ERROR);
			}
			catch (Exception ex)
			{
				m_logger.LogCriticalError(ex.Message, "SetUpExam", "CLocalExam", 883);
				ReportErrorOnDownloadProgress(ex.Message, (int)EErrorCodes.CONNECTION_ERROR);
			}
		}

		/// <summary>
		/// Finds the first SCHEDULE_DURATION_IN_MINUTES in namespace "Surpass.BusinessLogic" under
		/// unqualified DOCUMENT_ELEMENTS and DOCUMENTPARAMETER. ReplaceAll drops its children and
		/// attributes and sets its text, so 90.5 becomes "90.5". The string comes back indented and
		/// without a declaration; a missing element or a null value leaves the content unchanged.
		/// </summary>
		private string updateScheduledDurationToNewValue(string completeXml, double? newValueToAssign)
		{
			var xDoc = XDocument.Parse(completeXml);

			// Fetching correct node into xmlelement from string xml data on basis of qualified name of node `ns0:SCHEDULE_DURATION_IN_MINUTES`
			var xElementToBeUpdated = xDoc.Descendants("DOCUMENTPARAMETER").Descendants("DOCUMENT_ELEMENTS").Descendants(XName.Get("SCHEDULE_DURATION_IN_MINUTES", "Surpass.BusinessLogic")).FirstOrDefault();

			// Update value of xmlelement corresponding to `ns0:SCHEDULE_DURATION_IN_MINUTES` with newValueToAssign if it not null
			if (xElementToBeUpdated != null && newValueToAssign != null)
			{
				xElementToBeUpdated.ReplaceAll(newValueToAssign);
			}

			// return corrected string content of the data
			return xDoc.ToString();
		}

		/// <summary>
		/// This function is for updating the schedule duration for the exam accordingly to ensure time on the client machine is updated as per the schedule duration later if there are any changes made website side for a particular exam while having the same already downloaded locally on the client end.
		/// It will parse XML string and extract the value from the tag SCHEDULE_DURATION_IN_MINUTES
		/// </summary>
		private double? getUpdatedScheduledDurationForExam(string completeXml)
		{
			var xDoc = XDocument.Parse(completeXml);

			// Only the first match is parsed: "60" gives 60.0, while "abc" gives null even if a
			// later match would parse. double.TryParse uses the current culture.
			var scheduleDurationInMinutes = xDoc.Descendants("DOCUMENTPARAMETER").Descendants("DOCUMENT_ELEMENTS").Descendants(XName.Get("SCHEDULE_DURATION_IN_MINUTES", "Surpass.BusinessLogic")).Cast<XElement>()
				.Select(
			 c =>
			 {
				 double value;
				 return double.TryParse(c.Value, out value) ? (double?)value : null;
			 }).FirstOrDefault();

			return scheduleDurationInMinutes;
		}

		/// <summary>
		/// This method will try to parse the value as a c# type double.
		/// If value is improper then it will return 0
		/// </summary>
		private double getDoubleValue(string duration)
		{
			double scheduleTime;
			// Culture-dependent like the parse above, so "1,5" and "1.5" can differ by locale.
			double.TryParse(duration, out scheduleTime);
			return scheduleTime;
		}

		/// <summary>
		/// True when any row's IS_PROCESSED equals one of the two submitted states; a null table or
		/// non-numeric values give false.
		/// </summary>
		public bool IsExamSubmittedOffline(string keycode)
		{
			DataTable dataTable = m_data.ValidateKeyCode(keycode);
			if (dataTable != null)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					var isProcessed = 0;
					if (int.TryParse(row["IS_PROCESSED"].ToString(), out isProcessed))
					{
						if (isProcessed == (int)EExamState.EXAM_SUBMITTED_TO_SERVER ||
							isProcessed == (int)EExamState.EXAM_SUBMITTED_DOWNLOADED_RESULTS_FORTICKERTAPE_OFFLINE)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Some failures come back as an error XML string, but an undownloaded structure,
		/// undownloaded attachments and an invalid exam id throw CCoreException to the caller.
		/// Three error formats are used: BuildFullReturn, getReturnStringForError with a timestamp,
		/// and an inline string without one.
		/// </summary>
		public string SetUpExam(string keycode)
		{
			DataTable dataTable = m_data.ValidateKeyCode(keycode);
			if (dataTable == null || dataTable.Rows.Count == 0)
			{
				bool logSuccess = m_logger.LogCriticalError("No exam data returned using keycode: " + keycode, "ValidateKeyCode", "CLocalExam", 968);
				CCoreException cCoreException = new SecureClientCore.Utility.CCoreException(EErrorCodes.CONNECTION_FAILED_TO_SAVE_KEYCODE);
				return m_helperMethods.BuildFullReturn(cCoreException.Message, cCoreException.ErrorCode);

			}

			string examStructureXmlEncrypted = dataTable.Rows[0]["EXAM_CONDITIONS_CLIENT_XML"].ToString();
			string examCandidateDetails = dataTable.Rows[0]["EXAM_CANDIDATE_DETAILS"].ToString();
			string returnedXmlDoc = dataTable.Rows[0]["RETURNED_XML"].ToString();
			int isProcessed;
			int.TryParse(dataTable.Rows[0]["IS_PROCESSED"].ToString(), out isProcessed);
			bool examAlreadyDownloaded;
			bool.TryParse(dataTable.Rows[0]["EXAM_STRUCTURE_DOWNLOAD_COMPLETE"].ToString(), out examAlreadyDownloaded);
			bool filesAlreadyDownloaded;
			bool.TryParse(dataTable.Rows[0]["FILE_ATTACHMENTS_COMPLETE"].ToString(), out filesAlreadyDownloaded);
			int examCacheMode;
			int.TryParse(dataTable.Rows[0]["EXAM_CACHE_MODE"].ToString(), out examCacheMode);

			// Only -1 counts as missing state here; an unparseable IS_PROCESSED becomes 0 and
			// passes.
			if (string.IsNullOrEmpty(examStructureXmlEncrypted) ||
				string.IsNullOrEmpty(examCandidateDetails) ||
				string.IsNullOrEmpty(returnedXmlDoc) ||
				isProcessed == -1)
			{
				m_logger.LogCriticalError("Failed to retrieve exam data using keycode: " + keycode, "ValidateKeyCode", "CLocalExam", 889);
				CCoreException cCoreException = new SecureClientCore.Utility.CCoreException(EErrorCodes.CONNECTION_FAILED_TO_SAVE_KEYCODE);
				return m_helperMethods.BuildFullReturn(cCoreException.Message, cCoreException.ErrorCode);
			}

			if (!examAlreadyDownloaded)
			{
				throw new CCoreException(EErrorCodes.EXAM_STRUCTURE_NOT_DOWNLOADED);
			}

			if (!filesAlreadyDownloaded)
			{
				throw new CCoreException(EErrorCodes.EXAM_FILE_ATTACHMENTS_NOT_DOWNLOADED);
			}

			if (isProcessed == (int)EExamState.EXAM_SUBMITTED_TO_SERVER ||
				isProcessed == (int)EExamState.EXAM_SUBMITTED_DOWNLOADED_RESULTS_FORTICKERTAPE_OFFLINE)
			{
				CCoreException submittedException = new SecureClientCore.Utility.CCoreException(EErrorCodes.EXAM_ALREADY_SUBMITTED);
				return getReturnStringForError(submittedException);
			}

			m_StructureXml = new XmlDocument();
			m_StructureXml.LoadXml(m_Encryptor.Decrypt(examStructureXmlEncrypted, m_EncryptionPasswordForLocalData, true));

			// A missing node throws NullReferenceException to the caller. A platform mismatch is
			// rejected only when the sample type is exactly "Demo Content".
			string sampleExamTag = m_StructureXml.SelectSingleNode("CLIENT_SECUREASSESS_SOFTWARE_REQUIREMENTS/EXAM_INSTANCE/EXAM_SESSION/EXAM_SAMPLE_RULES/EXAM_SAMPLE_TYPE").InnerText;
			bool isExamSamplePurposeForDemo = sampleExamTag == "Demo Content";

			if (!IsDeliveryPlatformMatch(keycode) && isExamSamplePurposeForDemo)
			{
				CCoreException platformException = new SecureClientCore.Utility.CCoreException(EErrorCodes.DELIVERY_PLATFORM_MISMATCH);
				return getReturnStringForError(platformException);
			}

			// TryParse leaves 0 on failure, which throws INVALID_EXAM_INSTANCE_ID.
			int.TryParse(m_StructureXml.SelectSingleNode("CLIENT_SECUREASSESS_SOFTWARE_REQUIREMENTS/EXAM_INSTANCE/EXAM_INSTANCE_ID").InnerText, out m_ExamInstanceId);
			if (m_ExamInstanceId == 0)
			{
				throw new CCoreException(EErrorCodes.INVALID_EXAM_INSTANCE_ID);
			}

			//Check the delivery window	
			if (!this.validateExamDateWindow(this.m_StructureXml))
			{
				CCoreException ex = new SecureClientCore.Utility.CCoreException(EErrorCodes.OUT_OF_DELIVERY_WINDOW_EXAM_DATE);
				return @"<?xml version=""1.0"" encoding=""utf-8""?><RESPONSE><SUCCESS>0</SUCCESS><ERROR_CODE>" + ex.ErrorCode.ToString() + @"</ERROR_CODE><ERROR_MESSAGE>" + ex.Message + @"</ERROR_MESSAGE></RESPONSE>";
			}

			// This is the MARKED_EXAM node, and its InnerText is copied into CANDIDATE below. If
			// it is absent, that copy throws inside the try, the error is logged as corruption,
			// and the raw stored XML is returned.
			XmlNode examInstance = m_StructureXml.SelectSingleNode("CLIENT_SECUREASSESS_SOFTWARE_REQUIREMENTS/EXAM_INSTANCE/MARKED_EXAM");

			m_keycode = keycode;
			m_keycodeRoot = m_helperMethods.GetLocalStoragePath() + m_keycode;
			m_ItemsRoot = m_keycodeRoot + MediaTypeStaticLocations.STRING_STRG_LOC + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;

			m_examCacheMode = examCacheMode;

			// Runs before the item directory is cleaned and throws if ALLOW_CLOSE_WITHOUT_SUBMIT
			// is missing from the structure.
			setAllowCloseWithoutSubmitFlag(m_StructureXml.InnerXml);

			m_storage.CleanItemDirectory(m_ItemsRoot);

			// APPLICATION_STARTED is logged unless the command line sets IsHtmlResilence.
			if (!m_commandLineArgs.IsHtmlResilence)
			{
				SetupServerMessageLogsEvent("", EExamLogEventTypeArgs.APPLICATION_STARTED);
			}

			// Response layout: m_returnStringStart, the candidate details, the patched returned
			// XML, then m_returnStringEnd.
			StringBuilder sb = new StringBuilder();
			sb.Append(m_returnStringStart);
			sb.Append(examCandidateDetails);

			XmlDocument xmlDocOfReturnedXml = new XmlDocument();
			try
			{
				xmlDocOfReturnedXml.LoadXml(returnedXmlDoc);
				// IS_PROCESSED is overwritten or added from the database column, so the response
				// carries that state rather than the value stored in RETURNED_XML.
				XmlElement returnedIsProcessedElem = (XmlElement)xmlDocOfReturnedXml.SelectSingleNode("RESULTS/IS_PROCESSED");
				if (returnedIsProcessedElem != null)
				{
					returnedIsProcessedElem.InnerText = isProcessed.ToString();
				}
				else
				{
					XmlNode returnedIsProcessedNode = xmlDocOfReturnedXml.CreateElement("IS_PROCESSED");
					returnedIsProcessedNode.InnerText = isProcessed.ToString();
					xmlDocOfReturnedXml.DocumentElement.AppendChild(returnedIsProcessedNode);
				}

				XmlElement returnedCandidateDetailsElem = (XmlElement)xmlDocOfReturnedXml.SelectSingleNode("RESULTS/CANDIDATE");
				if (returnedCandidateDetailsElem != null)
				{
					returnedCandidateDetailsElem.InnerText = examInstance.InnerText;
				}
				else
				{
					XmlNode returnedCandidateDetailsNode = xmlDocOfReturnedXml.CreateElement("CANDIDATE");
					returnedCandidateDetailsNode.InnerText = examInstance.InnerText;
					xmlDocOfReturnedXml.DocumentElement.AppendChild(returnedCandidateDetailsNode);
				}

				// Assigned only after every edit succeeds; if anything earlier throws, the
				// unmodified database string is still appended below.
				returnedXmlDoc = xmlDocOfReturnedXml.OuterXml;
				XmlNode LOG_CLIENT_APP_EVENTS_string = xmlDocOfReturnedXml.SelectSingleNode(@"//" + "CLIENT_EXAM_SETUP_OPTIONS" + "/" + "LOG_CLIENT_APP_EVENTS");
				if (LOG_CLIENT_APP_EVENTS_string != null)
				{
					// Any nonzero value enables logging; non-numeric text throws into the same
					// handler.
					EnableLogging = System.Convert.ToInt32(LOG_CLIENT_APP_EVENTS_string.InnerText) != 0;
				}

				ExamLanguage = GetNodeValue(xmlDocOfReturnedXml, "RESULTS/EXAM_INTERFACE_LANGUAGE", "EnGB");
			}
			catch (Exception ex)
			{
				m_logger.LogCriticalError("The downloaded exam xml file is corrupted: " + ex.StackTrace, "ValidateKeyCode", "CLocalExam", 972);
			}

			sb.Append(returnedXmlDoc);
			sb.Append(m_returnStringEnd);

			// Called on the success path of both overloads.
			this.setupCompleted();

			return sb.ToString();

		}



		private void setAllowCloseWithoutSubmitFlag(string resultsXml)
		{
			XmlDocument xmlDocOfReturnedXml = new XmlDocument();
			xmlDocOfReturnedXml.LoadXml(resultsXml);
			// Searches the whole document; a missing node throws NullReferenceException, and only
			// the exact text "1" allows closing.
			m_allowCloseWithoutSubmit = xmlDocOfReturnedXml.SelectSingleNode(@"//" + "ALLOW_CLOSE_WITHOUT_SUBMIT").InnerText == "1";
		}

		public string ExamDeliveryStyleName
		{
			get
			{
				// Before the keycode-only overload loads m_StructureXml, and whenever the node is
				// missing, the style is "OneScreen".
				if (m_StructureXml == null)
					return "OneScreen";

				XmlNode deliveryMethod = m_StructureXml.SelectSingleNode(@"CLIENT_SECUREASSESS_SOFTWARE_REQUIREMENTS/EXAM_INSTANCE/EXAM_SESSION/DELIVERY_METHOD");
				if (deliveryMethod == null)
					return "OneScreen";

				return deliveryMethod.InnerText;
			}
		}

		private string getReturnStringForError(CCoreException cCoreException)
		{
			StringBuilder returnString = new StringBuilder(@"<?xml version=""1.0"" encoding=""utf-8""?><RESPONSE><SUCCESS>0</SUCCESS><ERROR_CODE>");
			returnString.Append(cCoreException.ErrorCode);
			returnString.Append(@"</ERROR_CODE><ERROR_MESSAGE_TIMESTAMP>");
			// Local time with six fractional-second digits.
			returnString.Append(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
			returnString.Append(@"</ERROR_MESSAGE_TIMESTAMP><ERROR_MESSAGE>");
			returnString.Append(cCoreException.Message);
			returnString.Append(@"</ERROR_MESSAGE></RESPONSE>");
			return returnString.ToString();
		}

		public virtual string GetResultForExam(bool ignoreHumanMarked)
		{
			// Marks the HTML exam before reading the structure, and uses m_keycode, so SetUpExam
			// must have run first. The response always carries code 0.
			MarkHtmlExam(m_keycode);

			XDocument examStructure = XDocument.Parse(m_data.GetDecryptedStructureXml(m_keycode));
			IExamResult result = this.getMarkedExamResult(examStructure, ignoreHumanMarked);

			return m_helperMethods.BuildFullReturn(result.ResultData.ToString(), 0);
		}

		public string GetExamSummaryFeedbackResultForHTMLExamInstance(bool ignoreHumanMarked)
		{
			string examFeedback = "";

			// The feedback string is empty, so the response holds only the BuildFullReturn wrapper
			// with code 0.
			return m_helperMethods.BuildFullReturn(examFeedback, 0);

		}

		public string SubmitExam()
		{
			int examState = (int)EExamState.EXAM_SUBMITTED_TO_SERVER; // set to submitted for background thread.
			// After this, IsExamSubmittedOffline returns true and the keycode-only SetUpExam
			// returns EXAM_ALREADY_SUBMITTED for this keycode.
			m_data.SetExamState(m_keycode, examState);

			m_data.SetCompletionDate(m_keycode, DateTime.Now);

			SetupServerMessageLogsEvent("", EExamLogEventTypeArgs.APPLICATION_SUBMITTED_EXAM);

			// ENTIRE_SUBMISSION_COMPLETE is 0 here, and the third argument true is also passed to
			// BuildFullReturn.
			return m_helperMethods.BuildFullReturn(@"<ENTIRE_SUBMISSION_COMPLETE>0</ENTIRE_SUBMISSION_COMPLETE>" + "<EXAM_STATE>" + examState + "</EXAM_STATE>", 0, true);
		}

		public string GetFakeSubmitExamReturn(bool isOffline = false)
		{
			// Builds a response with the EXAM_SUBMITTED_DOWNLOADED_RESULTS state without touching
			// the database, passing isOffline through to BuildFullReturn.
			return m_helperMethods.BuildFullReturn(@"<EXAM_STATE>" + (int)EExamState.EXAM_SUBMITTED_DOWNLOADED_RESULTS + "</EXAM_STATE>", 0, isOffline);
		}
	}
}
