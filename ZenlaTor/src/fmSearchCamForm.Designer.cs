namespace ZenlaTor
{
    partial class fmSearchCamForm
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
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.camsListBox = new System.Windows.Forms.ListBox();
            this.openButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.Place(this, this.searchTextBox, "searchTextBox", 12, 12, 240);
            this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
            this.camsListBox.Location = new System.Drawing.Point(12, 40);
            this.camsListBox.Name = "camsListBox";
            this.camsListBox.Size = new System.Drawing.Size(240, 160);
            this.camsListBox.DoubleClick += new System.EventHandler(this.camsListBox_DoubleClick);
            this.Controls.Add(this.camsListBox);
            DialogLayout.PlaceButton(this, this.openButton, "openButton", "Показать", 162, 206, new System.EventHandler(this.openButton_Click));
            // 
            // fmSearchCamForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 240);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmSearchCamForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Поиск камеры";
            this.Load += new System.EventHandler(this.fmSearchCamForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox searchTextBox;
        private System.Windows.Forms.ListBox camsListBox;
        private System.Windows.Forms.Button openButton;
    }
}
