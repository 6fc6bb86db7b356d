using System;
using System.Threading;
using System.Windows.Forms;

namespace SecureClient.Tests
{
    /// <summary>
    /// An STA thread running a message loop, as the program's UI thread does; the test hands it work
    /// with Invoke and waits for the screen to settle with WaitFor.
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        private readonly Thread _thread;
        private readonly ManualResetEventSlim _ready = new ManualResetEventSlim();
        private Form _host;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
                _host = new Form { Text = "Host", ShowInTaskbar = false };
                _host.Show();
                _ready.Set();
                Application.Run();
                _host.Dispose();
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
            _ready.Wait();
        }

        /// <summary>Exceptions the windows' event handlers let out on the UI thread (the program would show them).</summary>
        public System.Collections.Concurrent.ConcurrentBag<Exception> Errors { get; } = new System.Collections.Concurrent.ConcurrentBag<Exception>();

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
            if (!_host.IsHandleCreated)
            {
                throw new InvalidOperationException("The UI thread's message loop ended early: " + string.Join(" | ", Errors));
            }

            Invoke(() => Application.ExitThread());
            _thread.Join(TimeSpan.FromSeconds(10));
        }
    }
}
