/*
 * Shows a small tool window with a read-only, full-row-select grid of parameter/value pairs filled
 * by its owner. When the user closes it, it is only hidden, so the same instance can be shown
 * again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    public class fmTelriNixObjectInfoForm : Form
    {
        /// <summary>
        /// Public so the owner fills the rows: column 0 holds the parameter name and column 1 its
        /// value.
        /// </summary>
        public DataGridView ObjectsInfoGridView;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn ParamColumn;
        private DataGridViewTextBoxColumn ValueColumn;
        private IContainer components = null;

        public fmTelriNixObjectInfoForm()
        {
            InitializeComponent();
        }

        private void fmTelriNixObjectInfoForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes for any other reason, such as application exit or the owner closing, go ahead
            // normally, so the form can still be disposed.
            if (e.CloseReason != CloseReason.UserClosing) return;
            this.Hide();
            // Cancelling keeps this instance undisposed, so the owner can call Show on it again;
            // without this the form would be disposed once closed.
            e.Cancel = true;
        }        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid fills the fixed-size client area. The value column sizes itself to its
        /// contents, and the parameter column takes the width left over.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeaderCellStyle = new DataGridViewCellStyle();
            this.ObjectsInfoGridView = new DataGridView();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.ParamColumn = new DataGridViewTextBoxColumn();
            this.ValueColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.ObjectsInfoGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // ObjectsInfoGridView
            // 
            this.ObjectsInfoGridView.AllowUserToAddRows = false;
            this.ObjectsInfoGridView.AllowUserToDeleteRows = false;
            this.ObjectsInfoGridView.AllowUserToResizeRows = false;
            this.ObjectsInfoGridView.BackgroundColor = SystemColors.ButtonHighlight;
            headerCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerCellStyle.BackColor = SystemColors.Control;
            headerCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            headerCellStyle.ForeColor = SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = SystemColors.HighlightText;
            headerCellStyle.WrapMode = DataGridViewTriState.True;
            this.ObjectsInfoGridView.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.ObjectsInfoGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ObjectsInfoGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ParamColumn,
                this.ValueColumn});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.ObjectsInfoGridView.DefaultCellStyle = defaultCellStyle;
            this.ObjectsInfoGridView.Dock = DockStyle.Fill;
            this.ObjectsInfoGridView.GridColor = SystemColors.ControlDarkDark;
            this.ObjectsInfoGridView.Location = new Point(0, 0);
            this.ObjectsInfoGridView.MultiSelect = false;
            this.ObjectsInfoGridView.Name = "ObjectsInfoGridView";
            this.ObjectsInfoGridView.ReadOnly = true;
            rowHeaderCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderCellStyle.BackColor = SystemColors.Control;
            rowHeaderCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            rowHeaderCellStyle.ForeColor = SystemColors.WindowText;
            rowHeaderCellStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeaderCellStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeaderCellStyle.WrapMode = DataGridViewTriState.True;
            this.ObjectsInfoGridView.RowHeadersDefaultCellStyle = rowHeaderCellStyle;
            this.ObjectsInfoGridView.RowHeadersVisible = false;
            this.ObjectsInfoGridView.ScrollBars = ScrollBars.Vertical;
            this.ObjectsInfoGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.ObjectsInfoGridView.ShowCellErrors = false;
            this.ObjectsInfoGridView.ShowEditingIcon = false;
            this.ObjectsInfoGridView.ShowRowErrors = false;
            this.ObjectsInfoGridView.Size = new Size(250, 378);
            this.ObjectsInfoGridView.TabIndex = 14;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Параметр";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn1.Width = 64;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Значение";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn2.Width = 80;
            // 
            // ParamColumn
            // 
            this.ParamColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ParamColumn.HeaderText = "Параметр";
            this.ParamColumn.Name = "ParamColumn";
            this.ParamColumn.ReadOnly = true;
            this.ParamColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ValueColumn
            // 
            this.ValueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ValueColumn.HeaderText = "Значение";
            this.ValueColumn.Name = "ValueColumn";
            this.ValueColumn.ReadOnly = true;
            this.ValueColumn.Resizable = DataGridViewTriState.True;
            this.ValueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.ValueColumn.Width = 61;
            // 
            // fmTelriNixObjectInfoForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(250, 378);
            this.Controls.Add(this.ObjectsInfoGridView);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fmTelriNixObjectInfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "fmTelriNixObjectInfoForm";
            this.FormClosing += new FormClosingEventHandler(this.fmTelriNixObjectInfoForm_FormClosing);
            ((ISupportInitialize)(this.ObjectsInfoGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
