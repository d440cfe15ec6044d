namespace ZenlaTor
{
    partial class fmCounterReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmCounterReportForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ObjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Counter1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Units1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Counter2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Units2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Counter1StartColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Counter1EndColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Counter2StartColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Counter2EndColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UidColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FirstDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.FirstTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.ExportToExcelButton = new System.Windows.Forms.Button();
            this.ExportPDFBbutton = new System.Windows.Forms.Button();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
            this.SplitMonthCheckBox = new System.Windows.Forms.CheckBox();
            this.CreateButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToOrderColumns = true;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ObjectColumn,
            this.TimeColumn,
            this.Counter1Column,
            this.Units1Column,
            this.Counter2Column,
            this.Units2Column,
            this.Counter1StartColumn,
            this.Counter1EndColumn,
            this.Counter2StartColumn,
            this.Counter2EndColumn,
            this.UidColumn});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(259, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ShowCellErrors = false;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new System.Drawing.Size(725, 433);
            this.dataGridView1.TabIndex = 5;
            // 
            // ObjectColumn
            // 
            this.ObjectColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ObjectColumn.HeaderText = "Объект";
            this.ObjectColumn.Name = "ObjectColumn";
            this.ObjectColumn.ReadOnly = true;
            this.ObjectColumn.Width = 70;
            // 
            // TimeColumn
            // 
            this.TimeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.TimeColumn.HeaderText = "Время";
            this.TimeColumn.Name = "TimeColumn";
            this.TimeColumn.ReadOnly = true;
            this.TimeColumn.Width = 65;
            // 
            // Counter1Column
            // 
            this.Counter1Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Counter1Column.HeaderText = "Расход счетчика 1";
            this.Counter1Column.Name = "Counter1Column";
            this.Counter1Column.ReadOnly = true;
            this.Counter1Column.Width = 115;
            // 
            // Units1Column
            // 
            this.Units1Column.HeaderText = "Единицы";
            this.Units1Column.Name = "Units1Column";
            this.Units1Column.ReadOnly = true;
            // 
            // Counter2Column
            // 
            this.Counter2Column.HeaderText = "Расход счетчика 2";
            this.Counter2Column.Name = "Counter2Column";
            this.Counter2Column.ReadOnly = true;
            // 
            // Units2Column
            // 
            this.Units2Column.HeaderText = "Единицы";
            this.Units2Column.Name = "Units2Column";
            this.Units2Column.ReadOnly = true;
            // 
            // Counter1StartColumn
            // 
            this.Counter1StartColumn.HeaderText = "Начало периода (Счетчик 1)";
            this.Counter1StartColumn.Name = "Counter1StartColumn";
            this.Counter1StartColumn.ReadOnly = true;
            this.Counter1StartColumn.Visible = false;
            // 
            // Counter1EndColumn
            // 
            this.Counter1EndColumn.HeaderText = "Конец периода (Счетчик 1)";
            this.Counter1EndColumn.Name = "Counter1EndColumn";
            this.Counter1EndColumn.ReadOnly = true;
            this.Counter1EndColumn.Visible = false;
            // 
            // Counter2StartColumn
            // 
            this.Counter2StartColumn.HeaderText = "Начало периода (Счетчик 2)";
            this.Counter2StartColumn.Name = "Counter2StartColumn";
            this.Counter2StartColumn.ReadOnly = true;
            this.Counter2StartColumn.Visible = false;
            // 
            // Counter2EndColumn
            // 
            this.Counter2EndColumn.HeaderText = "Конец периода (Счетчик 2)";
            this.Counter2EndColumn.Name = "Counter2EndColumn";
            this.Counter2EndColumn.ReadOnly = true;
            this.Counter2EndColumn.Visible = false;
            // 
            // UidColumn
            // 
            this.UidColumn.HeaderText = "Column1";
            this.UidColumn.Name = "UidColumn";
            this.UidColumn.ReadOnly = true;
            this.UidColumn.Visible = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 243F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 185F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(259, 433);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 188);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(253, 242);
            this.ObjectsTreeView.TabIndex = 8;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.ExportToExcelButton, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.ExportPDFBbutton, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.SplitCheckBox, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.SplitMonthCheckBox, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 6);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 7;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(253, 179);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(132, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Показать данные с";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(132, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FirstDatedateTimePicker
            // 
            this.FirstDatedateTimePicker.Location = new System.Drawing.Point(3, 23);
            this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
            this.FirstDatedateTimePicker.Size = new System.Drawing.Size(131, 20);
            this.FirstDatedateTimePicker.TabIndex = 2;
            // 
            // SecondDatedateTimePicker
            // 
            this.SecondDatedateTimePicker.Location = new System.Drawing.Point(3, 69);
            this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
            this.SecondDatedateTimePicker.Size = new System.Drawing.Size(131, 20);
            this.SecondDatedateTimePicker.TabIndex = 3;
            // 
            // FirstTimedateTimePicker
            // 
            this.FirstTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FirstTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new System.Drawing.Point(141, 23);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new System.Drawing.Size(110, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            // 
            // SecondTimedateTimePicker
            // 
            this.SecondTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new System.Drawing.Point(141, 69);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new System.Drawing.Size(110, 20);
            this.SecondTimedateTimePicker.TabIndex = 5;
            // 
            // ExportToExcelButton
            // 
            this.ExportToExcelButton.Location = new System.Drawing.Point(141, 95);
            this.ExportToExcelButton.Name = "ExportToExcelButton";
            this.ExportToExcelButton.Size = new System.Drawing.Size(110, 23);
            this.ExportToExcelButton.TabIndex = 8;
            this.ExportToExcelButton.Text = "Экспорт в Excel";
            this.ExportToExcelButton.UseVisualStyleBackColor = true;
            this.ExportToExcelButton.Click += new System.EventHandler(this.ExportToExcelButton_Click);
            // 
            // ExportPDFBbutton
            // 
            this.ExportPDFBbutton.Location = new System.Drawing.Point(141, 125);
            this.ExportPDFBbutton.Name = "ExportPDFBbutton";
            this.ExportPDFBbutton.Size = new System.Drawing.Size(110, 21);
            this.ExportPDFBbutton.TabIndex = 10;
            this.ExportPDFBbutton.Text = "Экспорт в PDF";
            this.ExportPDFBbutton.UseVisualStyleBackColor = true;
            this.ExportPDFBbutton.Click += new System.EventHandler(this.ExportPDFBbutton_Click);
            // 
            // SplitCheckBox
            // 
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitCheckBox.Location = new System.Drawing.Point(3, 95);
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.Size = new System.Drawing.Size(132, 24);
            this.SplitCheckBox.TabIndex = 7;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            this.SplitCheckBox.CheckedChanged += new System.EventHandler(this.SplitCheckBox_CheckedChanged);
            // 
            // SplitMonthCheckBox
            // 
            this.SplitMonthCheckBox.AutoSize = true;
            this.SplitMonthCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitMonthCheckBox.Location = new System.Drawing.Point(3, 125);
            this.SplitMonthCheckBox.Name = "SplitMonthCheckBox";
            this.SplitMonthCheckBox.Size = new System.Drawing.Size(132, 21);
            this.SplitMonthCheckBox.TabIndex = 11;
            this.SplitMonthCheckBox.Text = "Разбить по месяцам";
            this.SplitMonthCheckBox.UseVisualStyleBackColor = true;
            this.SplitMonthCheckBox.CheckedChanged += new System.EventHandler(this.SplitMonthCheckBox_CheckedChanged);
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 152);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // fmCounterReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 433);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmCounterReportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Отчет по счетным входам";
            this.Load += new System.EventHandler(this.fmCounterReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker FirstDatedateTimePicker;
        private System.Windows.Forms.DateTimePicker SecondDatedateTimePicker;
        private System.Windows.Forms.DateTimePicker FirstTimedateTimePicker;
        private System.Windows.Forms.DateTimePicker SecondTimedateTimePicker;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.CheckBox SplitCheckBox;
        private System.Windows.Forms.Button ExportToExcelButton;
        private System.Windows.Forms.Button ExportPDFBbutton;
        private System.Windows.Forms.CheckBox SplitMonthCheckBox;
        private System.Windows.Forms.DataGridViewTextBoxColumn ObjectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Counter1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Units1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Counter2Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Units2Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Counter1StartColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Counter1EndColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Counter2StartColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Counter2EndColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UidColumn;
    }
}
