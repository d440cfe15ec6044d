/*
 * Edits groups of card types on the server while keeping three collections in step: groups, shown
 * by name in groupsListBox at the same indexes; freeTypes, the types held by no group; and
 * allTypes, used for display names. Selecting a group loads it into the editor as current, and
 * newGroup clears current so the next save creates instead of updating. Save and delete call the
 * server first and change the local collections only when the returned error string is null, then
 * refill the list and reset the editor. A non-null hashtable or list passed to the constructor is
 * changed in place, so the caller sees the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Groups of incident card types: each group has a name, a map icon number, a show-on-map
    /// flag and its card types. A type belongs to one group, so a group is offered its own types
    /// and the types of no group. Groups are saved, changed and deleted on the server.
    /// </summary>
    public partial class fmKUSPGroupsForm : Form
    {
        /// <summary>
        /// main.client is the server connection used to save, update and delete groups.
        /// </summary>
        private MainForm main;
        private Hashtable allTypes;
        private Hashtable freeTypes;
        private List<fmKUSPCardGroup> groups;
        /// <summary>
        /// Null means the editor holds a new, unsaved group.
        /// </summary>
        private fmKUSPCardGroup current = null;

        /// <summary>
        /// Keeps the type id beside its name so save can rebuild cardTypes keyed by id; ToString
        /// gives the text shown in the list.
        /// </summary>
        private class TypeItem
        {
            public int id;
            public string name;
            public override string ToString() { return name; }
        }

        public fmKUSPGroupsForm(MainForm mainForm, Hashtable kuspTypes, Hashtable free, List<fmKUSPCardGroup> KUSPCardGroups)
        {
            InitializeComponent();
            main = mainForm;
            // Null arguments become empty collections, so later loops need no null checks.
            allTypes = kuspTypes ?? new Hashtable();
            freeTypes = free ?? new Hashtable();
            groups = KUSPCardGroups ?? new List<fmKUSPCardGroup>();
        }

        private void fmKUSPGroupsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillGroups();
            newGroup();
        }

        private void fillGroups()
        {
            groupsListBox.Items.Clear();
            // List box indexes match groups indexes; the selection handler relies on this.
            foreach (fmKUSPCardGroup g in groups) groupsListBox.Items.Add(g.name);
        }

        /// <summary>
        /// Types offered to a group: its own (checked) and the free ones, ordered by id.
        /// </summary>
        private void fillTypes(Hashtable own)
        {
            typesCheckedListBox.Items.Clear();
            List<int> ids = new List<int>();
            // Keys are converted to int so a type both owned and free appears once; own {3,5} and
            // free {1,5} give 1, 3, 5, with 3 and 5 checked.
            foreach (object k in own.Keys) ids.Add(Convert.ToInt32(k));
            foreach (object k in freeTypes.Keys) if (!ids.Contains(Convert.ToInt32(k))) ids.Add(Convert.ToInt32(k));
            ids.Sort();
            foreach (int id in ids)
            {
                TypeItem t = new TypeItem();
                t.id = id;
                // The name comes from allTypes first, then from the owning table, then from
                // freeTypes.
                t.name = allTypes.ContainsKey(id) ? allTypes[id].ToString() : (own.ContainsKey(id) ? own[id].ToString() : freeTypes[id].ToString());
                typesCheckedListBox.Items.Add(t, own.ContainsKey(id));
            }
        }

        private void newGroup()
        {
            current = null;
            nameTextBox.Text = "";
            // A new group defaults to being shown on the map with icon 1.
            showOnMapCheckBox.Checked = true;
            iconNumericUpDown.Value = 1;
            fillTypes(new Hashtable());
        }

        private void groupsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ClearSelected raises this event with index -1, which is ignored here.
            if (groupsListBox.SelectedIndex < 0) return;
            current = groups[groupsListBox.SelectedIndex];
            nameTextBox.Text = current.name;
            showOnMapCheckBox.Checked = current.showOnMap;
            // The stored icon is clamped into the control's 1..100 range: 0 shows as 1 and 250 as
            // 100, and a later save writes the clamped value.
            iconNumericUpDown.Value = Math.Max(iconNumericUpDown.Minimum, Math.Min(iconNumericUpDown.Maximum, current.icon_num));
            fillTypes(current.cardTypes);
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // The selection is cleared first so the list no longer points at the group being left.
            groupsListBox.ClearSelected();
            newGroup();
        }

        /// <summary>
        /// Types released by a group become free, types taken become not free.
        /// </summary>
        private void updateFreeTypes(Hashtable before, Hashtable after)
        {
            // With before {1,2} and after {2,3}, type 1 becomes free under its old name, and 2 and
            // 3 are removed from the free set.
            foreach (object k in before.Keys) if (!after.ContainsKey(k)) freeTypes[k] = before[k];
            foreach (object k in after.Keys) freeTypes.Remove(k);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано имя группы", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Hashtable types = new Hashtable();
            // Only checked types go into the group, keyed by id with their shown name.
            foreach (object o in typesCheckedListBox.CheckedItems) types[((TypeItem)o).id] = ((TypeItem)o).name;
            fmKUSPCardGroup g = current ?? new fmKUSPCardGroup();
            // Captured before cardTypes is replaced below; since g is current for an existing
            // group, reading it later would give the new types.
            Hashtable before = current == null ? new Hashtable() : current.cardTypes;
            g.name = nameTextBox.Text.Trim();
            g.showOnMap = showOnMapCheckBox.Checked;
            g.icon_num = (int)iconNumericUpDown.Value;
            g.cardTypes = types;
            try
            {
                // saveKUSPGroup takes g by ref, so the object added to groups below is whatever
                // that call leaves in g.
                string err = current == null ? main.client.saveKUSPGroup(MainForm.Login, ref g) : main.client.updateKUSPGroup(MainForm.Login, g);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения группы:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Only a new group is appended; an edited one is already in the list.
                if (current == null) groups.Add(g);
                updateFreeTypes(before, types);
                fillGroups();
                newGroup();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Does nothing while the editor holds an unsaved group.
            if (current == null) return;
            if (MessageBox.Show("Удалить группу '" + current.name + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = main.client.deleteKUSPGroup(MainForm.Login, current);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления группы:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // All types of the deleted group return to the free set before the group is
                // removed.
                updateFreeTypes(current.cardTypes, new Hashtable());
                groups.Remove(current);
                fillGroups();
                newGroup();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
