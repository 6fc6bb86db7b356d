/*
 * Acts as a bridge object whose public lower-camel-case methods each pass their arguments
 * unchanged to a delegate supplied through the constructor, returning that delegate's result where
 * there is one. All behaviour therefore lives in the supplied delegates. The class holds no state
 * beyond thirty-two readonly delegate references, each set once at construction. The single
 * exception is getSCKey, which returns a fixed string and touches no delegate. No call order is
 * enforced here: any method may be called at any time after construction, and any sequencing rules
 * belong to the delegates themselves.
 */
using System;
using ZALNOLIA.Surpass.SecureClient;

namespace ZALNOLIA.Surpass.SecureClient.ChromeJsWrappers
{
    public class ApplicationCoreWrapper
    {
        /// <summary>
        /// Every field is readonly and assigned exactly once in the constructor, so the wiring of
        /// behaviour cannot change for the lifetime of an instance.
        /// </summary>
        private readonly Action<bool> _closeAction;
        private readonly Action _finishAction;
        private readonly Action<string> _resetAction;
        private readonly Action _launchAudioSettings;
        private readonly Action _unlockMode;
        private readonly Action _lockMode;
        private readonly Action<string, string> _launchGroupedMedia;
        private readonly Action _closeGroupedMedia;
        private readonly Action<string, string> _launchSharedToolsPopup;
        private readonly Action<bool,bool> _closeSharedToolsPopup;
        private readonly Action<string> _setStyleProfileSettings;
        private readonly Func<bool> _isSplitScreenEnabled;
        private readonly Func<bool> _isEmbeddedMp4ConversionEnabled;
        private readonly Func<string> _queryStringForHTMLResilienceCall;
        private readonly Action<string, string, string, string, string> _downloadExam;
        private readonly Action<bool> _isCloseAllowedWithoutSubmit;
        private readonly Action<string, string, bool, string, string, bool> _timeAlert;
        private readonly Action<string, string, string, string> _setExamStructure;
        private readonly Action<string> _setFocusedItem;
        private readonly Action _launchAdminConsole;
        private readonly Func<string, bool> _validateResumeCode;
        private readonly Func<string> _getPowerInfoJson;
        private readonly Action _saveAndCloseCustomEditorProcesses;
        private readonly Action<string> _requestConversion;
        private readonly Func<string> _getKeycodeSettings;
        private readonly Action _closeDefaultMediaPlayer;
        private readonly Action _unregisterRawInput;
        private readonly Action _closeNonSharedSourceMaterials;
        private readonly Action _hideOpenedAttachmentsAfterExamPaused;
        private readonly Action _showOpenedAttachmentsAfterExamResumed;
        private readonly Func<string> _getClientVersion;
        private readonly Func<int> _getAwaitingUploadExamCount;

        /// <summary>
        /// Arguments are matched by position, and many share a signature, such as the plain Action
        /// parameters, so swapping two of them still compiles but wires the wrong behaviour. The
        /// parameter order also differs from the field order: isEmbeddedMp4ConversionEnabled, for
        /// example, comes after closeDefaultMediaPlayer here.
        /// </summary>
        public ApplicationCoreWrapper(Action<bool> closeAction, Action finishAction, Action<string> resetAction, Action launchAudioSettings,
            Action unlockMode, Action lockMode, Action<string, string> launchGroupedMedia, Action closeGroupedMedia, Action<string, string> launchSharedToolsPopup,
            Action<bool, bool> closeSharedToolsPopup, Action<string> setStyleProfileSettings, Func<bool> isSplitScreenEnabled, 
            Func<string> queryStringForHTMLResilienceCall, Action<string, string, string, string, string> downloadExam, Action<bool> isCloseAllowedWithoutSubmit,
            Action<string, string, bool, string, string, bool> timeAlert, Action<string, string, string, string> setExamStructure, Action<string> setFocusedItem,
            Action launchAdminConsole, Func<string, bool> validateResumeCode, Func<string> getPowerInfoJson, Action saveAndCloseCustomEditorProcesses, Action<string> requestConversion, 
            Func<string> getKeycodeSettings, Action closeDefaultMediaPlayer, Func<bool> isEmbeddedMp4ConversionEnabled, Action unregisterRawInput, 
            Action closeNonSharedSourceMaterials, Action hideOpenedAttachmentsAfterExamPaused, Action showOpenedAttachmentsAfterExamResumed,  Func<string> getClientVersion, Func<int> getAwaitingUploadExamCount)
        {
            // No argument is checked for null, so construction succeeds with a missing delegate;
            // the failure, a NullReferenceException, surfaces only when the matching method first
            // invokes it.
            _closeAction = closeAction;
            _finishAction = finishAction;
            _resetAction = resetAction;
            _launchAudioSettings = launchAudioSettings;
            _unlockMode = unlockMode;
            _lockMode = lockMode;
            _launchGroupedMedia = launchGroupedMedia;
            _closeGroupedMedia = closeGroupedMedia;
            _launchSharedToolsPopup = launchSharedToolsPopup;
            _closeSharedToolsPopup = closeSharedToolsPopup;
            _setStyleProfileSettings = setStyleProfileSettings;
            _isSplitScreenEnabled = isSplitScreenEnabled;
            _isCloseAllowedWithoutSubmit = isCloseAllowedWithoutSubmit;
            _queryStringForHTMLResilienceCall = queryStringForHTMLResilienceCall;
            _downloadExam = downloadExam;
            _timeAlert = timeAlert;
            _setExamStructure = setExamStructure;
            _setFocusedItem = setFocusedItem;
            _launchAdminConsole = launchAdminConsole;
            _validateResumeCode = validateResumeCode;
            _getPowerInfoJson = getPowerInfoJson;
            _saveAndCloseCustomEditorProcesses = saveAndCloseCustomEditorProcesses;
            _requestConversion = requestConversion;
            _getKeycodeSettings = getKeycodeSettings;
            _closeDefaultMediaPlayer = closeDefaultMediaPlayer;
            _isEmbeddedMp4ConversionEnabled = isEmbeddedMp4ConversionEnabled;
            _unregisterRawInput = unregisterRawInput;
            _closeNonSharedSourceMaterials = closeNonSharedSourceMaterials;
            _hideOpenedAttachmentsAfterExamPaused = hideOpenedAttachmentsAfterExamPaused;
            _showOpenedAttachmentsAfterExamResumed = showOpenedAttachmentsAfterExamResumed;
            _getClientVersion = getClientVersion;
            _getAwaitingUploadExamCount = getAwaitingUploadExamCount;
        }

        /// <summary>
        /// When a caller omits the flag, the delegate receives false.
        /// </summary>
        public void close(bool preventConfirmation = false)
        {
            _closeAction.Invoke(preventConfirmation);
        }

        public void finish()
        {
           _finishAction.Invoke();
        }

        public void reset(string keyCode)
        {
            _resetAction.Invoke(keyCode);
        }

        public void launchAudioSettings()
        {
            _launchAudioSettings.Invoke();
        }

        public void launchGroupedMedia(string data, string toolTitle)
        {
            _launchGroupedMedia.Invoke(data, toolTitle);
        }

        public void closeGroupedMedia()
        {
            _closeGroupedMedia.Invoke();
        }

        public void closeDefaultMediaPlayer()
        {
            _closeDefaultMediaPlayer.Invoke();
        }

        public void launchSharedToolsPopup(string data, string selectedToolName)
        {
            _launchSharedToolsPopup.Invoke(data, selectedToolName);
        }

        /// <summary>
        /// Omitted flags arrive at the delegate as false and true respectively, so a bare call
        /// passes isPdfViewerReloadRequired as true.
        /// </summary>
        public void closeSharedToolsPopup(bool ignoreSecondaryPanelCollapse = false, bool isPdfViewerReloadRequired = true)
        {
            _closeSharedToolsPopup.Invoke(ignoreSecondaryPanelCollapse, isPdfViewerReloadRequired);
        }

        public void setStyleProfileSettings(string data)
        {
            _setStyleProfileSettings.Invoke(data);
        }

        /// <summary>
        /// Returns the same literal on every call; unlike the other members it consults no
        /// constructor argument, so its value can only change by editing this line.
        /// </summary>
        public string getSCKey()
        {
            return "onclick=\"javascript:void(0);\"";
        }


        public void lockMode()
        {
            _lockMode.Invoke();
        }

        public void unlockMode()
        {
            _unlockMode.Invoke();
        }

        public bool isSplitScreenEnabled()
        {
            return _isSplitScreenEnabled.Invoke();
        }

        public bool isEmbeddedMp4ConversionEnabled()
        {
            return _isEmbeddedMp4ConversionEnabled.Invoke();
        }

        /// <summary>
        /// The public name differs from the backing delegate: this returns the string produced by
        /// the queryStringForHTMLResilienceCall argument.
        /// </summary>
        public string getSCParams()
        {
            return _queryStringForHTMLResilienceCall.Invoke();
        }

        public void downloadExam(string keycode, string token, string hash, string examInstanceId, string examDetails)
        {
            _downloadExam.Invoke(keycode, token, hash, examInstanceId, examDetails);
        }

        /// <summary>
        /// Forwards to the isCloseAllowedWithoutSubmit delegate, which despite its name is an
        /// Action&lt;bool&gt;: it receives the flag and returns nothing, so this method passes the
        /// value on and reports nothing back.
        /// </summary>
        public void allowCloseWithoutSubmit(bool isAllowCloseWithoutSubmit)
        {
            _isCloseAllowedWithoutSubmit.Invoke(isAllowCloseWithoutSubmit);
        }

        /// <summary>
        /// All six values pass through in the same order; because several are strings, the delegate
        /// cannot tell a swapped message and colour apart, so callers must keep this exact order.
        /// </summary>
        public void timeAlert(string timeWarningMessage, string closeToContinueMessage, bool isDefaultColourScheme, string textColour, string backgroundColour, bool styleProfileSpecifiesShowAlertsInFrontOfAllWindows)
        {
            _timeAlert.Invoke(timeWarningMessage, closeToContinueMessage, isDefaultColourScheme, textColour, backgroundColour, styleProfileSpecifiesShowAlertsInFrontOfAllWindows);
        }

        public void setExamStructure(string examStructure, string token, string examInstanceId, string keyCode)
        {
            _setExamStructure.Invoke(examStructure, token, examInstanceId, keyCode);
        }

        public void setFocusedItem(string itemId)
        {
            _setFocusedItem.Invoke(itemId);
        }

        public void launchAdminConsole()
        {
            _launchAdminConsole.Invoke();
        }

        public void saveAndCloseCustomEditorProcesses()
        {
            _saveAndCloseCustomEditorProcesses.Invoke();
        }

        /// <summary>
        /// The true or false answer comes wholly from the validateResumeCode delegate; this method
        /// adds no checks of its own, so a null or empty code reaches the delegate unchanged.
        /// </summary>
        public bool validateResumeCode(string resumeCode)
        {
            return _validateResumeCode.Invoke(resumeCode);
        }

        public string getPowerInfoJson()
        {
            return _getPowerInfoJson.Invoke();
        }

        public void requestConversion (string itemId)
        {
            _requestConversion.Invoke(itemId);
        }

        /// <summary>
        /// The delegate yields a string but the declared return type is object, so callers receive
        /// the same string reference typed as object.
        /// </summary>
        public object getKeycodeSettings()
        {
            return _getKeycodeSettings.Invoke();
        }

        public void unregisterRawInput()
        {
            _unregisterRawInput.Invoke();
        }

        public void closeNonSharedSourceMaterials()
        {
            _closeNonSharedSourceMaterials.Invoke();
        }

        public void hideOpenedAttachmentsAfterExamPaused()
        {
            _hideOpenedAttachmentsAfterExamPaused.Invoke();
        }

        public void showOpenedAttachmentsAfterExamResumed()
        {
            _showOpenedAttachmentsAfterExamResumed.Invoke();
        }

        /// <summary>
        /// As with getKeycodeSettings, the string from the delegate is returned typed as object.
        /// </summary>
        public object getClientVersion()
        {            
            return _getClientVersion.Invoke();
        }

        /// <summary>
        /// The count is computed by the delegate on each call rather than cached here.
        /// </summary>
        public int getAwaitingUploadExamCount ()
        {
            return _getAwaitingUploadExamCount.Invoke();
        }
    }
}
