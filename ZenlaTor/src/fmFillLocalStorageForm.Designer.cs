namespace ZenlaTor
{
    partial class fmFillLocalStorageForm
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
            this.objectsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.sinceDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.toDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.fillButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Объекты:", 12, 6);
            this.objectsCheckedListBox.CheckOnClick = true;
            this.objectsCheckedListBox.Location = new System.Drawing.Point(12, 28);
            this.objectsCheckedListBox.Name = "objectsCheckedListBox";
            this.objectsCheckedListBox.Size = new System.Drawing.Size(300, 214);
            this.Controls.Add(this.objectsCheckedListBox);
            DialogLayout.AddLabel(this, "с", 12, 250);
            DialogLayout.Place(this, this.sinceDateTimePicker, "sinceDateTimePicker", 28, 250, 130);
            DialogLayout.AddLabel(this, "по", 164, 250);
            DialogLayout.Place(this, this.toDateTimePicker, "toDateTimePicker", 182, 250, 130);
            this.sinceDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.sinceDateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.toDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.toDateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.progressBar.Location = new System.Drawing.Point(12, 278);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(300, 16);
            this.Controls.Add(this.progressBar);
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(12, 298);
            this.statusLabel.Name = "statusLabel";
            this.Controls.Add(this.statusLabel);
            DialogLayout.PlaceButton(this, this.fillButton, "fillButton", "Заполнить", 126, 318, new System.EventHandler(this.fillButton_Click));
            DialogLayout.PlaceButton(this, this.clearButton, "clearButton", "Очистить", 222, 318, new System.EventHandler(this.clearButton_Click));
            // 
            // fmFillLocalStorageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 352);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmFillLocalStorageForm";
            this.Text = "Заполнение локального хранилища";
            this.Load += new System.EventHandler(this.fmFillLocalStorageForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckedListBox objectsCheckedListBox;
        private System.Windows.Forms.DateTimePicker sinceDateTimePicker;
        private System.Windows.Forms.DateTimePicker toDateTimePicker;
        private System.Windows.Forms.Button fillButton;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label statusLabel;
    }
}
