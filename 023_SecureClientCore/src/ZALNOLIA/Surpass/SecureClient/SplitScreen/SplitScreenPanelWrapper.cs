/*
 * Gives access to one side of a NonFlickerSplitContainer by holding a SplitterPanel together with
 * the container that owns it. Because the container keeps separate Panel1Collapsed and
 * Panel2Collapsed flags, each collapse query or change first checks by reference which side the
 * wrapped panel is, then reads or writes the matching flag. Child controls can be added, listed
 * with exclusions, or removed and disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.SplitScreen
{
    /// <summary>
    /// This is a wrapper around the SplitterPanel. This enables us to reference the panels and interrogate the controls on them without
    /// explicitly needing the property to be public.  
    /// </summary>
    internal class SplitScreenPanelWrapper : ISplitScreenPanel
    {
        private readonly NonFlickerSplitContainer _parentContainer;
        private readonly SplitterPanel _splitterPanel;

        public SplitterPanel SplitterPanel { get { return _splitterPanel; } }

        public SplitScreenPanelWrapper(SplitterPanel splitterPanel, EDockPosition dockPosition, NonFlickerSplitContainer parentContainer)
        {
            // Both references are required: every collapse member dereferences the container, and
            // every control member dereferences the panel.
            if(splitterPanel == null)
            {
                throw new ArgumentNullException(nameof(splitterPanel));
            }

            if (parentContainer == null)
            {
                throw new ArgumentNullException(nameof(parentContainer));
            }

            _splitterPanel = splitterPanel;
            DockPosition = dockPosition;
            _parentContainer = parentContainer;

        }
        public EDockPosition DockPosition { get; private set; }

        public bool IsCollapsed
        {
            get
            {
                // Any panel that is not Panel1 reports Panel2Collapsed, even one outside this
                // container; Collapse, by contrast, does nothing in that case.
                if(_parentContainer.Panel1 == _splitterPanel)
                {
                    return _parentContainer.Panel1Collapsed;
                }
                else
                {
                    return _parentContainer.Panel2Collapsed;
                }
            }
        }

        public void AddControl(Control control)
        {
            _splitterPanel.Controls.Add(control);
        }

        public void ClearControls()
        {
            // The controls are copied into a list first so the loop does not walk the live
            // collection while disposal alters it; the final Clear then empties whatever remains.
            foreach(Control control in _splitterPanel.Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }

            _splitterPanel.Controls.Clear();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless overload above, because C# prefers a
        /// method applicable without expanding params. A null array here removes every control.
        /// </summary>
        public void ClearControls(params Control[] controlsToIgnore)
        {
            
            // Walking backwards keeps the indices of unvisited controls stable as each removal
            // shifts later entries down.
            for (int i = _splitterPanel.Controls.Count - 1; i >= 0; i--)
            {
                Control control = _splitterPanel.Controls[i];
                if (controlsToIgnore == null || !controlsToIgnore.Contains(control))
                {
                    _splitterPanel.Controls.Remove(control);
                    control.Dispose();
                }
            }
        }

        /// <summary>
        /// Filtering is deferred: nothing runs until the result is enumerated, and the panel's
        /// controls are read at that time.
        /// </summary>
        public IEnumerable<Control> GetControls(params Control[] controlsToIgnore)
        {
            foreach (Control control in _splitterPanel.Controls)
            {
                if(controlsToIgnore != null && controlsToIgnore.Contains(control))
                {
                    continue;
                }

                yield return control;
            }
        }

        public void Hide()
        {
            Collapse(true);
        }

        public void Show()
        {
            Collapse(false);
        }

        private void Collapse(bool shouldCollapse)
        {
            SplitterPanel panel1 = _parentContainer.Panel1;
            SplitterPanel panel2 = _splitterPanel;


            if (panel1 == panel2)
            {
                _parentContainer.Panel1Collapsed = shouldCollapse;
                return;
            }

            if(_parentContainer.Panel2 == _splitterPanel)
            {
                _parentContainer.Panel2Collapsed = shouldCollapse;
            }
        }
    }
}
