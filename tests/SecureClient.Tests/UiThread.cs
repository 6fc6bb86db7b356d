using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;

namespace SecureClient.Tests
{
    /// <summary>
    /// The program's UI thread: one STA thread running a message loop for the whole test run, as the program
    /// has one (Mono's WinForms crashes when windows live on several threads one after another). A test hands
    /// it work with Invoke and waits for the screen to settle with WaitFor; disposing a UiThread reports the
    /// exceptions the windows' event handlers let out while it was in use.
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        private static readonly object Lock = new object();
        private static Form _host;
        private static UiThread _current;

        public UiThread()
        {
            TestHostConfiguration.KeepAppConfig();
            lock (Lock)
            {
                if (_host == null)
                {
                    var ready = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        Application.ThreadException += (sender, e) => _current?.Errors.Add(e.Exception);
                        _host = new Form { Text = "Host", ShowInTaskbar = false };
                        _host.Show();
                        ready.Set();
                        Application.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.Wait();
                }

                _current = this;
            }
        }

        /// <summary>Exceptions the windows' event handlers let out on the UI thread (the program would show them).</summary>
        public ConcurrentBag<Exception> Errors { get; } = new ConcurrentBag<Exception>();

        public void Invoke(Action action)
        {
            _host.Invoke(action);
        }

        public T Invoke<T>(Func<T> function)
        {
            return (T)_host.Invoke(function);
        }

        /// <summary>Waits (up to the timeout) until the condition, checked on the UI thread, holds.</summary>
        public bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Invoke(condition))
                    return true;
                Thread.Sleep(50);
            }
            return Invoke(condition);
        }

        public void Dispose()
        {
            Invoke(() => Application.DoEvents());
            if (!Errors.IsEmpty)
            {
                throw new AggregateException("The windows' event handlers failed on the UI thread.", Errors);
            }
        }
    }
}
