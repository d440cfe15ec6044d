namespace ZenlaTor
{
    partial class fmAllTelriNixEventsForm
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
            this.eventsDataGridView = new System.Windows.Forms.DataGridView();
            this.typeComboBox = new System.Windows.Forms.ComboBox();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.mapButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.eventsDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.eventsDataGridView, "eventsDataGridView", 12, 12, 600, 280,
                DialogLayout.Column("TimeColumn", "Время", 110),
                DialogLayout.Column("TypeColumn", "Тип", 120),
                DialogLayout.Column("NameColumn", "Название", 150),
                DialogLayout.Column("FioColumn", "ФИО", 120),
                DialogLayout.Column("RoleColumn", "Должность", 100));
            this.eventsDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.eventsDataGridView_CellDoubleClick);
            DialogLayout.Place(this, this.typeComboBox, "typeComboBox", 12, 301, 160);
            this.typeComboBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            DialogLayout.PlaceButton(this, this.addButton, "addButton", "Создать", 178, 300, new System.EventHandler(this.addButton_Click));
            DialogLayout.PlaceButton(this, this.editButton, "editButton", "Изменить", 274, 300, new System.EventHandler(this.editButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 370, 300, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.PlaceButton(this, this.mapButton, "mapButton", "На карте", 466, 300, new System.EventHandler(this.mapButton_Click));
            this.addButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.editButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.mapButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmAllTelriNixEventsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 334);
            this.Name = "fmAllTelriNixEventsForm";
            this.Text = "События";
            this.Load += new System.EventHandler(this.fmAllTelriNixEventsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.eventsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView eventsDataGridView;
        private System.Windows.Forms.ComboBox typeComboBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button mapButton;
    }
}
