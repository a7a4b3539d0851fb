// Stand-in for DevExpress.XtraEditors, which can't be had here: the members that OrderEntryControls
// calls, on top of System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        private readonly UserLookAndFeel _lookAndFeel = new UserLookAndFeel();
        public UserLookAndFeel LookAndFeel
        {
            get { return _lookAndFeel; }
        }
    }

    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
    }

    public class SimpleButton : Button
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }
}
