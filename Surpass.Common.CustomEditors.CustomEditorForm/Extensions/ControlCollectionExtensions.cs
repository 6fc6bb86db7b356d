/*
 * Searches a control tree depth-first for the first control of type T, going into each control's
 * children before its later siblings, and returns null when none matches.
 */
using System.Windows.Forms;

namespace Surpass.Common.CustomEditors.CustomEditorForm.Extensions
{
    public static class ControlCollectionExtensions
    {
        public static T Find<T>(this Control.ControlCollection controls)
            where T : Control
        {
            T result = default(T);

            foreach (Control control in controls)
            {
                result = control as T;

                if (result != null)
                {
                    break;
                }

                // Controls without children are passed over without a recursive call.
                if (control.Controls.Count == 0)
                {
                    continue;
                }

                result = Find<T>(control.Controls);

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }
    }
}
