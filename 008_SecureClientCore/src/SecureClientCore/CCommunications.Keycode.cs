using BTLockDownLibrary;
using BTProxyManager;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Logging;
using SecureClientCore.Local;
using System;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;
using Surpass.Common.Utility.Xml;
using Surpass.Common.Utility.Xml.XDocument;
using SecureClientCore.Data.Config;
using System.Net.Http;
using Surpass.Common.Utility;
using SecureClientCore.Common.Utility.ExceptionHandling;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        #region CCommunication Methods

        public void DownloadStyleProfileManifestXML(string keycode, string hash, int styleProfileId)
        {
            // Every failure leaves this method as a CCoreException, after being logged with a
            // distinct number for each catch.
            try
            {
                getStyleProfileManifestXML(keycode, hash, styleProfileId);
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "DownloadStyleProfileManifestXML", 22);
                throw new CCoreException(ex.InnerException, EErrorCodes.NETWORK_ERROR);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "DownloadStyleProfileManifestXML", 8);
                // The original message is kept, but the error code is replaced with
                // STYLEPROFILEMANIFEST_RESPONSE_ERROR.
                throw new CCoreException(ex.Message, EErrorCodes.STYLEPROFILEMANIFEST_RESPONSE_ERROR);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "DownloadStyleProfileManifestXML", 23);
                throw new CCoreException(ex.InnerException, EErrorCodes.NETWORK_ERROR);
            }
        }

        /// <summary>
        /// Stores the students Prefered Colour
        /// </summary>
        /// <param name="foregroundColour"></param>
        /// <param name="backgroundColour"></param>
        public void SetColourPreference(string foregroundColour, string backgroundColour)
        {
            string action = "SetColourPreference";

            // The colours are stored unchecked and are only used when a driver switch builds its
            // event args.
            m_colourPrefForegroundColour = foregroundColour;
            m_colourPrefBackgroundColour = backgroundColour;

            // Always reports "1" to the caller, since nothing here can fail.
            buildReturnData(action, "1");
        }


        /// <summary>
        /// Valdiates a Keycode send to CCore rather than when calling ApplyExam. It provides an early stage check 
        /// to see if the CCore can access the correct exam so it can switch to correct UI.
        /// </summary>
        /// <param name="keycode"></param>
        /// <param name="hash"></param>
        /// <param name="isPrecacheMode"></param>
        /// <param name="currentKeycodeParams"></param>
        public void ValidateKeycode(string keycode, string hash, bool isPrecacheMode, BatteryKeycode currentKeycodeParams)
        {

            // Base call to validate the keycode, 
            var returnObject = validateKeycodeBase(keycode, hash, isPrecacheMode, currentKeycodeParams);

            // Nothing more to do when precaching
            if (isPrecacheMode) return;

            // Don't do anything if there is nothing to process
            if (String.IsNullOrEmpty(returnObject)) return;

            // Defrost this object
            XDocument xDocument = XDocumentZalnolia.SafeParse(returnObject);

            //save the styleProfile information to the db if needed
            var innerXMLElem = xDocument.XPathSelectElement("//AcssAssessmentStyleId");
            // The three style profile values are stored before the PreReleaseStatus check, so they
            // are kept even when no driver switch follows. The "//" path takes the first matching
            // element anywhere in the response. A missing element stores 0, and non-numeric text
            // makes int.Parse throw.
            m_localExam.SecureAssessStyeProfileId = innerXMLElem != null ? int.Parse(innerXMLElem.Value) : 0;

            //save the styleProfile item bank information to the db if needed
            var innerXMLElem2 = xDocument.XPathSelectElement("//ItemPoolStyleProfileId");
            m_localExam.ItemBankStyleProfileId = innerXMLElem2 != null ? int.Parse(innerXMLElem2.Value) : 0;

            //save the styleProfile item bank information to the db if needed
            var innerXMLElem3 = xDocument.XPathSelectElement("//ItemPoolStyleProfileVersion");
            m_localExam.ItemBankStyeProfileVersion = innerXMLElem3 != null ? int.Parse(innerXMLElem3.Value) : 0;

            // Check for dynamic paper being flagged
            var validatePreReleaseStatus = xDocument.XPathSelectElement("//PreReleaseStatus");
            // A response without PreReleaseStatus raises no switch event.
            if (validatePreReleaseStatus == null) return;

            // Only an exact, case-sensitive match of "PRE_RELEASE_STATUS" allows the HTML switch.
            // Any other value ends the method without raising an event.
            bool isPreReleaseStatusMatched = validatePreReleaseStatus.Value == "PRE_RELEASE_STATUS";

            // A missing HTML5 support flag counts as supported
            var html5SupportFlag = xDocument.Root.Attribute("HTML5SupportFlag");
            bool html5NotSupported = false;
            if (html5SupportFlag != null)
                html5NotSupported = html5SupportFlag.Value != "1";

            // Both conditions must hold. The status must match, and the root's HTML5SupportFlag
            // attribute must be absent or exactly "1". Any other value, such as "0" or "true",
            // blocks the switch.
            if (isPreReleaseStatusMatched && !html5NotSupported)
                SwitchToHtmlDriver(keycode, xDocument);

        }

        // Additional events created - this is to allow us to switch easily in the main form to the correct UI driver
        public event Action<SwitchToHtmlDriverEventArgs> OnSwitchToHTMLDriverEvent
        {
            add
            {
                Action<SwitchToHtmlDriverEventArgs> prevHandler;
                Action<SwitchToHtmlDriverEventArgs> newHandler;
                do
                {
                    // Lock-free subscribe. Delegate.Combine builds a new invocation list from the
                    // value just read. CompareExchange publishes it only if azk still holds that
                    // value, and otherwise the loop retries, so concurrent subscribers never
                    // overwrite each other.
                    prevHandler = azk;
                    newHandler = (Action<SwitchToHtmlDriverEventArgs>)Delegate.Combine(
                        prevHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref azk,
                    newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                Action<SwitchToHtmlDriverEventArgs> prevHandler;
                Action<SwitchToHtmlDriverEventArgs> newHandler;
                do
                {
                    // Delegate.Remove drops the last matching occurrence of the handler. If the
                    // handler is absent, the list is unchanged, and removing the only handler
                    // leaves null. The retry loop keeps concurrent changes from being lost.
                    prevHandler = azk;
                    newHandler = (Action<SwitchToHtmlDriverEventArgs>)Delegate.Remove(
                        prevHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref azk,
                    newHandler, prevHandler) != prevHandler);
            }
        }

        // Additional events created - this is to allow us to switch easily in the main form to the correct UI driver
        public event Action<SwitchToFlashDriverEventArgs> OnSwitchToFlashDriverEvent
        {
            add
            {
                Action<SwitchToFlashDriverEventArgs> prevHandler;
                Action<SwitchToFlashDriverEventArgs> newHandler;
                do
                {
                    // Same retry pattern as the HTML event, applied to azl.
                    prevHandler = azl;
                    newHandler = (Action<SwitchToFlashDriverEventArgs>)Delegate.Combine(
                        prevHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref azl,
                    newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                Action<SwitchToFlashDriverEventArgs> prevHandler;
                Action<SwitchToFlashDriverEventArgs> newHandler;
                do
                {
                    prevHandler = azl;
                    newHandler = (Action<SwitchToFlashDriverEventArgs>)Delegate.Remove(
                        prevHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref azl,
                    newHandler, prevHandler) != prevHandler);
            }
        }

        // Additional events created - this is to allow us to switch easily in the main form to the correct UI driver
        public event Action<SwitchToAdminDriverEventArgs> OnSwitchToAdminDriverEvent
        {
            add
            {
                Action<SwitchToAdminDriverEventArgs> prevHandler;
                Action<SwitchToAdminDriverEventArgs> newHandler;
                do
                {
                    // Same retry pattern as the HTML event, applied to azm.
                    prevHandler = azm;
                    newHandler = (Action<SwitchToAdminDriverEventArgs>)Delegate.Combine(
                        prevHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref azm,
                    newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                Action<SwitchToAdminDriverEventArgs> prevHandler;
                Action<SwitchToAdminDriverEventArgs> newHandler;
                do
                {
                    prevHandler = azm;
                    newHandler = (Action<SwitchToAdminDriverEventArgs>)Delegate.Remove(
                        prevHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref azm,
                    newHandler, prevHandler) != prevHandler);
            }
        }

        // Additional properties created just to help get the event args 
        public SwitchToHtmlDriverEventArgs _switchToHtmlDriverEventArgs { set; get; }
        public SwitchToFlashDriverEventArgs _switchToFlashDriverEventArgs { set; get; }
        public SwitchToAdminDriverEventArgs _switchToAdminDriverEventArgs { set; get; }

        /// <summary>
        /// Direct the UI to login to admin page
        /// </summary>
        private void SwitchToAdminDriver()
        {
            var args = new SwitchToAdminDriverEventArgs();

            // Set before raising so handlers reading the property get these args.
            _switchToAdminDriverEventArgs = args;
            azm(args);
        }

        /// <summary>
        /// Direct the UI To the HTML5 driver
        /// </summary>
        /// <param name="keycode"></param>
        /// <param name="returnData"></param>
        private void SwitchToHtmlDriver(string keycode, XDocument returnData)
        {
            var args = new SwitchToHtmlDriverEventArgs
            {
                KeyCode = keycode,
                ValidateKeyCodeResponseXDocument = returnData,
                ColorPrefForegroundColour = m_colourPrefForegroundColour,
                ColorPrefBackgroundColour = m_colourPrefBackgroundColour,
                EnableLogging = m_localExam.EnableLogging
            };

            // The property is set before the handlers run, so a handler reading it sees these
            // args. It still holds them after the call returns.
            _switchToHtmlDriverEventArgs = args;
            azk(args);
        }

        /// <summary>
        /// Direct the UI To the FLash driver
        /// </summary>
        /// <param name="keycode"></param>
        /// <param name="validateKeyCodeResponseXDocument"></param>
        public void SwitchToFlashDriver(string keycode, string validateKeyCodeResponseXDocument)
        {
            // The validation response is passed through as the raw string, unlike the HTML path,
            // which passes the parsed document.
            var args = new SwitchToFlashDriverEventArgs
            {
                KeyCode = keycode,
                ColorPrefForegroundColour = m_colourPrefForegroundColour,
                ColorPrefBackgroundColour = m_colourPrefBackgroundColour,
                EnableLogging = m_localExam.EnableLogging,
                OriginalValidationResponse = validateKeyCodeResponseXDocument
            };

            // Set before raising so handlers reading the property get these args.
            _switchToFlashDriverEventArgs = args;
            azl(args);
        }

        #endregion
    }
}
