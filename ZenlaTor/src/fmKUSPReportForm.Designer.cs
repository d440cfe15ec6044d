namespace ZenlaTor
{
    partial class fmKUSPReportForm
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
            this.sinceDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.toDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.showButton = new System.Windows.Forms.Button();
            this.excelButton = new System.Windows.Forms.Button();
            this.reportDataGridView = new System.Windows.Forms.DataGridView();
            this.totalLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.reportDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "с", 12, 12);
            DialogLayout.Place(this, this.sinceDateTimePicker, "sinceDateTimePicker", 28, 12, 110);
            DialogLayout.AddLabel(this, "по", 146, 12);
            DialogLayout.Place(this, this.toDateTimePicker, "toDateTimePicker", 170, 12, 110);
            this.sinceDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DialogLayout.PlaceButton(this, this.showButton, "showButton", "Показать", 290, 10, new System.EventHandler(this.showButton_Click));
            DialogLayout.PlaceGrid(this, this.reportDataGridView, "reportDataGridView", 12, 42, 370, 260,
                DialogLayout.Column("TypeColumn", "Тип события", 250),
                DialogLayout.Column("CountColumn", "Количество", 90));
            this.totalLabel.AutoSize = true;
            this.totalLabel.Location = new System.Drawing.Point(12, 314);
            this.totalLabel.Name = "totalLabel";
            this.totalLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.Controls.Add(this.totalLabel);
            DialogLayout.PlaceButton(this, this.excelButton, "excelButton", "В Excel", 292, 310, new System.EventHandler(this.excelButton_Click));
            this.excelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            // 
            // fmKUSPReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 344);
            this.Name = "fmKUSPReportForm";
            this.Text = "Статистика событий";
            this.Load += new System.EventHandler(this.fmKUSPReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.reportDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DateTimePicker sinceDateTimePicker;
        private System.Windows.Forms.DateTimePicker toDateTimePicker;
        private System.Windows.Forms.Button showButton;
        private System.Windows.Forms.Button excelButton;
        private System.Windows.Forms.DataGridView reportDataGridView;
        private System.Windows.Forms.Label totalLabel;
    }
}
