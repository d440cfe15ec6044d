namespace ZenlaTor
{
    partial class fmSelectUserObjectForm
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
            this.objectsTreeView = new System.Windows.Forms.TreeView();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Поиск:", 12, 12);
            DialogLayout.Place(this, this.filterTextBox, "filterTextBox", 60, 12, 222);
            this.filterTextBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
            this.objectsTreeView.Location = new System.Drawing.Point(12, 40);
            this.objectsTreeView.Name = "objectsTreeView";
            this.objectsTreeView.Size = new System.Drawing.Size(270, 320);
            this.objectsTreeView.HideSelection = false;
            this.objectsTreeView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.objectsTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.objectsTreeView_NodeMouseDoubleClick);
            this.Controls.Add(this.objectsTreeView);
            DialogLayout.PlaceButton(this, this.okButton, "okButton", "Выбрать", 96, 368, new System.EventHandler(this.okButton_Click));
            DialogLayout.PlaceButton(this, this.cancelButton, "cancelButton", "Отмена", 192, 368, new System.EventHandler(this.cancelButton_Click));
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            // 
            // fmSelectUserObjectForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 402);
            this.Name = "fmSelectUserObjectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Выбор объекта";
            this.Load += new System.EventHandler(this.fmSelectUserObjectForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox filterTextBox;
        private System.Windows.Forms.TreeView objectsTreeView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
