// A stand-in for the DevExpress.XtraBars.Ribbon ribbon, written from the callers: pages and groups
// found by name and shown or hidden, drawn as a tab strip of group boxes holding the bar items;
// the status bar is a strip of the same items.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonControlColorScheme
    {
        Default,
        Yellow
    }

    public class RibbonGalleryBarItem : BarItem
    {
        protected override Control CreateControl()
        {
            return new Label { AutoSize = true, Name = Name, Padding = new Padding(0, 5, 0, 0) };
        }
    }

    public class BarItemLinkCollection : Collection<BarItem>
    {
        private readonly Action _changed;

        internal BarItemLinkCollection(Action changed)
        {
            _changed = changed;
        }

        protected override void InsertItem(int index, BarItem item)
        {
            base.InsertItem(index, item);
            _changed();
        }
    }

    public class RibbonPageGroup
    {
        private bool _visible = true;

        public RibbonPageGroup()
        {
            ItemLinks = new BarItemLinkCollection(() => Page?.Ribbon?.Rebuild());
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public RibbonPage Page { get; internal set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Page?.Ribbon?.Rebuild(); }
        }
    }

    public class RibbonPageGroupCollection : Collection<RibbonPageGroup>
    {
        private readonly RibbonPage _page;

        internal RibbonPageGroupCollection(RibbonPage page)
        {
            _page = page;
        }

        protected override void InsertItem(int index, RibbonPageGroup item)
        {
            item.Page = _page;
            base.InsertItem(index, item);
            _page.Ribbon?.Rebuild();
        }
    }

    public class RibbonPage
    {
        private bool _visible = true;

        public RibbonPage()
        {
            Groups = new RibbonPageGroupCollection(this);
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public RibbonPageGroupCollection Groups { get; }
        public RibbonControl Ribbon { get; internal set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Ribbon?.Rebuild(); }
        }
    }

    public class RibbonPageCollection : Collection<RibbonPage>
    {
        private readonly RibbonControl _ribbon;

        internal RibbonPageCollection(RibbonControl ribbon)
        {
            _ribbon = ribbon;
        }

        public RibbonPage GetPageByName(string name)
        {
            return this.FirstOrDefault(page => page.Name == name);
        }

        protected override void InsertItem(int index, RibbonPage item)
        {
            item.Ribbon = _ribbon;
            base.InsertItem(index, item);
            _ribbon.Rebuild();
        }
    }

    public class RibbonControl : Control
    {
        private readonly TabControl _tabs;
        private RibbonPage _selectedPage;
        private RibbonControlColorScheme _colorScheme;
        private bool _rebuildPending;

        public RibbonControl()
        {
            Pages = new RibbonPageCollection(this);
            Dock = DockStyle.Top;
            Height = 96;
            _tabs = new TabControl { Dock = DockStyle.Fill };
            _tabs.SelectedIndexChanged += (s, e) =>
            {
                if (_tabs.SelectedTab != null)
                    _selectedPage = (RibbonPage)_tabs.SelectedTab.Tag;
            };
            Controls.Add(_tabs);
        }

        public RibbonPageCollection Pages { get; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; }

        public RibbonControlColorScheme ColorScheme
        {
            get { return _colorScheme; }
            set
            {
                _colorScheme = value;
                BackColor = value == RibbonControlColorScheme.Yellow ? System.Drawing.Color.LightYellow : System.Drawing.SystemColors.Control;
                Rebuild();
            }
        }

        public RibbonPage SelectedPage
        {
            get { return _selectedPage; }
            set { _selectedPage = value; Rebuild(); }
        }

        public RibbonPageGroup GetGroupByName(string name)
        {
            return Pages.SelectMany(page => page.Groups).FirstOrDefault(group => group.Name == name);
        }

        /// <summary>The page names shown as tabs, in order (what a person sees).</summary>
        public string[] VisiblePageNames => Pages.Where(page => page.Visible).Select(page => page.Name).ToArray();

        internal void Rebuild()
        {
            if (!IsHandleCreated)
            {
                _rebuildPending = true;
                return;
            }
            if (_rebuildPending)
                return;
            _rebuildPending = true;
            BeginInvoke(new Action(Build));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Build();
        }

        private void Build()
        {
            _rebuildPending = false;
            _tabs.SuspendLayout();
            foreach (var item in Pages.SelectMany(p => p.Groups).SelectMany(g => g.ItemLinks))
                item.DetachControl();
            var oldPages = _tabs.TabPages.Cast<TabPage>().ToList();
            _tabs.TabPages.Clear();
            foreach (var page in Pages.Where(p => p.Visible))
            {
                var tab = new TabPage(page.Text ?? page.Name) { Tag = page, BackColor = BackColor };
                var row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
                foreach (var group in page.Groups.Where(g => g.Visible))
                {
                    var box = new GroupBox { Text = group.Text ?? group.Name, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Name = group.Name };
                    var items = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, WrapContents = false };
                    foreach (var item in group.ItemLinks)
                    {
                        items.Controls.Add(item.Control);
                        item.UpdateControl();
                    }
                    box.Controls.Add(items);
                    row.Controls.Add(box);
                }
                tab.Controls.Add(row);
                _tabs.TabPages.Add(tab);
                if (page == _selectedPage)
                    _tabs.SelectedTab = tab;
            }
            oldPages.ForEach(p => p.Dispose());
            _tabs.ResumeLayout();
        }
    }

    public class RibbonStatusBar : Control
    {
        private readonly FlowLayoutPanel _items;

        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 28;
            _items = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            Controls.Add(_items);
            ItemLinks = new BarItemLinkCollection(Build);
        }

        public BarItemLinkCollection ItemLinks { get; }

        private void Build()
        {
            foreach (var item in ItemLinks)
            {
                if (item.Control.Parent != _items)
                    _items.Controls.Add(item.Control);
                item.UpdateControl();
            }
        }
    }
}
