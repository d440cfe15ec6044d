namespace ZenlaTor
{
    partial class fmAllMultiZonesForm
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
            this.zonesListBox = new System.Windows.Forms.ListBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.activeCheckBox = new System.Windows.Forms.CheckBox();
            this.priorComboBox = new System.Windows.Forms.ComboBox();
            this.objectsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.zonesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Мультизоны:", 12, 6);
            this.zonesListBox.Location = new System.Drawing.Point(12, 28);
            this.zonesListBox.Name = "zonesListBox";
            this.zonesListBox.Size = new System.Drawing.Size(180, 316);
            this.zonesListBox.SelectedIndexChanged += new System.EventHandler(this.zonesListBox_SelectedIndexChanged);
            this.Controls.Add(this.zonesListBox);
            DialogLayout.AddLabel(this, "Имя:", 204, 28);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 280, 28, 200);
            DialogLayout.AddLabel(this, "Критичность:", 204, 54);
            DialogLayout.Place(this, this.priorComboBox, "priorComboBox", 280, 54, 130);
            this.activeCheckBox.Text = "Активна";
            DialogLayout.Place(this, this.activeCheckBox, "activeCheckBox", 416, 54, 80);
            DialogLayout.AddLabel(this, "Объекты:", 204, 80);
            this.objectsCheckedListBox.CheckOnClick = true;
            this.objectsCheckedListBox.Location = new System.Drawing.Point(204, 100);
            this.objectsCheckedListBox.Name = "objectsCheckedListBox";
            this.objectsCheckedListBox.Size = new System.Drawing.Size(180, 244);
            this.Controls.Add(this.objectsCheckedListBox);
            DialogLayout.AddLabel(this, "Зоны:", 394, 80);
            this.zonesCheckedListBox.CheckOnClick = true;
            this.zonesCheckedListBox.Location = new System.Drawing.Point(394, 100);
            this.zonesCheckedListBox.Name = "zonesCheckedListBox";
            this.zonesCheckedListBox.Size = new System.Drawing.Size(180, 244);
            this.Controls.Add(this.zonesCheckedListBox);
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новая", 12, 352, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 388, 352, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 352, new System.EventHandler(this.deleteButton_Click));
            // 
            // fmAllMultiZonesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 386);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmAllMultiZonesForm";
            this.Text = "Мультизоны";
            this.Load += new System.EventHandler(this.fmAllMultiZonesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox zonesListBox;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.CheckBox activeCheckBox;
        private System.Windows.Forms.ComboBox priorComboBox;
        private System.Windows.Forms.CheckedListBox objectsCheckedListBox;
        private System.Windows.Forms.CheckedListBox zonesCheckedListBox;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
