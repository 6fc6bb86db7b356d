/*
 * Creates the application's main forms from the Autofac container and reacts to hub messages that
 * switch the interface. The constructor subscribes at once, so a form-switch message builds and
 * shows the Chromium form, while a Flash-switch message is passed on to FlashExamRequestedEvent
 * subscribers.
 */
using Autofac;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.HubMessages;
using ClientUtility.Utility.Xml;
using Easy.MessageHub;
using System;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class FormService : IFormSelector
    {
        private readonly IContainer _container;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly IMessageHub _messageHub;

        public event Action<FormFlashSwitcherMessage> FlashExamRequestedEvent;

        public FormService(IContainer container, ICommandLineArgs commandLineArgs, IMessageHub messageHub)
        {
            _container = container;
            _commandLineArgs = commandLineArgs;
            _messageHub = messageHub;
            SubscribeToMessages();
        }


        public Form CreateForm()
        {
            // An empty or missing viewer URL selects the Chromium form; otherwise the viewer form
            // is resolved.
            return string.IsNullOrEmpty(_commandLineArgs.SurpassViewerURL) ? (Form)_container.Resolve<SecureClientChromiumForm>() : _container.Resolve<SurpassViewer.SurpassViewerForm>();
        }
        public Form CreateSecureClientForm()
        {
            return _container.Resolve<SecureClientForm>();
        }
        private void SubscribeToMessages()
        {
            _messageHub.Subscribe<FormSwitcherMessage>((FormSwitcherMessage msg) => SwitchUI(msg));
            _messageHub.Subscribe<FormFlashSwitcherMessage>((FormFlashSwitcherMessage msg) => SwitchFlashUI(msg));
        }
        private void SwitchUI(FormSwitcherMessage message)
        {
            var form = CreateForm();

            // Only the Chromium form takes the switch arguments; when a viewer URL is set, the
            // viewer form is created and the exception below is thrown instead.
            if (form is SecureClientChromiumForm chromiumForm)
            {
                chromiumForm.FormClosed += new FormClosedEventHandler(Program.Driver_FormClosed);
                chromiumForm.SwitchToHtmlDriverEventArgs = message.EventArgs;
                chromiumForm.Show();
                chromiumForm.BringToFront();
                chromiumForm.ShowOverLay();
                return;
            }
            throw new Exception(StringConstants.errorMsg_invalidSourceInformation);
        }

        private void SwitchFlashUI(FormFlashSwitcherMessage message)
        {
            // Forwards the message unchanged to whoever subscribed to FlashExamRequestedEvent.
            FlashExamRequestedEvent(message);
        }
    }
}
