/*
 * Passes the typed text unchanged to the server with the current login and binds the returned
 * table to a read-only grid, with the row count or the error shown in the status label.
 */
using System;
using System.Data;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Administrator's SQL console: runs the entered SELECT query on the server
    /// (executeSelectQuery) and shows the result in the grid.
    /// </summary>
    public partial class fmCustomQueryForm : Form
    {
        private fmServer Client;

        public fmCustomQueryForm(ref fmServer client)
        {
            InitializeComponent();
            Client = client;
        }

        private void fmCustomQueryForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
        }

        private void executeButton_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only text sends nothing.
            if (queryTextBox.Text.Trim() == "") return;
            try
            {
                Cursor = Cursors.WaitCursor;
                DataTable dt = Client.executeSelectQuery(MainForm.Login, queryTextBox.Text);
                resultDataGridView.DataSource = dt;
                // A null table shows a no-result message instead of a count.
                statusLabel.Text = dt == null ? "Нет результата" : "Строк: " + dt.Rows.Count;
            }
            catch (Exception ex)
            {
                statusLabel.Text = ex.Message;
                MainForm.OnError(ex, false);
            }
            finally
            {
                // The wait cursor is restored here whether the query succeeds or throws.
                Cursor = Cursors.Default;
            }
        }
    }
}
