namespace ZenlaTor
{
    partial class fmSearchObjectForm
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
            this.searchButton = new System.Windows.Forms.Button();
            this.resultListBox = new System.Windows.Forms.ListBox();
            this.showButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.Place(this, this.searchTextBox, "searchTextBox", 12, 12, 170);
            DialogLayout.PlaceButton(this, this.searchButton, "searchButton", "Найти", 188, 10, new System.EventHandler(this.searchButton_Click));
            this.resultListBox.Location = new System.Drawing.Point(12, 40);
            this.resultListBox.Name = "resultListBox";
            this.resultListBox.Size = new System.Drawing.Size(266, 160);
            this.resultListBox.DoubleClick += new System.EventHandler(this.resultListBox_DoubleClick);
            this.Controls.Add(this.resultListBox);
            DialogLayout.PlaceButton(this, this.showButton, "showButton", "На карте", 188, 206, new System.EventHandler(this.showButton_Click));
            // 
            // fmSearchObjectForm
            // 
            this.AcceptButton = this.searchButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 240);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmSearchObjectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Поиск объекта";
            this.Load += new System.EventHandler(this.fmSearchObjectForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox searchTextBox;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.ListBox resultListBox;
        private System.Windows.Forms.Button showButton;
    }
}
