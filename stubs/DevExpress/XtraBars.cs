// A stand-in for DevExpress.XtraBars bar items (buttons, static captions, an edit item shown as a
// trackbar, the skin gallery), written from the callers: each item draws as a plain Windows Forms
// control that a ribbon group or status bar hosts.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility
    {
        Always,
        Never
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public abstract class BarItem : Component
    {
        private string _caption = string.Empty;
        private BarItemVisibility _visibility = BarItemVisibility.Always;
        private Control _control;

        public event ItemClickEventHandler ItemClick;

        public string Name { get; set; }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value ?? string.Empty; UpdateControl(); }
        }

        public BarItemVisibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; UpdateControl(); }
        }

        /// <summary>Runs the item as a click on its control does.</summary>
        public void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }

        /// <summary>Whether the item shows; command items also ask their command.</summary>
        protected internal virtual bool IsShown => Visibility == BarItemVisibility.Always;

        internal Control Control
        {
            get
            {
                if (_control == null || _control.IsDisposed)
                {
                    _control = CreateControl();
                    UpdateControl();
                }
                return _control;
            }
        }

        protected abstract Control CreateControl();

        internal void DetachControl()
        {
            if (_control != null && !_control.IsDisposed)
                _control.Parent?.Controls.Remove(_control);
        }

        protected internal virtual void UpdateControl()
        {
            if (_control == null || _control.IsDisposed)
                return;
            _control.Text = Caption;
            _control.Visible = IsShown;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _control != null)
                _control.Dispose();
            base.Dispose(disposing);
        }
    }

    public class BarButtonItem : BarItem
    {
        protected override Control CreateControl()
        {
            var button = new Button { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Name = Name };
            button.Click += (s, e) => PerformClick();
            return button;
        }
    }

    public class BarStaticItem : BarItem
    {
        protected override Control CreateControl()
        {
            var label = new Label { AutoSize = true, Name = Name, Padding = new Padding(0, 5, 0, 0) };
            label.Click += (s, e) => PerformClick();
            return label;
        }
    }

    /// <summary>An item holding a value; an integer value shows as a trackbar with the caption beside it.</summary>
    public class BarEditItem : BarItem
    {
        private object _editValue;
        private TrackBar _trackBar;
        private Label _label;

        public event EventHandler EditValueChanged;

        public int Minimum { get; set; } = 10;
        public int Maximum { get; set; } = 500;

        public object EditValue
        {
            get { return _editValue; }
            set
            {
                if (Equals(_editValue, value))
                    return;
                _editValue = value;
                if (_trackBar != null && value is int number && _trackBar.Value != number)
                    _trackBar.Value = Math.Max(_trackBar.Minimum, Math.Min(_trackBar.Maximum, number));
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override Control CreateControl()
        {
            var panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Name = Name, Margin = new Padding(0) };
            _trackBar = new TrackBar { Minimum = Minimum, Maximum = Maximum, TickStyle = TickStyle.None, Width = 120, Height = 20 };
            if (_editValue is int number)
                _trackBar.Value = Math.Max(Minimum, Math.Min(Maximum, number));
            _trackBar.ValueChanged += (s, e) => EditValue = _trackBar.Value;
            _label = new Label { AutoSize = true, Padding = new Padding(0, 5, 0, 0) };
            panel.Controls.Add(_trackBar);
            panel.Controls.Add(_label);
            return panel;
        }

        protected internal override void UpdateControl()
        {
            base.UpdateControl();
            if (_label != null)
                _label.Text = Caption;
        }
    }
}

namespace DevExpress.XtraBars.Helpers
{
    using DevExpress.XtraBars.Ribbon;

    public static class SkinHelper
    {
        /// <summary>
        /// The stand-in draws no skins, so the gallery only gets its caption; the bool (whether to
        /// add skin groups) has nothing to add to.
        /// </summary>
        public static void InitSkinGallery(RibbonGalleryBarItem galleryItem, bool useGroups)
        {
            if (string.IsNullOrEmpty(galleryItem.Caption))
                galleryItem.Caption = "Skins";
        }
    }
}
