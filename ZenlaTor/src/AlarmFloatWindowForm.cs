/*
 * A top-most tool window showing a read-only grid whose columns copy the main event list's when it
 * is built. startFlashing restarts a half-second timer that swaps the grid background between red
 * and white. A user's close only hides the window, while the public Close sets a flag first so
 * that FormClosing lets the close go through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Плавающее табло событий. MainForm.addAlarmsToGrid заполняет строки по индексам колонок
    /// главного списка событий, поэтому колонки табло копируются из MainForm.EventDataGridView.
    /// startFlashing мигает заголовком, пока окно не активировано.
    /// </summary>
    public class AlarmFloatWindowForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        public DataGridView EventDataGridView;
        private Timer FlashTimer;
        /// <summary>
        /// Counts timer ticks since startFlashing: odd counts paint the grid red, even counts paint
        /// it white.
        /// </summary>
        private int flashCount = 0;
        /// <summary>
        /// Set only by Close, so that FormClosing can tell the program's close from the user's.
        /// </summary>
        private bool closing = false;

        public AlarmFloatWindowForm(MainForm mainForm)
        {
            InitializeComponent();
            this.Icon = MainForm.formIcon;
            // Each copy gets its own header cell: mono's Clone shares the original's, and closing
            // the board then breaks the painting of the main list.
            foreach (DataGridViewColumn column in mainForm.EventDataGridView.Columns)
            {
                DataGridViewColumn copy = (DataGridViewColumn)column.Clone();
                copy.HeaderCell = new DataGridViewColumnHeaderCell();
                copy.HeaderText = column.HeaderText;
                EventDataGridView.Columns.Add(copy);
            }
        }

        public void startFlashing()
        {
            // Resetting the count lets a new alarm start a full flash cycle again, even while one
            // is still running.
            flashCount = 0;
            FlashTimer.Start();
        }

        private void FlashTimer_Tick(object sender, EventArgs e)
        {
            flashCount++;
            EventDataGridView.BackgroundColor = (flashCount % 2 == 1) ? Color.Red : Color.White;
            // Ten ticks of half a second: the board flashes for five seconds and ends plain.
            if (flashCount >= 10)
            {
                FlashTimer.Stop();
                EventDataGridView.BackgroundColor = Color.White;
            }
        }

        public new void Close()
        {
            // The flag must be set before base.Close, because that raises FormClosing, which would
            // otherwise cancel a close with the user's reason.
            closing = true;
            FlashTimer.Stop();
            base.Close();
        }

        /// <summary>
        /// The user's close only hides the board, so the next live alarm can show it again.
        /// </summary>
        private void AlarmFloatWindowForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any other reason, such as the application exiting, falls through and really closes
            // the window.
            if (!closing && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                FlashTimer.Stop();
                Hide();
            }
        }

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
            this.components = new System.ComponentModel.Container();
            this.EventDataGridView = new System.Windows.Forms.DataGridView();
            this.FlashTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.EventDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // EventDataGridView
            // 
            this.EventDataGridView.AllowUserToAddRows = false;
            this.EventDataGridView.AllowUserToDeleteRows = false;
            this.EventDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.EventDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.EventDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventDataGridView.Name = "EventDataGridView";
            this.EventDataGridView.ReadOnly = true;
            this.EventDataGridView.RowHeadersVisible = false;
            this.EventDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // FlashTimer
            // 
            this.FlashTimer.Interval = 500;
            this.FlashTimer.Tick += new System.EventHandler(this.FlashTimer_Tick);
            // 
            // AlarmFloatWindowForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 200);
            this.Controls.Add(this.EventDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "AlarmFloatWindowForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "События";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlarmFloatWindowForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.EventDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
