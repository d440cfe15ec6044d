/*
 * A fixed dialog with no control box, kept out of the taskbar, whose one ProgressBar the caller
 * advances while the caption names the work.
 */
using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Окно хода долгой операции: заголовок (Text) и полоса ProgressBar, которую заполняет
    /// вызывающий код.
    /// </summary>
    public class ProgressForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Public so callers set Maximum and Value directly, as PaintTraceOnMap does.
        /// </summary>
        public ProgressBar ProgressBar;

        public ProgressForm()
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
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(12, 12);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(376, 23);
            this.ProgressBar.Step = 1;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 47);
            this.ControlBox = false;
            this.Controls.Add(this.ProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Выполнение";
            this.ResumeLayout(false);
        }
    }
}
