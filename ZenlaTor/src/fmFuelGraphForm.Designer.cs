namespace ZenlaTor
{
    partial class fmFuelGraphForm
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.zg1 = new ZedGraph.ZedGraphControl();
            this.panel3 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.ShowButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.showSpeedcheckBox = new System.Windows.Forms.CheckBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.mgnFuelcheckBox = new System.Windows.Forms.CheckBox();
            this.panel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // zg1
            // 
            this.zg1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zg1.IsAntiAlias = true;
            this.zg1.IsAutoScrollRange = true;
            this.zg1.IsEnableSelection = true;
            this.zg1.IsEnableVZoom = false;
            this.zg1.IsShowHScrollBar = true;
            this.zg1.IsShowPointValues = true;
            this.zg1.IsZoomOnMouseCenter = true;
            this.zg1.Location = new System.Drawing.Point(106, 0);
            this.zg1.Name = "zg1";
            this.zg1.PanModifierKeys = System.Windows.Forms.Keys.None;
            this.zg1.ScrollGrace = 0;
            this.zg1.ScrollMaxX = 0;
            this.zg1.ScrollMaxY = 0;
            this.zg1.ScrollMaxY2 = 0;
            this.zg1.ScrollMinX = 0;
            this.zg1.ScrollMinY = 0;
            this.zg1.ScrollMinY2 = 0;
            this.zg1.Size = new System.Drawing.Size(586, 513);
            this.zg1.TabIndex = 14;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.flowLayoutPanel1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(101, 513);
            this.panel3.TabIndex = 13;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.ShowButton);
            this.flowLayoutPanel1.Controls.Add(this.CloseButton);
            this.flowLayoutPanel1.Controls.Add(this.showSpeedcheckBox);
            this.flowLayoutPanel1.Controls.Add(this.mgnFuelcheckBox);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(101, 159);
            this.flowLayoutPanel1.TabIndex = 12;
            // 
            // ShowButton
            // 
            this.ShowButton.Location = new System.Drawing.Point(3, 3);
            this.ShowButton.Name = "ShowButton";
            this.ShowButton.Size = new System.Drawing.Size(77, 23);
            this.ShowButton.TabIndex = 7;
            this.ShowButton.Text = "Показать";
            this.ShowButton.UseVisualStyleBackColor = true;
            this.ShowButton.Click += new System.EventHandler(this.ShowButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(3, 32);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(77, 23);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "Закрыть";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // showSpeedcheckBox
            // 
            this.showSpeedcheckBox.Location = new System.Drawing.Point(3, 61);
            this.showSpeedcheckBox.Name = "showSpeedcheckBox";
            this.showSpeedcheckBox.Size = new System.Drawing.Size(92, 31);
            this.showSpeedcheckBox.TabIndex = 16;
            this.showSpeedcheckBox.Text = "Датчик скорости";
            this.showSpeedcheckBox.UseVisualStyleBackColor = true;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(101, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(5, 513);
            this.splitter1.TabIndex = 15;
            this.splitter1.TabStop = false;
            // 
            // mgnFuelcheckBox
            // 
            this.mgnFuelcheckBox.Location = new System.Drawing.Point(3, 98);
            this.mgnFuelcheckBox.Name = "mgnFuelcheckBox";
            this.mgnFuelcheckBox.Size = new System.Drawing.Size(92, 40);
            this.mgnFuelcheckBox.TabIndex = 17;
            this.mgnFuelcheckBox.Text = "Мгновенный расход";
            this.mgnFuelcheckBox.UseVisualStyleBackColor = true;
            // 
            // fmFuelGraphForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 513);
            this.Controls.Add(this.zg1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel3);
            this.Name = "fmFuelGraphForm";
            this.Text = "Сравнительные графики топлива";
            this.Load += new System.EventHandler(this.fmFuelGraphForm_Load);
            this.panel3.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ZedGraph.ZedGraphControl zg1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button ShowButton;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.CheckBox showSpeedcheckBox;
        private System.Windows.Forms.CheckBox mgnFuelcheckBox;

    }
}
