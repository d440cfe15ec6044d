namespace ZenlaTor
{
    partial class fmSetObjsToAgroZonesForm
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
            this.objectsListBox = new System.Windows.Forms.ListBox();
            this.zonesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Объекты:", 12, 6);
            this.objectsListBox.Location = new System.Drawing.Point(12, 28);
            this.objectsListBox.Name = "objectsListBox";
            this.objectsListBox.Size = new System.Drawing.Size(200, 290);
            this.objectsListBox.SelectedIndexChanged += new System.EventHandler(this.objectsListBox_SelectedIndexChanged);
            this.Controls.Add(this.objectsListBox);
            DialogLayout.AddLabel(this, "Участки:", 222, 6);
            this.zonesCheckedListBox.CheckOnClick = true;
            this.zonesCheckedListBox.Location = new System.Drawing.Point(222, 28);
            this.zonesCheckedListBox.Name = "zonesCheckedListBox";
            this.zonesCheckedListBox.Size = new System.Drawing.Size(260, 290);
            this.Controls.Add(this.zonesCheckedListBox);
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 392, 324, new System.EventHandler(this.saveButton_Click));
            // 
            // fmSetObjsToAgroZonesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 358);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "fmSetObjsToAgroZonesForm";
            this.Text = "Участки объектов";
            this.Load += new System.EventHandler(this.fmSetObjsToAgroZonesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox objectsListBox;
        private System.Windows.Forms.CheckedListBox zonesCheckedListBox;
        private System.Windows.Forms.Button saveButton;
    }
}
