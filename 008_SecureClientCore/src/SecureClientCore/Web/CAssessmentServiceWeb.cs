/*
 * Wraps a generated SOAP proxy for the assessment web service, adding connectivity checks, bounded
 * retries with growing sleeps, logging, and mapping of failures to CCoreException codes. The
 * static GetInstance builds the endpoint URL from configuration constants and keeps one shared
 * instance; each later call rewrites that instance's Url and Proxy. Keycode validation first posts
 * a PreCheck JSON request through a REST client. It then answers any challenge returned with a
 * handshake algorithm chosen by hashing configuration id, and finally makes the SOAP validation
 * call under a static lock. Download methods change the URL on retries, and the upload and
 * navigation methods raise the proxy timeout and put it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using SecureClientCore.Data;
using SecureClientCore.RestApiClient;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;

namespace SecureClientCore.Web
{
	/// <summary>
	/// This class will connect to the Assessment Web Services
	/// </summary>
	public class CAssessmentServiceWeb : Common.IAssessmentService
	{
		#region constructors/instance members

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="url">
		/// </param>
		protected CAssessmentServiceWeb(string url, string suffix = "")
		{
			// Suffix is stored as given and also decides, a few lines below, whether a web proxy
			// is built for this instance.
			Suffix = suffix;
			// The stored bound is one less than the configured constant, and the loops read it in
			// two ways. A loop of i = 0 to bound makes the constant's number of attempts, while i
			// = 1 to bound makes one fewer. With a constant of 5 the bound is 4, so
			// GetItemResponse tries 5 times and ValidateKeycode tries 4 times.
			m_webServiceMaximumRetry = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_MAXIMUM_RETRIES - 1;

			// Shared retry executor; in this class only GetExamItemEncryptionKeysForSecureClient
			// routes its call through it, while every other method runs its own hand-written loop.
			m_executionWithRetriesService = ExecutionWithRetriesService.Instance;

			// Any failure while creating or configuring the proxy, including building the web
			// proxy, lands in the catch below and is reported as ErrorInitialisingWebServices.
			try
			{
				// The proxy is held in the AssessmentService field and shared by every call on
				// this instance. Its Url, Timeout and Proxy are therefore instance-wide state that
				// GetInstance, the download methods and the timeout-raising methods change in
				// place.
				this.AssessmentService = new AssessmentService.AssessmentService();

				//Sets the maximum time of communication
				this.AssessmentService.Timeout
					=
						ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;

				// GetInstance may later overwrite this Url on the same object, and the two
				// download methods append to it for the length of a single retry.
				this.AssessmentService.Url = url;

				// A proxy is built only when a non-empty suffix is given; GetInstance constructs
				// without a suffix, so its first instance keeps whatever Proxy the generated class
				// starts with until a later GetInstance call assigns one.
				if (!string.IsNullOrEmpty(suffix))
				{
					this.AssessmentService.Proxy = (IWebProxy)CConnection.GetInstance().BuildProxy(url);
				}

				// Written only after every setup step has succeeded, so this debug entry marks a
				// usable proxy.
				Logging.Logger.GetInstance()
							 .LogDebugEvent(
								"Starting AssessmentService",
								MethodBase.GetCurrentMethod()
												  .DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.ConstructorStarted);
			}
			catch (Exception exception)
			{
				// The original exception's message is logged as critical; the thrown
				// CCoreException is built from the error code alone, so the underlying cause is
				// kept only in this log entry.
				Logging.Logger.GetInstance()
							 .LogCriticalError(
								exception.Message,
								MethodBase.GetCurrentMethod()
												  .DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.ConstructorFailed);
				throw new CCoreException(EErrorCodes.ErrorInitialisingWebServices);
			}
		}

		/// <summary>
		/// Creates an instance of this class
		/// </summary>
		/// <param name="url">
		/// </param>
		/// <returns>
		/// </returns>
		public static CAssessmentServiceWeb CreateInstance(string url, string suffix = "") =>
			new CAssessmentServiceWeb(url, suffix);

		/// <summary>
		/// Gets a instance of this class
		/// </summary>
		/// <returns>
		/// </returns>
		public static Common.IAssessmentService GetInstance()
		{
			// The endpoint URL is rebuilt from the constants on every call, so a changed
			// SERVER_ROOT or DELIVERY_ROOT takes effect the next time GetInstance runs.
			var deliveryServerRoot = ConstantsFactory.GetConstants().SERVER_ROOT;

			var relativeContentPath = ConstantsFactory.GetConstants().DELIVERY_ROOT;

			var fulUrl = deliveryServerRoot;
			// A slash is added only when missing, so roots written with or without a trailing
			// slash give the same result: "srv/app" or "srv/app/" joined to a service path "svc"
			// both give "srv/app/svc".
			if (!fulUrl.EndsWith(@"/"))
			{
				fulUrl += @"/";
			}
			fulUrl += ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

			// A non-blank DELIVERY_ROOT replaces the SERVER_ROOT-based URL entirely and is joined
			// to the service path with no separator added. "srv/x/" plus "svc" gives "srv/x/svc",
			// while "srv/x" would give "srv/xsvc".
			if(!string.IsNullOrWhiteSpace(relativeContentPath))
			{
				fulUrl = relativeContentPath + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;
			}

			// The shared instance is created lazily on the first call. Later calls do not
			// construct again but repoint the existing proxy, so every holder of the returned
			// object sees the new Url and Proxy.
			if (null == m_instance)
			{
				m_instance = new CAssessmentServiceWeb(fulUrl);
			}
			else
			{
				m_instance.AssessmentService.Url = fulUrl;

				// A repointed instance always gets a proxy built for the new URL, even though the
				// first construction above passed no suffix and so built none.
				m_instance.AssessmentService.Proxy = (IWebProxy)CConnection.GetInstance().BuildProxy ( fulUrl );
			}

			// The same object is returned on every call, so a caller's reference stays valid
			// across later GetInstance calls.
			return m_instance;
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// </param>
		/// <returns>
		/// </returns>
		public string destroyToken(string token)
		{
			// The loop body either returns or throws, so the while condition is tested once and
			// works only as a connectivity check; when not connected, the final throw is reached
			// without any service call.
			while (CConnection.GetInstance().IsConnected)
			{
				string result = "";
				// Six attempts, i = 0 to 5, with each failure logged and followed by a sleep of 18
				// * i ms: 0, 18, 36, 54, 72 and 90 ms, about 270 ms of waiting in total.
				for (int i = 0; i <= 5; i++)
				{
					try
					{
						// A successful call returns at once, so the shared result variable holds a
						// value only on the attempt that succeeds.
						result = this.AssessmentService.DestroyToken(token);
						return result;
					}
					catch (Exception exception)
					{
						Logging.Logger.GetInstance()
									 .LogException(
										exception,
										MethodBase.GetCurrentMethod()
														  .DeclaringType.FullName,
										MethodBase.GetCurrentMethod().Name,
										LogEventIds.DestroyTokenAttemptFailed);
						Thread.Sleep(18 * i);
					}
				}

				// Reached only after the sixth failure; the last exception survives only in the
				// per-attempt log, not in the thrown CCoreException.
				Logging.Logger.GetInstance()
							 .LogCriticalError(
								"Web Service Maximum attempts reached",
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.DestroyTokenRetriesExhausted);
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		#endregion

		#region IAssessmentService Members

		///<summary>
		/// CreateContentPackageForExamInstance - calls the AssessmentService function of the same name
		/// </summary>
		/// <param name="token">
		/// </param>
		/// <param name="examInstanceId">
		/// </param>
		/// <param name="machineDesc">
		/// </param>
		/// <returns>
		/// </returns>
		[Obsolete ( "Server method removed" )]
		public string CreateContentPackageForExamInstanceForAdminConsole ( string token, int examInstanceId,
																		   string machineDesc ) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// 
		/// </summary>
		/// <param name="requestParams"></param>
		/// <returns></returns>
		[Obsolete ( "Server method removed - complex type no longer exists" )]
		public object CreateContentPackageForExamInstances ( object requestParams ) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// This function calls the CreateContentPackageForExamInstance method in the AssesmentService
		/// and returns the string returned by that function.
		/// </summary>
		/// <param name="token"></param>
		/// <param name="examInstanceId"></param>
		/// <param name="machineDesc"></param>
		/// <param name="isPrecacheMode"></param>
		/// <returns></returns>
		/// <exception cref="CCoreException">
		/// Throws CCoreException if
		/// - Error communicating with the Web Services
		/// - Exam Instance ID Not Found
		/// - Other SOAP problems (Anyway a CCOre exception SOAP...)
		/// 
		/// </exception>
		public string CreateContentPackageForExamInstance(string token, int examInstanceId, string machineDesc, bool isPrecacheMode)
		{
			// Connectivity is checked once before the loop; a connection lost between attempts
			// shows up only as failed attempts.
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}

			try
			{
				// Same six-attempt pattern as destroyToken; the inner catch takes every exception
				// type, so a failing call never leaves the loop early.
				for ( int i = 0; i <= 5; i++ )
				{
					try
					{
						return this.AssessmentService.CreateContentPackageForExamInstance ( token,
																							examInstanceId,
																							machineDesc,
																							isPrecacheMode );
					}
					catch ( Exception exception )
					{
						// Each failed attempt is logged with its full exception before the sleep,
						// so the log shows up to six entries for one failed package request.
						Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod()
												  .DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.CreateContentPackageAttemptFailed);
						Thread.Sleep ( 18 * i );
					}
				}

				Logging.Logger.GetInstance()
							   .LogCriticalError (
								"Web Service Maximum attempts reached",
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.CreateContentPackageRetriesExhausted);

				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			catch (WebException exception)
			{
				Logging.Logger.GetInstance()
							   .LogCriticalError (
								exception.Message, 
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.CreateContentPackageWebError );
				// The WebException's InnerException, not the WebException itself, becomes the
				// cause passed to the new CCoreException, and that inner exception may be null.
				throw new CCoreException(
					exception.InnerException, EErrorCodes.ErrorCommunicationWithWebServices
					);
			}
			catch (Exception exception)
			{
				Logging.Logger.GetInstance()
							   .LogCriticalError (
								exception.Message,
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.CreateContentPackageUnexpectedError );
				throw new CCoreException(
					EErrorCodes.UnexpectedException);
			}
		}

		/// <summary>
		///  CreatePackageForDocumentInstance - calls the Assessment Service function of the same name
		/// </summary>
		/// <param name="token">
		/// </param>
		/// <param name="examInstanceId">
		/// </param>
		/// <returns>
		/// </returns>
		public string CreatePackageForDocumentInstance(string token, int examInstanceId)
		{
			// Like the other wrappers, this throws before any attempt when the connection flag is
			// down.
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}

			try
			{
				// Six attempts with sleeps of 0 to 90 ms, as in
				// CreateContentPackageForExamInstance.
				for ( int i = 0; i <= 5; i++ )
				{
					try
					{
						return this.AssessmentService.CreatePackageForDocumentInstance ( token,
																						 examInstanceId );
					}
					catch ( Exception )
					{
						// Individual failures here are not logged; only exhaustion writes a
						// critical entry, so the messages of the six exceptions are lost.
						Thread.Sleep ( 18 * i );
					}
				}
				Logging.Logger.GetInstance()
							   .LogCriticalError (
								"Web Service Maximum attempts reached",
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.CreateDocumentPackageRetriesExhausted);

				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			catch (WebException exception)
			{
				Logging.Logger.GetInstance()
							   .LogCriticalError (
								exception.Message,
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.CreateDocumentPackageWebError );
				throw new CCoreException(
					exception.InnerException, EErrorCodes.ErrorCommunicationWithWebServices
					);
			}
			catch (Exception exception)
			{
				Logging.Logger.GetInstance()
							   .LogCriticalError (
								exception.Message,
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.CreateDocumentPackageUnexpectedError );
				throw new CCoreException(
					EErrorCodes.UnexpectedException);
			}
		}

		/// <summary>
		/// This method calls the server and returns the results of
		/// the call to the server web method DownloadItemContentPackage.
		/// It returns a byte array.
		/// </summary>
		/// <param name="token">Intent to Administer Token</param>
		/// <param name="itemID">Item ID as a string</param>
		/// <param name="itemVersion">Item Version as an integer</param>
		/// <returns>
		/// byte array containing an SCAP file containing a Zip File of an item content package.
		/// </returns>
		/// <exception cref="CCoreException">
		/// Throws CCoreException if Q-converter has failed to extract one or more of Client Outcome items from the paper or if there's been an error in communication
		/// </exception>
		public byte[] DownloadItemPackage(string token, string itemID, int itemVersion, string keyCodeSuffix)
		{
			// Holds the latest download result so the null check below can inspect it whichever
			// URL branch produced it.
			byte[] itemPackageFromServer = null;

			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			try
			{
				// The Random is created again inside each catch and used only for the jitter of
				// that sleep.
				Random r = null;
				for ( int i = 0; i <= 5; i++ )
				{
					try
					{
						// Retries (i > 0) call a variant URL: the configured
						// DOWNLOAD_SERVICE_AVOID_KEEPALIVE text plus a fresh Guid is appended, so
						// each retry targets a URL that no earlier attempt used.
						if ( i > 0 )
						{
							// The current Url is saved before it is changed, because the proxy is
							// shared and every later call must see the unmodified address.
							string backupUrl = AssessmentService.Url;
							try
							{
								AssessmentService.Url = backupUrl + ConstantsFactory.GetConstants().DOWNLOAD_SERVICE_AVOID_KEEPALIVE + Guid.NewGuid().ToString();
								itemPackageFromServer = this.AssessmentService.DownloadItemContentPackage(token, itemID, itemVersion, 
																										  keyCodeSuffix);
							}
							finally
							{
								// The finally restores the saved Url whether the call returned or
								// threw, so the appended text is present only for the duration of
								// that single call.
								AssessmentService.Url = backupUrl;
							}



						}

						else
						{
							// The first attempt uses the Url exactly as configured.
							itemPackageFromServer = this.AssessmentService.DownloadItemContentPackage(token, itemID, itemVersion, 
																									  keyCodeSuffix);
						}

						// A null package counts as a failure on attempts 0 to 4: the plain
						// Exception thrown here is caught below, logged and retried. On the sixth
						// attempt (i == 5) the null is logged and then returned to the caller
						// instead of being thrown.
						if ( itemPackageFromServer == null )
						{
							Logging.Logger.GetInstance()
									   .LogCriticalError (
										String.Format(
											"Paper extraction Failed for item: {0} with version: {1}. Retry $-{2}",
											itemID, 
											itemVersion, 
											i+1),
										MethodBase.GetCurrentMethod().DeclaringType
														  .FullName,
										MethodBase.GetCurrentMethod().Name, 
										LogEventIds.DownloadItemPackageEmpty);
							if ( i != 5 )
							{
								throw new Exception();
							}
						}

						// Returns the package, which is null only when the sixth attempt also came
						// back empty.
						return itemPackageFromServer;
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
								   .LogException (
									exception,
									MethodBase.GetCurrentMethod().DeclaringType.FullName,
									MethodBase.GetCurrentMethod().Name,
									LogEventIds.DownloadItemPackageAttemptFailed );
						r = new Random();
						// The sleep is (18 + a random 0 to 79) * i ms, so retries spread out. With
						// i = 2 and a draw of 30 the wait is 96 ms; the longest possible wait, at
						// i = 5, is 97 * 5 = 485 ms.
						Thread.Sleep ( ( 18 + r.Next ( 80 ) ) * i );
					}
				}

				// Reached only when all six attempts threw, not when the last one returned null.
				Logging.Logger.GetInstance()
						   .LogCriticalError (
							String.Format(
								"Web Service Maximum attempts reached when extracting item {0} with version {1} from the server",
								itemID, 
								itemVersion),
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name, 
							LogEventIds.DownloadItemPackageRetriesExhausted);
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			catch ( CCoreException exception )
			{
				// The exhaustion error thrown above is itself a CCoreException, so it is logged
				// and rethrown unchanged here instead of being wrapped again by the more general
				// handlers below.
				Logging.Logger.GetInstance()
						   .LogException (
							exception,
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name, 
							LogEventIds.DownloadItemPackageCoreError );
				// A bare throw keeps the original stack trace of the CCoreException.
				throw;
			}
			catch ( WebException exception )
			{
				Logging.Logger.GetInstance()
						   .LogCriticalError (
							exception.Message,
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name, 
							LogEventIds.DownloadItemPackageWebError );
				// As in the other wrappers, the WebException's inner exception, which may be null,
				// is used as the cause.
				throw new CCoreException(
					exception.InnerException, EErrorCodes.ErrorCommunicationWithWebServices
					);
			}
			catch (Exception exception)
			{
				// Any remaining exception type is reported as UnexpectedException, with only its
				// message kept in the log.
				Logging.Logger.GetInstance()
						   .LogCriticalError (
							exception.Message,
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name,
							LogEventIds.DownloadItemPackageUnexpectedError );
				throw new CCoreException(
					EErrorCodes.UnexpectedException);
			}
		}

		/// <summary>
		/// This method calls the server and returns the results of
		/// the call to the server web method DownloadExamSessionDocuments.
		/// It returns a byte array.
		/// </summary>
		/// <param name="token">Intent to Administer Token</param>
		/// <param name="itemID">Item ID as a string</param>
		/// <param name="examSessionId">Exam session ID as an integer</param>
		/// <param name="documentId">Document ID as an integer</param>
		/// <returns>
		/// byte array containing an xdocument doc string containing a docx file in Base64.
		/// </returns>
		/// <exception cref="CCoreException">
		/// Throws CCoreException if there's been an error in communication
		/// </exception>
		public byte[] DownloadDocument(string token, string itemID, int examSessionId, int documentId)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			try
			{
				for ( int i = 0; i <= 5; i++ )
				{
					try
					{
						// Uses the same URL variation on retries as DownloadItemPackage, but the
						// result is returned directly with no null check, and the backoff has no
						// random part.
						if ( i > 0 )
						{
							string backupUrl = AssessmentService.Url;
							try
							{
								AssessmentService.Url = backupUrl + ConstantsFactory.GetConstants().DOWNLOAD_SERVICE_AVOID_KEEPALIVE + Guid.NewGuid().ToString();
								// Returning from inside the try still runs the finally below, so
								// the Url is restored on success as well as on failure.
								return this.AssessmentService.DownloadExamSessionDocuments(token, itemID, examSessionId, documentId);
							}
							finally
							{
								AssessmentService.Url = backupUrl;
							}

						}

						else
						{
							return this.AssessmentService.DownloadExamSessionDocuments(token, itemID, examSessionId, documentId);
						}

					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
								   .LogException (
									exception,
									MethodBase.GetCurrentMethod().DeclaringType.FullName,
									MethodBase.GetCurrentMethod().Name,
									LogEventIds.DownloadDocumentAttemptFailed );
						// Sleeps 0, 18, 36, 54, 72 and 90 ms after the six failures.
						Thread.Sleep ( 18 * i );
					}
				}

				// The exhaustion entry names the document and item ids, which the per-attempt
				// entries do not include.
				Logging.Logger.GetInstance()
						   .LogCriticalError (
							String.Format(
								"Failed to extract document {0} for item {1}",
								documentId, 
								itemID),
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name,
							LogEventIds.DownloadDocumentRetriesExhausted);
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			catch (WebException exception)
			{
				Logging.Logger.GetInstance()
						   .LogCriticalError (
							exception.Message,
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name,
							LogEventIds.DownloadDocumentWebError );
				throw new CCoreException(
					exception.InnerException, EErrorCodes.ErrorCommunicationWithWebServices
					);
			}
			catch (Exception exception)
			{
				Logging.Logger.GetInstance()
						   .LogCriticalError (
							exception.Message,
							MethodBase.GetCurrentMethod().DeclaringType
											  .FullName,
							MethodBase.GetCurrentMethod().Name,
							LogEventIds.DownloadDocumentUnexpectedError );
				throw new CCoreException(
					EErrorCodes.UnexpectedException);
			}
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="keyCode">
		/// </param>
		/// <param name="examInstanceId">
		/// </param>
		/// <param name="token">
		/// </param>
		/// <param name="hash">
		/// </param>
		/// <returns>
		/// </returns>
		[Obsolete ( "Server method removed - complex type no longer exists" )]
		public string GetPreCachedExamDetails ( string keyCode, int examInstanceId, string token, string hash ) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// 
		/// </summary>
		/// <param name="requestParams"></param>
		/// <returns></returns>
		[Obsolete ( "Server method removed - complex type no longer exists" )]
		public object GetPreCachedExamsDetails ( object requestParams ) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="keyCode">
		/// </param>
		/// <param name="examInstanceId">
		/// </param>
		/// <param name="token">
		/// </param>
		/// <param name="hash">
		/// </param>
		/// <returns>
		/// </returns>
		/// <exception cref="CCoreException">
		/// CCoreException is thrown if:
		/// - No Internet connection is present (Calls to the web service cannot be made)
		/// - Some error during client/service communication
		/// </exception>
		public string ValidateKeycodeForSecureClientAdminConsole(string keyCode, int examInstanceId, string token, string hash)
		{
			// The keycode and exam instance id are logged in plain text. Further down, the token,
			// hash and challenge response are logged only as "****" or "{null}".
			Logging.Logger.GetInstance().LogDebugEvent(
				String.Format("Validate keycode for admin called with keycode {0}, Exam instance {1}",
				keyCode, 
				examInstanceId),
				nameof(CAssessmentServiceWeb), 
				nameof(ValidateKeycodeForSecureClientAdminConsole), 
				LogEventIds.AdminValidateKeycodeCalled);

			// Every path through the loop body returns or throws, so the body runs once;
			// repetition comes only from the retry loop inside it.
			while ( true )
			{
				// Both PreCheck settings read from DataBase are checked here before any network
				// call, so a bad configuration fails as UnexpectedException. PreCheck itself would
				// reject the same values with an ArgumentException instead.
				if ( string.IsNullOrWhiteSpace ( DataBase.PreCheckClientAppName ) )
				{
					Logging.Logger.GetInstance().LogCriticalError(@"PreCheckClientAppName is empty!", 
						nameof(CAssessmentServiceWeb), 
						nameof(ValidateKeycodeForSecureClientAdminConsole),
						LogEventIds.AdminPreCheckClientAppNameEmpty);
					throw new CCoreException(EErrorCodes.UnexpectedException);
				}

				// Zero and negative hashing configuration ids are both rejected; only positive ids
				// go on to PreCheck.
				if ( DataBase.PreCheckHashingConfigurationId <= 0 )
				{ 
					Logging.Logger.GetInstance().LogCriticalError(
						String.Format(@"PreCheckHashingConfigurationId {0} is invalid",
						DataBase.PreCheckHashingConfigurationId),
						nameof(CAssessmentServiceWeb),
						nameof(ValidateKeycodeForSecureClientAdminConsole),
						LogEventIds.AdminPreCheckHashingConfigInvalid);
					throw new CCoreException(EErrorCodes.UnexpectedException);
				}

				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"PreCheck Call Parameters, ClientAppName: {0}, HashingConfigId: {1}",
					DataBase.PreCheckClientAppName, 
					DataBase.PreCheckHashingConfigurationId),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole),
					LogEventIds.AdminPreCheckParameters);

				// Checked after the configuration checks, so a misconfiguration is reported even
				// while offline.
				if ( !CConnection.GetInstance().IsConnected )
				{
					throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
				}

				//
				// Execute the PreCheck call.
				//

				string response = PreCheck(keyCode, 
										   DataBase.PreCheckClientAppName, 
										   DataBase.PreCheckHashingConfigurationId);
				// PreCheck returns its typed response serialised to JSON, and the text is
				// deserialised straight back into PreCheckResponse to read Challenge and
				// RequiresSecureClient.
				var preCheckResponse = JsonConvert.DeserializeObject<Handshake.PreCheckResponse>(response);
				
			

				string checkCode = preCheckResponse.Challenge;
				// Stays null unless the server requires the secure client and sends a non-empty
				// challenge; in every other case null is passed on as the challenge response.
				string checkCodeResponse = null;
				
				//
				// Compute our response to the check code challenge.
				//

				if (preCheckResponse.RequiresSecureClient == true)
				{ 
					if ( !string.IsNullOrEmpty ( checkCode ) )
					{
						

						// The algorithm is chosen by name. A hashing configuration id equal to
						// EConfigId.DEFAULT maps to "Handshake.HandshakeAlgorithmDummy", any other
						// positive id maps to "Handshake.HandshakeAlgorithmDefault", and the
						// factory resolves the name.
						String handshakeAlgorithm = DataBase.PreCheckHashingConfigurationId == (int)Handshake.EConfigId.DEFAULT
							? "Handshake.HandshakeAlgorithmDummy"
							:"Handshake.HandshakeAlgorithmDefault";

						Logging.Logger.GetInstance().LogEvent(
							@"Creating handshake algorithm " + 
							keyCode + 
							" " + 
							handshakeAlgorithm,
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycodeForSecureClientAdminConsole), 
							LogEventIds.AdminHandshakeAlgorithmCreated);

						// The response is computed from the server's challenge and two values read
						// from DataBase. It is sent with the validation call but appears in logs
						// only in masked form.
						checkCodeResponse = Handshake.HandshakeAlgorithmFactory.Create(handshakeAlgorithm)
							.ComputeResponse(checkCode, 
											 DataBase.ClientAppPublicKey, 
											 DataBase.PreCheckClientAppHashKey);

						// Only the challenge is written in clear; the computed response shows as
						// "****", or "{null}" when the algorithm produced nothing.
						Logging.Logger.GetInstance().LogDebugEvent(
							@"Pre-Check challenge code: " + 
							checkCode + 
							@", response: " + 
							(string.IsNullOrEmpty(checkCodeResponse) ? "{null}" : "****"),
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycodeForSecureClientAdminConsole),
							LogEventIds.AdminHandshakeResponseComputed);
					}
				}

				//
				// Call the web service...
				//

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Entering call web service to validate", 
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminValidateEntering);

				Logging.Logger.GetInstance().LogDebugEvent(
					@"keyCode: " +
					keyCode,
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminValidateKeyCode);
				Logging.Logger.GetInstance().LogDebugEvent(
					@"token: " + 
					(string.IsNullOrEmpty(token) ? "{null}" : "****"),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminValidateToken);
				Logging.Logger.GetInstance().LogDebugEvent(
					@"hash: " + 
					(string.IsNullOrEmpty(hash) ? "{null}" : "****"),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminValidateHash);
				Logging.Logger.GetInstance().LogDebugEvent(
					@"examInstanceId: " + 
					examInstanceId,
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminValidateExamInstance);
				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(
						@"PreCheckClientAppName: {0}, PreCheckHashingConfigurationId: {1}",
						DataBase.PreCheckClientAppName,
						DataBase.PreCheckHashingConfigurationId),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminPreCheckConfiguration);
				// The challenge string itself is logged in clear, under the label PreCheckHashKey.
				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"PreCheckHashKey: {0}", checkCode ),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminPreCheckHashKey );

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Client response to Pre-Check hash key: " + 
					(string.IsNullOrEmpty(checkCodeResponse) ? "{null}" : "****"),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycodeForSecureClientAdminConsole), 
					LogEventIds.AdminPreCheckHashKeyResponse);

				// Attempts run from i = 1 to m_webServiceMaximumRetry, one fewer than the
				// configured constant, with sleeps starting at 18 ms. A bound of 4 gives 4
				// attempts waiting 18, 36, 54 and 72 ms. A bound of 0 makes no attempt and goes
				// straight to the exhaustion error.
				for ( int i = 1; i <= m_webServiceMaximumRetry; i++ )
				{
					try
					{
						// The static _soapLock serialises this SOAP call and ValidateKeycode's
						// SOAP call across all instances. Only the SOAP call runs under the lock;
						// PreCheck and the handshake above run outside it.
						lock(_soapLock)
						{
							// The challenge received from PreCheck is sent back unchanged,
							// together with the computed response (or null) and the two PreCheck
							// settings.
							string r = AssessmentService.ValidateKeyCodeForSecureClientAdminConsole(
								keyCode, 
								examInstanceId, 
								token, 
								hash,
								DataBase.PreCheckClientAppName, 
								DataBase.PreCheckHashingConfigurationId, 
								checkCode, 
								checkCodeResponse
							);

							return r;
						}
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
							  .LogException (
								exception, 
								nameof(CAssessmentServiceWeb),
								nameof(ValidateKeycodeForSecureClientAdminConsole),
								LogEventIds.AdminValidateAttemptFailed);
						// The sleep happens after the lock has been released, so other validations
						// can proceed while this one waits.
						Thread.Sleep(18*i);
					}
				}

				Logging.Logger.GetInstance()
							 .LogCriticalError (
								@"Web Service Maximum attempts reached",
								nameof(CAssessmentServiceWeb), 
								nameof(ValidateKeycodeForSecureClientAdminConsole),
								LogEventIds.AdminValidateRetriesExhausted );
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
		}

		/// <summary>
		/// Queries the Assessment Service for the specified style profile
		/// </summary>
		/// <param name="token">
		/// The intent-to-administer token
		/// </param>
		/// <param name="styleProfileId">
		/// The style profile id
		/// </param>
		/// <returns>
		/// The style profile download
		/// </returns>
		public AssessmentService.CWebServiceReturnOfStyleProfileDownload DownloadStyleProfile(string token,
																															  int styleProfileId)
		{
			// GetType().FullName gives the runtime type, so for a subclass instance these entries
			// carry the subclass name; most other wrappers use the declaring type instead.
			Logging.Logger.GetInstance().LogDebugEvent(
				"Downloading style profile from the web services", 
				GetType().FullName, 
				MethodBase.GetCurrentMethod().Name, 
				LogEventIds.DownloadStyleProfileStarted );

			if ( !CConnection.GetInstance().IsConnected )
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}

			// Six attempts, i = 0 to 5, sleeping 0 to 90 ms between them; the typed proxy result
			// is returned as is.
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					return this.AssessmentService.GetStyleProfileByID(token, styleProfileId);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException (
								exception,
								GetType().FullName, 
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.DownloadStyleProfileAttemptFailed );
					Thread.Sleep(18*i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"Web Service Maximum attempts reached",
						GetType().FullName, 
						MethodBase.GetCurrentMethod().Name, 
						LogEventIds.DownloadStyleProfileRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Overridable entry point, also reached through ValidateKeycodeUnified. It runs the same
		/// PreCheck, handshake and locked SOAP sequence as the admin variant, but with the precache
		/// flag and a fixed delivery engine instead of token and exam instance.
		/// </summary>
		public virtual string ValidateKeycode(string keyCode, string hash, bool preCacheMode)
		{
			Logging.Logger.GetInstance().LogDebugEvent(
				String.Format(@"Validate keycode called with keycode {0} and precache mode {1}", 
				keyCode, 
				preCacheMode),
				nameof(CAssessmentServiceWeb), 
				nameof(ValidateKeycode), 
				LogEventIds.ValidateKeycodeCalled);

			// As in the admin variant, every path returns or throws, so the body runs once.
			while ( true )
			{

				// An empty or whitespace client app name stops validation here as
				// UnexpectedException, before PreCheck can raise its own ArgumentException.
				if ( string.IsNullOrWhiteSpace ( DataBase.PreCheckClientAppName ) )
				{
					Logging.Logger.GetInstance().LogCriticalError(
						@"PreCheckClientAppName is empty!",
						nameof(CAssessmentServiceWeb),
						nameof(ValidateKeycode),
						LogEventIds.ValidateKeycodeClientAppNameEmpty);
					throw new CCoreException(EErrorCodes.UnexpectedException);
				}

				if ( DataBase.PreCheckHashingConfigurationId <= 0 )
				{
					Logging.Logger.GetInstance().LogCriticalError(
						String.Format(
							@"PreCheckHashingConfigurationId {0} is invalid",
							DataBase.PreCheckHashingConfigurationId),
						nameof(CAssessmentServiceWeb), 
						nameof(ValidateKeycode),
						LogEventIds.ValidateKeycodeHashingConfigInvalid);
					throw new CCoreException(EErrorCodes.UnexpectedException);
				}

				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"PreCheck Call Parameters, ClientAppName: {0}, HashingConfigId: {1}",
					DataBase.PreCheckClientAppName,
					DataBase.PreCheckHashingConfigurationId),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCheckParameters);

				// Unlike the admin variant, a missing connection is logged as an error before the
				// throw.
				if ( !CConnection.GetInstance().IsConnected )
				{

					Logging.Logger.GetInstance()
							   .LogError(
								"PreCheck service connection failed",
								nameof(CAssessmentServiceWeb),
								nameof(ValidateKeycode), 
								LogEventIds.ValidateKeycodeNotConnected);
					throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
				}

				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"PreCheck Call Parameters, PreCheckClientAppName: {0}, PreCheckHashingConfigurationId: {1}.",
					DataBase.PreCheckClientAppName, DataBase.PreCheckHashingConfigurationId),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCheckCallParameters);

				//
				// Call PreCheck to establish connectivity, get the check code
				// and to find out whether we should run this version of the
				// Secure Client.
				//

				string response = PreCheck(keyCode, 
										   DataBase.PreCheckClientAppName, 
										   DataBase.PreCheckHashingConfigurationId);
				// The whole PreCheck response text, challenge included, is written to the debug
				// log.
				Logging.Logger.GetInstance().LogDebugEvent(
					@"Response from PreCheck: " + 
					response,
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCheckResponse);

				var preCheckResponse = JsonConvert.DeserializeObject<Handshake.PreCheckResponse>(response);

				string checkCode = preCheckResponse.Challenge;
				// A null challenge is shown as "null" so that it can be told apart from an empty
				// one.
				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(
						@"Response - check code: {0}; requires secure client? {1}",
						checkCode ?? "null",
						preCheckResponse.RequiresSecureClient), 
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodeCheckCode);

				string checkCodeResponse = null;

				//
				// Compute our response to the check code challenge.
				//

				if (preCheckResponse.RequiresSecureClient == true)
				{ 
					if ( !string.IsNullOrEmpty ( checkCode ) )
					{
						

						// Same name mapping as the admin variant: an id equal to EConfigId.DEFAULT
						// selects the Dummy name, any other id selects the Default name.
						String handshakeAlgorithm = DataBase.PreCheckHashingConfigurationId == (int)Handshake.EConfigId.DEFAULT
							? "Handshake.HandshakeAlgorithmDummy"
							:"Handshake.HandshakeAlgorithmDefault";

						Logging.Logger.GetInstance().LogEvent(
							@"Creating handshake algorithm " + 
							keyCode + 
							" " + 
							handshakeAlgorithm,
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycode), 
							LogEventIds.ValidateKeycodeHandshakeAlgorithmCreated);

						checkCodeResponse = Handshake.HandshakeAlgorithmFactory.Create(handshakeAlgorithm)
							.ComputeResponse(checkCode, DataBase.ClientAppPublicKey, 
											 DataBase.PreCheckClientAppHashKey);

						Logging.Logger.GetInstance().LogDebugEvent(
							@"Pre-Check challenge code: " + 
							checkCode + 
							@", response: " + 
							(string.IsNullOrEmpty(checkCodeResponse) ? "{null}" : "****"),
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycode),
							LogEventIds.ValidateKeycodeHandshakeResponseComputed);
					}
				}

				//
				// Call the web service...
				//

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Entering call web service to validate", 
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodeEntering );

				Logging.Logger.GetInstance().LogDebugEvent(
					@"keyCode: " +
					keyCode,
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodeKeyCode);
				Logging.Logger.GetInstance().LogDebugEvent(
					@"hash: " + 
					(string.IsNullOrEmpty(hash) ? "{null}" : "****"),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodeHash);
				Logging.Logger.GetInstance().LogDebugEvent(
					@"preCacheMode=" + 
					preCacheMode,
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCacheMode);
				// The delivery engine is fixed to Html5 here and in the SOAP call below; no caller
				// value changes it.
				Logging.Logger.GetInstance()
						   .LogDebugEvent(
							String.Format(@"Engine={0}", SecureClientCore.AssessmentService.EDeliveryEngine.Html5),
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycode), 
							LogEventIds.ValidateKeycodeEngine);
				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(
						@"PreCheckClientAppName: {0}, PreCheckHashingConfigurationId: {1}",
						DataBase.PreCheckClientAppName,
						DataBase.PreCheckHashingConfigurationId),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCheckConfiguration);
				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"PreCheckHashKey: {0}", checkCode),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCheckHashKey);

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Client response to Pre-Check hash key: " + 
					(string.IsNullOrEmpty(checkCodeResponse) ? "{null}" : "****"),
					nameof(CAssessmentServiceWeb), 
					nameof(ValidateKeycode), 
					LogEventIds.ValidateKeycodePreCheckHashKeyResponse);

				// Same retry rule as the admin variant: one fewer attempt than the configured
				// constant, with sleeps of 18 * i ms starting at 18.
				for ( int i = 1; i <= m_webServiceMaximumRetry; i++ )
				{
					try
					{
						// Shares the static lock with the admin validation, so only one of the two
						// SOAP validations runs at a time across the process's instances of this
						// class.
						lock(_soapLock)
						{
							Logging.Logger.GetInstance().LogDebugEvent(
								@"About to call AssessmentService.ValidateKeycode after acquiring _soapLock",
								nameof(CAssessmentServiceWeb), 
								nameof(ValidateKeycode), 
								LogEventIds.ValidateKeycodeAboutToCall );

							// Sends the keycode, hash, precache flag, fixed engine, both PreCheck
							// settings, the challenge and the computed response in one call.
							string r = AssessmentService.ValidateKeycode(
								keyCode, 
								hash, 
								preCacheMode,
								SecureClientCore.AssessmentService.EDeliveryEngine.Html5, 
								DataBase.PreCheckClientAppName,
								DataBase.PreCheckHashingConfigurationId, 
								checkCode, 
								checkCodeResponse
							);

							Logging.Logger.GetInstance()
									   .LogDebugEvent(
										@"Exited call to AssessmentService.ValidateKeycode",
										nameof(CAssessmentServiceWeb), 
										nameof(ValidateKeycode), 
										LogEventIds.ValidateKeycodeCallExited);

							return r;
						}
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance().LogException(
							exception,
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycode), 
							LogEventIds.ValidateKeycodeAttemptException);
						// This error entry adds the keycode and the exception message to the
						// exception already logged, with "{null}" substituted for missing values.
						Logging.Logger.GetInstance().LogError(
							String.Format(
								@"Attempt {0} to validate {1} failed. Message is {2}",
								i + 1,
								keyCode ?? "{null}",
								exception.Message ?? "{null}"),
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycode), 
							LogEventIds.ValidateKeycodeAttemptFailed);
						Thread.Sleep(18*i);
					}
				}

				Logging.Logger.GetInstance()
						   .LogCriticalError (
							@"Web Service Maximum attempts reached",
							nameof(CAssessmentServiceWeb), 
							nameof(ValidateKeycode), 
							LogEventIds.ValidateKeycodeRetriesExhausted);
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="keycode"></param>
		/// <param name="clientAppName"></param>
		/// <param name="hashingConfigId"></param>
		/// <returns></returns>
		public string PreCheck(string keycode, string clientAppName, int hashingConfigId)
		{

			// The keycode and the two settings are logged as received, before any validation.
			Logging.Logger.GetInstance().LogDebugEvent(
				String.Format(@"PreCheck called with keycode {0}, clientAppName={1}, hashingConfigId={2}",
				keycode,
				clientAppName,
				hashingConfigId),
				nameof(CAssessmentServiceWeb), 
				nameof(PreCheck), 
				LogEventIds.PreCheckCalled);

			// Every path through the loop body returns or throws, so it runs once.
			while ( true )
			{
				// Argument problems throw ArgumentException rather than CCoreException, so a
				// caller that catches only CCoreException lets them pass through.
				if ( string.IsNullOrEmpty ( clientAppName ) )
				{
					Logging.Logger.GetInstance()
							   .LogCriticalError (
								@"Empty client app name returned for " + 
								keycode,
								nameof(CAssessmentServiceWeb), 
								nameof(PreCheck),
								LogEventIds.PreCheckClientAppNameEmpty );
					throw new ArgumentException(@"Client name not provided.",
						@"clientAppName");
				}

				// Zero and negative ids are rejected here, matching the checks the validate
				// methods make before calling.
				if ( hashingConfigId <= 0 )
				{
					Logging.Logger.GetInstance().LogCriticalError(
						String.Format(@"Hashing configuration ID {0} is invalid for keycode {1}",
						hashingConfigId, keycode),
						nameof(CAssessmentServiceWeb), 
						nameof(PreCheck), 
						LogEventIds.PreCheckHashingConfigInvalid );
					throw new ArgumentException(@"Hashing configuration ID out of range.",
						@"hashingConfigId");
				}

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Validating an exam using the resilliant method",
					nameof(CAssessmentServiceWeb), 
					nameof(PreCheck), 
					LogEventIds.PreCheckStarting);

				// The connection flag is checked once; later connection loss appears as failed
				// attempts in the loop below.
				if ( !CConnection.GetInstance().IsConnected )
				{
					Logging.Logger.GetInstance()
							   .LogError(
								@"Unable to contact servers for checking optional configuration items for keycode " + 
								keycode,
								nameof(CAssessmentServiceWeb), 
								nameof(PreCheck), 
								LogEventIds.PreCheckNotConnected);
					throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
				}

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Connection to servers is available",
					nameof(CAssessmentServiceWeb), 
					nameof(PreCheck), 
					LogEventIds.PreCheckConnected);

				// The REST endpoint is built from DELIVERY_ROOT only. Unlike GetInstance, there is
				// no SERVER_ROOT fallback, so a blank value fails the call.
				string deliveryRoot = ConstantsFactory.GetConstants().DELIVERY_ROOT;

				Logging.Logger.GetInstance().LogDebugEvent(
					@"CAssessmentServiceWeb.ConstantsFactory.GetConstant().DELIVERY_ROOT=" + 
					( deliveryRoot ?? "null" ),
					nameof(CAssessmentServiceWeb), 
					nameof(PreCheck), 
					LogEventIds.PreCheckDeliveryRoot);

				// A whitespace-only root counts as blank and is reported as a communication error.
				if ( string.IsNullOrWhiteSpace ( deliveryRoot ) )
				{
					Logging.Logger.GetInstance()
							   .LogCriticalError (
								@"Delivery root for obtaining content was empty for keycode " +
								keycode,
								nameof(CAssessmentServiceWeb), 
								nameof(PreCheck), 
								LogEventIds.PreCheckDeliveryRootEmpty );
					throw new CCoreException(
						EErrorCodes.ErrorCommunicationWithWebServices);
				}

				// Trailing '*' characters are trimmed and "/Client/" is appended. The trailing
				// slash makes the relative path below resolve under Client: a root R* becomes
				// R/Client/, and the request URI becomes
				// R/Client/PreCheck/AssessmentService.svc/PreCheck. A root that is not an absolute
				// URI makes this constructor throw UriFormatException.
				Uri baseUri = new Uri ( deliveryRoot.TrimEnd ( '*' ) + "/Client/" );

				//
				// Finish off the request URI.
				//

				Uri requestUri = new Uri ( baseUri, @"PreCheck/AssessmentService.svc/PreCheck" );

				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"Creating REST API client to access {0}", baseUri),
					nameof(CAssessmentServiceWeb), 
					nameof(PreCheck), 
					LogEventIds.PreCheckCreatingClient);

				Logging.Logger.GetInstance().LogDebugEvent(
					String.Format(@"Post as JSON object to {0}",
					requestUri),
					nameof(CAssessmentServiceWeb), 
					nameof(PreCheck), 
					LogEventIds.PreCheckRequestUri);

				//
				// Request body structure...
				//

				var requestObject = new
				{
					keycode, 
					clientAppName, 
					hashingConfigId
				};

				Logging.Logger.GetInstance().LogDebugEvent(
					@"Request body created",
					nameof(CAssessmentServiceWeb), 
					nameof(PreCheck), 
					LogEventIds.PreCheckRequestCreated);

				// Six attempts, i = 0 to 5. Unlike the SOAP wrappers, the sixth failure throws
				// from inside the catch, so the sleeps are only 0, 18, 36, 54 and 72 ms.
				for ( int i = 0; i <= 5; i++ )
				{
					try
					{
						// Each attempt gets a fresh client, created with the shared logger and
						// disposed by the using block whether the attempt returns or throws.
						using (RestApiClient.RestApiClient client = new RestApiClient.RestApiClient ( Logging.Logger.GetInstance() ))
						{
							//
							// Configure the client class - no headers...
							//

							client.Configure ( null, baseUri, null );

							// The anonymous object is posted as JSON; its property names keycode,
							// clientAppName and hashingConfigId come from the variable names, and
							// the call returns a task.
							var r = client.PostAsJsonAsync<Handshake.PreCheckResponse>(requestObject, requestUri);
							// Wait blocks the calling thread. A failure inside the task surfaces
							// as an AggregateException and is handled by the first catch;
							// exceptions thrown before the task exists go to the second catch.
							r.Wait();
							Logging.Logger.GetInstance().LogDebugEvent(
								@"Obtained correct response to Pre-check, keycode=" + 
								keycode,
								nameof(CAssessmentServiceWeb), 
								nameof(PreCheck), 
								LogEventIds.PreCheckResponseReceived);

							// The typed result is serialised back to a JSON string, which both
							// validate methods then deserialise again; a null Result serialises as
							// "null".
							return JsonConvert.SerializeObject ( r.Result );
						}

					}
					catch(AggregateException exx)
					{
						// The innermost cause is used for the summary lines, while the loop below
						// still lists every level of the chain.
						Exception root = GetRootException(exx);

						Logging.Logger.GetInstance().LogError(
							String.Format(
								@"Attempt {0} to call PreCheck for keycode {1} and clientApp name {2} and hashingConfigId {3} failed. Exception: {4}",
								i+1,
								keycode,
								clientAppName,
								hashingConfigId,
								root.Message),
							nameof(CAssessmentServiceWeb), 
							nameof(PreCheck), 
							LogEventIds.PreCheckAggregateAttemptFailed );
						Logging.Logger.GetInstance().LogError(
							@"> Exception type: " + 
							root.GetType().FullName,
							nameof(CAssessmentServiceWeb), 
							nameof(PreCheck), 
							LogEventIds.PreCheckAggregateExceptionType);
						Logging.Logger.GetInstance().LogError(
							@"> Stack trace: " + 
							root.StackTrace,
							nameof(CAssessmentServiceWeb), 
							nameof(PreCheck), 
							LogEventIds.PreCheckAggregateStackTrace);

						Exception current = exx;
						// Walks the InnerException chain from the aggregate downwards, logging
						// each level with its depth and stopping after 160 levels. For an
						// aggregate this follows only its first inner exception.
						for(int d = 0; d < 160 && null != current; ++d )
						{
							Logging.Logger.GetInstance().LogError(
								String.Format(
									@">> {0} Exception {1}: {2}", 
									d, 
									current.GetType().FullName,
									current.Message
									), 
								nameof(CAssessmentServiceWeb), 
								nameof(PreCheck), 
								LogEventIds.PreCheckAggregateChain);
							current = current.InnerException;
						}


						// Only the sixth failure (i == 5) ends the method, after the root
						// exception's full text has been logged; earlier failures sleep 18 * i ms
						// and retry.
						if ( i == 5 )
						{
							Logging.Logger.GetInstance()
									   .LogCriticalError (
										@"Web Service Maximum attempts reached for " + 
										keycode,
										nameof(CAssessmentServiceWeb), 
										nameof(PreCheck), 
										LogEventIds.PreCheckAggregateRetriesExhausted);

							Logging.Logger.GetInstance()
									   .LogCriticalError (
										@"Outer exception " + 
										root.ToString(),
										nameof(CAssessmentServiceWeb), 
										nameof(PreCheck), 
										LogEventIds.PreCheckAggregateOuterException);

							throw new CCoreException(
								EErrorCodes.ErrorCommunicationWithWebServices);
						}
						else
						{
							Thread.Sleep ( 18 * i );
						}

					}
					catch ( Exception ex )
					{
						// Non-aggregate failures follow the same retry rule, but log the exception
						// itself and only one level of inner exception.
						Logging.Logger.GetInstance()
								   .LogError (
									String.Format(
										@"Attempt {0} to call PreCheck for keycode {1} failed. Exception: {2}",
										i+1,
										keycode,
										ex.Message),
									nameof(CAssessmentServiceWeb), 
									nameof(PreCheck), 
									LogEventIds.PreCheckAttemptFailed );

						Logging.Logger.GetInstance()
								   .LogError (
									@"> Exception type: " + 
									ex.GetType().FullName,
									nameof(CAssessmentServiceWeb), 
									nameof(PreCheck), 
									LogEventIds.PreCheckExceptionType);

						Logging.Logger.GetInstance()
								   .LogError (
									@"> Stack trace: " + 
									ex.StackTrace,
									nameof(CAssessmentServiceWeb), 
									nameof(PreCheck), 
									LogEventIds.PreCheckStackTrace);

						if(null != ex.InnerException )
						{
							Logging.Logger.GetInstance()
									   .LogError (
										@"> Inner exception " + 
										ex.InnerException.GetType().FullName + 
										"=>" + 
										ex.InnerException.Message,
										nameof(CAssessmentServiceWeb), 
										nameof(PreCheck), 
										LogEventIds.PreCheckInnerException);
						}

						// As in the aggregate branch, the final attempt turns the failure into
						// ErrorCommunicationWithWebServices and logs the full exception text
						// first.
						if ( i == 5 )
						{
							Logging.Logger.GetInstance()
									   .LogCriticalError (
										@"Web Service Maximum attempts reached for " + 
										keycode,
										nameof(CAssessmentServiceWeb), 
										nameof(PreCheck), 
										LogEventIds.PreCheckRetriesExhausted);
							Logging.Logger.GetInstance()
									   .LogCriticalError (
										String.Format(@"Outer exception: {0}", ex),
										nameof(CAssessmentServiceWeb), 
										nameof(PreCheck), 
										LogEventIds.PreCheckOuterException );
							throw new CCoreException(
								EErrorCodes.ErrorCommunicationWithWebServices);
						}
						else
						{
							Thread.Sleep ( 18 * i );
						}

					}

				}

				Logging.Logger.GetInstance()
						   .LogCriticalError (
							@"PreCheck failed for keycode " + 
							keycode,
							nameof(CAssessmentServiceWeb), 
							nameof(PreCheck), 
							LogEventIds.PreCheckFailed);
				throw new CCoreException(
					EErrorCodes.ErrorCommunicationWithWebServices);
			}
		}

		/// <summary>
		/// Get the exception root
		/// </summary>
		/// <param name="exception"></param>
		/// <returns></returns>
		Exception GetRootException(Exception exception)
		{
			// A single-inner aggregate is unwrapped first; after that, any exception with an inner
			// one is followed down. The result is the deepest exception on the first-inner path: A
			// wrapping B wrapping C returns C.
			var aggregate = exception as AggregateException;
			if ( null != aggregate &&
				( 1 == aggregate.InnerExceptions.Count ) )
			{
				return GetRootException ( aggregate.InnerException );
			}

			// An aggregate with several inner exceptions skips the branch above, but its
			// InnerException, the first of them, is still followed here.
			if ( ( null != exception.InnerException ) )
			{
				return GetRootException ( exception.InnerException );
			}

			// An exception with no inner exception is its own root; the recursion is as deep as
			// the chain is long.
			return exception;
		}



		/// <summary>
		/// 
		/// </summary>
		/// <param name="token"></param>
		/// <param name="examInstanceId"></param>
		/// <param name="keyCode"></param>
		/// <param name="hash"></param>
		/// <param name="clientInformation"></param>
		/// <param name="isPrecacheMode"></param>
		/// <returns></returns>
		public virtual string ConfirmCandidateDetailsForSecureClient(string token, int examInstanceId, string keyCode,
				string hash, string clientInformation, bool isPrecacheMode)
		{
			// Throws before any attempt when offline; the overridable method keeps the same
			// contract for subclasses unless they change it.
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}

			// Six attempts with sleeps of 0 to 90 ms, each failure logged with the runtime type
			// name.
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					return this.AssessmentService.ConfirmCandidateDetailsForSecureClient(token, examInstanceId, 
																						keyCode, 
																						hash, clientInformation, 
																						isPrecacheMode);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								GetType().FullName, 
								System.Reflection.MethodBase.GetCurrentMethod().Name, 
								LogEventIds.ConfirmCandidateDetailsAttemptFailed);

					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"Web Service Maximum attempts reached",
						GetType().FullName, 
						System.Reflection.MethodBase.GetCurrentMethod().Name,
						LogEventIds.ConfirmCandidateDetailsRetriesExhausted);

			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="token"></param>
		/// <param name="examInstanceId"></param>
		/// <param name="clientInformation"></param>
		/// <returns></returns>
		public virtual string SynchroniseClientInfo(string token, int examInstanceId, string clientInformation)
		{
			//
			// This function does not throw... it returns empty string which may
			// be interpreted just as it is.

			if (CConnection.GetInstance().IsConnected)
			{
				// Attempts run from i = 1 to m_webServiceMaximumRetry, one fewer than the
				// constant, with sleeps starting at 18 ms.
				for(int i = 1; i <= m_webServiceMaximumRetry; i++ )
				{
					try
					{
						// Reuses the proxy's ConfirmCandidateDetailsForSecureClient with empty
						// keycode and hash and isPrecacheMode false, so only the token, exam
						// instance and client information are sent.
						return this.AssessmentService.ConfirmCandidateDetailsForSecureClient(token, examInstanceId, "", "",
							clientInformation, false);
					}
					catch ( Exception exception )
					{
						// These entries carry empty class and method names and are told apart only
						// by their event ids.
						Logging.Logger.GetInstance()
								   .LogException (
									exception,
									"",
									"",
									LogEventIds.SynchroniseClientInfoAttemptFailed );

						Thread.Sleep(18 * i);
					}
				}

				Logging.Logger.GetInstance()
						   .LogCriticalError (
							"Web Service Maximum attempts reached",
							"",
							"",
							LogEventIds.SynchroniseClientInfoRetriesExhausted );

				// Exhaustion returns an empty string instead of throwing, the same value returned
				// when not connected, so the result alone cannot distinguish the two cases.
				return "";
			}


			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"Web Service Maximum attempts reached",
						"",
						"",
						LogEventIds.SynchroniseClientInfoNotConnected);

			return "";
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="token"></param>
		/// <returns></returns>
		/// <exception cref="CCoreException">
		/// </exception>
		public string GetSystemTime(string token)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Six attempts; failures are not logged per attempt, only at exhaustion.
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					return this.AssessmentService.GetSystemTime(token);
				}
				catch ( Exception )
				{
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"Web Service Maximum attempts reached",
						GetType().FullName, 
						System.Reflection.MethodBase.GetCurrentMethod().Name,
						LogEventIds.GetSystemTimeRetriesExhausted);

			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <returns>
		/// The document xml
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string GetExamSummaryFeedbackResultForExamInstance(string token, int examInstanceId, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Attempts run from i = 0 to m_webServiceMaximumRetry, which is the configured
			// constant's count; failures are not logged per attempt.
			for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					return this.AssessmentService.GetExamSummaryFeedbackResultForExamInstance(token, examInstanceId, hash);
				}
				catch ( Exception )
				{
					Thread.Sleep(18 * i);
				}
			}

			// Class and method names are passed as fixed strings here instead of being read
			// through reflection.
			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"Web Service Maximum attempts reached", 
						"CAssessmentServiceWeb", 
						"GetExamSummaryFeedbackResultForExamInstance",
						LogEventIds.GetExamSummaryFeedbackRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="dataXML">
		/// The log data.
		/// </param>
		/// <returns>
		/// The server response
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string SyncSecureClientLogsWithSecureAssessCentral(string token, string dataXML)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					// The wrapper's name differs from the proxy method it calls,
					// SyncSecureLocalLogsintoSecureAsessCentralserver, which receives the token
					// and the log XML unchanged.
					return this.AssessmentService.SyncSecureLocalLogsintoSecureAsessCentralserver(token, dataXML);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.SyncLogsAttemptFailed);

					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"Web Service Maximum attempts reached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.SyncLogsRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">see description here
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <param name="hash">
		/// The hash.
		/// </param>
		/// <returns>
		/// The exam script
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string GetExamScriptForSecureClient(string token, int examInstanceId, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					// Calls the proxy's _v2 method; six attempts with sleeps of 0 to 90 ms.
					return this.AssessmentService.GetExamScriptForSecureClient_v2(token, examInstanceId, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.GetExamScriptAttemptFailed);
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"GetExamScriptForSecureClient" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.GetExamScriptRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// GetExamInstanceStatus
		/// </summary>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <returns>
		/// The StatusChangedException
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string GetExamInstanceStatus(string token, int examInstanceId, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Makes the configured constant's number of attempts, logging each failure.
			for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					return this.AssessmentService.GetExamInstanceStatus(token, examInstanceId, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.GetExamInstanceStatusAttemptFailed);
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"GetExamInstanceStatus" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.GetExamInstanceStatusRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// GetExamInstanceStatusFromKeycode
		/// </summary>
		/// <param name="keycode">
		/// The keycode.
		/// </param>
		/// <returns>
		/// The StatusChangedException
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string GetExamInstanceStatusFromKeycode ( string keycode, string hash )
		{
			if ( !CConnection.GetInstance ( ).IsConnected )
			{
				throw new CCoreException ( EErrorCodes.ErrorCommunicationWithWebServices );
			}

			// Same attempt count as GetExamInstanceStatus, but the exam is identified by keycode
			// and hash instead of token and instance id.
			for ( int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					return this.AssessmentService.GetExamInstanceStatusFromKeycode (keycode, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
								MethodBase.GetCurrentMethod ( ).Name,
								LogEventIds.GetExamInstanceStatusFromKeycodeAttemptFailed );
					Thread.Sleep ( 18 * i );
				}
			}

			// Uses the same message text as GetExamInstanceStatus; only the event id tells the two
			// apart.
			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"GetExamInstanceStatus" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
						MethodBase.GetCurrentMethod ( ).Name,
						LogEventIds.GetExamInstanceStatusFromKeycodeRetriesExhausted);

			throw new CCoreException ( EErrorCodes.ErrorCommunicationWithWebServices );
		}

		/// <summary>
		/// Allows a client (in this case the marking server) to obtain the paper text of the item
		/// The format of this paper text is specific rubric in a proprietary XML format.
		/// </summary>
		/// <param name="token">Authentication token</param>
		/// <param name="itemId">The item ID</param>
		/// <param name="itemVersion">The item version ID</param>
		/// <returns>The paper text</returns>
		[Obsolete ( "Server method removed" )]
		public string getMarkSchemeDocumentForItem(string token, string itemId, int itemVersion) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// Sets the status of an exam with and instance id
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <param name="status">
		/// The status.
		/// </param>
		/// <param name="hash">The hash.</param>
		/// <returns>
		/// A string representation of the SetStatus Result
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public virtual string SetExamInstanceStatusForSecureClient(string token, int examInstanceId, int status, string hash)
		{
			// The connection check wraps the whole loop, so both exhaustion and no connection end
			// in the same ErrorCommunicationWithWebServices.
			if (CConnection.GetInstance().IsConnected)
			{
				for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
				{
					try
					{
						// The requested status is passed through to the proxy's
						// SetExamStatusInProgressForSecureClient; this wrapper does not restrict
						// its value.
						return this.AssessmentService.SetExamStatusInProgressForSecureClient(token, examInstanceId,
																								 status, hash);
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.SetExamInstanceStatusAttemptFailed );

						Thread.Sleep ( 18 * i );
					}
				}

				Logging.Logger.GetInstance()
							   .LogCriticalError (
								"SetExamInstanceStatusForSecureClient" + "WebServiceMaximumAttemptsReached",
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.SetExamInstanceStatusRetriesExhausted);
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Validates the pin in the ExamUpdateService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <param name="pinNumber">
		/// The pin number.
		/// </param>
		/// <param name="hash">
		/// The hash.
		/// </param>
		/// <returns>
		/// a string representation of the result
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string ValidatePin(string token, int examInstanceId, string pinNumber, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Six attempts with sleeps of 0 to 90 ms.
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					return this.AssessmentService.ValidatePin(token, examInstanceId, pinNumber, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.ValidatePinAttemptFailed);
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"ValidatePin" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.ValidatePinRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Sets an exam user's navigation and item responses for an exam running against AdministerMe
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <param name="userNavigationAndItemXml">
		/// The user navigation and item xml.
		/// </param>
		/// <param name="hash">
		/// The hash.
		/// </param>
		/// <returns>
		/// A string representation of the outcome
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public virtual string SetExamUserNavigationAndItemResponsesForSecureClientAdmin(
			string token, string candidateToken,
			int examInstanceId, string userNavigationAndItemXml,
			string hash,
			string clientInformation,
			string mydocumentXml,
			byte[] documentZip,
			string Filter,
			ref string myReturnDocIdXml
			)
		{
			if (CConnection.GetInstance().IsConnected)
			{
				for(int i = 0; i <= 5; i++ )
				{
					try
					{
						// The longer timeout is set at the start of every attempt, and the finally
						// below puts ASSESSMENTSERVICE_TIMEOUT back after every attempt,
						// successful or not, so later calls on the shared proxy run with the
						// normal timeout.
						this.AssessmentService.Timeout
							=
								ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;

						// Sends this computer's machine name along. myReturnDocIdXml is passed by
						// reference, so whatever the proxy assigns to it reaches the caller.
						return this.AssessmentService.SetExamUserNavigationAndItemResponsesForSecureClientAdmin(
							token,
							candidateToken,
							examInstanceId,
							userNavigationAndItemXml, hash,
							System.
								Environment.
											MachineName,
							clientInformation,
							mydocumentXml,
							documentZip,
							Filter,
							ref myReturnDocIdXml);
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.SetResponsesAdminAttemptFailed);

						Thread.Sleep(18 * i);
					}
					finally
					{
						// The finally runs even after the return above, so the timeout is restored
						// before the result reaches the caller.
						this.AssessmentService.Timeout
							=
								ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
					}
				}

				Logging.Logger.GetInstance()
							   .LogCriticalError (
								"SetExamUserNavigationAndItemResponses" + 
								"WebServiceMaximumAttemptsReached",
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.SetResponsesAdminRetriesExhausted );

				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}

			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Sets an exam user's navigation and item responses
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <param name="userNavigationAndItemXml">
		/// The user navigation and item xml.
		/// </param>
		/// <param name="hash">
		/// The hash.
		/// </param>
		/// <param name="type">
		/// The type.
		/// </param>
		/// <returns>
		/// A string representation of the outcome; empty when not connected,
		/// or a description of the last error when all attempts failed
		/// </returns>
		public string SetExamUserNavigationAndItemResponses(string token, int examInstanceId, string userNavigationAndItemXml, string hash,
			AssessmentService.EResponseType type)
		{
			// Starts empty, so a call made while not connected returns "" without any attempt.
			string result = String.Empty;

			if (CConnection.GetInstance().IsConnected)
			{
				// Four attempts, i = 0 to 3, sleeping 0, 18, 36 and 54 ms after the failures.
				for(int i = 0; i <= 3; i++ )
				{
					try
					{
						// The timeout is raised for this call and restored by the finally below,
						// as in the admin variant.
						this.AssessmentService.Timeout
							=
								ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;
						result = this.AssessmentService.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2(
							token, examInstanceId, userNavigationAndItemXml, hash,
							type);

						return result;
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name, 
								LogEventIds.SetResponsesAttemptFailed );

						// A CCoreException is created only to borrow its ErrorCode and Message for
						// the returned text, which has the form "Error code: X, message: Y."; it
						// is never thrown, and each failed attempt overwrites the text.
						CCoreException coreException = new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
						result = "Error code: " + coreException.ErrorCode + ", message: " + coreException.Message + ".";

						// This critical entry is written after every failed attempt, not only
						// after the last one.
						Logging.Logger.GetInstance()
								   .LogCriticalError (
									"SetExamUserNavigationAndItemResponses" + "WebServiceMaximumAttemptsReached",
									MethodBase.GetCurrentMethod().DeclaringType
													  .FullName,
									MethodBase.GetCurrentMethod().Name,
									LogEventIds.SetResponsesAttemptError);

						Thread.Sleep(18*i);
					}
					finally
					{
						this.AssessmentService.Timeout
							=
								ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
					}
				}
			}
			// After four failures the last error text is returned instead of an exception, so
			// callers have to inspect the string to detect failure.
			return result;
		}

		/// <summary>
		/// The get item response.
		/// </summary>
		/// <param name="token">
		/// The token.
		/// </param>
		/// <param name="itemId">
		/// The item id.
		/// </param>
		/// <param name="itemVersion">
		/// The item version.
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <param name="hash">
		/// The hash.
		/// </param>
		/// <returns>
		/// The The get item response<see cref="string" />.
		/// </returns>
		/// <exception cref="CCoreException">
		/// </exception>
		public string GetItemResponse(string token, string itemId, int itemVersion, int examInstanceId, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Makes the configured constant's number of attempts; each failure is logged before
			// the sleep.
			for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					return this.AssessmentService.GetItemResponse(token, itemId, itemVersion, examInstanceId, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException (
								exception,
								MethodBase.GetCurrentMethod().DeclaringType
												  .FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.GetItemResponseAttemptFailed );
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"SetExamUserNavigationAndItemResponses" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name, 
						LogEventIds.GetItemResponseRetriesExhausted );
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <returns>
		/// A string representation of the outcome
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string SubmitExam(string token, int examInstanceId, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Makes the configured constant's number of attempts, with sleeps of 18 * i ms
			// starting at 0.
			for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					return this.AssessmentService.SubmitExam(token, examInstanceId, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
								MethodBase.GetCurrentMethod ( ).Name,
								LogEventIds.SubmitExamAttemptFailed );
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"SubmitExam" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
						MethodBase.GetCurrentMethod ( ).Name,
						LogEventIds.SubmitExamRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examSessionId">
		/// The exam session id.
		/// </param>
		/// <param name="sectionId">
		/// The section id.
		/// </param>
		/// <returns>
		/// A string representation of the outcome, or null when not connected
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string SubmitSectionOutcome(
			string token, int examSessionId,
			int sectionId, string encryptedSectionOutcome, string hash)
		{
			string result;

			// Not connected returns null rather than throwing, whereas exhaustion below throws.
			if (!CConnection.GetInstance().IsConnected)
			{
				return null;
			}
			for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					// The encrypted outcome and the hash are passed to the service as received; no
					// encryption happens here.
					result = this.AssessmentService.SubmitSectionOutcome(token, examSessionId, sectionId, encryptedSectionOutcome, hash);
					return result;
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
								MethodBase.GetCurrentMethod ( ).Name,
								LogEventIds.SubmitSectionOutcomeAttemptFailed);
					Thread.Sleep(18 * i);
				}
			}

			string message = "SubmitSectionOutcome" + "WebServiceMaximumAttemptsReached";
			Logging.Logger.GetInstance()
					   .LogCriticalError (
						message,
						MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
						MethodBase.GetCurrentMethod ( ).Name, 
						LogEventIds.SubmitSectionOutcomeRetriesExhausted);

			// This CCoreException carries the message text as well as the error code.
			throw new CCoreException(message, EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="token"></param>
		/// <param name="examInstanceId"></param>
		/// <param name="documentXml"></param>
		/// <param name="documentZip"></param>
		/// <param name="fileFilter"></param>
		/// <returns></returns>
		/// <exception cref="CCoreException"></exception>
		public string UploadDocumentsForExamSessionForSecureClientResilence(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}

			// The catch below throws rather than continuing, so a failed upload is not retried and
			// is reported as ErrorUploadingDocuments. The code after the loop runs only if the
			// loop makes no attempt at all.
			for(int i = 0; i <= m_webServiceMaximumRetry; i++ )
			{
				try
				{
					// The raised timeout applies only to this call; the finally restores
					// ASSESSMENTSERVICE_TIMEOUT whether the upload returned or threw.
					this.AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;
					return this.AssessmentService.UploadDocumentsForExamSessionForSecureClientResilence(token, examInstanceId, documentXml, documentZip, fileFilter);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod ( ).DeclaringType.FullName,
								MethodBase.GetCurrentMethod ( ).Name,
								LogEventIds.UploadDocumentsFailed);
					// Besides the logger, the message is also written to standard output.
					Console.WriteLine(exception.Message);
					throw new CCoreException(EErrorCodes.ErrorUploadingDocuments);
				}
				finally
				{
					this.AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"UploadDocumentsForExamSessionForSecureClientResilence" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType.FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.UploadDocumentsRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id.
		/// </param>
		/// <returns>
		/// The document xml
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		public string GetResultForExamInstance(string token, int examInstanceId, string hash)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Six attempts with sleeps of 0 to 90 ms.
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					return this.AssessmentService.GetResultForExamInstance(token, examInstanceId, hash);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.GetResultAttemptFailed);
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"GetResultForExamInstance" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.GetResultRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="centreCode">
		/// The centre code.
		/// </param>
		/// <returns>
		/// The centre id
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		[Obsolete ( "Server method removed" )]
		public string GetCentreIDForCentreCode(string token, string centreCode) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// </summary>
		/// <param name="token">
		/// The token
		/// </param>
		/// <param name="id">
		/// The id.
		/// </param>
		/// <returns>
		/// The centre code.
		/// </returns>
		/// <exception cref="CCoreException">
		/// When a communications error occurs.
		/// </exception>
		[Obsolete ( "Server method removed" )]
		public string GetCentreCodeForCentreID(string token, int id) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// 
		/// </summary>
		/// <param name="token"></param>
		/// <param name="centreCode"></param>
		/// <returns></returns>
		[Obsolete ( "Server method removed - complex type no longer exists" )]
		public object GetExamsForAutoSynchronisationForCentre ( string token, int centreCode ) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// Calls the method with the same name on the AssessmentService
		/// The URL will point to a WebServices service that responds with
		/// the download URL.
		/// </summary>
		/// <param name="token">
		/// The intent-to-administer token
		/// </param>
		/// <param name="examInstanceId">
		/// The exam instance id
		/// </param>
		/// <returns>
		/// The download URL
		/// </returns>
		[Obsolete ( "Server method removed" )]
		public string GetStyleProfileReportUrl(string token, int examInstanceId, string hash) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// Ping the server
		/// </summary>
		/// <returns>
		/// </returns>
		public string Ping() => this.AssessmentService.Ping();

		/// <summary>
		/// get file attach item data
		/// </summary>
		/// <param name="token">
		/// </param>
		/// <param name="examInstanceId">
		/// </param>
		/// <returns>
		/// </returns>
		/// <exception cref="CCoreException">
		/// </exception>
		public string GetFileAttachItemsData(string token, int examInstanceId)
		{
			if (!CConnection.GetInstance().IsConnected)
			{
				throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
			}
			// Six attempts with sleeps of 0 to 90 ms, each failure logged.
			for(int i = 0; i <= 5; i++ )
			{
				try
				{
					return this.AssessmentService.GetFileAttachItemsData(token, examInstanceId);
				}
				catch ( Exception exception )
				{
					Logging.Logger.GetInstance()
							   .LogException(
								exception, 
								MethodBase.GetCurrentMethod().DeclaringType.FullName,
								MethodBase.GetCurrentMethod().Name,
								LogEventIds.GetFileAttachItemsDataAttemptFailed);
					Thread.Sleep(18 * i);
				}
			}

			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"GetFileAttachItemsData" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType.FullName,
						MethodBase.GetCurrentMethod().Name,
						LogEventIds.GetFileAttachItemsDataRetriesExhausted);
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// check exams state
		/// </summary>
		/// <param name="exams">
		/// </param>
		/// <returns>
		/// </returns>
		/// <exception cref="CCoreException">
		/// </exception>
		public string CheckExamsState(AssessmentService.ExamKeyCodeWithHash[] exams)
		{
			// When not connected the loop is skipped entirely.
			if (CConnection.GetInstance().IsConnected)
			{
				for(int i = 0; i <= 5; i++ )
				{
					try
					{
						return this.AssessmentService.CheckExamsState(exams);
					}
					catch ( Exception exception )
					{
						Logging.Logger.GetInstance()
								   .LogException (
									exception,
									MethodBase.GetCurrentMethod().DeclaringType
													  .FullName,
									MethodBase.GetCurrentMethod().Name,
									LogEventIds.CheckExamsStateAttemptFailed);

						Thread.Sleep(18 * i);
					}
				}
			}

			// Reached both after six failures and when not connected, so both cases write the same
			// "maximum attempts" entry and throw the same code.
			Logging.Logger.GetInstance()
					   .LogCriticalError (
						"CheckExamsState" + "WebServiceMaximumAttemptsReached",
						MethodBase.GetCurrentMethod().DeclaringType
										  .FullName,
						MethodBase.GetCurrentMethod().Name, 
						LogEventIds.CheckExamsStateRetriesExhausted );
			throw new CCoreException(EErrorCodes.ErrorCommunicationWithWebServices);
		}

		/// <summary>
		/// Download Audio media
		/// </summary>
		/// <param name="token"></param>
		/// <param name="documentId"></param>
		/// <param name="itemId"></param>
		/// <param name="examSessionId"></param>
		/// <returns></returns>
		[Obsolete ( "Server method removed" )]
		public string DownloadAudioChunks(string token, int documentId, string itemId, int examSessionId) =>
			throw new NotSupportedException ( "Removed as part of the resiliant secure client" );

		/// <summary>
		/// LogMessage
		/// </summary>
		/// <param name="token">
		/// </param>
		/// <param name="message">
		/// </param>
		/// <param name="level">
		/// </param>
		/// <returns>
		/// </returns>
		public string LogMessage(string token, string message, AssessmentService.ELoggingLevel level) =>
			this.AssessmentService.LogMessage(token, message, level);

		/// <summary>
		/// Gets a digest of item content package encryption keys for this particular token/exams/form
		/// </summary>
		/// <param name="token">
		/// </param>
		/// <returns>
		/// </returns>
		/// <exception cref="CCoreException">
		/// </exception>
		public Dictionary<string, SecureString> GetExamItemEncryptionKeysForSecureClient(string token,
				int examInstanceId, string hash)
		{
			// The dictionary is created once, outside the lambda, so every attempt writes into the
			// same object. Entries from an attempt that failed part-way stay in it unless a later
			// attempt overwrites them.
			Dictionary<string, SecureString> encryptionKeys = new Dictionary<string, SecureString>();

			// The lambda is handed to the shared executor together with the values 6 and 18 and
			// logging details whose template formats the exam instance id. This method returns
			// whatever the executor returns.
			return m_executionWithRetriesService.ExecuteMethod( 
				attempt =>
				{
					// A null response would throw at StartsWith; only a response that begins with
					// the <XItemsExtraData> tag is parsed.
					string xkey = AssessmentService.GetExamItemsExtraInfoForSecureClient(
						token, examInstanceId, hash);

					if(xkey.StartsWith("<XItemsExtraData>"))
					{
						//
						// Deserialise the XML from the response.
						//

						var document = XDocument.Parse(xkey);
						// One DPAPI-based encryption object serves every item in this response.
						var encryption = new Surpass.Common.Encryption.DpApiEncryption();
						// Each XItemInfo element anywhere in the document adds one entry; a
						// missing keycode or key child throws when .Value is read.
						foreach(var itemInfo in document.Descendants("XItemInfo"))
						{
							string plaintext;
							SecureString encryptedkey;

							string keycode = itemInfo.Element("keycode").Value;

							// The key element holds Base64, which is decoded and read as UTF-8, so
							// the key briefly exists as an ordinary string before it is wrapped.
							plaintext = Encoding.UTF8.GetString(
								System.Convert.FromBase64String(itemInfo.Element("key").Value)
							);

							//
							// This is not transmitted over the network so we don't need to
							// shift-crypt it, just encrypt it with the user id and store it.
							//

							encryptedkey = encryption.ToSecureString ( plaintext );
							// Indexer assignment, so a keycode repeated in the response keeps only
							// its last key instead of throwing.
							encryptionKeys [ keycode ]
								=  encryptedkey;
						}
						return encryptionKeys;
					}

					// Any other response is logged in full at critical level, and the possibly
					// empty dictionary is returned without throwing, so the executor sees a normal
					// return.
					Logging.Logger.GetInstance().LogCriticalError(
						@"GetExamItemsExtraInfoForSecureClient returns = " + xkey,
						nameof(CAssessmentServiceWeb),
						nameof(GetExamItemEncryptionKeysForSecureClient),
						LogEventIds.GetExamItemEncryptionKeysUnexpectedResponse
					);
					return encryptionKeys;

				}, null,
				6,
				18,
				new ExecutionLogDetails
				{
					LoggingMethodName = @"GetExamItemEncryptionKeysForSecureClient",
					LoggingTemplate = @"Get exam item encryption keys for exam instance ID={0} failed",
					LoggingArgs = new object[]{examInstanceId}
				}
			);
		}

		/// <summary>
		/// 
		///  validate key code unified
		/// </summary>
		/// <param name="keyCode">
		/// </param>
		/// <param name="hash">
		/// </param>
		/// <param name="preCacheMode">
		/// </param>
		/// <returns>
		/// </returns>
		public virtual string ValidateKeycodeUnified(string keyCode, string hash, bool preCacheMode) =>
			this.ValidateKeycode(keyCode, hash, preCacheMode);

		
		#endregion

		/// <summary>
		/// Set only by the constructor, from the suffix argument.
		/// </summary>
		public string Suffix { get; private set; }

		/// <summary>
		/// Every configuration read in this class goes through this public static field at the
		/// moment of use. Assigning a different factory changes URLs and timeouts for later calls,
		/// and the retry bound for instances constructed afterwards.
		/// </summary>
		public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

		#region data

		/// <summary>
		/// Backs GetInstance only; CreateInstance does not touch it, so instances made there are
		/// separate from the shared one.
		/// </summary>
		private static CAssessmentServiceWeb m_instance;

		/// <summary>
		/// Static, so it serialises the two SOAP validation calls across every instance of this
		/// class and of its subclasses.
		/// </summary>
		protected static readonly object _soapLock = new object();
		/// <summary>
		/// Set once in the constructor to the configured retry constant minus one.
		/// </summary>
		protected readonly int m_webServiceMaximumRetry;
		/// <summary>
		/// Not readonly, unlike the retry bound; the constructor assigns it the shared executor
		/// singleton.
		/// </summary>
		protected IExecutionWithRetriesService m_executionWithRetriesService;

		/// <summary>
		/// The proxy whose Url, Timeout and Proxy are changed in place by GetInstance, the download
		/// methods and the timeout-raising methods; being internal, it can also be reached by other
		/// code in this assembly.
		/// </summary>
		internal AssessmentService.AssessmentService AssessmentService;

		#endregion
	}
}
