using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ZenlaTor
{
    public partial class fmAllAgroZonesForm : System.Windows.Forms.Form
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmAllAgroZonesForm));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.countSquareButton = new System.Windows.Forms.Button();
            this.createGroupButton = new System.Windows.Forms.Button();
            this.createZoneButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.showButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.treeGridView1 = new AdvancedDataGridView.TreeGridView();
            this.TreeColumn = new AdvancedDataGridView.TreeGridColumn();
            this.UidColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.visibleColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SquareColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CultureColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.countSquareButton);
            this.flowLayoutPanel1.Controls.Add(this.createGroupButton);
            this.flowLayoutPanel1.Controls.Add(this.createZoneButton);
            this.flowLayoutPanel1.Controls.Add(this.editButton);
            this.flowLayoutPanel1.Controls.Add(this.deleteButton);
            this.flowLayoutPanel1.Controls.Add(this.showButton);
            this.flowLayoutPanel1.Controls.Add(this.importButton);
            this.flowLayoutPanel1.Controls.Add(this.cancelButton);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 316);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(957, 34);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // countSquareButton
            // 
            this.countSquareButton.Location = new System.Drawing.Point(3, 3);
            this.countSquareButton.Name = "countSquareButton";
            this.countSquareButton.Size = new System.Drawing.Size(145, 23);
            this.countSquareButton.TabIndex = 2;
            this.countSquareButton.Text = "Пересчитать площади";
            this.countSquareButton.UseVisualStyleBackColor = true;
            this.countSquareButton.Click += new System.EventHandler(this.countSquareButton_Click);
            // 
            // createGroupButton
            // 
            this.createGroupButton.Location = new System.Drawing.Point(154, 3);
            this.createGroupButton.Name = "createGroupButton";
            this.createGroupButton.Size = new System.Drawing.Size(103, 23);
            this.createGroupButton.TabIndex = 0;
            this.createGroupButton.Text = "Создать группу";
            this.createGroupButton.UseVisualStyleBackColor = true;
            this.createGroupButton.Click += new System.EventHandler(this.createGroupButton_Click);
            // 
            // createZoneButton
            // 
            this.createZoneButton.Location = new System.Drawing.Point(263, 3);
            this.createZoneButton.Name = "createZoneButton";
            this.createZoneButton.Size = new System.Drawing.Size(87, 23);
            this.createZoneButton.TabIndex = 1;
            this.createZoneButton.Text = "Создать зону";
            this.createZoneButton.UseVisualStyleBackColor = true;
            this.createZoneButton.Click += new System.EventHandler(this.createZoneButton_Click);
            // 
            // editButton
            // 
            this.editButton.Location = new System.Drawing.Point(356, 3);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(75, 23);
            this.editButton.TabIndex = 1;
            this.editButton.Text = "Изменить";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Location = new System.Drawing.Point(437, 3);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 1;
            this.deleteButton.Text = "Удалить";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // showButton
            // 
            this.showButton.Location = new System.Drawing.Point(518, 3);
            this.showButton.Name = "showButton";
            this.showButton.Size = new System.Drawing.Size(75, 23);
            this.showButton.TabIndex = 1;
            this.showButton.Text = "Показать";
            this.showButton.UseVisualStyleBackColor = true;
            this.showButton.Click += new System.EventHandler(this.showButton_Click);
            // 
            // importButton
            // 
            this.importButton.Location = new System.Drawing.Point(599, 3);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(120, 23);
            this.importButton.TabIndex = 1;
            this.importButton.Text = "Импорт зон из KML";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(725, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Закрыть";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // treeGridView1
            // 
            this.treeGridView1.AllowUserToAddRows = false;
            this.treeGridView1.AllowUserToDeleteRows = false;
            this.treeGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.treeGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.treeGridView1.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.treeGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TreeColumn,
            this.UidColumn,
            this.visibleColumn,
            this.SquareColumn,
            this.CultureColumn});
            this.treeGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.treeGridView1.ImageList = null;
            this.treeGridView1.Location = new System.Drawing.Point(0, 0);
            this.treeGridView1.MultiSelect = false;
            this.treeGridView1.Name = "treeGridView1";
            this.treeGridView1.RowHeadersVisible = false;
            this.treeGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.treeGridView1.Size = new System.Drawing.Size(957, 316);
            this.treeGridView1.TabIndex = 2;
            this.treeGridView1.NodeExpanded += new AdvancedDataGridView.ExpandedEventHandler(this.treeGridView1_NodeExpanded);
            this.treeGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.treeGridView1_CellContentClick);
            // 
            // TreeColumn
            // 
            this.TreeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.TreeColumn.DefaultNodeImage = null;
            this.TreeColumn.HeaderText = "Имя";
            this.TreeColumn.Name = "TreeColumn";
            this.TreeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // UidColumn
            // 
            this.UidColumn.HeaderText = "uid";
            this.UidColumn.Name = "UidColumn";
            this.UidColumn.ReadOnly = true;
            this.UidColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.UidColumn.Visible = false;
            this.UidColumn.Width = 27;
            // 
            // visibleColumn
            // 
            this.visibleColumn.FalseValue = "False";
            this.visibleColumn.HeaderText = "Видимость";
            this.visibleColumn.Name = "visibleColumn";
            this.visibleColumn.TrueValue = "True";
            this.visibleColumn.Width = 69;
            // 
            // SquareColumn
            // 
            this.SquareColumn.HeaderText = "Площадь (га)";
            this.SquareColumn.Name = "SquareColumn";
            this.SquareColumn.ReadOnly = true;
            this.SquareColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.SquareColumn.Width = 80;
            // 
            // CultureColumn
            // 
            this.CultureColumn.HeaderText = "Культура";
            this.CultureColumn.Name = "CultureColumn";
            this.CultureColumn.ReadOnly = true;
            this.CultureColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CultureColumn.Width = 59;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Файлы KML|*.kml|Все файлы|*.*";
            this.openFileDialog1.Title = "Выберите файл kml";
            // 
            // timer1
            // 
            this.timer1.Interval = 300;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // fmAllAgroZonesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(957, 350);
            this.Controls.Add(this.treeGridView1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmAllAgroZonesForm";
            this.Text = "Список агрозон";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmAllAgroZonesForm_FormClosing);
            this.Load += new System.EventHandler(this.fmAllAgroZonesForm_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private FlowLayoutPanel flowLayoutPanel1;
        private Button createGroupButton;
        private Button createZoneButton;
        private Button editButton;
        private Button cancelButton;
        private AdvancedDataGridView.TreeGridView treeGridView1;
        private Button deleteButton;
        private Button showButton;
        private Button importButton;
        private OpenFileDialog openFileDialog1;
        private AdvancedDataGridView.TreeGridColumn TreeColumn;
        private DataGridViewTextBoxColumn UidColumn;
        private DataGridViewCheckBoxColumn visibleColumn;
        private DataGridViewTextBoxColumn SquareColumn;
        private DataGridViewTextBoxColumn CultureColumn;
        private Timer timer1;
        private Button countSquareButton;
    }
}
