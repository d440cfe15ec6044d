/*
 * Edits multi-zones: named sets of alarm zones watched over chosen objects with one priority. On
 * load the form gathers every object from all groups and all allow-zone and forbidden-zone
 * features into parallel lists and checked list boxes, then reads the multi-zones from the server.
 * Picking a multi-zone copies it into the editor and sets `current`; `newZone` clears `current`,
 * so the next save creates instead of updates. Each successful save or delete reloads the list
 * from the server and resets the editor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Multi-zones: a named set of alarm zones watched for a set of objects with one priority.
    /// Lists them (getAllMultAlarmFeatures) and creates, changes and deletes them on the server.
    /// </summary>
    public partial class fmAllMultiZonesForm : Form
    {
        private MainForm main;
        private fmServer Client;
        private fmObjectGroupsGroup allGroups;
        /// <summary>
        /// Same order as the names in zonesListBox, so a list index selects the matching
        /// multi-zone.
        /// </summary>
        private List<fmMultipleZone> zones = new List<fmMultipleZone>();
        /// <summary>
        /// Index i here is item i of zonesCheckedListBox, and index i of `objects` is item i of
        /// objectsCheckedListBox; the selection handler relies on both pairings.
        /// </summary>
        private List<fmAlarmFeature> features = new List<fmAlarmFeature>();
        private List<fmObject> objects = new List<fmObject>();
        /// <summary>
        /// Null while a new multi-zone is being entered; otherwise the instance from `zones` that
        /// saving updates and deleting removes.
        /// </summary>
        private fmMultipleZone current = null;

        public fmAllMultiZonesForm(MainForm mainForm, ref fmServer client, ref fmObjectGroupsGroup AllGroups)
        {
            InitializeComponent();
            main = mainForm;
            Client = client;
            allGroups = AllGroups;
        }

        private void fmAllMultiZonesForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // Every priority value is offered, so the selected item can be cast back to
            // fmPriorityEnum on save.
            foreach (fmPriorityEnum p in Enum.GetValues(typeof(fmPriorityEnum)))
                priorComboBox.Items.Add(p);
            // Groups are flattened in order, so an object in two groups gets two entries.
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    foreach (fmObject o in g.fmObjects)
                    {
                        objects.Add(o);
                        objectsCheckedListBox.Items.Add(o);
                    }
            try
            {
                features = Client.getAllAlarmFeatures(MainForm.Login, fmAlarmFeatureEnum.AF_AllowZone);
                features.AddRange(Client.getAllAlarmFeatures(MainForm.Login, fmAlarmFeatureEnum.AF_ForbiddenZone));
                foreach (fmAlarmFeature f in features)
                    zonesCheckedListBox.Items.Add(f);
                loadZones();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            // Runs even after a load error, leaving a blank editor with the defaults.
            newZone();
        }

        private void loadZones()
        {
            zones = Client.getAllMultAlarmFeatures(MainForm.Login);
            zonesListBox.Items.Clear();
            foreach (fmMultipleZone z in zones)
                zonesListBox.Items.Add(z.name);
        }

        private void newZone()
        {
            current = null;
            nameTextBox.Text = "";
            activeCheckBox.Checked = true;
            // Defaults for a new multi-zone: active, serious priority, nothing checked.
            priorComboBox.SelectedItem = fmPriorityEnum.P_Serious;
            for (int i = 0; i < objectsCheckedListBox.Items.Count; i++) objectsCheckedListBox.SetItemChecked(i, false);
            for (int i = 0; i < zonesCheckedListBox.Items.Count; i++) zonesCheckedListBox.SetItemChecked(i, false);
        }

        private void zonesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 when the selection is cleared, as in newButton_Click; the fields are
            // then left for newZone to reset.
            if (zonesListBox.SelectedIndex < 0) return;
            current = zones[zonesListBox.SelectedIndex];
            nameTextBox.Text = current.name;
            activeCheckBox.Checked = current.active;
            priorComboBox.SelectedItem = current.prior;
            for (int i = 0; i < objects.Count; i++)
                objectsCheckedListBox.SetItemChecked(i, current.objectsUids.Contains(objects[i].Uid));
            // Zones are matched by Uid rather than by reference to the loaded feature objects.
            for (int i = 0; i < features.Count; i++)
                zonesCheckedListBox.SetItemChecked(i, current.zonesItems.Exists(z => z.Uid == features[i].Uid));
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            zonesListBox.ClearSelected();
            newZone();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано имя мультизоны", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // At least one zone is required; an empty object list is accepted.
            if (zonesCheckedListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show("Не выбраны зоны", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // When editing, the fields are written into the instance held in `zones`.
            fmMultipleZone z = current ?? new fmMultipleZone();
            z.name = nameTextBox.Text.Trim();
            z.active = activeCheckBox.Checked;
            // With nothing selected, a new multi-zone keeps the priority its constructor gives it.
            if (priorComboBox.SelectedItem != null) z.prior = (fmPriorityEnum)priorComboBox.SelectedItem;
            z.objectsUids = new List<long>();
            foreach (object o in objectsCheckedListBox.CheckedItems) z.objectsUids.Add(((fmObject)o).Uid);
            z.zonesItems = new List<fmAlarmFeature>();
            foreach (object o in zonesCheckedListBox.CheckedItems) z.zonesItems.Add((fmAlarmFeature)o);
            try
            {
                // Create takes z by ref so the call can hand back a replaced instance; a non-null
                // string from either call is the server's error text.
                string err = current == null ? Client.createMultAlarmFeature(MainForm.Login, ref z) : Client.updateMultAlarmFeature(MainForm.Login, z);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения мультизоны:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Reloading rebuilds the list in server order, and newZone then drops the edited
                // instance.
                loadZones();
                newZone();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Deletion needs a multi-zone picked from the list.
            if (current == null) return;
            if (MessageBox.Show("Удалить мультизону '" + current.name + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.deleteMultAlarmFeature(MainForm.Login, current);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления мультизоны:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                loadZones();
                newZone();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
