/*
 * A Windows Forms window with no controls: the constructor runs InitializeComponent, which only
 * sets scaling, client size, name and caption, and Dispose releases the component container.
 */
namespace FM_Library
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ingMpForm : Form
    {
        private IContainer components = null;

        public ingMpForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1b3, 0x1b3);
            base.Name = "ingMpForm";
            this.Text = "ingMpForm";
            base.ResumeLayout(false);
        }
    }
}
