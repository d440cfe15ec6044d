/*
 * A window that hosts an ActiveX map control and opens the list of map files passed to its
 * constructor. Loading is deferred: the Load handler starts a 5-second timer, whose first tick
 * stops it and calls loadMaps, so the maps open once, after the form is shown. A hidden button
 * calls the same method, and the route-progress handler always lets route calculation continue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FM_Library
{
    public class fmIngitMapForm : Form
    {
        private Button button1;
        public AxGWXLib.AxGWControl axGWControl1;
        private Timer timer1;
        private string[] _maps;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmIngitMapForm));
            this.button1 = new System.Windows.Forms.Button();
            this.axGWControl1 = new AxGWXLib.AxGWControl();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.axGWControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(505, -3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // axGWControl1
            // 
            this.axGWControl1.Enabled = true;
            this.axGWControl1.Location = new System.Drawing.Point(12, 12);
            this.axGWControl1.Name = "axGWControl1";
            this.axGWControl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axGWControl1.OcxState")));
            this.axGWControl1.Size = new System.Drawing.Size(614, 456);
            this.axGWControl1.TabIndex = 0;
            this.axGWControl1.RouteProgress += new AxGWXLib._IGWControlEvents_RouteProgressEventHandler(this.axGWControl1_RouteProgress);
            // 
            // timer1
            // 
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // fmIngitMapForm
            // 
            this.ClientSize = new System.Drawing.Size(638, 480);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.axGWControl1);
            this.Name = "fmIngitMapForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.fmIngitMapForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axGWControl1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public fmIngitMapForm(string[] maps)
        {
            InitializeComponent();
            _maps = maps;
        }

        private void fmIngitMapForm_Load(object sender, EventArgs e)
        {
            timer1.Start();
        }
        private void loadMaps()
        {
            try
            {
                // Each path is trimmed before it is logged and opened. A failed map is reported
                // with its path and error code, and the loop moves on to the next one. A null list
                // throws and ends in the catch.
                for (int i = 0; i < _maps.Length; i++)
                {
                    fmServer.AddToLog(_maps[i].Trim());
                    GWXLib.GWX_Errors result = axGWControl1.AddMap(_maps[i].Trim(), "");
                    if (result != GWXLib.GWX_Errors.GWX_Ok) fmServer.OnError(new Exception(string.Format("Открытие карты ИНГИТ ({0}). Ошибка: {1}", _maps[i].Trim(), result)));
                }
                axGWControl1.Refresh();
            }
            catch (System.Exception ee)
            {
                fmServer.OnError(ee);
            }
        }
        private void axGWControl1_RouteProgress(object sender, AxGWXLib._IGWControlEvents_RouteProgressEvent e)
        {
            // Setting canContinue to 1 on every progress event keeps the route calculation from
            // stopping.
            e.canContinue = 1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            loadMaps();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            loadMaps();
        }

    }
}
