namespace ZenlaTor
{
    partial class fmRegTilesJournalForm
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
            this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.objectComboBox = new System.Windows.Forms.ComboBox();
            this.tileComboBox = new System.Windows.Forms.ComboBox();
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
            DialogLayout.PlaceGrid(this, this.regDataGridView, "regDataGridView", 12, 42, 440, 220,
                DialogLayout.Column("DateColumn", "Дата", 90),
                DialogLayout.Column("ObjectColumn", "Объект", 170),
                DialogLayout.Column("TileColumn", "Механизм", 150));
            DialogLayout.Place(this, this.dateTimePicker, "dateTimePicker", 12, 272, 100);
            this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            DialogLayout.Place(this, this.objectComboBox, "objectComboBox", 118, 272, 160);
            this.objectComboBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            DialogLayout.Place(this, this.tileComboBox, "tileComboBox", 284, 272, 168);
            this.tileComboBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            DialogLayout.PlaceButton(this, this.addButton, "addButton", "Добавить", 12, 300, new System.EventHandler(this.addButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 300, new System.EventHandler(this.deleteButton_Click));
            this.addButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmRegTilesJournalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 334);
            this.Name = "fmRegTilesJournalForm";
            this.Text = "Журнал механизмов";
            this.Load += new System.EventHandler(this.fmRegTilesJournalForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.regDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DateTimePicker sinceDateTimePicker;
        private System.Windows.Forms.DateTimePicker toDateTimePicker;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.DataGridView regDataGridView;
        private System.Windows.Forms.DateTimePicker dateTimePicker;
        private System.Windows.Forms.ComboBox objectComboBox;
        private System.Windows.Forms.ComboBox tileComboBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
