namespace ZenlaTor
{
    partial class fmTelriNixActiveXForm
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
            this.videoControl = new AxLiveVideoActiveXLib.AxLiveVideoActiveX();
            this.SuspendLayout();
            // 
            // videoControl
            // 
            this.videoControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.videoControl.Name = "videoControl";
            this.videoControl.TabIndex = 0;
            // 
            // fmTelriNixActiveXForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.videoControl);
            this.Name = "fmTelriNixActiveXForm";
            this.Text = "Камера";
            this.Load += new System.EventHandler(this.fmTelriNixActiveXForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmTelriNixActiveXForm_FormClosing);
            this.ResumeLayout(false);
        }

        private AxLiveVideoActiveXLib.AxLiveVideoActiveX videoControl;
    }
}
