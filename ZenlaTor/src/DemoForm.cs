/*
 * A fixed dialog with one message label and an OK button. The button's DialogResult closes the
 * dialog with OK, and as AcceptButton it also answers Enter.
 */
using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Предупреждение при запуске демонстрационной версии (MainForm.demoMode).
    /// </summary>
    public class DemoForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Button OkButton;

        public DemoForm()
        {
            InitializeComponent();
            this.Icon = MainForm.formIcon;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// No components are created here, so components stays null and Dispose skips it.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(336, 60);
            this.label1.Text = "Демонстрационная версия. Подключение к демонстрационному серверу.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(138, 80);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(85, 23);
            this.OkButton.Text = "OK";
            // 
            // DemoForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 115);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DemoForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Демонстрационная версия";
            this.ResumeLayout(false);
        }
    }
}
