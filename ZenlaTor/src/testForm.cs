/*
 * A form of 1276 by 483 pixels with no design-time controls. On Load it creates a new
 * fmElectroVisualGraphControl and docks it to fill the whole client area. Dispose releases the
 * components container only when one exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    public class testForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public testForm()
        {
            InitializeComponent();
        }

        private void testForm_Load(object sender, EventArgs e)
        {
            fmElectroVisualGraphControl cnt = new fmElectroVisualGraphControl();
            this.Controls.Add(cnt);
            cnt.Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // testForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1276, 483);
            this.Name = "testForm";
            this.Text = "testForm";
            this.Load += new EventHandler(this.testForm_Load);
            this.ResumeLayout(false);
        }
    }
}
