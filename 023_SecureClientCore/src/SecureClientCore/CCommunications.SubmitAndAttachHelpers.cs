using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Autofac;
using MimeTypes;
using Easy.MessageHub;
using Surpass.Common.Encryption;
using Surpass.Common.Utility.Xml;
using Surpass.Common.Errors;
using SecureClient.Common;
using SecureClientCore.Analytics;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Sync;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Utility;
using System.Globalization;
using Aliasing;
using System.Windows.Forms.VisualStyles;
using IxviVex;

namespace SecureClientCore
{
	/// <summary>
	/// Communications class for all communications with the component
	/// </summary>
	public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
	{
		#region component functions

		/// <summary>
		/// Adds the secure attributes in the bodyTag element of the content of the Assessment Introduction. The bodyTag element is given in the parameter.
		/// </summary>
		/// <param name="p_bodyTag">Assessment Introduction</param>
		private void AddBodySecureAttributes(ref string p_bodyTag)
		{
			//Parse the Assessment Instructions
			XDocument xDocument = XDocument.Parse(p_bodyTag);

			//Gets the body element
			XElement instructionsBody = xDocument.Root;

			//Gets the secure__exit attribute
			XAttribute checkSecureClient = instructionsBody.Attribute(Constants.C_ATTRIBUTE_EXIT);
			string attributeValue = checkSecureClient.Value;

			if (attributeValue != Constants.C_SECURE_EXIT_VALUE)
			{
				return;
			}

			//Gets the element that tells if the exam is taken on the candidate's own device
			XElement byodElement = instructionsBody.Element(Constants.C_BYOD_PARENT_TAG)?.Element(Constants.C_BYOD_SETTINGS_TAG)?.Element(Constants.C_BYOD_TAG);

			if (byodElement != null)
			{
				var isByodExam = byodElement.Value == Constants.C_BYOD_ENABLED_VALUE;
				var isByodEnabled = m_commandLineArgs.ByodEnabled;

				if (isByodExam && !isByodEnabled)
				{
					attributeValue = GetErrorCode(EErrorCodes.ByodNotEnabledOnClient);
				}
				else if (!isByodExam && isByodEnabled)
				{
					attributeValue = GetErrorCode(EErrorCodes.ByodEnabledForNonByodExam);
				}
			}

			checkSecureClient.Value = attributeValue;

			p_bodyTag = xDocument.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>
		/// Get the error code equivalent
		/// </summary>
		/// <param name="p_errorCode"></param>
		/// <returns></returns>
		private string GetErrorCode(EErrorCodes p_errorCode)
		{
#pragma warning disable RECS0026 // Possible unassigned object created by 'new'
#pragma warning disable RECS0061 // Warns about default comparison of some type parameters when not using EqualityComparer<T>.Default
			bool isLogged = Logger.GetInstance().LogError("HTML RESILIENCE Submit exam error:" + p_errorCode.ToString(), "CCommunications", "GetErrorCode");
#pragma warning restore RECS0061 // Warns about default comparison of some type parameters when not using EqualityComparer<T>.Default
#pragma warning restore RECS0026 // Possible unassigned object created by 'new'
			return ((int)p_errorCode).ToString();
		}

		/// <summary>
		/// Google analytics will create a request to send the data
		/// </summary>
		private void CreateRequestForAnalytics()
		{
			var googleAnalyticsEnabled = ConstantsFactory.GetConstants().GOOGLE_ANALYTICS_ENABLED;

			if (googleAnalyticsEnabled && m_connection.IsConnected)
			{
				try
				{
					AnalyticsRequest.SendRequest();
				}
				catch (Exception e)
				{
					Logger.GetInstance().LogError(e.Message, "CCommunications", "CreateRequestForAnalytics");
				}
			}
		}

		/// <summary>
		/// Check the information of the client if there are synching logs needed
		/// </summary>
		private void UploadCandidateResponsesAndSyncLogsToCentral()
		{
			try
			{
				var startDateTime = DateTime.Now;

				//Lock the syncing of the user navigation and item responses to centralized server thread wwith the help of object and thread
				lock (m_flexThreadLockerForUploadResults)
				{
					//Syncs the user navigation and item responses to the centralized server
					m_serverCommunications.UploadExamStatusUserNavigationAndItemResponsesToServerThread();

					//Checks the the local exam should be enable for Logging of the exam
					if (m_localExam.EnableLogging)
					{
						//Syncs the logs to the centralized repository
						m_localExam.SyncSecureClientLogsToCentral();
					}
				}

				var endDateTime = DateTime.Now;

				var durationTime = endDateTime.Subtract(startDateTime);

				Logger.GetInstance().LogDebugEvent(Constants.C_DELAY_TIMING
				                                   + durationTime.Milliseconds
				                                   + Constants.C_FOR_CONNECTION
				                                   + m_connection.IsConnected,
					Constants.C_COMMUNICATION_COMP,
					Constants.C_USERNAVANDITEM);
			}
			catch (XmlException e)
			{
				Logger.GetInstance().LogCriticalError(e.Message,
					Constants.C_COMMUNICATION_COMP,
					Constants.C_USERNAVANDITEM);
			}
			catch (CCoreException e)
			{
				Logger.GetInstance().LogDebugEvent(Constants.C_UPLOAD_DELAY_TIMING
				                                   + e.ErrorCode
				                                   + Constants.C_MESSAGE_SEPARATOR
				                                   + e.Message,
					Constants.C_COMMUNICATION_COMP,
					Constants.C_USERNAVANDITEM);
			}
		}

		/// <summary>
		/// This function submits the exam
		/// </summary>
		/// <param name="p_candidateToken"></param>
		/// <param name="p_candidateTokenHash"></param>
		/// <param name="p_examInstanceId"></param>
		private void IssueSubmitExam(string p_candidateToken, string p_candidateTokenHash, int p_examInstanceId)
		{
			try
			{
				var returnVal = string.Empty;

				if (p_candidateToken == string.Empty)
				{
					p_candidateToken = m_localExam.CandidateToken;
					p_examInstanceId = m_localExam.ExamInstanceId;
					p_candidateTokenHash = m_localExam.GetHash(p_examInstanceId.ToString(CultureInfo.InvariantCulture));
				}

				returnVal = m_serverCommunications.SetExamInstanceStatusOnServer();

				if (m_serverCommunications.ExamServerState == Constants.C_EXAM_INSTANCE_STATUS_VOIDED || m_serverCommunications.ExamServerState == Constants.C_EXAM_INSTANCE_STATUS_ABANDONED)
				{
					throw new CCoreException(EErrorCodes.ErrorSubmittingExamCandidateViolation);
				}

				var candidateTokenHashDB = m_localExam.GetHash(p_examInstanceId.ToString() + Constants.C_EXAM_INSTANCE_STATUS_SUBMITTED);

				var taskCompletedSuccessfully = false;

				if (m_serverCommunications.ExamServerState == Constants.C_EXAM_INSTANCE_STATUS_SUBMITTED)
				{
					taskCompletedSuccessfully = true;
				}
				//Tries submitting exam through Client -> Server (default behavior)
				else if (m_serverCommunications.ExamServerState != Constants.C_EXAM_INSTANCE_STATUS_SUBMISSIONPENDING)
				{
					var submittedExamStatus = m_assessmentServiceWeb.SetExamInstanceStatusForSecureClient(p_candidateToken, p_examInstanceId, Constants.C_EXAM_INSTANCE_STATUS_SUBMITTED, candidateTokenHashDB);

					if (submittedExamStatus.StartsWith(Constants.C_KEYWORD_RETURNRESULT_SUCCESS))
					{
						taskCompletedSuccessfully = true;
					}
				}

				if (taskCompletedSuccessfully)
				{
					var isFailover = returnVal.ToLower().Contains(Constants.C_FAILOVER_KEY);

					if (isFailover)
					{
						m_localExam.CandidateToken = string.Empty;
					}

					returnVal = m_serverCommunications.UploadExamUserNavigationAndItemResponsesToServer(); //double sending of response if server failover
					
					if(returnVal.StartsWith(Constants.C_KEYWORD_RETURNRESULT_SUCCESS))
					{
						if (isFailover)
						{
							p_candidateToken = m_localExam.CandidateToken;
						}

						returnVal = m_serverCommunications.SubmitExam(p_candidateToken, p_examInstanceId, p_candidateTokenHash);
						m_documentsService.RemoveAudioChunksByKeycode(m_localExam.Keycode);
					}
				}

				if (returnVal.Contains(Constants.C_KEYWORD_RETURNRESULT_SUCCESS) && taskCompletedSuccessfully)
				{
					m_localExam.SetDeletionDate();
					ExitTest(false);
				}
				else
				{
					m_isOfflineAtSubmission = true;
					ExitTest(true);
				}
			}
#pragma warning disable RECS0022 // A catch clause that catches 'System.Exception' and has an empty body
#pragma warning disable RECS0130 // Warns about catch statements with a variable but without an exception object thrown
			catch (CCoreException e)
			{
				Logger.GetInstance().LogCriticalError(e.Message, Constants.C_COMMON, Constants.C_SUBMITEXAM);

				//Displays the error message for encounteriing a CCoreException
				string returnMsg = m_ReturnDataBackToSUP;

				returnMsg = returnMsg.Replace(Constants.C_KEYWORD_CONTINUE_TO_NEXT, Constants.C_KEYWORD_RESTART_TEST);

				returnMsg = returnMsg.Replace(Constants.C_KEYWORD_ENCRYPTED_RESULT_DATA,
					m_standardEncryption.Encrypt(Constants.C_BUILD_FULL_RETURN1
					                             + Constants.C_KEYWORD_FATAL_ERROR
					                             + Constants.C_BUILD_FULL_RETURN4
					                             + e.ErrorCode
					                             + Constants.C_BUILD_FULL_RETURN2_1
					                             + e.Message
					                             + Constants.C_BUILD_FULL_RETURN1_1));

				OnReturnData(returnMsg);

				if (m_commandLineArgs.IsHtmlResilence)
				{
					m_localExam.NotifySubmitExamCompleted(true);
				}
			}
#pragma warning restore RECS0130 // Warns about catch statements with a variable but without an exception object thrown
			catch (Exception e)
			{
				Logger.GetInstance().LogCriticalError(e.Message, Constants.C_COMMON, Constants.C_SUBMITEXAM);

				string returnMsg = m_ReturnDataBackToSUP;

				returnMsg = returnMsg.Replace(Constants.C_KEYWORD_CONTINUE_TO_NEXT, Constants.C_KEYWORD_RESTART_TEST);

				returnMsg = returnMsg.Replace(Constants.C_KEYWORD_ENCRYPTED_RESULT_DATA,
					m_standardEncryption.Encrypt(Constants.C_BUILD_FULL_RETURN1
					                             + Constants.C_KEYWORD_FATAL_ERROR
					                             + Constants.C_BUILD_FULL_RETURN4_1
					                             + e.Message
					                             + Constants.C_BUILD_FULL_RETURN1_1));

				OnReturnData(returnMsg);

				if (m_commandLineArgs.IsHtmlResilence)
				{
					m_localExam.NotifySubmitExamCompleted(true);
				}
			}
		}

		/// <summary>
		/// This function will be invoked to exit the test. If Offileline, returns after submitting locally
		/// </summary>
		/// <param name="p_isSubmissionOffline"></param>
		private void ExitTest(bool p_isSubmissionOffline = false)
		{
			Logger.GetInstance().LogDebugEvent(Constants.C_EXIT_TEST + p_isSubmissionOffline.ToString(),
				Constants.C_COMMUNICATION_COMP,
				Constants.C_EXIT_TEST_INTERNAL);

			//wait for the page redirect to be done before exiting
			Thread.Sleep(Constants.C_WAIT_FOR_AJAX_DONE_PERIOD);

			var returnMsg = m_ReturnDataBackToSUP;

			returnMsg = returnMsg.Replace(Constants.C_KEYWORD_WAIT_AJAX_DONE, Constants.C_KEYWORD_ONCE_AJAXDONE_EXIT);

			returnMsg = returnMsg.Replace(Constants.C_KEYWORD_ENCRYPTED_RESULT_DATA,
				m_standardEncryption.Encrypt(m_helper.BuildFullReturn(Constants.C_KEYWORD_EXIT_TEST, 0, p_isSubmissionOffline)));

			//At this point, user has issued the exam Submit
			OnReturnData(returnMsg);

			if (m_commandLineArgs.IsHtmlResilence)
			{
				m_localExam.NotifySubmitExamCompleted(p_isSubmissionOffline);
			}
		}

		/// <summary>
		/// This function will be invoked to upload an attachment/file to the server.
		/// </summary>
		private void AttachMediaFile()
		{
			const string ModuleName = "AttachMediaFile";

			var returnVal = string.Empty;

			IEnumerable<string> inputFields = m_savedSupportedFileTypes.ToLower().Split(Constants.C_UPLOAD_ITEM_COMMA);

			inputFields = GetInputValues(inputFields);

			m_openFileDialog = new OpenFileDialog();

			m_openFileDialog.Filter = BuildFileFilter(inputFields);

			var dialogResult = m_openFileDialog.ShowDialog();

			var regex = new Regex(Constants.C_PATTERNSFILE);

			if (dialogResult == DialogResult.OK && !ExamTotalTimeIsComplete)
			{
				var fileExtension = Path.GetExtension(m_openFileDialog.FileName).TrimStart('.').ToLower();

				if (inputFields.Contains(fileExtension))
				{
					if (regex.IsMatch(m_openFileDialog.SafeFileName))
					{
						returnVal = m_documentsService.UploadDocument(int.Parse(m_savedDocId), m_savedItemId, int.Parse(m_savedExamSessionId), m_openFileDialog.FileName, m_openFileDialog.SafeFileName, m_savedMaxFileSize);
					}
					else
					{
						returnVal = m_helper.BuildFullReturn(Constants.C_GET_DOCUMENT_STRING, 654);
					}
				}
				else
				{
					returnVal = m_helper.BuildFullReturn(Constants.C_GET_DOCUMENT_STRING, 653);
				}
			}
			else
			{
				returnVal = m_helper.BuildFullReturn(Constants.C_GET_DOCUMENT_STRING, -1);
			}

			buildReturnData(returnVal, ModuleName);
		}

		/// <summary>
		/// This function will take the intersection of inputFields and what is currently in supportedFileTypes.
		/// </summary>
		/// <param name="inputFields"></param>
		/// <returns></returns>
		private IEnumerable<string> GetInputValues(IEnumerable<string> inputFields)
		{
			//Take the intersection of inputFields and what is currently in supportedFileTypes 
			//(we don't want to leave anything in the list that is not needed). 
			var setList = new List<string>();

			foreach (var field in inputFields)
			{
				if (!(setList.Contains(field)))
				{
					setList.Add(field);
				}
			}
			return setList;
		}

		/// <summary>
		/// This function will retrieve the attachment of the test taker that was saved into SQLITE.
		/// </summary>
		private void GetSaveAttachment()
		{
			m_fileDialog = new SaveFileDialog();

			// Strips out the Extension from the current Search filter (Last item in the list)
			string extension = m_savedFileTypesArray[m_savedFileTypesArray.Length - 1];

			//Reconstruct the file name used to save the attachment
			var fileNameStr = string.Empty;

			for (var i = 0; i < m_savedFileTypesArray.Length - 1; i++)
			{
				fileNameStr += m_savedFileTypesArray[i];
			}

			m_fileDialog.FileName = fileNameStr;

			m_fileDialog.Filter = extension.ToUpper() + Constants.C_GETDOCUMENT_FILTER + extension + Constants.C_GETDOCUMENT_FILTER_1 + extension;

			if (m_fileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			try
			{
				File.Copy(m_savedReturnStringSaveAttachment, m_fileDialog.FileName, true);
			}
			catch (Exception ex)
			{
				Logger.GetInstance().LogException(ex, Constants.C_COMMON, Constants.C_GETSAVEATTACHMENT);
			}

			var externalProgramPathForFile = m_helper.GetExecutableProgramPathForFile(m_fileDialog.FileName, m_commandLineArgs.ExternalVideoPlayer);

			ExecutablePathAndArguments execArguments = m_helper.ProcessExecutableAndFilePathForPhotoViewerDll(externalProgramPathForFile, m_fileDialog.FileName);

			m_desktopProcessManager.CreateProcess(execArguments.ExePath, execArguments.Arguments, null);
		}

		/// <summary>
		/// Submits all cached submitted exams.
		/// </summary>
		private void UploadAllCachedSubmittedExamsThread()
		{
			if ((m_uploadAllCachedSubmittedExamsThread != null)
				&& m_uploadAllCachedSubmittedExamsThread.IsAlive)
			{
				return;
			}

			m_uploadAllCachedSubmittedExamsThread = new Thread(UploadAllCachedSubmittedExams);
			m_uploadAllCachedSubmittedExamsThread.Start();
		}

		/// <summary>
		/// This function will be invoked by the SUP to get the SecureClientInfo
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EventHandlerGetSecureClientInformation(object sender, EventArgs e)
        {
            GetSecureClientInfoObject(Constants.C_COMMUNICATION_PROC);
        }

		/// <summary>
		/// Builds the file filter for the file dialog box.
		/// </summary>
		/// <param name="myTypeList">The list of file types.</param>
		/// <returns></returns>
		public string BuildFileFilter(IEnumerable<string> myTypeList)
		{
			var filterString = new StringBuilder();
			var filterIndex = new StringBuilder();
			var addSemi = true;
			var filterType = new StringBuilder();

			foreach (var t in myTypeList)
			{
				if (addSemi)
				{
					addSemi = false;
				}
				else
				{
					filterString.Append(Constants.C_GETDOCUMENT_FILTER_0);

					filterIndex.Append(Constants.C_GETDOCUMENT_FILTER_0_1);

					filterType.Append(Constants.C_GETDOCUMENT_FILTER_0_2);
				}
				var fileType = t.ToLower();

				filterString.AppendFormat(Constants.C_GETDOCUMENT_FILTER_0_3, fileType);

				filterIndex.AppendFormat(Constants.C_GETDOCUMENT_FILTER_0_3, fileType);

				filterType.AppendFormat(Constants.C_GETDOCUMENT_FILTER_0_4, t.ToUpper(), fileType);
			}

			var filter = new StringBuilder();
			filter.AppendFormat(Constants.C_CONCATSTR, filterString, filterIndex);

			if (addSemi)
			{
				addSemi = false;
			}
			else
			{
				filter.Append(Constants.C_GETDOCUMENT_FILTER_0_2);
			}

			filter.Append(filterType);

			return filter.ToString();
		}
		#endregion
	}
}
