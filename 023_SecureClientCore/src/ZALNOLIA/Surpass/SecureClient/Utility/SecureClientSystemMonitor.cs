/*
 * Turns operating-system session and power notifications into exam log entries, and for session
 * changes it also raises SessionStateChanged to listeners. SetupSystemEventMonitor starts the
 * injected ISystemEventMonitor and attaches four handlers, and StopSystemEventMonitor detaches
 * them and stops the monitor. Each handler packs the event's fields into a dictionary.
 * SetUpUserInteractionLogEvent turns that dictionary into XML and hands it to the local exam, but
 * only while the exam has a keycode.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Easy.MessageHub;
using Microsoft.Win32;
using SecureClientCore;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Local;
using SecureClientCore.Local.Enums;
using SecureClientCore.SystemEventLogging;
using SecureClientCore.Utility;
using XmlHelper = SecureClientCore.Utility.XmlHelper;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public interface ISecureClientSystemMonitor
    {
        event EventHandler SessionStateChanged;

        void SetupSystemEventMonitor();
        void StopSystemEventMonitor();
    }

    public class SecureClientSystemMonitor : ISecureClientSystemMonitor
    {
        private const string Reason = "Reason";
        private const string SessionEnded = "SessionEnded";
        private const string SessionEnding = "SessionEnding";
        private const string SessionSwitch = "SessionSwitch";
        private const string Power = "Power";
        private readonly ISystemEventMonitor _systemEventMonitor;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly ILocalExam _localExam;
        /// <summary>
        /// Set once the four handlers are attached and cleared by StopSystemEventMonitor, so
        /// repeated setups subscribe each handler only once.
        /// </summary>
        private bool _hasEventsSubscribe;

        public SecureClientSystemMonitor(ISystemEventMonitor systemEventMonitor, ICommandLineArgs commandLineArgs, ILocalExam localExam)
        {
            _systemEventMonitor = systemEventMonitor;
            _localExam = localExam;
            _commandLineArgs = commandLineArgs;
        }

        public event EventHandler SessionStateChanged;

        public void SetupSystemEventMonitor()
        {
            // A monitor that is already running is left as it is, and no handlers are added here.
            if (_systemEventMonitor.IsRunning)
                return;
            _systemEventMonitor.Start();

            if (_hasEventsSubscribe) return;
            _systemEventMonitor.SessionSwitchEvent += SessionEventMonitor_OnSessionSwitch;
            _systemEventMonitor.PowerEvent += SystemEventMonitor_OnPower;
            _systemEventMonitor.SessionEndingEvent += SystemEventMonitor_OnSessionEnding;
            _systemEventMonitor.SessionEndedEvent += SystemEventMonitor_OnSessionEnded;
            _hasEventsSubscribe = true;
        }

        public void StopSystemEventMonitor()
        {
            _systemEventMonitor.SessionSwitchEvent -= SessionEventMonitor_OnSessionSwitch;
            _systemEventMonitor.SessionEndingEvent -= SystemEventMonitor_OnSessionEnding;
            _systemEventMonitor.PowerEvent -= SystemEventMonitor_OnPower;
            _systemEventMonitor.Stop();
            _systemEventMonitor.SessionEndedEvent -= SystemEventMonitor_OnSessionEnded;
            _hasEventsSubscribe = false;
        }

        /// <summary>
        /// Power changes are logged with the default Application type and, unlike the three session
        /// handlers, do not raise SessionStateChanged.
        /// </summary>
        private void SystemEventMonitor_OnPower(object sender, PowerEventArgs args)
        {
            var xmlDataValues = new Dictionary<string, object>
            {
                {"BatteryChargeStatus", args.BatteryChargeStatus},
                {"BatteryLifePercent", args.BatteryLifePercent},
                {"PowerLineStatus", args.PowerLineStatus}
            };
            SetUpUserInteractionLogEvent(Power, xmlDataValues);
        }

        /// <summary>
        /// Session ending, switching and ended events each log their reason as a ProctorWarning and
        /// then notify listeners.
        /// </summary>
        private void SystemEventMonitor_OnSessionEnding(object sender, SessionEndingEventArgs args)
        {
            SetUpUserInteractionLogEvent(SessionEnding,
                new Dictionary<string, object> {{Reason, args.Reason}}, EExamLogEventTypeArgs.ProctorWarning);
            OnSessionStateChanged();
        }

        private void SessionEventMonitor_OnSessionSwitch(object sender, SessionSwitchEventArgs args)
        {
            SetUpUserInteractionLogEvent(SessionSwitch,
                new Dictionary<string, object> {{Reason, args.Reason}}, EExamLogEventTypeArgs.ProctorWarning);
            OnSessionStateChanged();
        }

        private void OnSessionStateChanged()
        {
            // In BYOD mode, session changes are still logged but listeners are not told; otherwise
            // the event is raised with a null sender.
            if (_commandLineArgs.ByodEnabled)
                return;

           SessionStateChanged?.Invoke(null, EventArgs.Empty);
        }

        private void SystemEventMonitor_OnSessionEnded(object sender, SessionEndedEventArgs args)
        {
            SetUpUserInteractionLogEvent(SessionEnded,
                new Dictionary<string, object> {{Reason, args.Reason}}, EExamLogEventTypeArgs.ProctorWarning);
            OnSessionStateChanged();
        }

        /// <summary>
        /// Uses the Application log type when the caller passes none, as the power handler does.
        /// </summary>
        private void SetUpUserInteractionLogEvent(string userInteractionName, Dictionary<string, object> dictionary,
            EExamLogEventTypeArgs eExamLogEventTypeArg = EExamLogEventTypeArgs.Application)
        {
            // With an empty keycode the event is dropped entirely. Otherwise the name and
            // dictionary, for example SessionSwitch with its Reason, become XML before being
            // passed on.
            if (_localExam.Keycode != string.Empty)
            {
                var xmlDetails = SecureClientCore.Utility.XmlHelper.GetResponseXml(userInteractionName, dictionary);
                _localExam.SetUpUserInteractionLogEvent(xmlDetails, eExamLogEventTypeArg);
            }
        }
    }
}
