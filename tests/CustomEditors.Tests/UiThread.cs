using System;
using System.Threading;
using System.Windows.Forms;

namespace CustomEditors.Tests
{
    /// <summary>
    /// An STA thread running a message loop, as the program's UI thread does; the test hands it
    /// work with Invoke and waits for messages to be handled with Pump.
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        private readonly Thread _thread;
        private readonly ManualResetEventSlim _ready = new ManualResetEventSlim();
        private Control _invoker;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                _invoker = new Control();
                _invoker.CreateControl();
                _ready.Set();
                Application.Run();
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
            _ready.Wait();
        }

        public void Invoke(Action action)
        {
            _invoker.Invoke(action);
        }

        public T Invoke<T>(Func<T> function)
        {
            return (T)_invoker.Invoke(function);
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
            Invoke(() =>
            {
                foreach (var form in new System.Collections.Generic.List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                    form.Dispose();
                _invoker.Dispose();
                Application.ExitThread();
            });
            _thread.Join(TimeSpan.FromSeconds(10));
        }
    }
}
