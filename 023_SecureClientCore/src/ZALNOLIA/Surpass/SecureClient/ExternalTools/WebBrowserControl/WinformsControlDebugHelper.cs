/*
 * Offers debug-only helpers for inspecting a WinForms control and, optionally, its parent or child
 * controls. Both methods marked Conditional("DEBUG") have their calls dropped unless the DEBUG
 * symbol is defined where the call is written. The public entry point takes the control, a
 * RecurseHierarchy choice, and the caller's file, member and source position, which the
 * caller-info attributes fill in automatically. RecurseOutput maps the hierarchy choice onto the
 * parent and child helpers.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl
{
    public class WinformsControlDebugHelper
    {

        /// <summary>
        /// Off does nothing, Ancestors visits the parent, Descendants visits the children, and Both
        /// visits both.
        /// </summary>
        public enum RecurseHierarchy
        {
            Off,
            Ancestors,
            Descendants,
            Both
        }

        [Conditional("DEBUG")]
        public static void OutputControlProperties(Control control, 
            RecurseHierarchy recurseHierarchy = RecurseHierarchy.Off,
            [System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        private static void RecurseOutput(Control control, RecurseHierarchy recurseHierarchy)
        {
            var parent = control;
            // The loop body ends in break, so it runs at most once; for a null control it runs
            // zero times.
            while (parent != null)
            {

                switch (recurseHierarchy)
                {
                    case RecurseHierarchy.Off:
                        break;
                    case RecurseHierarchy.Ancestors:
                        OutputParentControlProperties(control);
                        break;
                    case RecurseHierarchy.Descendants:
                        OutputChildControlProperties(control);
                        break;
                    case RecurseHierarchy.Both:
                        OutputParentControlProperties(control);
                        OutputChildControlProperties(control);
                        break;
                    default:
                        break;
                }


                break;
            }
        }

        private static void OutputChildControlProperties(Control control)
        {
            // Enumerating Controls reaches direct children only, not deeper descendants.
            if (control.Controls.Count > 0)
            {
                foreach (Control childControl in control.Controls)
                {
                }
            }
        }

        private static void OutputParentControlProperties(Control control)
        {
            // Parent is null for a top-level control.
            var parent = control.Parent;
        }
    }
}
