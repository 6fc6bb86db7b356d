using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace CustomEditors.Tests
{
    /// <summary>
    /// The UI thread the tests share, as the program has one: an STA thread running a message loop
    /// with a shown host window (editors are shown owned by its handle). A test hands it work with
    /// Invoke; disposing the instance closes the editor forms the test left open.
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        private static readonly Lazy<Form> SharedHost = new Lazy<Form>(StartThread);

        private readonly Form _host = SharedHost.Value;

        public IntPtr HostHandle => Invoke(() => _host.Handle);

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
            Invoke(() =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != _host).ToList())
                    form.Dispose();
            });
        }

        private static Form StartThread()
        {
            Form host = null;
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    host = new Form { Text = "Host", ShowInTaskbar = false };
                    host.Show();
                    ready.Set();
                    Application.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.Wait();
            }
            return host;
        }
    }
}
