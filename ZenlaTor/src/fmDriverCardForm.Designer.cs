namespace ZenlaTor
{
    partial class fmDriverCardForm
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
            this.fioTextBox = new System.Windows.Forms.TextBox();
            this.phone1TextBox = new System.Windows.Forms.TextBox();
            this.phone2TextBox = new System.Windows.Forms.TextBox();
            this.passportTextBox = new System.Windows.Forms.TextBox();
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.roleTextBox = new System.Windows.Forms.TextBox();
            this.brigadeTextBox = new System.Windows.Forms.TextBox();
            this.tabelTextBox = new System.Windows.Forms.TextBox();
            this.pravaTextBox = new System.Windows.Forms.TextBox();
            this.classTextBox = new System.Windows.Forms.TextBox();
            this.categoryTextBox = new System.Windows.Forms.TextBox();
            this.birthDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.photoPictureBox = new System.Windows.Forms.PictureBox();
            this.photoButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.photoPictureBox)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "ФИО:", 12, 12);
            DialogLayout.Place(this, this.fioTextBox, "fioTextBox", 110, 12, 220);
            DialogLayout.AddLabel(this, "Дата рождения:", 12, 38);
            DialogLayout.Place(this, this.birthDateTimePicker, "birthDateTimePicker", 110, 38, 220);
            this.birthDateTimePicker.ShowCheckBox = true;
            this.birthDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DialogLayout.AddLabel(this, "Телефон:", 12, 64);
            DialogLayout.Place(this, this.phone1TextBox, "phone1TextBox", 110, 64, 220);
            DialogLayout.AddLabel(this, "Доп. телефон:", 12, 90);
            DialogLayout.Place(this, this.phone2TextBox, "phone2TextBox", 110, 90, 220);
            DialogLayout.AddLabel(this, "Паспорт:", 12, 116);
            DialogLayout.Place(this, this.passportTextBox, "passportTextBox", 110, 116, 220);
            DialogLayout.AddLabel(this, "Адрес:", 12, 142);
            DialogLayout.Place(this, this.addressTextBox, "addressTextBox", 110, 142, 220);
            DialogLayout.AddLabel(this, "Должность:", 12, 168);
            DialogLayout.Place(this, this.roleTextBox, "roleTextBox", 110, 168, 220);
            DialogLayout.AddLabel(this, "Бригада:", 12, 194);
            DialogLayout.Place(this, this.brigadeTextBox, "brigadeTextBox", 110, 194, 220);
            DialogLayout.AddLabel(this, "Табельный №:", 12, 220);
            DialogLayout.Place(this, this.tabelTextBox, "tabelTextBox", 110, 220, 220);
            DialogLayout.AddLabel(this, "№ прав:", 12, 246);
            DialogLayout.Place(this, this.pravaTextBox, "pravaTextBox", 110, 246, 220);
            DialogLayout.AddLabel(this, "Класс:", 12, 272);
            DialogLayout.Place(this, this.classTextBox, "classTextBox", 110, 272, 220);
            DialogLayout.AddLabel(this, "Категория:", 12, 298);
            DialogLayout.Place(this, this.categoryTextBox, "categoryTextBox", 110, 298, 220);
            this.photoPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.photoPictureBox.Location = new System.Drawing.Point(342, 12);
            this.photoPictureBox.Name = "photoPictureBox";
            this.photoPictureBox.Size = new System.Drawing.Size(150, 190);
            this.photoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Controls.Add(this.photoPictureBox);
            DialogLayout.PlaceButton(this, this.photoButton, "photoButton", "Фото...", 372, 208, new System.EventHandler(this.photoButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 306, 330, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.closeButton, "closeButton", "Закрыть", 402, 330, new System.EventHandler(this.closeButton_Click));
            // 
            // fmDriverCardForm
            // 
            this.CancelButton = this.closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 364);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fmDriverCardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Карточка водителя";
            this.Load += new System.EventHandler(this.fmDriverCardForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.photoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox fioTextBox;
        private System.Windows.Forms.TextBox phone1TextBox;
        private System.Windows.Forms.TextBox phone2TextBox;
        private System.Windows.Forms.TextBox passportTextBox;
        private System.Windows.Forms.TextBox addressTextBox;
        private System.Windows.Forms.TextBox roleTextBox;
        private System.Windows.Forms.TextBox brigadeTextBox;
        private System.Windows.Forms.TextBox tabelTextBox;
        private System.Windows.Forms.TextBox pravaTextBox;
        private System.Windows.Forms.TextBox classTextBox;
        private System.Windows.Forms.TextBox categoryTextBox;
        private System.Windows.Forms.DateTimePicker birthDateTimePicker;
        private System.Windows.Forms.PictureBox photoPictureBox;
        private System.Windows.Forms.Button photoButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button closeButton;
    }
}
