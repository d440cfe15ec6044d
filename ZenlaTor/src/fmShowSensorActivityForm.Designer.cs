namespace ZenlaTor
{
    partial class fmShowSensorActivityForm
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
            this.sensorComboBox = new System.Windows.Forms.ComboBox();
            this.sinceDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.toDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.showButton = new System.Windows.Forms.Button();
            this.activityDataGridView = new System.Windows.Forms.DataGridView();
            this.totalLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.activityDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Датчик:", 12, 12);
            DialogLayout.Place(this, this.sensorComboBox, "sensorComboBox", 70, 12, 220);
            DialogLayout.AddLabel(this, "с", 12, 40);
            DialogLayout.Place(this, this.sinceDateTimePicker, "sinceDateTimePicker", 30, 40, 130);
            DialogLayout.AddLabel(this, "по", 166, 40);
            DialogLayout.Place(this, this.toDateTimePicker, "toDateTimePicker", 190, 40, 130);
            this.sinceDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.sinceDateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.toDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.toDateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            DialogLayout.PlaceButton(this, this.showButton, "showButton", "Показать", 330, 38, new System.EventHandler(this.showButton_Click));
            DialogLayout.PlaceGrid(this, this.activityDataGridView, "activityDataGridView", 12, 70, 460, 260,
                DialogLayout.Column("NumColumn", "№", 40),
                DialogLayout.Column("StartColumn", "Начало", 120),
                DialogLayout.Column("StopColumn", "Окончание", 120),
                DialogLayout.Column("DurationColumn", "Длительность", 90),
                DialogLayout.Column("PointsColumn", "Точек", 60));
            this.totalLabel.AutoSize = true;
            this.totalLabel.Location = new System.Drawing.Point(12, 338);
            this.totalLabel.Name = "totalLabel";
            this.totalLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.Controls.Add(this.totalLabel);
            // 
            // fmShowSensorActivityForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 360);
            this.Name = "fmShowSensorActivityForm";
            this.Text = "Активность датчиков";
            this.Load += new System.EventHandler(this.fmShowSensorActivityForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.activityDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox sensorComboBox;
        private System.Windows.Forms.DateTimePicker sinceDateTimePicker;
        private System.Windows.Forms.DateTimePicker toDateTimePicker;
        private System.Windows.Forms.Button showButton;
        private System.Windows.Forms.DataGridView activityDataGridView;
        private System.Windows.Forms.Label totalLabel;
    }
}
