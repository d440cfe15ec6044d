namespace ZenlaTor
{
    partial class fmAllVoiceStopsForm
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
            this.routesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.stopsListBox = new System.Windows.Forms.ListBox();
            this.showButton = new System.Windows.Forms.Button();
            this.hideButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Маршруты:", 12, 6);
            this.routesCheckedListBox.Location = new System.Drawing.Point(12, 28);
            this.routesCheckedListBox.Name = "routesCheckedListBox";
            this.routesCheckedListBox.Size = new System.Drawing.Size(180, 244);
            this.routesCheckedListBox.SelectedIndexChanged += new System.EventHandler(this.routesCheckedListBox_SelectedIndexChanged);
            this.Controls.Add(this.routesCheckedListBox);
            DialogLayout.AddLabel(this, "Остановки:", 204, 6);
            this.stopsListBox.Location = new System.Drawing.Point(204, 28);
            this.stopsListBox.Name = "stopsListBox";
            this.stopsListBox.Size = new System.Drawing.Size(200, 244);
            this.Controls.Add(this.stopsListBox);
            DialogLayout.PlaceButton(this, this.showButton, "showButton", "На карте", 218, 280, new System.EventHandler(this.showButton_Click));
            DialogLayout.PlaceButton(this, this.hideButton, "hideButton", "Скрыть", 314, 280, new System.EventHandler(this.hideButton_Click));
            // 
            // fmAllVoiceStopsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 314);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmAllVoiceStopsForm";
            this.Text = "Остановки";
            this.Load += new System.EventHandler(this.fmAllVoiceStopsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckedListBox routesCheckedListBox;
        private System.Windows.Forms.ListBox stopsListBox;
        private System.Windows.Forms.Button showButton;
        private System.Windows.Forms.Button hideButton;
    }
}
