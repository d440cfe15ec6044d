namespace ZenlaTor
{
    partial class fmCarrierForm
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
            this.carriersDataGridView = new System.Windows.Forms.DataGridView();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.phoneTextBox = new System.Windows.Forms.TextBox();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.objectsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.routesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.carriersDataGridView, "carriersDataGridView", 12, 12, 560, 150);
            this.carriersDataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.carriersDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.carriersDataGridView_CellDoubleClick);
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новый", 12, 168, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 168, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.AddLabel(this, "Название:", 12, 202);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 90, 202, 180);
            DialogLayout.AddLabel(this, "Телефон:", 12, 228);
            DialogLayout.Place(this, this.phoneTextBox, "phoneTextBox", 90, 228, 180);
            DialogLayout.AddLabel(this, "Описание:", 12, 254);
            DialogLayout.Place(this, this.descriptionTextBox, "descriptionTextBox", 90, 254, 180);
            DialogLayout.AddLabel(this, "Транспорт:", 282, 182);
            this.objectsCheckedListBox.CheckOnClick = true;
            this.objectsCheckedListBox.Location = new System.Drawing.Point(282, 202);
            this.objectsCheckedListBox.Name = "objectsCheckedListBox";
            this.objectsCheckedListBox.Size = new System.Drawing.Size(140, 154);
            this.Controls.Add(this.objectsCheckedListBox);
            DialogLayout.AddLabel(this, "Маршруты:", 432, 182);
            this.routesCheckedListBox.CheckOnClick = true;
            this.routesCheckedListBox.Location = new System.Drawing.Point(432, 202);
            this.routesCheckedListBox.Name = "routesCheckedListBox";
            this.routesCheckedListBox.Size = new System.Drawing.Size(140, 154);
            this.Controls.Add(this.routesCheckedListBox);
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 180, 333, new System.EventHandler(this.saveButton_Click));
            // 
            // fmCarrierForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 368);
            this.Name = "fmCarrierForm";
            this.Text = "Перевозчики";
            this.Load += new System.EventHandler(this.fmCarrierForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView carriersDataGridView;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox phoneTextBox;
        private System.Windows.Forms.TextBox descriptionTextBox;
        private System.Windows.Forms.CheckedListBox objectsCheckedListBox;
        private System.Windows.Forms.CheckedListBox routesCheckedListBox;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
