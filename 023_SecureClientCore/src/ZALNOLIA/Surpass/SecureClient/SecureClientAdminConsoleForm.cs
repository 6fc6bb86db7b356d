/*
 * Hosts a locally served admin console page in a Chromium browser control and exposes a set of
 * delegates to that page's script as a registered JS object. Through these delegates the page
 * drives organisation setup, login, exam listing, upload, download, deletion and report export,
 * all handled by the injected services. Login stores the invigilate token, user name and secure
 * client token in fields that later upload, download and re-authentication calls reuse, so Login
 * has to succeed before those calls. Long-running exam work reports back through service events,
 * and the form forwards each one to a script function together with the last stored callback id.
 * SetDistributionMethod opens the invigilator form, whose callback starts the download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Errors;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.Models;
using SecureClient.AdminConsole.Responses;
using SecureClient.Common;
using SecureClientCore;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.AdminConsoleForm.ChromeJsWrappers;
using ZALNOLIA.Surpass.SecureClient.Extensions;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Borderless, maximized window that stays out of the taskbar and is hidden until Overlay shows
    /// it.
    /// </summary>
    public class SecureClientAdminConsoleForm : Form
    {
        private readonly IAwardingOrganisationService _awardingOrganisationService;
        private readonly IAdminConsoleUserService _loginService;
        private readonly IAdminConsoleConfigurationService _configurationService;
        private readonly IAdminConsoleExamsService _examService;
        private readonly IKeycodeCmsLookup _cmsLookup;
        private readonly IAdminConsoleProductService _adminConsoleProductService;
        private readonly ISecureAssessSettingsStorage _saSettingsStorage;
        private readonly IHelperMethods _helper;
        private readonly ISecureclientForm _scForm;
        private readonly IConstants _constants;
        /// <summary>
        /// Created in OnLoad, so it is null until the form first loads.
        /// </summary>
        private SurpassWebBrowser _chromium;
        private string _invigilateToken;
        private string _userName;
        private string _secureClientToken;
        /// <summary>
        /// A single id shared by every outgoing script message. SetDistributionMethod, UploadExams
        /// and UploadFailedExams each overwrite it, so a newer request changes the id sent with
        /// replies to an older one.
        /// </summary>
        private int _callbackId;
        /// <summary>
        /// Created only after a successful login that returned a non-empty secure client token. It
        /// holds the credentials encrypted with that token.
        /// </summary>
        private UserCredentialCache _credCache;
        private System.ComponentModel.IContainer components;

        public SecureClientAdminConsoleForm(IAwardingOrganisationService awardingOrganisationService,
            IAdminConsoleUserService loginService,
            IAdminConsoleExamsService examService,
            IKeycodeCmsLookup cmsLookup,
            ISecureclientForm scForm,
            IAdminConsoleProductService adminConsoleProductService,
            IAdminConsoleConfigurationService configurationService,
            ISecureAssessSettingsStorage secureAssessSettingsStorage,
            ISecureClientFormDependencies dependencies)
        {
            InitializeComponent();
            _awardingOrganisationService = awardingOrganisationService;
            _loginService = loginService;
            _examService = examService;
            _cmsLookup = cmsLookup;
            _scForm = scForm;
            _adminConsoleProductService = adminConsoleProductService;
            _configurationService = configurationService;
            // Only Constants and HelperMethods are read from the dependencies bundle.
            _constants = dependencies.Constants;
            _helper = dependencies.HelperMethods;
            _saSettingsStorage = secureAssessSettingsStorage;

            // Stays hidden until Overlay is called.
            Visible = false;
        }

        /// <summary>
        /// TopMost is switched on and then off again, which lifts the window above others once
        /// without pinning it there.
        /// </summary>
        public void Overlay()
        {
            TopMost = true;
            BringToFront();
            Show();
            TopMost = false;
        }

        /// <summary>
        ///     Creates an instance of object that can be passed to adminConsole.
        /// </summary>
        public AdminConsoleCoreWrapper CreateAdminConsoleWrapperinstance()
        {
            // The wrapper receives these delegates by position, so their order must match its
            // constructor's parameter order.
            return new AdminConsoleCoreWrapper(
                TerminateApplication,
                AddAwardingOrganisation,
                GetListOfAwardingOrganisation,
                Login,
                GetExams,
                UploadExams,
                UploadFailedExams,
                DeleteExams,
                ExportExamsToCsv,
                SetDistributionMethod,
                Authenticate,
                GetProductVersion,
                RetrieveDeferredOrganisation,
                IsOfflineDistributionAllowed,
                GetCurrentDistributionMethod,
                SetupDistributionMethod);
        }

        /// <summary>
        /// The browser is built on load rather than in the constructor. The last step uses
        /// Owner.Handle, so the form must be shown with an owner set.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ToolAddress toolUrl;

            // No separators are added during concatenation. For example, a base of C:\App\, a
            // folder of client\ and a path of admin would give C:\App\client\admin/index.html.
            toolUrl = new ToolAddress($"{GetLocalUrl()}/index.html", string.Empty);
            _chromium = new SurpassWebBrowser(toolUrl)
            {
                Dock = DockStyle.Fill,
                Enabled = true,
                Location = new System.Drawing.Point(0, 0),
                Name = "_chromium",
                TabIndex = 0
            };

            // Calls to this method are dropped unless the DEBUG symbol is defined, so release
            // builds never open DevTools.
            AttachDevTools();

            RegisterAdminConsoleCoreAsJsObject();
            Controls.Add(_chromium);
            // The helper receives this window's handle and the owner's handle to bring this window
            // in front.
            _helper.BringToFront(Handle, Owner.Handle);
        }

        /// <summary>
        ///     Gets local path to adminConsole
        /// </summary>
        /// <returns>Returns the local admin console folder path</returns>
        private string GetLocalUrl()
        {
            return AppDomain.CurrentDomain.BaseDirectory
                   + Properties.Settings.Default.clientAppFolder
                   + Properties.Settings.Default.adminConsolePath;
        }

        /// <summary>
        /// Built the same way as GetLocalUrl, from the base directory plus two settings; it is the
        /// folder where ExportExamsToCsv writes its report.
        /// </summary>
        private string GetCandidateReportFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory
                   + Properties.Settings.Default.clientAppFolder
                   + Properties.Settings.Default.assessmentDeliveryPathForHtml;
        }

        /// <summary>
        ///     Attaches DevTools to the browser
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void AttachDevTools()
        {
            // DevTools can only open after the browser has initialized, hence the event handler.
            _chromium.IsBrowserInitializedChanged += (x, y) => { _chromium.ShowDevTools(); };
        }

        private void RegisterAdminConsoleCoreAsJsObject()
        {
            var jsObject = CreateAdminConsoleWrapperinstance();
            // The page script reaches the delegates under the name AdminConsoleWrapper.
            _chromium.RegisterJsObjectInRepository("AdminConsoleWrapper", jsObject);
        }

        private AwardingOrganisationDto RetrieveDeferredOrganisation()
        {
            // The deferred organisation is looked up using the custom client filename setting.
            return _awardingOrganisationService.GetDeferredInstance(Properties.Settings.Default.CUSTOM_CLIENT_FILENAME);
        }

        public bool IsOfflineDistributionAllowed()
        {
            return _configurationService.IsOfflineDistributionAllowed();
        }

        public int GetCurrentDistributionMethod()
        {
            // Converted to int so the enum value can cross into script.
            return (int) _configurationService.GetCurrentDistributionMethod();
        }

        public void SetupDistributionMethod(DistributionMethod method)
        {
            _configurationService.SetDistributionMethod(method);
        }

        /// <summary>
        /// Only the three download handlers are detached here; the upload handler removes itself in
        /// SendResultOfUploadToAdminConsole.
        /// </summary>
        private void TerminateApplication()
        {
            _examService.OnDownloadExamsProgress -= SendDownloadProgressToGUI;
            _examService.OnDownloadExamsPermissionsCheck -= SendDownloadPermissionCheckResponseToGUI;
            _examService.OnDownloadExamsStarted -= SendDownloadingStartedMessageToGUI;

            // Script calls can arrive off the UI thread, so Close is marshalled with Invoke when
            // required.
            if (InvokeRequired)
                Invoke((MethodInvoker) Close);
            else
                Close();
        }

        private AwardingOrganisationDto AddAwardingOrganisation(string orgCode, string keycode)
        {
            return _awardingOrganisationService.AddAwardingOrganisation(orgCode, keycode);
        }

        private string GetProductVersion()
        {
            return _adminConsoleProductService.GetProductVersion();
        }

        private string GetListOfAwardingOrganisation()
        {
            // The organisation list is returned to the page as a JSON string.
            return JsonConvert.SerializeObject(_awardingOrganisationService
                .GetListOfOrganisationsForCurrentMachine());
        }

        /// <summary>
        /// Returns a failure result with CONNECT_FAILED on a CCoreException, or the service result
        /// on success, incorrect details or a locked account. Any other failure returns null.
        /// Exceptions other than CCoreException thrown by the login call propagate to the caller.
        /// </summary>
        private LoginResult Login(string orgCode, string username, SecureString password)
        {
            // The server key is the cmsServer setting with the org code appended; for example, a
            // cmsServer of X and an org code of ABC give XABC.
            var organisationServer = Properties.Settings.Default.cmsServer + orgCode;
            // Reset runs before the attempt, so settings from an earlier organisation are cleared
            // even if this login fails.
            _saSettingsStorage.Reset();

            LoginResult loginResult;

            try
            {
                loginResult = _loginService.Login(orgCode, username, password, null);

                _invigilateToken = loginResult.InvigilateToken;
                _userName = username;
                _secureClientToken = loginResult.SecureClientToken;
                // Updates the shared SERVER_ROOT constant for the organisation that just logged
                // in.
                _constants.SERVER_ROOT = _cmsLookup.GetSecureAssessUrl(organisationServer);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, nameof(SecureClientAdminConsoleForm), nameof(Login));
                return new LoginResult
                {
                    Errors = new List<SecureClientError> {new SecureClientError(EErrorCodes.CONNECT_FAILED)},
                    AuthenticationType = AuthenticationType.Username
                };
            }

            if (loginResult.Success)
            {
                if (loginResult.AuthenticationType == AuthenticationType.Username)
                {
                    // Only username-type logins initialize the settings storage. A failure here is
                    // logged, but the login is still reported as successful.
                    try
                    {
                        _saSettingsStorage.Initialize(organisationServer, _invigilateToken);
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().LogException(e, nameof(SecureClientAdminConsoleForm), nameof(Login));
                    }
                }

                // The user is saved only after a successful login.
                _loginService.SaveUser(orgCode, username, password);

                if (!string.IsNullOrEmpty(loginResult.SecureClientToken))
                {
                    _credCache = new UserCredentialCache(username, password, orgCode);
                    _credCache.Encrypt(loginResult.SecureClientToken);
                }

                return loginResult;
            }

            // Wrong credentials remove any saved entry for this org code and user name.
            if (loginResult.Errors.Any(x => x.ErrorCode == EErrorCodes.INCORRECT_LOGIN_DETAILS))
            {
                _loginService.DeleteUser(orgCode, username);
                return loginResult;
            }

            return loginResult.Errors.Any(x => x.ErrorCode == EErrorCodes.ACCOUNT_LOCKED) ? loginResult : null;
        }

        /// <summary>
        /// Decrypts the cached credentials with the secure client token stored at login, asks the
        /// service whether they match, then resets the cache before returning the result. It
        /// depends on Login having created the cache.
        /// </summary>
        private bool Authenticate()
        {
            _credCache.Decrypt(_secureClientToken);
            var retVal = _loginService.ValidateCredentialMatch(_credCache);
            _credCache.Reset();

            return retVal;
        }

        /// <summary>
        /// Failures are caught, logged and returned as an UNKNOWN_ERROR entry in the response, so
        /// the page always gets an object back.
        /// </summary>
        private ExamsResponse GetExams()
        {
            var examsResponse = new ExamsResponse();

            try
            {
                var exams = _examService.GetAllExams();
                examsResponse.Exams = exams;
            }
            catch (Exception e)
            {
                Logger.GetInstance()
                    .LogException(e, nameof(SecureClientAdminConsoleForm), nameof(GetExams));

                examsResponse.AddError(new SecureClientError
                {
                    ErrorCode = EErrorCodes.UNKNOWN_ERROR,
                    ErrorMessage = "Fail to get exam list"
                });
            }

            return examsResponse;
        }

        /// <summary>
        /// Saves the method, stores the callback id, then shows the invigilator form synchronously
        /// on the UI thread. Each handler is removed before being added, so repeated calls leave
        /// exactly one subscription per event.
        /// </summary>
        private void SetDistributionMethod(int callbackId, DistributionMethod value)
        {
            _configurationService.SetDistributionMethod(value);
            _callbackId = callbackId;

            Invoke((MethodInvoker) InviligilateFormPopup);

            _examService.OnDownloadExamsProgress -= SendDownloadProgressToGUI;
            _examService.OnDownloadExamsProgress += SendDownloadProgressToGUI;
            _examService.OnDownloadExamsPermissionsCheck -= SendDownloadPermissionCheckResponseToGUI;
            _examService.OnDownloadExamsPermissionsCheck += SendDownloadPermissionCheckResponseToGUI;
            _examService.OnDownloadExamsStarted -= SendDownloadingStartedMessageToGUI;
            _examService.OnDownloadExamsStarted += SendDownloadingStartedMessageToGUI;
        }

        /// <summary>
        /// The upload-finished handler is added on every call and removed on the first finish
        /// event. The upload reuses both tokens captured at login.
        /// </summary>
        private void UploadExams(int callbackId, string[] exams, string orgCode)
        {
            _callbackId = callbackId;
            _examService.OnUploadExamsFinished += SendResultOfUploadToAdminConsole;
            var deliveryServerUrl =
                _cmsLookup.GetDeliveryServiceURLForAssessment(Properties.Settings.Default.cmsServer + orgCode);
            _examService.UploadExams(new UploadExamsTokenSet
                {
                    InvigilateToken = _invigilateToken,
                    SecureClientToken = _secureClientToken
                }, exams,
                deliveryServerUrl, orgCode);
        }

        private void UploadFailedExams(int callbackId, string[] exams, string orgCode)
        {
            _callbackId = callbackId;
            _examService.OnUploadExamsFinished += SendResultOfUploadToAdminConsole;
            var deliveryServerUrl =
                _cmsLookup.GetDeliveryServiceURLForAssessment(Properties.Settings.Default.cmsServer + orgCode);
            // The failed-upload target is the organisation's secure assess URL with the configured
            // endpoint appended.
            var failedUploadFolder = _cmsLookup.GetSecureAssessUrl(Properties.Settings.Default.cmsServer + orgCode)
                                     + Properties.Settings.Default.failedDeliveryUploadEndpoint;
            _examService.UploadFailedExams(new UploadExamsTokenSet
                {
                    InvigilateToken = _invigilateToken,
                    SecureClientToken = _secureClientToken
                }, exams, deliveryServerUrl, orgCode,
                failedUploadFolder);
        }

        private void DeleteExams(string[] exams)
        {
            _examService.DeleteExams(exams);
        }

        private void ExportExamsToCsv(ReportSettings reportSettings)
        {
            // The candidate report is written under the folder that GetCandidateReportFolder
            // builds.
            _examService.GenerateCandidateReport(reportSettings, GetCandidateReportFolder());
        }

        private void SendResultOfUploadToAdminConsole(UploadExamsResponse sessionResult)
        {
            // The handler detaches itself, so each subscription produces one finishedUpload call
            // to the page.
            _examService.OnUploadExamsFinished -= SendResultOfUploadToAdminConsole;
            _chromium.ExecuteScriptAsync("customMessageHandler.finishedUpload", _callbackId,
                JsonConvert.SerializeObject(sessionResult));
        }

        private void SendDownloadProgressToGUI(DownloadExamsResponse downloadResponse)
        {
            // When the message equals "finished", the main form is notified before the progress is
            // forwarded to the page.
            var completedDownload = downloadResponse.Message == "finished";

            if (completedDownload)
                _scForm.NotifyDownloadCompleted();

            _chromium.ExecuteScriptAsync("customMessageHandler.doDownloadProgressUpdate", _callbackId,
                JsonConvert.SerializeObject(downloadResponse));
        }

        private void SendDownloadPermissionCheckResponseToGUI(IEnumerable<string> restrictedExams)
        {
            // The restricted exams go both to a popup on the main form, as a JSON array, and to
            // the page script.
            _scForm.ShowInsufficientPermissionsForDownloadPopup(JsonConvert.SerializeObject(restrictedExams.ToArray()));

            _chromium.ExecuteScriptAsync("customMessageHandler.permissionCheckForDownloadFinished", _callbackId,
                JsonConvert.SerializeObject(restrictedExams));
        }

        private void SendDownloadingStartedMessageToGUI()
        {
            _scForm.OnDownloadExamsStarted();

            // This message carries no payload beyond the callback id.
            _chromium.ExecuteScriptAsync("customMessageHandler.OnDownloadExamsStarted", _callbackId, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // The credential cache is disposed together with the designer components.
                _credCache.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // SecureClientAdminConsoleForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SecureClientAdminConsoleForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "SecureClientAdminConsoleForm";
            TopMost = true;
            WindowState = FormWindowState.Maximized;
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Passes the user name, invigilate token and two callbacks to the main form: one to set up
        /// the invigilator window and one to start the download.
        /// </summary>
        private void InviligilateFormPopup()
        {
            _scForm.InitInviligilateFormForDownload(
                _userName,
                _invigilateToken,
                InitInvigilateForm,
                DownloadSelectedExams);
        }

        private void InitInvigilateForm(SecureAssessWebBrowserForm f)
        {
            // The invigilator window gets no minimize or maximize buttons and a manual start
            // position.
            f.MinimizeBox = false;
            f.MaximizeBox = false;
            f.StartPosition = FormStartPosition.Manual;
            // ShowDialog is queued on the main form's thread, so this method returns without
            // waiting on the modal loop.
            _scForm.BeginInvoke(new Action(() => {
                f.ShowDialog();
            }));
            f.FormClosed += InviligilateForm_SCForm_CloseForm;
        }

        private void InviligilateForm_SCForm_CloseForm(object sender, FormClosedEventArgs e)
        {
            // Focus returns to the admin console when the invigilator form closes.
            Focus();
        }

        private void DownloadSelectedExams(string examsToDownload, string orgCode)
        {
            // Uses the org code chosen in the invigilator form and the invigilate token from
            // login. Progress comes back through the events subscribed in SetDistributionMethod.
            _examService.DownloadExamsAsync(orgCode, examsToDownload, _invigilateToken);
        }
    }
}
