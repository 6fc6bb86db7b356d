using System;
using System.Windows.Forms;

namespace SecureClientCore
{
    /// <summary>
    /// Keeps the program's current main window, so that attachments and tools can be brought
    /// in front of it or restored over it. Set when a main form is made (and cleared when it closes).
    /// </summary>
    public class MainFormInfo
    {
        private Form _form;
        private IntPtr _handle;

        public Form Form => _form;

        /// <summary>The main window's handle, or IntPtr.Zero while there is none.</summary>
        public IntPtr Handle => _handle;

        public void SetForm(Form form)
        {
            if (_form != null)
            {
                _form.HandleCreated -= OnHandleCreated;
                _form.HandleDestroyed -= OnHandleDestroyed;
            }

            _form = form;
            _handle = IntPtr.Zero;

            if (form == null)
            {
                return;
            }

            form.HandleCreated += OnHandleCreated;
            form.HandleDestroyed += OnHandleDestroyed;
            if (form.IsHandleCreated)
            {
                _handle = form.Handle;
            }
        }

        private void OnHandleCreated(object sender, EventArgs e)
        {
            _handle = ((Form)sender).Handle;
        }

        private void OnHandleDestroyed(object sender, EventArgs e)
        {
            _handle = IntPtr.Zero;
        }
    }
}
