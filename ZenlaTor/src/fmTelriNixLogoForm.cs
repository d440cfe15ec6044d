using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Start-up logo window of the special-lab mode: shows the program title and closes on a
    /// click, a key or after three seconds.
    /// </summary>
    public partial class fmTelriNixLogoForm : Form
    {
        public fmTelriNixLogoForm()
        {
            InitializeComponent();
        }

        private void fmTelriNixLogoForm_Load(object sender, EventArgs e)
        {
            titleLabel.Text = Application.ProductName + "\r\n" + Application.ProductVersion;
            closeTimer.Start();
        }

        private void closeForm(object sender, EventArgs e)
        {
            closeTimer.Stop();
            Close();
        }

        private void fmTelriNixLogoForm_KeyDown(object sender, KeyEventArgs e)
        {
            closeForm(sender, e);
        }
    }
}
