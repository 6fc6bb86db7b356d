// A stand-in for DevExpress.LookAndFeel and DevExpress.XtraEditors.XtraForm, written from the
// callers: a skin is only a name here; the form is a plain Windows Forms form.
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle
    {
        Skin
    }

    public class UserLookAndFeel
    {
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public LookAndFeelStyle Style { get; set; }
        public string SkinName { get; set; }
        public UserLookAndFeel ParentLookAndFeel { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
    }
}
