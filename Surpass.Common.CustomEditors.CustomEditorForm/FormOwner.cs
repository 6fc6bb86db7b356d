/*
 * Lets a raw window handle serve as the owner passed to Show.
 */
using System;

namespace Surpass.Common.CustomEditors.CustomEditorForm
{
    internal class FormOwner : System.Windows.Forms.IWin32Window
    {
        public IntPtr Handle { get; set; }
    }
}
