/*
 * Edits the links between objects and agro zones. Load flattens the object groups into objects and
 * the zone groups into zones, in the same order as their list items, so item i in either list box
 * is element i of the matching list. Selecting an object checks exactly the zones that it is
 * linked to in links. Save compares the checks with links, sends new links to createObjsToZone and
 * removed ones to deleteObjsToZone, then updates links locally, or reloads them from the server
 * after an error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Which agro zones each object works in: pick an object, check its zones and save; the new
    /// links are created and the unchecked ones deleted on the server.
    /// </summary>
    public partial class fmSetObjsToAgroZonesForm : Form
    {
        private fmServer Client;
        private fmObjectGroupsGroup allGroups;
        private List<fmAgroZoneGroupClass> groups;
        private List<fmSetObjToAgroZoneClass> links;
        /// <summary>
        /// Parallel to objectsListBox.Items; both are filled only in Load, so their indexes stay
        /// aligned.
        /// </summary>
        private List<fmObject> objects = new List<fmObject>();
        /// <summary>
        /// Parallel to zonesCheckedListBox items, and filled in the same loop.
        /// </summary>
        private List<fmAgroZone> zones = new List<fmAgroZone>();

        public fmSetObjsToAgroZonesForm(fmServer client, fmObjectGroupsGroup AllGroups, List<fmAgroZoneGroupClass> agroGroups, List<fmSetObjToAgroZoneClass> stoas)
        {
            InitializeComponent();
            Client = client;
            allGroups = AllGroups;
            groups = agroGroups ?? new List<fmAgroZoneGroupClass>();
            // Local copy of the links; it is kept in step with the server after each save.
            links = stoas ?? new List<fmSetObjToAgroZoneClass>();
        }

        private void fmSetObjsToAgroZonesForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    foreach (fmObject o in g.fmObjects)
                    {
                        objects.Add(o);
                        objectsListBox.Items.Add(o);
                    }
            foreach (fmAgroZoneGroupClass g in groups)
                foreach (fmAgroZone z in g.Zones)
                {
                    zones.Add(z);
                    // Item text is "group / zone", so zones with the same name in different groups
                    // can be told apart.
                    zonesCheckedListBox.Items.Add(g.Name + " / " + z.Name);
                }
        }

        private void objectsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the selection leaves the checks as they are.
            if (objectsListBox.SelectedIndex < 0) return;
            long objId = objects[objectsListBox.SelectedIndex].Uid;
            for (int i = 0; i < zones.Count; i++)
                zonesCheckedListBox.SetItemChecked(i, links.Exists(l => l.objId == objId && l.zoneId == zones[i].Uid));
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (objectsListBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбран объект", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            long objId = objects[objectsListBox.SelectedIndex].Uid;
            List<fmSetObjToAgroZoneClass> add = new List<fmSetObjToAgroZoneClass>();
            List<fmSetObjToAgroZoneClass> del = new List<fmSetObjToAgroZoneClass>();
            for (int i = 0; i < zones.Count; i++)
            {
                // Find returns the first matching link, or null when there is none.
                fmSetObjToAgroZoneClass l = links.Find(x => x.objId == objId && x.zoneId == zones[i].Uid);
                bool chk = zonesCheckedListBox.GetItemChecked(i);
                if (chk && l == null)
                {
                    l = new fmSetObjToAgroZoneClass();
                    l.objId = objId;
                    l.zoneId = zones[i].Uid;
                    add.Add(l);
                }
                // A checked zone that already has a link, or an unchecked one without a link,
                // needs no change.
                if (!chk && l != null) del.Add(l);
            }
            try
            {
                string err = null;
                // err stays null when there is nothing to add, so the deletion still runs; if
                // creation fails, the deletion is not sent.
                if (add.Count > 0) err = Client.createObjsToZone(MainForm.Login, add);
                if (err == null && del.Count > 0) err = Client.deleteObjsToZone(MainForm.Login, del);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // After an error the server's list replaces the local one, because creation
                    // may have succeeded before the deletion failed.
                    links = Client.loadAllObjsToZones(MainForm.Login);
                    return;
                }
                // The local list changes only after both calls return without error; the new link
                // objects are the ones built above.
                links.AddRange(add);
                foreach (fmSetObjToAgroZoneClass l in del) links.Remove(l);
            }
            catch (Exception ex)
            {
                // If a call throws, links is left unchanged and the error goes to
                // MainForm.OnError.
                MainForm.OnError(ex, true);
            }
        }
    }
}
