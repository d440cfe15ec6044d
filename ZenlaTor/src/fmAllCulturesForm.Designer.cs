namespace ZenlaTor
{
    partial class fmAllCulturesForm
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
            this.culturesDataGridView = new System.Windows.Forms.DataGridView();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.colorPanel = new System.Windows.Forms.Panel();
            this.colorButton = new System.Windows.Forms.Button();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.culturesDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.culturesDataGridView, "culturesDataGridView", 12, 12, 300, 220,
                DialogLayout.Column("NameColumn", "Культура", 200),
                DialogLayout.Column("ColorColumn", "Цвет", 60));
            this.culturesDataGridView.SelectionChanged += new System.EventHandler(this.culturesDataGridView_SelectionChanged);
            DialogLayout.AddLabel(this, "Название:", 12, 242);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 80, 242, 150);
            this.colorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            DialogLayout.Place(this, this.colorPanel, "colorPanel", 236, 242, 20);
            DialogLayout.PlaceButton(this, this.colorButton, "colorButton", "...", 262, 240, new System.EventHandler(this.colorButton_Click));
            this.colorButton.Width = 50;
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новая", 12, 272, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 108, 272, new System.EventHandler(this.saveButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 204, 272, new System.EventHandler(this.deleteButton_Click));
            // 
            // fmAllCulturesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 306);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmAllCulturesForm";
            this.Text = "Культуры";
            this.Load += new System.EventHandler(this.fmAllCulturesForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.culturesDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView culturesDataGridView;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Panel colorPanel;
        private System.Windows.Forms.Button colorButton;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
