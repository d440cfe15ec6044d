namespace ZenlaTor
{
    partial class fmAllWayListsForm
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
            this.tasksDataGridView = new System.Windows.Forms.DataGridView();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.mapButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tasksDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "с", 12, 12);
            DialogLayout.Place(this, this.sinceDateTimePicker, "sinceDateTimePicker", 28, 12, 110);
            DialogLayout.AddLabel(this, "по", 146, 12);
            DialogLayout.Place(this, this.toDateTimePicker, "toDateTimePicker", 170, 12, 110);
            this.sinceDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DialogLayout.PlaceButton(this, this.refreshButton, "refreshButton", "Обновить", 290, 10, new System.EventHandler(this.refreshButton_Click));
            DialogLayout.PlaceGrid(this, this.tasksDataGridView, "tasksDataGridView", 12, 42, 600, 300,
                DialogLayout.Column("NameColumn", "Задание", 150),
                DialogLayout.Column("ObjectColumn", "Объект", 130),
                DialogLayout.Column("StartColumn", "Начало", 110),
                DialogLayout.Column("StopColumn", "Окончание", 110),
                DialogLayout.Column("StatusColumn", "Статус", 100));
            this.tasksDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.tasksDataGridView_CellDoubleClick);
            DialogLayout.PlaceButton(this, this.addButton, "addButton", "Создать", 12, 350, new System.EventHandler(this.addButton_Click));
            DialogLayout.PlaceButton(this, this.editButton, "editButton", "Изменить", 108, 350, new System.EventHandler(this.editButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 204, 350, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.PlaceButton(this, this.mapButton, "mapButton", "На карте", 300, 350, new System.EventHandler(this.mapButton_Click));
            this.addButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.editButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.mapButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmAllWayListsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 384);
            this.Name = "fmAllWayListsForm";
            this.Text = "Задания";
            this.Load += new System.EventHandler(this.fmAllWayListsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tasksDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DateTimePicker sinceDateTimePicker;
        private System.Windows.Forms.DateTimePicker toDateTimePicker;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.DataGridView tasksDataGridView;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button mapButton;
    }
}
