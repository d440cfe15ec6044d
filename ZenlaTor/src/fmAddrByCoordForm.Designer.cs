namespace ZenlaTor
{
    partial class fmAddrByCoordForm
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
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.latTextBox = new System.Windows.Forms.TextBox();
            this.lonTextBox = new System.Windows.Forms.TextBox();
            this.coordButton = new System.Windows.Forms.Button();
            this.addressButton = new System.Windows.Forms.Button();
            this.mapButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Адрес:", 12, 12);
            DialogLayout.Place(this, this.addressTextBox, "addressTextBox", 80, 12, 300);
            DialogLayout.AddLabel(this, "Широта:", 12, 40);
            DialogLayout.Place(this, this.latTextBox, "latTextBox", 80, 40, 110);
            DialogLayout.AddLabel(this, "Долгота:", 200, 40);
            DialogLayout.Place(this, this.lonTextBox, "lonTextBox", 270, 40, 110);
            DialogLayout.PlaceButton(this, this.coordButton, "coordButton", "Координаты", 12, 72, new System.EventHandler(this.coordButton_Click));
            DialogLayout.PlaceButton(this, this.addressButton, "addressButton", "Адрес", 106, 72, new System.EventHandler(this.addressButton_Click));
            DialogLayout.PlaceButton(this, this.mapButton, "mapButton", "На карте", 200, 72, new System.EventHandler(this.mapButton_Click));
            DialogLayout.PlaceButton(this, this.closeButton, "closeButton", "Закрыть", 294, 72, new System.EventHandler(this.closeButton_Click));
            // 
            // fmAddrByCoordForm
            // 
            this.CancelButton = this.closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 106);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmAddrByCoordForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Адрес и координаты";
            this.Load += new System.EventHandler(this.fmAddrByCoordForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox addressTextBox;
        private System.Windows.Forms.TextBox latTextBox;
        private System.Windows.Forms.TextBox lonTextBox;
        private System.Windows.Forms.Button coordButton;
        private System.Windows.Forms.Button addressButton;
        private System.Windows.Forms.Button mapButton;
        private System.Windows.Forms.Button closeButton;
    }
}
