/*
 * Disposable monitor with start, stop and running state. It raises session switch, session ending,
 * session ended and power events using Microsoft.Win32 argument types.
 */
using System;
using Microsoft.Win32;

namespace SecureClientCore.SystemEventLogging
{
    public interface ISystemEventMonitor: IDisposable
    {
        event EventHandler<SessionSwitchEventArgs> SessionSwitchEvent;

        event EventHandler<SessionEndingEventArgs> SessionEndingEvent;
        event EventHandler<SessionEndedEventArgs> SessionEndedEvent;
        event EventHandler<PowerEventArgs> PowerEvent;

        bool IsRunning { get; }

        void Start();
        void Stop();
    }
}
