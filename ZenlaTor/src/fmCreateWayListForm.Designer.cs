namespace ZenlaTor
{
    partial class fmCreateWayListForm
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
            this.numberTextBox = new System.Windows.Forms.TextBox();
            this.objectComboBox = new System.Windows.Forms.ComboBox();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.stopDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.controlArriveCheckBox = new System.Windows.Forms.CheckBox();
            this.controlOrderCheckBox = new System.Windows.Forms.CheckBox();
            this.pointsDataGridView = new System.Windows.Forms.DataGridView();
            this.PointColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            CalendarCell inTimeCell = new CalendarCell();
            inTimeCell.dateTimeFormat = "dd.MM.yyyy HH:mm";
            CalendarCell outTimeCell = new CalendarCell();
            outTimeCell.dateTimeFormat = "dd.MM.yyyy HH:mm";
            this.InTimeColumn = new System.Windows.Forms.DataGridViewColumn(inTimeCell);
            this.OutTimeColumn = new System.Windows.Forms.DataGridViewColumn(outTimeCell);
            this.addPointButton = new System.Windows.Forms.Button();
            this.delPointButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pointsDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Задание:", 12, 12);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 100, 12, 200);
            DialogLayout.AddLabel(this, "Номер:", 312, 12);
            DialogLayout.Place(this, this.numberTextBox, "numberTextBox", 370, 12, 90);
            DialogLayout.AddLabel(this, "Объект:", 12, 38);
            DialogLayout.Place(this, this.objectComboBox, "objectComboBox", 100, 38, 200);
            DialogLayout.AddLabel(this, "Начало:", 12, 64);
            DialogLayout.Place(this, this.startDateTimePicker, "startDateTimePicker", 100, 64, 140);
            DialogLayout.AddLabel(this, "Окончание:", 250, 64);
            DialogLayout.Place(this, this.stopDateTimePicker, "stopDateTimePicker", 320, 64, 140);
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.stopDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.stopDateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.controlArriveCheckBox.Text = "Контроль времени прибытия";
            DialogLayout.Place(this, this.controlArriveCheckBox, "controlArriveCheckBox", 12, 92, 220);
            this.controlOrderCheckBox.Text = "Контроль порядка пунктов";
            DialogLayout.Place(this, this.controlOrderCheckBox, "controlOrderCheckBox", 250, 92, 210);
            this.PointColumn.HeaderText = "Пункт";
            this.PointColumn.Name = "PointColumn";
            this.PointColumn.ReadOnly = true;
            this.PointColumn.Width = 180;
            this.InTimeColumn.HeaderText = "Прибытие";
            this.InTimeColumn.Name = "InTimeColumn";
            this.InTimeColumn.Width = 120;
            this.OutTimeColumn.HeaderText = "Убытие";
            this.OutTimeColumn.Name = "OutTimeColumn";
            this.OutTimeColumn.Width = 120;
            this.pointsDataGridView.Name = "pointsDataGridView";
            this.pointsDataGridView.AllowUserToAddRows = false;
            this.pointsDataGridView.AllowUserToDeleteRows = false;
            this.pointsDataGridView.RowHeadersWidth = 20;
            this.pointsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.pointsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PointColumn, this.InTimeColumn, this.OutTimeColumn});
            this.pointsDataGridView.Location = new System.Drawing.Point(12, 120);
            this.pointsDataGridView.Size = new System.Drawing.Size(448, 200);
            this.pointsDataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Controls.Add(this.pointsDataGridView);
            DialogLayout.PlaceButton(this, this.addPointButton, "addPointButton", "Добавить пункт", 12, 326, new System.EventHandler(this.addPointButton_Click));
            DialogLayout.PlaceButton(this, this.delPointButton, "delPointButton", "Удалить пункт", 108, 326, new System.EventHandler(this.delPointButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 274, 326, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.closeButton, "closeButton", "Закрыть", 370, 326, new System.EventHandler(this.closeButton_Click));
            this.addPointButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.delPointButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.saveButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            // 
            // fmCreateWayListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 360);
            this.Name = "fmCreateWayListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Новое задание";
            this.Load += new System.EventHandler(this.fmCreateWayListForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pointsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox numberTextBox;
        private System.Windows.Forms.ComboBox objectComboBox;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.DateTimePicker stopDateTimePicker;
        private System.Windows.Forms.CheckBox controlArriveCheckBox;
        private System.Windows.Forms.CheckBox controlOrderCheckBox;
        private System.Windows.Forms.DataGridView pointsDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn PointColumn;
        private System.Windows.Forms.DataGridViewColumn InTimeColumn;
        private System.Windows.Forms.DataGridViewColumn OutTimeColumn;
        private System.Windows.Forms.Button addPointButton;
        private System.Windows.Forms.Button delPointButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button closeButton;
    }
}
