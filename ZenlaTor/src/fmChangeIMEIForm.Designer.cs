namespace ZenlaTor
{
    partial class fmChangeIMEIForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.objectTextBox = new System.Windows.Forms.TextBox();
            this.oldImeiTextBox = new System.Windows.Forms.TextBox();
            this.newImeiTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Объект:", 12, 12);
            DialogLayout.Place(this, this.objectTextBox, "objectTextBox", 110, 12, 200);
            this.objectTextBox.ReadOnly = true;
            DialogLayout.AddLabel(this, "Текущий IMEI:", 12, 38);
            DialogLayout.Place(this, this.oldImeiTextBox, "oldImeiTextBox", 110, 38, 200);
            this.oldImeiTextBox.ReadOnly = true;
            DialogLayout.AddLabel(this, "Новый IMEI:", 12, 64);
            DialogLayout.Place(this, this.newImeiTextBox, "newImeiTextBox", 110, 64, 200);
            DialogLayout.PlaceButton(this, this.okButton, "okButton", "Сменить", 124, 96, new System.EventHandler(this.okButton_Click));
            DialogLayout.PlaceButton(this, this.cancelButton, "cancelButton", "Отмена", 220, 96, new System.EventHandler(this.cancelButton_Click));
            // 
            // fmChangeIMEIForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 131);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fmChangeIMEIForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Смена IMEI";
            this.Load += new System.EventHandler(this.fmChangeIMEIForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox objectTextBox;
        private System.Windows.Forms.TextBox oldImeiTextBox;
        private System.Windows.Forms.TextBox newImeiTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
