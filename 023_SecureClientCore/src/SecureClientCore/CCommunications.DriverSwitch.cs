/*
 * Handles the driver-switching side of the communications class. It also reports errors back to
 * the caller, downloads a style-profile manifest and stores colour preferences. ValidateKeycode
 * records the style-profile ids from the validation XML on the local exam. It then decides whether
 * to raise the HTML-driver switch, based on the delivery capture mode and the root DriverMode
 * attribute. Colours saved by SetColourPreference are copied into every switch event's arguments.
 * Each switch stores its arguments in a public property before invoking the event. The event
 * accessors update their backing delegates with a compare-exchange retry loop, so concurrent
 * subscribers are not lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Logging;
using Surpass.Common.Utility;
using Surpass.Common.Utility.Xml;
using Surpass.Common.Utility.Xml.XDocument;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Returns returnData unchanged in every case; the only side effect is that some modes also
        /// send an encrypted error report through OnReturnData.
        /// </summary>
        public string BuildReturnDataOnError(string returnData)
        {
            // True when the args are null or IsHtmlResilence is false, or when flash mode is on;
            // with null args the || short-circuits, so IsFlashMode is never read.
            if (m_commandLineArgs is not { IsHtmlResilence: true } || m_commandLineArgs.IsFlashMode)
            {
                var logEvent = new CLogEvent("Call flash returndata");
                logEvent.Append("Error Occurred");

                // Works on the serialized log text: MessageType 0 becomes 1, and the encrypted
                // returnData is placed just before the closing LogData tag; if either tag text is
                // absent, that Replace changes nothing.
                var errorData = logEvent.ToString().Replace("<MessageType>0</MessageType>", "<MessageType>1</MessageType>")
                    .Replace("</LogData>", $@"{m_standardEncryption.Encrypt(returnData)}</LogData>");

                OnReturnData(errorData);
            }

            return returnData;
        }

        /// <summary>
        /// Wraps the local exam-response update and turns every failure into a logged
        /// CCoreException; the catch order matters because XmlException and CCoreException must be
        /// handled before the general Exception clause.
        /// </summary>
        public void DownloadStyleProfileManifestXML(string keycode, string hash, int styleProfileId)
        {
            try
            {
                UpdateExamResponseLocalFile(keycode, hash, styleProfileId);
            }
            catch (System.Xml.XmlException xmlException)
            {
                Logger.GetInstance().LogCriticalError(
                    xmlException.Message,
                    GetType().Name,
                    "DownloadStyleProfileManifestXML",
                    12345);
                // The rethrown exception carries the XmlException's inner exception with a
                // dataError code.
                throw new CCoreException(xmlException.InnerException, EErrorCodes.dataError);
            }
            catch (CCoreException ccoreException)
            {
                Logger.GetInstance().LogException(
                    ccoreException,
                    GetType().Name,
                    "DownloadStyleProfileManifestXML",
                    12345);
                // Keeps only the message and reclassifies it as wsFailure.
                throw new CCoreException(ccoreException.Message, EErrorCodes.wsFailure);

            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    GetType().Name,
                    "DownloadStyleProfileManifestXML",
                    (int)EErrorCodes.wsFailure);
                // Logged with the wsFailure code but rethrown as dataError, wrapping only the
                // inner exception.
                throw new CCoreException(ex.InnerException, EErrorCodes.dataError);
            }
        }

        /// <summary>
        /// The stored colours are read later by the switch methods, so they must be set before a
        /// switch for it to carry them.
        /// </summary>
        public void SetColourPreference(string foregroundColour, string backgroundColour)
        {
            m_colourPrefForegroundColour = foregroundColour;
            m_colourPrefBackgroundColour = backgroundColour;

            buildReturnData("Colour Preferences Set", "Colours set");
        }

        /// <summary>
        /// In precache mode, or when validation returns null or empty XML, the method stops right
        /// after validating, leaving the style-profile ids and driver untouched.
        /// </summary>
        public void ValidateKeycode(string keycode, string hash, bool isPrecacheMode, BatteryKeycode currentKeycodeParams)
        {
            var strValidateXML = AttemptToValidateKeycode(keycode, hash, isPrecacheMode, currentKeycodeParams);

            if (isPrecacheMode)
                return;

            if (string.IsNullOrEmpty(strValidateXML))
                return;

            var xDoc = XDocumentZalnolia.SafeParse(strValidateXML);

            var xStyleProfileId = xDoc.XPathSelectElement(@"//StyleProfile/StyleProfileId");
            // The first matching element anywhere in the document is used; a missing element gives
            // 0, while non-numeric text makes int.Parse throw, e.g. StyleProfileId 7 gives 7.
            m_localExam.SecureAssessStyeProfileId = xStyleProfileId == null
                ? 0
                : int.Parse(xStyleProfileId.Value);

            var xItemBankStyleProfileId = xDoc.XPathSelectElement(@"//StyleProfile/ItemBankStyleProfileId");
            m_localExam.ItemBankStyleProfileId = xItemBankStyleProfileId == null
                ? 0
                : int.Parse(xItemBankStyleProfileId.Value);

            var xItemBankStyeProfileVersion = xDoc.XPathSelectElement(@"//StyleProfile/ItemBankStyeProfileVersion");
            m_localExam.ItemBankStyeProfileVersion = xItemBankStyeProfileVersion == null
                ? 0
                : int.Parse(xItemBankStyeProfileVersion.Value);

            // Without a CaptureMode element, only the style-profile ids are updated and no driver
            // switch occurs.
            var xDriverMode = xDoc.XPathSelectElement(@"//Delivery/CaptureMode");

            if (xDriverMode is null) return;

            // Case-sensitive exact match, so "flash" does not count as FLASH.
            var flashMode = xDriverMode.Value == "FLASH";

            var driverModeAttr = xDoc.Root?.Attribute("DriverMode");
            // The root attribute overrides the capture mode. CaptureMode FLASH with no DriverMode
            // switches to HTML. CaptureMode FLASH with DriverMode "HTML" returns, and CaptureMode
            // "HTML" also returns.
            var isHtmlFromAttr = driverModeAttr is not null && driverModeAttr.Value != "FLASH";

            if (!flashMode || isHtmlFromAttr)
            {
                return;
            }

            SwitchToHTMLDriver(keycode, xDoc);
        }

        /// <summary>
        /// Bundles the keycode, parsed validation response, saved colours and logging flag; the
        /// args are stored before invoking, so they remain readable from
        /// _switchToHtmlDriverEventArgs afterwards.
        /// </summary>
        private void SwitchToHTMLDriver(string keyCode, XDocument validateKeyCodeResponseXDocument)
        {
            var e = new SwitchToHtmlDriverEventArgs
            {
                KeyCode = keyCode,
                ValidateKeyCodeResponseXDocument = validateKeyCodeResponseXDocument,
                ColorPrefForegroundColour = m_colourPrefForegroundColour,
                ColorPrefBackgroundColour = m_colourPrefBackgroundColour,
                EnableLogging = m_localExam.EnableLogging,
            };

            _switchToHtmlDriverEventArgs = e;
            m_onSwitchToHTMLDriverEvent.Invoke(e);
        }

        /// <summary>
        /// Unlike the HTML switch, the validation response arrives as a string and is passed on as
        /// OriginalValidationResponse.
        /// </summary>
        public void SwitchToFlashDriver(string keycode, string validateKeyCodeResponseXDocument)
        {
            var e = new SwitchToFlashDriverEventArgs
            {
                KeyCode = keycode,
                ColorPrefForegroundColour = m_colourPrefForegroundColour,
                ColorPrefBackgroundColour = m_colourPrefBackgroundColour,
                EnableLogging = m_localExam.EnableLogging,
                OriginalValidationResponse = validateKeyCodeResponseXDocument
            };

            _switchToFlashDriverEventArgs = e;
            m_onSwitchToFlashDriverEvent.Invoke(e);
        }

        // EVENT: SwitchToHTMLDriver event
        public event Action<SwitchToHtmlDriverEventArgs> OnSwitchToHTMLDriverEvent
        {
            // Snapshots the delegate and builds a new combined one; CompareExchange writes it only
            // if the field still equals the snapshot, otherwise the loop retries with the value
            // another thread wrote.
            add
            {
                Action<SwitchToHtmlDriverEventArgs> prev;
                Action<SwitchToHtmlDriverEventArgs> curr = m_onSwitchToHTMLDriverEvent;
                do
                {
                    prev = curr;
                    curr = Interlocked.CompareExchange(ref m_onSwitchToHTMLDriverEvent, (Action<SwitchToHtmlDriverEventArgs>)Delegate.Combine(curr, value), prev);
                }
                while (curr != prev);
            }
            // Same retry loop using Delegate.Remove; removing a handler that is not subscribed
            // yields the same delegate, so the loop ends after one pass.
            remove
            {
                Action<SwitchToHtmlDriverEventArgs> prev;
                Action<SwitchToHtmlDriverEventArgs> curr = m_onSwitchToHTMLDriverEvent;
                do
                {
                    prev = curr;
                    curr = Interlocked.CompareExchange(ref m_onSwitchToHTMLDriverEvent, (Action<SwitchToHtmlDriverEventArgs>)Delegate.Remove(curr, value), prev);
                }
                while (curr != prev);
            }
        }

        // EVENT: SwitchToFlashDriver event
        public event Action<SwitchToFlashDriverEventArgs> OnSwitchToFlashDriverEvent
        {
            // Same lock-free combine loop as the HTML event, applied to the Flash delegate field.
            add
            {
                Action<SwitchToFlashDriverEventArgs> prev;
                Action<SwitchToFlashDriverEventArgs> curr = m_onSwitchToFlashDriverEvent;
                do
                {
                    prev = curr;
                    curr = Interlocked.CompareExchange(ref m_onSwitchToFlashDriverEvent, (Action<SwitchToFlashDriverEventArgs>)Delegate.Combine(curr, value), prev);
                }
                while (curr != prev);
            }
            // Lock-free removal, retried until no other thread changed the field between read and
            // write.
            remove
            {
                Action<SwitchToFlashDriverEventArgs> prev;
                Action<SwitchToFlashDriverEventArgs> curr = m_onSwitchToFlashDriverEvent;
                do
                {
                    prev = curr;
                    curr = Interlocked.CompareExchange(ref m_onSwitchToFlashDriverEvent, (Action<SwitchToFlashDriverEventArgs>)Delegate.Remove(curr, value), prev);
                }
                while (curr != prev);
            }
        }

        // EVENT: SwitchToAdminDriver event
        public event Action<SwitchToAdminDriverEventArgs> OnSwitchToAdminDriverEvent
        {
            // Same lock-free combine loop, for the admin-driver delegate field.
            add
            {
                Action<SwitchToAdminDriverEventArgs> prev;
                Action<SwitchToAdminDriverEventArgs> curr = m_onSwitchToAdminDriverEvent;
                do
                {
                    prev = curr;
                    curr = Interlocked.CompareExchange(ref m_onSwitchToAdminDriverEvent, (Action<SwitchToAdminDriverEventArgs>)Delegate.Combine(curr, value), prev);
                }
                while (curr != prev);
            }
            // Lock-free removal for the admin-driver delegate, retried on concurrent change.
            remove
            {
                Action<SwitchToAdminDriverEventArgs> prev;
                Action<SwitchToAdminDriverEventArgs> curr = m_onSwitchToAdminDriverEvent;
                do
                {
                    prev = curr;
                    curr = Interlocked.CompareExchange(ref m_onSwitchToAdminDriverEvent, (Action<SwitchToAdminDriverEventArgs>)Delegate.Remove(curr, value), prev);
                }
                while (curr != prev);
            }
        }

        /// <summary>
        /// Holds the arguments of the most recent HTML switch; null until one has been raised.
        /// </summary>
        public SwitchToHtmlDriverEventArgs _switchToHtmlDriverEventArgs { get; set; }

        public SwitchToFlashDriverEventArgs _switchToFlashDriverEventArgs{ get; set; }

        public SwitchToAdminDriverEventArgs _switchToAdminDriverEventArgs{ get; set; }

        /// <summary>
        /// Raises the admin switch with empty arguments, recording them in
        /// _switchToAdminDriverEventArgs first.
        /// </summary>
        private void SwitchToAdminDriver()
        {
            var e = new SwitchToAdminDriverEventArgs();
            
            _switchToAdminDriverEventArgs = e;
            m_onSwitchToAdminDriverEvent.Invoke(e);
        }
    }
}
