/*
 * Lists the Fort111 objects of all groups in a checked list, sends one trimmed command text to the
 * checked ones through the server client, and shows the server's firmware command table in a grid.
 * Every send, delete, repeat or refresh ends with refreshStatus reloading that table, even after a
 * failed server call, so the grid follows the server after each action. Selected grid rows become
 * command uids through selectedCommands, which updateCommands passes to the server together with
 * an action code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Administrator's terminal firmware commands: sends a firmware command to the checked Fort111
    /// terminals and shows the command queue (fm_firmware_cmd), where commands can be deleted or sent again.
    /// </summary>
    public partial class fmFirmwareUpdateForm : Form
    {
        /// <summary>
        /// May be null; the load handler then lists no objects.
        /// </summary>
        private fmObjectGroupsGroup allGroups;
        /// <summary>
        /// Holds the client the caller passed by ref as it was at construction; later reassignment
        /// of the caller's variable is not seen here.
        /// </summary>
        private fmServer Client;
        private MainForm main;

        public fmFirmwareUpdateForm(fmObjectGroupsGroup AllGroups, ref fmServer client, MainForm mainForm)
        {
            InitializeComponent();
            allGroups = AllGroups;
            Client = client;
            main = mainForm;
        }

        private void fmFirmwareUpdateForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // The server queues firmware commands for Fort111 terminals only.
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    foreach (fmObject o in g.fmObjects)
                        if (o.ClassType == fmObjectClassEnum.OC_Fort111)
                            objectsCheckedListBox.Items.Add(o);
            // Runs even when no Fort111 object was found, so the queue is always shown.
            refreshStatus();
        }

        private void refreshStatus()
        {
            try
            {
                // On failure OnError reports it and the grid keeps its previous data source.
                DataTable dt = Client.getFirmwareStatus(MainForm.Login);
                statusDataGridView.DataSource = dt;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            // A text of only spaces is rejected, and the same trimmed text is what gets sent.
            if (commandTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задан текст команды", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            List<fmObject> objs = new List<fmObject>();
            // The cast holds because the load handler adds only fmObject items.
            foreach (object o in objectsCheckedListBox.CheckedItems)
                objs.Add((fmObject)o);
            if (objs.Count == 0)
            {
                MessageBox.Show("Не выбраны объекты", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // A failure is reported, but refreshStatus below still runs.
                Client.sendCommandsFirmware(MainForm.Login, objs, commandTextBox.Text.Trim());
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            refreshStatus();
        }

        /// <summary>
        /// Uids of the commands in the selected rows of the queue.
        /// </summary>
        private List<long> selectedCommands()
        {
            List<long> uids = new List<long>();
            foreach (DataGridViewRow row in statusDataGridView.SelectedRows)
                if (statusDataGridView.Columns.Contains("uid") && row.Cells["uid"].Value != DBNull.Value)
                    uids.Add(Convert.ToInt64(row.Cells["uid"].Value));
            return uids;
        }

        private void updateCommands(int action)
        {
            List<long> uids = selectedCommands();
            // With no selection there is no server call and no refresh.
            if (uids.Count == 0) return;
            try
            {
                Client.updateFirmwareCommand(MainForm.Login, uids, action);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            refreshStatus();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // The delete button passes action code 1.
            updateCommands(1);
        }

        private void repeatButton_Click(object sender, EventArgs e)
        {
            // The repeat button passes action code 2.
            updateCommands(2);
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            refreshStatus();
        }
    }
}
