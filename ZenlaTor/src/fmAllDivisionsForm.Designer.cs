namespace ZenlaTor
{
    partial class fmAllDivisionsForm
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
            this.divisionsDataGridView = new System.Windows.Forms.DataGridView();
            this.IconColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.iconButton = new System.Windows.Forms.Button();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.divisionsDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            this.IconColumn.HeaderText = "";
            this.IconColumn.Name = "IconColumn";
            this.IconColumn.Width = 24;
            DialogLayout.PlaceGrid(this, this.divisionsDataGridView, "divisionsDataGridView", 12, 12, 300, 220,
                this.IconColumn, DialogLayout.Column("NameColumn", "Подразделение", 200));
            this.divisionsDataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.divisionsDataGridView_CellClick);
            DialogLayout.AddLabel(this, "Название:", 12, 242);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 80, 242, 150);
            this.iconPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.iconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            DialogLayout.Place(this, this.iconPictureBox, "iconPictureBox", 236, 242, 20);
            DialogLayout.PlaceButton(this, this.iconButton, "iconButton", "...", 262, 240, new System.EventHandler(this.iconButton_Click));
            this.iconButton.Width = 50;
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новое", 12, 272, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 108, 272, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 204, 272, new System.EventHandler(this.deleteButton_Click));
            // 
            // fmAllDivisionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 306);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmAllDivisionsForm";
            this.Text = "Подразделения";
            this.Load += new System.EventHandler(this.fmAllDivisionsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.divisionsDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView divisionsDataGridView;
        private System.Windows.Forms.DataGridViewImageColumn IconColumn;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.PictureBox iconPictureBox;
        private System.Windows.Forms.Button iconButton;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
