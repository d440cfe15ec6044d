/*
 * Lists every object of every group in a checked list. The fill button checks that there is a
 * client, that the period is valid and that objects are checked. For each checked object it then
 * calls CheckObj followed by newPakets on one lazily created storage instance, moving the progress
 * bar one step per object. The clear button asks for confirmation and calls ClearData for each
 * checked object. Both buttons share the same storage instance and the same checked-object helper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Fills the local sensor storage (FM2LocalStorage) with the packets of the checked objects for
    /// a period, day by day, or clears the stored data of the checked objects. The period is
    /// entered in local time and sent in UTC.
    /// </summary>
    public partial class fmFillLocalStorageForm : Form
    {
        private fmObjectGroupsGroup allGroups;
        private MainForm main;
        private fmServer Client;
        /// <summary>
        /// Created on the first call to storage() with the login and client current at that time,
        /// then reused by all later fill and clear calls.
        /// </summary>
        private FM2LocalStorage.FM2LocalStorage ls = null;

        public fmFillLocalStorageForm(fmObjectGroupsGroup AllGroups, MainForm mainForm, fmServer client)
        {
            InitializeComponent();
            allGroups = AllGroups;
            main = mainForm;
            Client = client;
        }

        private void fmFillLocalStorageForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // With no groups the list stays empty; items are the fmObject instances themselves,
            // which checkedObjects casts back.
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    foreach (fmObject o in g.fmObjects)
                        objectsCheckedListBox.Items.Add(o);
            // Defaults run from the start of yesterday to the current moment.
            sinceDateTimePicker.Value = DateTime.Today.AddDays(-1);
            toDateTimePicker.Value = DateTime.Now;
        }

        /// <summary>
        /// The warning is shown here, so callers simply return on an empty result.
        /// </summary>
        private List<fmObject> checkedObjects()
        {
            List<fmObject> res = new List<fmObject>();
            foreach (object o in objectsCheckedListBox.CheckedItems) res.Add((fmObject)o);
            if (res.Count == 0)
                MessageBox.Show("Не выбраны объекты", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return res;
        }

        private FM2LocalStorage.FM2LocalStorage storage()
        {
            if (ls == null) ls = new FM2LocalStorage.FM2LocalStorage(MainForm.Login, Client);
            return ls;
        }

        private void fillButton_Click(object sender, EventArgs e)
        {
            if (Client == null) return;
            // Equal start and end times are rejected as well.
            if (sinceDateTimePicker.Value >= toDateTimePicker.Value)
            {
                MessageBox.Show("Начало периода должно быть раньше конца", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            List<fmObject> objs = checkedObjects();
            if (objs.Count == 0) return;
            DateTime from = sinceDateTimePicker.Value.ToUniversalTime();
            DateTime to = toDateTimePicker.Value.ToUniversalTime();
            // The buttons are disabled because Application.DoEvents in the loop would otherwise
            // let a second click start the handler again.
            fillButton.Enabled = false;
            clearButton.Enabled = false;
            // One step per object: with 3 objects the bar goes 0, 1, 2, 3.
            progressBar.Maximum = objs.Count;
            progressBar.Value = 0;
            try
            {
                Cursor = Cursors.WaitCursor;
                foreach (fmObject o in objs)
                {
                    statusLabel.Text = o.Name;
                    // Repaints the label at once, because the loop keeps the UI thread busy.
                    statusLabel.Refresh();
                    // The object's table (one column per sensor) is made or brought up to date
                    // before the packets are stored in it.
                    storage().CheckObj(o);
                    storage().newPakets(o, from, to);
                    progressBar.Value++;
                    Application.DoEvents();
                }
                statusLabel.Text = "Готово";
            }
            catch (Exception ex)
            {
                // The first exception stops the loop; objects handled before it keep their stored
                // data, and the bar stays where it stopped.
                MainForm.OnError(ex, true);
            }
            finally
            {
                Cursor = Cursors.Default;
                fillButton.Enabled = true;
                clearButton.Enabled = true;
            }
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objs = checkedObjects();
            if (objs.Count == 0) return;
            if (MessageBox.Show("Удалить сохраненные данные выбранных объектов?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                // Stops at the first failing object, and "Данные удалены" appears only when all of
                // them were cleared.
                foreach (fmObject o in objs) storage().ClearData(o);
                statusLabel.Text = "Данные удалены";
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
