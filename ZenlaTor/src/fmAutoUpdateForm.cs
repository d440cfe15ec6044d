/*
 * A fixed dialog with no close box that only builds a label and a progress bar. Both are public
 * fields, so the caller sets all progress text and values; the form has no logic of its own.
 */
using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Ход обновления клиента: MainForm.checkUpdateFiles пишет шаг в label1 и двигает progressBar1.
    /// </summary>
    public class fmAutoUpdateForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        public Label label1;
        public ProgressBar progressBar1;

        public fmAutoUpdateForm()
        {
            InitializeComponent();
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
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoEllipsis = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(376, 20);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 32);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(376, 23);
            // 
            // fmAutoUpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 67);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "fmAutoUpdateForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Обновление";
            this.ResumeLayout(false);
        }
    }
}
