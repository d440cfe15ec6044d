using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    partial class GMForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.MainMap = new GM_engine.GM_control();
            this.SuspendLayout();
            // 
            // MainMap
            // 
            this.MainMap.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmPan;
            this.MainMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainMap.Location = new System.Drawing.Point(0, 0);
            this.MainMap.Name = "MainMap";
            this.MainMap.Size = new System.Drawing.Size(483, 467);
            this.MainMap.TabIndex = 1;
            this.MainMap.Paint += new System.Windows.Forms.PaintEventHandler(this.MainMap_Paint);
            this.MainMap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainMap_MouseMove);
            this.MainMap.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainMap_MouseUp);
            // 
            // GMForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(483, 467);
            this.Controls.Add(this.MainMap);
            this.Name = "GMForm";
            this.Text = "GMForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.GMForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GMForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
