/*
 * Contract for a settings panel: it exposes its WinForms Control and name, raises ConfigChange,
 * and loads or applies values on request.
 */
using System;
using System.Windows.Forms;

namespace SecureClientCore.Utility.Audio
{
    public interface IConfigControl
    {
        void DoApply();

        void DoSetInitialValues();

        Control ConfigControl { get; }

        string ControlName { get; }

        event EventHandler ConfigChange;
    }
}
