namespace ZenlaTor
{
    partial class fmDriverRegJournalForm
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
            this.refreshButton = new System.Windows.Forms.Button();
            this.regDataGridView = new System.Windows.Forms.DataGridView();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.regDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "с", 12, 12);
            DialogLayout.Place(this, this.sinceDateTimePicker, "sinceDateTimePicker", 28, 12, 110);
            DialogLayout.AddLabel(this, "по", 146, 12);
            DialogLayout.Place(this, this.toDateTimePicker, "toDateTimePicker", 170, 12, 110);
            this.sinceDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DialogLayout.PlaceButton(this, this.refreshButton, "refreshButton", "Обновить", 290, 10, new System.EventHandler(this.refreshButton_Click));
            DialogLayout.PlaceGrid(this, this.regDataGridView, "regDataGridView", 12, 42, 540, 280,
                DialogLayout.Column("DriverColumn", "Сотрудник", 160),
                DialogLayout.Column("RouteColumn", "Маршрут", 120),
                DialogLayout.Column("StartColumn", "С", 120),
                DialogLayout.Column("StopColumn", "По", 120));
            DialogLayout.PlaceButton(this, this.addButton, "addButton", "Назначить", 12, 330, new System.EventHandler(this.addButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 330, new System.EventHandler(this.deleteButton_Click));
            this.addButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmDriverRegJournalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(564, 364);
            this.Name = "fmDriverRegJournalForm";
            this.Text = "Журнал назначения сотрудников";
            this.Load += new System.EventHandler(this.fmDriverRegJournalForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.regDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DateTimePicker sinceDateTimePicker;
        private System.Windows.Forms.DateTimePicker toDateTimePicker;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.DataGridView regDataGridView;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
