namespace ZenlaTor
{
    partial class fmKUSPGroupsForm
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
            this.groupsListBox = new System.Windows.Forms.ListBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.showOnMapCheckBox = new System.Windows.Forms.CheckBox();
            this.iconNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.typesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.iconNumericUpDown)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Группы:", 12, 6);
            this.groupsListBox.Location = new System.Drawing.Point(12, 28);
            this.groupsListBox.Name = "groupsListBox";
            this.groupsListBox.Size = new System.Drawing.Size(180, 264);
            this.groupsListBox.SelectedIndexChanged += new System.EventHandler(this.groupsListBox_SelectedIndexChanged);
            this.Controls.Add(this.groupsListBox);
            DialogLayout.AddLabel(this, "Имя:", 204, 28);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 270, 28, 200);
            DialogLayout.AddLabel(this, "Значок №:", 204, 54);
            DialogLayout.Place(this, this.iconNumericUpDown, "iconNumericUpDown", 270, 54, 50);
            this.iconNumericUpDown.Minimum = 1;
            this.iconNumericUpDown.Maximum = 100;
            this.showOnMapCheckBox.Text = "Показывать на карте";
            DialogLayout.Place(this, this.showOnMapCheckBox, "showOnMapCheckBox", 330, 54, 140);
            DialogLayout.AddLabel(this, "Типы событий:", 204, 80);
            this.typesCheckedListBox.CheckOnClick = true;
            this.typesCheckedListBox.Location = new System.Drawing.Point(204, 100);
            this.typesCheckedListBox.Name = "typesCheckedListBox";
            this.typesCheckedListBox.Size = new System.Drawing.Size(266, 192);
            this.Controls.Add(this.typesCheckedListBox);
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новая", 12, 300, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 300, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 380, 300, new System.EventHandler(this.saveButton_Click));
            // 
            // fmKUSPGroupsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 334);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmKUSPGroupsForm";
            this.Text = "Группы событий";
            this.Load += new System.EventHandler(this.fmKUSPGroupsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.iconNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox groupsListBox;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.CheckBox showOnMapCheckBox;
        private System.Windows.Forms.NumericUpDown iconNumericUpDown;
        private System.Windows.Forms.CheckedListBox typesCheckedListBox;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
