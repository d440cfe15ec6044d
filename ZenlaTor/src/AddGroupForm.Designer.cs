namespace ZenlaTor
{
    partial class AddGroupForm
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
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Имя:", 12, 12);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 90, 12, 220);
            DialogLayout.AddLabel(this, "Описание:", 12, 38);
            DialogLayout.Place(this, this.descriptionTextBox, "descriptionTextBox", 90, 38, 220);
            DialogLayout.PlaceButton(this, this.okButton, "okButton", "OK", 124, 70, new System.EventHandler(this.okButton_Click));
            DialogLayout.PlaceButton(this, this.cancelButton, "cancelButton", "Отмена", 220, 70, new System.EventHandler(this.cancelButton_Click));
            // 
            // AddGroupForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 105);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddGroupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Новая группа";
            this.Load += new System.EventHandler(this.AddGroupForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox descriptionTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
