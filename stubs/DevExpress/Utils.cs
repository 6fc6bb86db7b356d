// A stand-in for DevExpress.Utils (DefaultBoolean, Guard, the ForEach extension and the popup menu
// base), written from the callers in the custom editor parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    public static class Guard
    {
        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null)
                throw new ArgumentNullException(name);
        }
    }
}

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>One entry of a popup menu; Tag holds the command id the entry runs.</summary>
    public class DXMenuItem
    {
        public DXMenuItem(string caption, object tag, Action click)
        {
            Caption = caption;
            Tag = tag;
            Click = click;
        }

        public string Caption { get; }
        public object Tag { get; }
        public Action Click { get; }
    }

    /// <summary>The items a control offers on right click; handlers may remove items before it shows.</summary>
    public class DXPopupMenu
    {
        public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();

        protected void RemoveItemsWithTag(object tag)
        {
            Items.RemoveAll(item => Equals(item.Tag, tag));
        }

        internal System.Windows.Forms.ContextMenuStrip ToContextMenuStrip()
        {
            var strip = new System.Windows.Forms.ContextMenuStrip();
            foreach (var item in Items.ToList())
            {
                var click = item.Click;
                strip.Items.Add(item.Caption, null, (s, e) => click());
            }
            return strip;
        }
    }
}
