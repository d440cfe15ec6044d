namespace ZenlaTor
{
    partial class fnNewUnitsDataHistoryForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fnNewUnitsDataHistoryForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.panel3 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.ShowButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.fullFuelReportbutton = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.UnitsListBox = new System.Windows.Forms.CheckedListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.xAxiscomboBox = new System.Windows.Forms.ComboBox();
            this.zg1 = new ZedGraph.ZedGraphControl();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.clearCacheButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.NullValue = null;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 170);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowCellErrors = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new System.Drawing.Size(234, 337);
            this.dataGridView1.TabIndex = 4;
            this.dataGridView1.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentDoubleClick);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.dataGridView1);
            this.panel3.Controls.Add(this.flowLayoutPanel1);
            this.panel3.Controls.Add(this.splitter1);
            this.panel3.Controls.Add(this.UnitsListBox);
            this.panel3.Controls.Add(this.panel1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(234, 601);
            this.panel3.TabIndex = 9;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.ShowButton);
            this.flowLayoutPanel1.Controls.Add(this.CloseButton);
            this.flowLayoutPanel1.Controls.Add(this.clearCacheButton);
            this.flowLayoutPanel1.Controls.Add(this.button1);
            this.flowLayoutPanel1.Controls.Add(this.fullFuelReportbutton);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 507);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(234, 94);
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
            this.CloseButton.Location = new System.Drawing.Point(86, 3);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(77, 23);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "Закрыть";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(3, 61);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(105, 23);
            this.button1.TabIndex = 9;
            this.button1.Text = "Экспорт в Excel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // fullFuelReportbutton
            // 
            this.fullFuelReportbutton.Location = new System.Drawing.Point(114, 61);
            this.fullFuelReportbutton.Name = "fullFuelReportbutton";
            this.fullFuelReportbutton.Size = new System.Drawing.Size(114, 23);
            this.fullFuelReportbutton.TabIndex = 10;
            this.fullFuelReportbutton.Text = "Сводный отчет";
            this.fullFuelReportbutton.UseVisualStyleBackColor = true;
            this.fullFuelReportbutton.Click += new System.EventHandler(this.fullFuelReportbutton_Click);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 165);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(234, 5);
            this.splitter1.TabIndex = 11;
            this.splitter1.TabStop = false;
            // 
            // UnitsListBox
            // 
            this.UnitsListBox.CheckOnClick = true;
            this.UnitsListBox.ColumnWidth = 200;
            this.UnitsListBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.UnitsListBox.FormattingEnabled = true;
            this.UnitsListBox.Location = new System.Drawing.Point(0, 26);
            this.UnitsListBox.MultiColumn = true;
            this.UnitsListBox.Name = "UnitsListBox";
            this.UnitsListBox.Size = new System.Drawing.Size(234, 139);
            this.UnitsListBox.TabIndex = 10;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.xAxiscomboBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(234, 26);
            this.panel1.TabIndex = 13;
            // 
            // xAxiscomboBox
            // 
            this.xAxiscomboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.xAxiscomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.xAxiscomboBox.FormattingEnabled = true;
            this.xAxiscomboBox.Items.AddRange(new object[] {
            "От времени",
            "От пробега",
            "От моточасов"});
            this.xAxiscomboBox.Location = new System.Drawing.Point(0, 0);
            this.xAxiscomboBox.Name = "xAxiscomboBox";
            this.xAxiscomboBox.Size = new System.Drawing.Size(234, 21);
            this.xAxiscomboBox.TabIndex = 10;
            this.xAxiscomboBox.SelectedIndexChanged += new System.EventHandler(this.xAxiscomboBox_SelectedIndexChanged);
            // 
            // zg1
            // 
            this.zg1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zg1.IsAntiAlias = true;
            this.zg1.IsEnableSelection = true;
            this.zg1.IsEnableVZoom = false;
            this.zg1.IsScrollY2 = true;
            this.zg1.IsShowHScrollBar = true;
            this.zg1.IsShowPointValues = true;
            this.zg1.Location = new System.Drawing.Point(239, 0);
            this.zg1.Name = "zg1";
            this.zg1.PanModifierKeys = System.Windows.Forms.Keys.None;
            this.zg1.ScrollGrace = 0D;
            this.zg1.ScrollMaxX = 0D;
            this.zg1.ScrollMaxY = 0D;
            this.zg1.ScrollMaxY2 = 0D;
            this.zg1.ScrollMinX = 0D;
            this.zg1.ScrollMinY = 0D;
            this.zg1.ScrollMinY2 = 0D;
            this.zg1.Size = new System.Drawing.Size(704, 601);
            this.zg1.TabIndex = 10;
            this.zg1.MouseMoveEvent += new ZedGraph.ZedGraphControl.ZedMouseEventHandler(this.zg1_MouseMoveEvent);
            this.zg1.DoubleClickEvent += new ZedGraph.ZedGraphControl.ZedMouseEventHandler(this.zg1_DoubleClickEvent);
            // 
            // splitter2
            // 
            this.splitter2.Location = new System.Drawing.Point(234, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(5, 601);
            this.splitter2.TabIndex = 11;
            this.splitter2.TabStop = false;
            // 
            // clearCacheButton
            // 
            this.clearCacheButton.Location = new System.Drawing.Point(3, 32);
            this.clearCacheButton.Name = "clearCacheButton";
            this.clearCacheButton.Size = new System.Drawing.Size(160, 23);
            this.clearCacheButton.TabIndex = 10;
            this.clearCacheButton.Text = "Очистить кэш по объекту";
            this.clearCacheButton.UseVisualStyleBackColor = true;
            this.clearCacheButton.Click += new System.EventHandler(this.clearCacheButton_Click);
            // 
            // fnNewUnitsDataHistoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(943, 601);
            this.Controls.Add(this.zg1);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.panel3);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fnNewUnitsDataHistoryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Журнал датчиков";
            this.Load += new System.EventHandler(this.UnitsDataHistoryForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckedListBox UnitsListBox;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button ShowButton;
        private ZedGraph.ZedGraphControl zg1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox xAxiscomboBox;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Button fullFuelReportbutton;
        private System.Windows.Forms.Button clearCacheButton;
    }
}
