namespace ZenlaTor
{
    partial class fmCreateAgroZoneForm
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
            this.groupComboBox = new System.Windows.Forms.ComboBox();
            this.cultureComboBox = new System.Windows.Forms.ComboBox();
            this.pointsListBox = new System.Windows.Forms.ListBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.delPointButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Имя:", 12, 12);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 80, 12, 200);
            DialogLayout.AddLabel(this, "Группа:", 12, 38);
            DialogLayout.Place(this, this.groupComboBox, "groupComboBox", 80, 38, 200);
            DialogLayout.AddLabel(this, "Культура:", 12, 64);
            DialogLayout.Place(this, this.cultureComboBox, "cultureComboBox", 80, 64, 200);
            this.hintLabel.AutoSize = true;
            this.hintLabel.Location = new System.Drawing.Point(12, 92);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Text = "Точки границы (Ctrl+щелчок на карте):";
            this.Controls.Add(this.hintLabel);
            this.pointsListBox.Location = new System.Drawing.Point(12, 110);
            this.pointsListBox.Name = "pointsListBox";
            this.pointsListBox.Size = new System.Drawing.Size(268, 160);
            this.Controls.Add(this.pointsListBox);
            DialogLayout.PlaceButton(this, this.delPointButton, "delPointButton", "Удалить точку", 12, 276, new System.EventHandler(this.delPointButton_Click));
            DialogLayout.PlaceButton(this, this.clearButton, "clearButton", "Очистить", 101, 276, new System.EventHandler(this.clearButton_Click));
            DialogLayout.PlaceButton(this, this.importButton, "importButton", "Из GRN...", 190, 276, new System.EventHandler(this.importButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 101, 310, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.closeButton, "closeButton", "Закрыть", 190, 310, new System.EventHandler(this.closeButton_Click));
            // 
            // fmCreateAgroZoneForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 344);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmCreateAgroZoneForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Новый участок";
            this.Load += new System.EventHandler(this.fmCreateAgroZoneForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.fmCreateAgroZoneForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.ComboBox groupComboBox;
        private System.Windows.Forms.ComboBox cultureComboBox;
        private System.Windows.Forms.ListBox pointsListBox;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Button delPointButton;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button closeButton;
    }
}
