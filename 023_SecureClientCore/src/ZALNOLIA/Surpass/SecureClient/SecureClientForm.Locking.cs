using System;
using System.Windows.Forms;
using System.Xml;
using ZALNOLIA.Surpass.SecureClient.Enums;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;

namespace ZALNOLIA.Surpass.SecureClient
{
    public partial class SecureClientForm
    {
        /// <summary>Whether the exam has the machine locked down.</summary>
        public bool IsLockedDown => _lockedDown == LockingMode.Locked;

        /// <summary>
        /// The delivery page's lockMode / unlockMode for the window this form works for (HTML delivery):
        /// starts or stops the lockdown and switches the window with it.
        /// </summary>
        public void SetLockingModeFromPage(LockingMode mode)
        {
            if (mode == LockingMode.Locked)
            {
                StartLockDown();
            }
            else
            {
                StopLockDown();
            }

            SecureClientExtensions.LockdownModeSwitcher(_popUpOwner, _helperMethods, mode, LockingState.Hard, _commsLayerHandler);
        }

        /// <summary>Ends the lockdown when the window this form works for closes.</summary>
        public void StopLockDownOnClose()
        {
            if (IsLockedDown)
            {
                StopLockDown();
            }
        }

        /// <summary>
        /// Switches the window in or out of lockdown as the delivery layer asks.
        /// </summary>
        private void SetSecureClientLockingMode(LockingMode mode, LockingState state)
        {
            SecureClientExtensions.LockdownModeSwitcher(this, _helperMethods, mode, state, _commsLayerHandler);
        }

        /// <summary>
        /// A locked window that is moved goes back to covering the screen.
        /// </summary>
        private void SecureClientForm_LocationChanged(object sender, EventArgs e)
        {
            if (_lockedDown == LockingMode.Locked && WindowState != FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// The delivery layer's tool calls: &lt;call&gt;&lt;arg&gt;toolCall&lt;/arg&gt;&lt;arg&gt;method&lt;/arg&gt;
        /// then the method's arguments in order. Runs the call on the UI thread.
        /// </summary>
        private void ToolTraffic(XmlDocument doc, XmlNodeList arguments)
        {
            if (arguments.Count < 2)
            {
                _logger.LogError("Tool call without a method: " + doc.OuterXml, nameof(SecureClientForm));
                return;
            }

            string method = arguments[1].InnerText;
            string Arg(int index) => arguments.Count > index ? arguments[index].InnerText : string.Empty;
            bool Flag(int index) => bool.TryParse(Arg(index), out bool value) && value;

            InvokeOnUiThread(() =>
            {
                switch (method)
                {
                    case "launchTool":
                        OnLaunchExternalTool(Arg(2), Arg(3), Flag(4));
                        break;
                    case "closeTool":
                        OnCloseTool(Arg(2), Flag(3), Flag(4), Flag(5), Flag(6));
                        break;
                    case "openToolPopup":
                        OpenToolPopup(Arg(2), Arg(3));
                        break;
                    case "closeToolPopup":
                        CloseToolPopup(Arg(2));
                        break;
                    case "closeAllToolPopups":
                        CloseAllToolPopups();
                        break;
                    default:
                        _logger.LogError("Unknown tool call: " + method, nameof(SecureClientForm));
                        break;
                }
            });
        }
    }
}
