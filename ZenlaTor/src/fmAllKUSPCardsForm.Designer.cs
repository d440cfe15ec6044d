namespace ZenlaTor
{
    partial class fmAllKUSPCardsForm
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
            this.filterTextBox = new System.Windows.Forms.TextBox();
            this.countLabel = new System.Windows.Forms.Label();
            this.cardsDataGridView = new System.Windows.Forms.DataGridView();
            this.openButton = new System.Windows.Forms.Button();
            this.mapButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.cardsDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Фильтр:", 12, 12);
            DialogLayout.Place(this, this.filterTextBox, "filterTextBox", 70, 12, 220);
            this.filterTextBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
            this.countLabel.AutoSize = true;
            this.countLabel.Location = new System.Drawing.Point(300, 15);
            this.countLabel.Name = "countLabel";
            this.Controls.Add(this.countLabel);
            DialogLayout.PlaceGrid(this, this.cardsDataGridView, "cardsDataGridView", 12, 40, 660, 300,
                DialogLayout.Column("NumColumn", "№ КУСП", 70),
                DialogLayout.Column("TimeColumn", "Время", 110),
                DialogLayout.Column("TypeColumn", "Тип", 120),
                DialogLayout.Column("AddressColumn", "Адрес", 170),
                DialogLayout.Column("FabulaColumn", "Фабула", 180));
            this.cardsDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.cardsDataGridView_CellDoubleClick);
            DialogLayout.PlaceButton(this, this.openButton, "openButton", "Открыть", 12, 348, new System.EventHandler(this.openButton_Click));
            DialogLayout.PlaceButton(this, this.mapButton, "mapButton", "На карте", 108, 348, new System.EventHandler(this.mapButton_Click));
            this.openButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.mapButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmAllKUSPCardsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 382);
            this.Name = "fmAllKUSPCardsForm";
            this.Text = "События";
            this.Load += new System.EventHandler(this.fmAllKUSPCardsForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmAllKUSPCardsForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.cardsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox filterTextBox;
        private System.Windows.Forms.Label countLabel;
        private System.Windows.Forms.DataGridView cardsDataGridView;
        private System.Windows.Forms.Button openButton;
        private System.Windows.Forms.Button mapButton;
    }
}
