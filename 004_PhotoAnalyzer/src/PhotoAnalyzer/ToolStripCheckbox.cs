using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// A check box hosted in a tool strip (the snapping switches in the status strip). Text and
    /// Tag are the host's; Text is passed on to the check box.
    /// </summary>
    public class ToolStripCheckbox : ToolStripControlHost
    {
        public event EventHandler CheckedChanged;

        public ToolStripCheckbox()
            : base(new CheckBox())
        {
            CheckBox chk = (CheckBox)Control;
            chk.AutoSize = true;
            chk.BackColor = Color.Transparent;
            chk.CheckedChanged += CheckBox_CheckedChanged;
        }

        public bool Checked
        {
            get
            {
                return ((CheckBox)Control).Checked;
            }
            set
            {
                ((CheckBox)Control).Checked = value;
            }
        }

        void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }
    }
}
