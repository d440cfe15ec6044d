/*
 * A small topmost window centred on the screen with one centred label, shown and hidden around
 * layer loading by LoadMap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Заставка на время загрузки слоёв карты WinGIS.
    /// </summary>
    public class SplashScreenForm : Form
    {
        private Label label1;

        public SplashScreenForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Fill;
            this.label1.Name = "label1";
            this.label1.Text = "Загрузка карты...";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // SplashScreenForm
            // 
            this.ClientSize = new Size(260, 70);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.Name = "SplashScreenForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
