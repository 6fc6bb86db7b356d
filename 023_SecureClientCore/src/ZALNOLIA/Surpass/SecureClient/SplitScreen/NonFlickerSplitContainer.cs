using System.Reflection;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient.SplitScreen
{
    /// <summary>
    /// A split container that paints through a back buffer, itself and its two panels,
    /// so the delivery engine does not flicker while the panels are resized or switched.
    /// </summary>
    public class NonFlickerSplitContainer : SplitContainer
    {
        public NonFlickerSplitContainer()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            SetDoubleBuffered(Panel1);
            SetDoubleBuffered(Panel2);
        }

        private static void SetDoubleBuffered(Control control)
        {
            PropertyInfo property = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
            property?.SetValue(control, true, null);
        }
    }
}
