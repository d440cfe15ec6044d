namespace ZenlaTor
{
    partial class fmTransportationsForm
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
            this.plansDataGridView = new System.Windows.Forms.DataGridView();
            this.routeComboBox = new System.Windows.Forms.ComboBox();
            this.rateTextBox = new System.Windows.Forms.TextBox();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.stopDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.flightsTextBox = new System.Windows.Forms.TextBox();
            this.objectsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.plansDataGridView, "plansDataGridView", 12, 12, 620, 150);
            this.plansDataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.plansDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.plansDataGridView_CellDoubleClick);
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новый", 12, 168, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 168, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.AddLabel(this, "Маршрут:", 12, 202);
            DialogLayout.Place(this, this.routeComboBox, "routeComboBox", 110, 202, 200);
            DialogLayout.AddLabel(this, "Норма перевозок:", 12, 228);
            DialogLayout.Place(this, this.rateTextBox, "rateTextBox", 110, 228, 200);
            DialogLayout.AddLabel(this, "Действует с:", 12, 254);
            DialogLayout.Place(this, this.startDateTimePicker, "startDateTimePicker", 110, 254, 200);
            DialogLayout.AddLabel(this, "по:", 12, 280);
            DialogLayout.Place(this, this.stopDateTimePicker, "stopDateTimePicker", 110, 280, 200);
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.stopDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DialogLayout.AddLabel(this, "Рейсы (ЧЧ:ММ):", 12, 306);
            DialogLayout.Place(this, this.flightsTextBox, "flightsTextBox", 110, 306, 200);
            DialogLayout.AddLabel(this, "Транспорт:", 330, 182);
            this.objectsCheckedListBox.CheckOnClick = true;
            this.objectsCheckedListBox.Location = new System.Drawing.Point(330, 202);
            this.objectsCheckedListBox.Name = "objectsCheckedListBox";
            this.objectsCheckedListBox.Size = new System.Drawing.Size(302, 124);
            this.Controls.Add(this.objectsCheckedListBox);
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 542, 336, new System.EventHandler(this.saveButton_Click));
            // 
            // fmTransportationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(644, 370);
            this.Name = "fmTransportationsForm";
            this.Text = "План перевозок";
            this.Load += new System.EventHandler(this.fmTransportationsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView plansDataGridView;
        private System.Windows.Forms.ComboBox routeComboBox;
        private System.Windows.Forms.TextBox rateTextBox;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.DateTimePicker stopDateTimePicker;
        private System.Windows.Forms.TextBox flightsTextBox;
        private System.Windows.Forms.CheckedListBox objectsCheckedListBox;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
