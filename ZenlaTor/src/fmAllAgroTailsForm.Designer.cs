namespace ZenlaTor
{
    partial class fmAllAgroTailsForm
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
            this.tilesDataGridView = new System.Windows.Forms.DataGridView();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.rfidTextBox = new System.Windows.Forms.TextBox();
            this.widthTextBox = new System.Windows.Forms.TextBox();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tilesDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.tilesDataGridView, "tilesDataGridView", 12, 12, 360, 200,
                DialogLayout.Column("NameColumn", "Механизм", 160),
                DialogLayout.Column("RfidColumn", "RFID", 100),
                DialogLayout.Column("WidthColumn", "Ширина, м", 80));
            this.tilesDataGridView.SelectionChanged += new System.EventHandler(this.tilesDataGridView_SelectionChanged);
            DialogLayout.AddLabel(this, "Название:", 12, 222);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 110, 222, 160);
            DialogLayout.AddLabel(this, "RFID:", 12, 248);
            DialogLayout.Place(this, this.rfidTextBox, "rfidTextBox", 110, 248, 160);
            DialogLayout.AddLabel(this, "Ширина захвата, м:", 12, 274);
            DialogLayout.Place(this, this.widthTextBox, "widthTextBox", 110, 274, 160);
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новый", 12, 304, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 108, 304, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 204, 304, new System.EventHandler(this.deleteButton_Click));
            // 
            // fmAllAgroTailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 338);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmAllAgroTailsForm";
            this.Text = "Механизмы";
            this.Load += new System.EventHandler(this.fmAllAgroTailsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tilesDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView tilesDataGridView;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox rfidTextBox;
        private System.Windows.Forms.TextBox widthTextBox;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
