/*
 * A topmost fixed dialog whose centred label mirrors the caption followed by three dots, repainted
 * as soon as it is shown.
 */
using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Окно "Подождите...": показывает свой заголовок (Text), пока идет долгая операция.
    /// </summary>
    public class WaitForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label MessageLabel;

        public WaitForm()
        {
            InitializeComponent();
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // MessageLabel is null until InitializeComponent creates it, so an earlier Text
                // only sets the caption; afterwards Text = "Saving" shows "Saving..." in the
                // label.
                if (MessageLabel != null) MessageLabel.Text = value + "...";
            }
        }

        /// <summary>
        /// The window is drawn at once, because the caller keeps the UI thread busy afterwards.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Refresh();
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
            this.MessageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // MessageLabel
            // 
            this.MessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Text = "Подождите...";
            this.MessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // WaitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 60);
            this.ControlBox = false;
            this.Controls.Add(this.MessageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WaitForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Подождите";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
