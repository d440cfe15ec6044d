namespace ZenlaTor
{
    partial class fmAllDriverCardsForm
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
            this.cardsDataGridView = new System.Windows.Forms.DataGridView();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.cardsDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.cardsDataGridView, "cardsDataGridView", 12, 12, 600, 300,
                DialogLayout.Column("FioColumn", "ФИО", 160),
                DialogLayout.Column("PhoneColumn", "Телефон", 100),
                DialogLayout.Column("RoleColumn", "Должность", 100),
                DialogLayout.Column("BrigadeColumn", "Бригада", 80),
                DialogLayout.Column("TabelColumn", "Табельный №", 80),
                DialogLayout.Column("PravaColumn", "№ прав", 80));
            this.cardsDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.cardsDataGridView_CellDoubleClick);
            DialogLayout.PlaceButton(this, this.addButton, "addButton", "Создать", 12, 320, new System.EventHandler(this.addButton_Click));
            DialogLayout.PlaceButton(this, this.editButton, "editButton", "Изменить", 108, 320, new System.EventHandler(this.editButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 204, 320, new System.EventHandler(this.deleteButton_Click));
            this.addButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.editButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmAllDriverCardsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 354);
            this.Name = "fmAllDriverCardsForm";
            this.Text = "Карточки водителей";
            this.Load += new System.EventHandler(this.fmAllDriverCardsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cardsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView cardsDataGridView;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
