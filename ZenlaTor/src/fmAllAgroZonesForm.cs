/*
 * Shows agro-zone groups and their zones as a two-level tree. From it the user can create, edit,
 * delete, show on a map and import zones from KML, and can mark which zones are visible. The
 * shared list _groups and the tree rows are kept in step by hand: every change path edits both,
 * matching groups and zones by Uid, and each row's Tag holds the group or zone object the row
 * shows. Any work that needs a map first picks the first MDI child of the main form whose exact
 * type is one of four map form types, and stops with a message when none is open. Check box clicks
 * are applied through a short timer, while the map and the user's saved list of visible zone uids
 * are updated only when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FM_Library;
using System.Xml;

namespace ZenlaTor
{
    public partial class fmAllAgroZonesForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Server connection. Used here to delete groups and zones, and passed to every create or
        /// edit dialog.
        /// </summary>
        private fmServer _client;
        /// <summary>
        /// Main form. Its MdiChildren are searched for an open map, and its
        /// UserLoginInfo.agroZonesUids holds the uids of the zones marked visible.
        /// </summary>
        private MainForm _main;
        /// <summary>
        /// Holds the caller's own list, not a copy, so every add, replace and remove made here is
        /// also seen by whoever passed it in.
        /// </summary>
        private List<fmAgroZoneGroupClass> _groups;
        /// <summary>
        /// Cultures list. It is only passed on to the zone dialogs.
        /// </summary>
        private List<fmAgroCulture> _cult;

        public fmAllAgroZonesForm(fmServer client, MainForm main, List<fmAgroZoneGroupClass> groups, List<fmAgroCulture> cult)
        {
            // Only stores the references. The tree is filled later, in the Load handler.
            InitializeComponent();
            this._client = client;
            this._groups = groups;
            this._main = main;
            this._cult = cult;
        }

        /// <summary>
        /// Rebuilds the whole tree from _groups, with one top row per group and one child row per
        /// zone. When countSquare is false no area is computed, so every zone and group gets 0.
        /// When it is true, each zone's getSquare result is shown and added to its group row; for
        /// example, zones of 12.5 and 7.25 give a group row of 19.75. Check boxes are reset from
        /// agroZonesUids, so any check changes not yet saved are lost on a rebuild.
        /// </summary>
        private void fillTree(bool countSquare)
        {
            try
            {
                // Clearing first means repeated calls never duplicate rows.
                treeGridView1.Nodes.Clear();
                for (int i = 0; i < _groups.Count; i++)
                {
                    AdvancedDataGridView.TreeGridNode group = new AdvancedDataGridView.TreeGridNode();
                    treeGridView1.Nodes.Add(group);
                    group.Cells[TreeColumn.Index].Value = _groups[i].Name;
                    // Group rows always start unchecked. A group's check box only drives its
                    // children, through the timer toggle.
                    group.Cells[visibleColumn.Index].Value = false;
                    // Tag holds the same object as the list entry. Later code relies on this when
                    // it casts Tag back and reads Zones or calls getSquare on it.
                    group.Tag = _groups[i];
                    group.OrderString = group.Cells[TreeColumn.Index].Value.ToString();
                    double all = 0;
                    for (int j = 0; j < _groups[i].Zones.Count; j++)
                    {
                        AdvancedDataGridView.TreeGridNode zone = new AdvancedDataGridView.TreeGridNode();
                        group.Nodes.Add(zone);
                        zone.Cells[TreeColumn.Index].Value = _groups[i].Zones[j].Name;
                        // A zone with no culture leaves the culture cell empty and gets no row
                        // image.
                        if (_groups[i].Zones[j].culture != null)
                        {
                            zone.Cells[CultureColumn.Index].Value = _groups[i].Zones[j].culture.name;
                            zone.Image = getCultureImage(_groups[i].Zones[j].culture.color);
                        }
                        // The check box is true only when this zone's Uid is in the saved list of
                        // visible zones.
                        zone.Cells[visibleColumn.Index].Value = _main.UserLoginInfo.agroZonesUids.Contains(_groups[i].Zones[j].Uid);
                        double sq = 0;
                        // sq stays 0 unless counting was requested, so the group total is 0 as
                        // well.
                        if (countSquare) sq = _groups[i].Zones[j].getSquare();
                        all += sq;
                        zone.Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(sq, 2);
                        zone.Tag = _groups[i].Zones[j];
                        zone.OrderString = zone.Cells[TreeColumn.Index].Value.ToString();
                    }
                    // The group total is written after the inner loop, so it covers all of the
                    // group's zones.
                    group.Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(all, 2);
                }
            }
            catch (Exception ex)
            {
                // On an error the partly filled tree is kept and is still sorted below.
                MainForm.OnError(ex, true);
            }
            sortGrid();
        }

        /// <summary>
        /// Returns a 10x10 bitmap filled with the culture colour, used as the zone row's image. If
        /// creating it fails, the error is reported and null is returned, so the row has no image.
        /// </summary>
        private Image getCultureImage(Color color)
        {
            Image img = null;
            try
            {
                Bitmap bmp = new Bitmap(10, 10);
                Graphics gr = Graphics.FromImage(bmp);
                Brush brush = new SolidBrush(color);
                gr.FillRectangle(brush, 0, 0, 10, 10);
                img = bmp;
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
            return img;
        }

        /// <summary>
        /// Sorts the group rows by column 0, the name column, as ascending strings, then sorts the
        /// zone rows inside each group. The tree has only these two levels, so no deeper pass is
        /// made.
        /// </summary>
        private void sortGrid()
        {
            try
            {
                this.treeGridView1.Nodes.CompareSorting(ListSortDirection.Ascending, 0, AdvancedDataGridView.TreeGridNodeCollection.SortingType.String);
                for (int i = 0; i < this.treeGridView1.Nodes.Count; i++)
                {
                    this.treeGridView1.Nodes[i].Nodes.CompareSorting(ListSortDirection.Ascending, 0, AdvancedDataGridView.TreeGridNodeCollection.SortingType.String);
                }
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
        }

        private void fmAllAgroZonesForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            // Areas are not computed on load. The recount button is the only path that computes
            // them.
            fillTree(false);
        }

        /// <summary>
        /// Appends a row for a new group at the end of the tree, without re-sorting, with no zone
        /// rows and no check value, and adds the group to _groups. Its area comes from
        /// group.getSquare.
        /// </summary>
        public void addAgroGroup(fmAgroZoneGroupClass group)
        {
            AdvancedDataGridView.TreeGridNode zone = new AdvancedDataGridView.TreeGridNode();
            treeGridView1.Nodes.Add(zone);
            zone.Cells[TreeColumn.Index].Value = group.Name;
            zone.Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(group.getSquare(), 2);
            zone.Tag = group;
            zone.OrderString = zone.Cells[TreeColumn.Index].Value.ToString();
            _groups.Add(group);
        }

        /// <summary>
        /// Finds the group row and the list entry by Uid and puts the new object in place of the
        /// old one. Only the row's name and Tag change; existing zone rows and the area cell stay
        /// as they were. If no Uid matches, nothing changes.
        /// </summary>
        public void updateAgroGroup(fmAgroZoneGroupClass group)
        {
            try
            {
                for (int i = 0; i < treeGridView1.Nodes.Count; i++)
                {
                    // Rows without a Tag are skipped, since they can't be matched by Uid.
                    if (treeGridView1.Nodes[i].Tag == null) continue;
                    fmAgroZoneGroupClass gr = (fmAgroZoneGroupClass)treeGridView1.Nodes[i].Tag;
                    if (gr.Uid == group.Uid)
                    {
                        treeGridView1.Nodes[i].Cells[TreeColumn.Index].Value = group.Name;
                        treeGridView1.Nodes[i].Tag = group;
                        treeGridView1.Nodes[i].OrderString = treeGridView1.Nodes[i].Cells[TreeColumn.Index].Value.ToString();
                        break;
                    }
                }
                for (int i = 0; i < _groups.Count; i++)
                {
                    if (_groups[i].Uid == group.Uid)
                    {
                        _groups[i] = group;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Creating is gated on the AlarmsObject CanCreate flag of the user's parent group. The
        /// same flag also gates zone creation and KML import.
        /// </summary>
        private void createGroupButton_Click(object sender, EventArgs e)
        {
            if (!MainForm.CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate) { MessageBox.Show("Отсутствуют права для создания групп"); return; };
            fmCreateAgroGroupForm frm = new fmCreateAgroGroupForm(_client, this);
            frm.Show();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Edits the selected row. A group row opens the group dialog in edit mode. A zone row
        /// needs an open map, which is activated and centred on the zone's first point before the
        /// zone dialog opens, owned by this form.
        /// </summary>
        private void editButton_Click(object sender, EventArgs e)
        {
            if (treeGridView1.CurrentNode == null) return;
            if (treeGridView1.CurrentNode.Tag == null) return;
            if (!MainForm.CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit) { MessageBox.Show("Отсутствуют права для редактирования"); return; };
            // This check and the one below compare exact types, so a Tag matches at most one of
            // them.
            if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZoneGroupClass))
            {
                fmCreateAgroGroupForm frm = new fmCreateAgroGroupForm(_client, this);
                frm.isEdit = true;
                frm.group = (fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag;
                frm.Show();
            }
            if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZone))
            {
                Form map = null;
                // Map lookup: takes the first MDI child whose exact runtime type is one of the
                // four map forms. GetType equality means a class derived from them would not
                // match. The same loop is repeated in the other handlers.
                for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                    {
                        map = _main.MdiChildren[i]; break;
                    }
                if (map == null)
                {
                    MessageBox.Show("Не открыто ни одной карты!");
                    return;
                }
                else
                {
                    map.Activate();
                    fmCreateAgroZoneForm frm = new fmCreateAgroZoneForm(_client, map, this, _groups, _cult);
                    frm.isEdit = true;
                    frm.zone = (fmAgroZone)treeGridView1.CurrentNode.Tag;
                    // Centres the map on the zone's first point before the dialog is shown.
                    MapsPattern.SetMapCenter(map, frm.zone.Points[0].Lat, frm.zone.Points[0].Lon);
                    frm.Show(this);
                }
            }
        }

        /// <summary>
        /// Deletes the selected group or zone on the server, then removes it from the tree and from
        /// _groups.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (treeGridView1.CurrentNode == null) return;
            if (treeGridView1.CurrentNode.Tag == null) return;
            if (!MainForm.CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete) { MessageBox.Show("Отсутствуют права для удаления"); return; };
            try
            {
                if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZoneGroupClass))
                {
                    bool delete = true;
                    // Only a group that still has zones asks for confirmation. An empty group is
                    // deleted at once.
                    if (((fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag).Zones.Count > 0)
                    {
                        if (MessageBox.Show("Группа не пуста. Удалить вместе с зонами?", "Удаление группы", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        {
                            delete = false;
                        }
                    }
                    if (!delete) return;
                    Form map = null;
                    for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                        {
                            map = _main.MdiChildren[i]; break;
                        }
                    // With no map open, the zones are simply not cleared from a map; the delete
                    // still goes ahead.
                    if (map != null)
                    {
                        for (int i = 0; i < ((fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag).Zones.Count; i++)
                        {
                            MapsPattern.clearAgroZone(map, ((fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag).Zones[i]);
                        }
                    }
                    // The server returns null on success and an error text otherwise. On error,
                    // the tree and the list are left as they were.
                    string err = _client.deleteAgroGroup(MainForm.Login, (fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag);
                    if (err != null)
                    {
                        MessageBox.Show("Ошибка удаления группы:\r\n" + err);
                        return;
                    }
                    // The Tag is read before the row is removed, because CurrentNode changes once
                    // the row is gone.
                    fmAgroZoneGroupClass deletedGroup = (fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag;
                    treeGridView1.Nodes.Remove(treeGridView1.CurrentNode);
                    for (int i = 0; i < _groups.Count; i++)
                    {
                        if (_groups[i].Uid == deletedGroup.Uid)
                        {
                            // The break right after Remove ends the loop, so the shifted indexes
                            // are never used.
                            _groups.Remove(_groups[i]); break;
                        }
                    }
                }
                else if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZone))
                {
                    Form map = null;
                    for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                        {
                            map = _main.MdiChildren[i]; break;
                        }
                    if (map != null) MapsPattern.clearAgroZone(map, (fmAgroZone)treeGridView1.CurrentNode.Tag);
                    string err1 = _client.deleteAgroZone(MainForm.Login, (fmAgroZone)treeGridView1.CurrentNode.Tag);
                    if (err1 != null)
                    {
                        MessageBox.Show("Ошибка удаления зоны:\r\n" + err1);
                        return;
                    }
                    for (int i = 0; i < _groups.Count; i++)
                    {
                        // removeZone is called on every group rather than only the owner, so the
                        // zone leaves whichever group holds it.
                        _groups[i].removeZone(((fmAgroZone)treeGridView1.CurrentNode.Tag).Uid);
                    }
                    // Zone rows always sit under a group row, so Parent is a group row whose Tag
                    // is a group object.
                    AdvancedDataGridView.TreeGridNode parentNode = treeGridView1.CurrentNode.Parent;
                    parentNode.Nodes.Remove(treeGridView1.CurrentNode);
                    // The group's area is recomputed after removeZone, so it no longer includes
                    // the deleted zone.
                    parentNode.Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(((fmAgroZoneGroupClass)parentNode.Tag).getSquare(), 2);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Adds a row for the zone under the group row whose Uid equals zone.zoneGroupUid, and
        /// appends the zone to the matching group in _groups. If no group matches, neither the tree
        /// nor the list changes. The group's area cell is not updated and the new row is not
        /// sorted. Its check cell is left unset, which counts as hidden when the form closes.
        /// </summary>
        public void addAgroZone(fmAgroZone zone)
        {
            for (int i = 0; i < treeGridView1.Nodes.Count; i++)
            {
                if (treeGridView1.Nodes[i].Tag != null && ((fmAgroZoneGroupClass)treeGridView1.Nodes[i].Tag).Uid == zone.zoneGroupUid)
                {
                    AdvancedDataGridView.TreeGridNode node = new AdvancedDataGridView.TreeGridNode();
                    treeGridView1.Nodes[i].Nodes.Add(node);
                    node.Cells[TreeColumn.Index].Value = zone.Name;
                    if (zone.culture != null)
                    {
                        node.Cells[CultureColumn.Index].Value = zone.culture.name;
                        node.Image = getCultureImage(zone.culture.color);
                    }
                    node.Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(zone.getSquare(), 2);
                    node.Tag = zone;
                    node.OrderString = node.Cells[TreeColumn.Index].Value.ToString();
                }
            }
            for (int i = 0; i < _groups.Count; i++)
            {
                if (_groups[i].Uid == zone.zoneGroupUid) _groups[i].Zones.Add(zone);
            }
        }

        /// <summary>
        /// Handles a zone that may have moved to another group. It removes the zone's old row
        /// wherever it is, adds a fresh row under the group matching zoneGroupUid, does the same
        /// remove-then-add on _groups, and then recomputes every group's area.
        /// </summary>
        public void updateAgroZone(fmAgroZone zone)
        {
            for (int i = 0; i < treeGridView1.Nodes.Count; i++)
            {
                for (int j = 0; j < treeGridView1.Nodes[i].Nodes.Count; j++)
                {
                    if (treeGridView1.Nodes[i].Nodes[j].Tag != null && ((fmAgroZone)treeGridView1.Nodes[i].Nodes[j].Tag).Uid == zone.Uid)
                    {
                        // The break only leaves the inner loop, so every group is still searched,
                        // and at most one row per group is removed.
                        treeGridView1.Nodes[i].Nodes.Remove(treeGridView1.Nodes[i].Nodes[j]);
                        break;
                    }
                }
            }
            for (int i = 0; i < treeGridView1.Nodes.Count; i++)
            {
                if (treeGridView1.Nodes[i].Tag != null && ((fmAgroZoneGroupClass)treeGridView1.Nodes[i].Tag).Uid == zone.zoneGroupUid)
                {
                    AdvancedDataGridView.TreeGridNode node = new AdvancedDataGridView.TreeGridNode();
                    treeGridView1.Nodes[i].Nodes.Add(node);
                    node.Cells[TreeColumn.Index].Value = zone.Name;
                    if (zone.culture != null)
                    {
                        node.Cells[CultureColumn.Index].Value = zone.culture.name;
                        node.Image = getCultureImage(zone.culture.color);
                    }
                    node.Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(zone.getSquare(), 2);
                    node.Tag = zone;
                    node.OrderString = node.Cells[TreeColumn.Index].Value.ToString();
                }
            }
            // Removing the zone from all groups before adding it keeps it from being listed twice.
            // For example, a zone moved from group A to group B is removed from A (and from B, if
            // present) and then added to B once.
            for (int i = 0; i < _groups.Count; i++)
            {
                _groups[i].removeZone(zone.Uid);
            }
            for (int i = 0; i < _groups.Count; i++)
            {
                if (_groups[i].Uid == zone.zoneGroupUid)
                {
                    _groups[i].Zones.Add(zone);
                }
            }
            // Every group's area is recomputed, since the zone may have left one group and joined
            // another.
            for (int i = 0; i < treeGridView1.Nodes.Count; i++)
            {
                if (treeGridView1.Nodes[i].Tag != null)
                {
                    treeGridView1.Nodes[i].Cells[SquareColumn.Index].Value = fmUtils.doubleToStr(((fmAgroZoneGroupClass)treeGridView1.Nodes[i].Tag).getSquare(), 0);
                }
            }
        }

        /// <summary>
        /// Opens the zone creation dialog. It needs an open map, which is activated first so the
        /// new zone can be drawn on it.
        /// </summary>
        private void createZoneButton_Click(object sender, EventArgs e)
        {
            if (!MainForm.CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate) { MessageBox.Show("Отсутствуют права для создания агрозон"); return; };
            Form map = null;
            for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                {
                    map = _main.MdiChildren[i]; break;
                }
            if (map == null)
            {
                MessageBox.Show("Не открыто ни одной карты!");
                return;
            }
            else
            {
                map.Activate();
                fmCreateAgroZoneForm frm = new fmCreateAgroZoneForm(_client, map, this, _groups, _cult);
                frm.Show(this);
            }
        }

        /// <summary>
        /// Draws the selected group's zones, or the selected zone, on the map. It does not change
        /// the check boxes or the saved visible list. A single zone also centres the map on its
        /// first point.
        /// </summary>
        private void showButton_Click(object sender, EventArgs e)
        {
            if (treeGridView1.CurrentNode == null || treeGridView1.CurrentNode.Tag == null) return;
            if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZoneGroupClass))
            {
                Form map2 = null;
                for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                    {
                        map2 = _main.MdiChildren[i]; break;
                    }
                if (map2 == null)
                {
                    MessageBox.Show("Не открыто ни одной карты!");
                    return;
                }
                map2.Activate();
                fmAgroZoneGroupClass gr = (fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag;
                for (int i = 0; i < gr.Zones.Count; i++) MapsPattern.paintAgroZone(map2, gr.Zones[i]);
            }
            if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZone))
            {
                Form map = null;
                for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                    {
                        map = _main.MdiChildren[i]; break;
                    }
                if (map == null)
                {
                    MessageBox.Show("Не открыто ни одной карты!");
                    return;
                }
                map.Activate();
                MapsPattern.paintAgroZone(map, (fmAgroZone)treeGridView1.CurrentNode.Tag);
                MapsPattern.SetMapCenter(map, ((fmAgroZone)treeGridView1.CurrentNode.Tag).Points[0].Lat, ((fmAgroZone)treeGridView1.CurrentNode.Tag).Points[0].Lon);
            }
        }

        /// <summary>
        /// When the form closes with a map open, it clears every zone in _groups from the map,
        /// redraws only the checked zone rows, and replaces agroZonesUids with their Uids; for
        /// example, rows checked for zones 5 and 9 give the list [5, 9]. With no map open it
        /// returns early, so check changes made in this session are not saved.
        /// </summary>
        private void fmAllAgroZonesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Form map = null;
            for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                {
                    map = _main.MdiChildren[i]; break;
                }
            if (map == null)
            {
                return;
            }
            for (int i = 0; i < _groups.Count; i++)
                for (int j = 0; j < _groups[i].Zones.Count; j++) MapsPattern.clearAgroZone(map, _groups[i].Zones[j]);

            List<long> vs = new List<long>();
            for (int i = 0; i < treeGridView1.Nodes.Count; i++)
            {
                for (int j = 0; j < treeGridView1.Nodes[i].Nodes.Count; j++)
                {
                    // Errors from a single row are swallowed, so one bad row does not stop the
                    // others from being processed.
                    try
                    {
                        // Convert.ToBoolean accepts the bool values written by code and returns
                        // false for a null cell, so rows whose check was never set count as
                        // hidden.
                        if (Convert.ToBoolean(treeGridView1.Nodes[i].Nodes[j].Cells[visibleColumn.Index].Value))
                        {
                            MapsPattern.paintAgroZone(map, (fmAgroZone)treeGridView1.Nodes[i].Nodes[j].Tag);
                            if (treeGridView1.Nodes[i].Nodes[j].Tag != null)
                                vs.Add(((fmAgroZone)treeGridView1.Nodes[i].Nodes[j].Tag).Uid);
                        }
                    }
                    catch { }
                }
            }
            // Clear followed by AddRange replaces the contents in place, so anything else holding
            // the same list object sees the new set.
            _main.UserLoginInfo.agroZonesUids.Clear();
            _main.UserLoginInfo.agroZonesUids.AddRange(vs);
        }

        /// <summary>
        /// Imports zones from a KML file. Each placemark with a polygon or line outline becomes a
        /// new zone, or an update to a zone of the same name, through the zone dialog.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            if (!MainForm.CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate) { MessageBox.Show("Отсутствуют права для создания агрозон"); return; };
            Form map = null;
            for (int i = 0; i < _main.MdiChildren.Length; i++) if (_main.MdiChildren[i].GetType() == typeof(IngitForm) || _main.MdiChildren[i].GetType() == typeof(GMForm) || _main.MdiChildren[i].GetType() == typeof(GMO_Form) || _main.MdiChildren[i].GetType() == typeof(WinGISForm))
                {
                    map = _main.MdiChildren[i]; break;
                }
            if (map == null)
            {
                MessageBox.Show("Не открыто ни одной карты!");
                return;
            }
            map.Activate();
            if (openFileDialog1.ShowDialog() != DialogResult.OK) return;
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // With XmlResolver set to null, the loader does not fetch external resources such
                // as a DTD or external entities referenced by the file.
                xdoc.XmlResolver = null;
                xdoc.Load(openFileDialog1.FileName);
                // Finds Placemark elements at any depth. If there are none, the loop below runs
                // zero times.
                XmlNodeList xpm = xdoc.GetElementsByTagName("Placemark");
                if (xpm == null) return;
                // This single answer applies to every placemark in the file.
                bool conv = MessageBox.Show("Обновить существующие агрозоны?", "Импорт агрозон", MessageBoxButtons.YesNo) == DialogResult.Yes;
                for (int i = 0; i < xpm.Count; i++)
                {
                    string name = "";
                    string coord = "";
                    // Looks only at the placemark's direct children. A coordinate text is taken
                    // from a Polygon's outer ring, or, inside MultiGeometry, from a LineString or
                    // a Polygon's outer ring. When several are present, the last one found wins;
                    // inner rings are ignored.
                    for (int j = 0; j < xpm[i].ChildNodes.Count; j++)
                    {
                        if (xpm[i].ChildNodes[j].Name == "name") name = xpm[i].ChildNodes[j].InnerText;
                        if (xpm[i].ChildNodes[j].Name == "Polygon")
                        {
                            foreach (XmlNode xP0 in xpm[i].ChildNodes[j].ChildNodes)
                            {
                                if (xP0.Name == "outerBoundaryIs")
                                {
                                    foreach (XmlNode xP in xP0.ChildNodes)
                                    {
                                        if (xP.Name == "LinearRing")
                                        {
                                            foreach (XmlNode xC in xP.ChildNodes)
                                            {
                                                if (xC.Name == "coordinates")
                                                {
                                                    coord = xC.InnerText;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (xpm[i].ChildNodes[j].Name == "MultiGeometry")
                        {
                            foreach (XmlNode xG in xpm[i].ChildNodes[j].ChildNodes)
                            {
                                if (xG.Name == "LineString")
                                {
                                    foreach (XmlNode xC in xG.ChildNodes)
                                    {
                                        if (xC.Name == "coordinates")
                                        {
                                            coord = xC.InnerText;
                                        }
                                    }
                                }
                                if (xG.Name == "Polygon")
                                {
                                    foreach (XmlNode xP0 in xG.ChildNodes)
                                    {
                                        if (xP0.Name == "outerBoundaryIs")
                                        {
                                            foreach (XmlNode xP in xP0.ChildNodes)
                                            {
                                                if (xP.Name == "LinearRing")
                                                {
                                                    foreach (XmlNode xC in xP.ChildNodes)
                                                    {
                                                        if (xC.Name == "coordinates")
                                                        {
                                                            coord = xC.InnerText;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Placemarks with no geometry of these forms, such as a single point, are
                    // skipped.
                    if (string.IsNullOrEmpty(coord)) continue;
                    bool isEdit = false;
                    //по имени поиск нужной зоны если есть, то изменить ее
                    fmAgroZone zone = existsZone(name, out isEdit);
                    // An existing zone with the same name is skipped unless the user answered Yes
                    // to updating.
                    if (isEdit && !conv) continue;
                    string[] spl = new string[] { "\n", " " };
                    // Coordinate tuples are separated by newlines or spaces. Empty tokens, which
                    // StringSplitOptions.None keeps, are dropped below because they contain no
                    // comma.
                    string[] sp = coord.Split(spl, StringSplitOptions.None);
                    List<fmAgroZonePoint> points = new List<fmAgroZonePoint>();
                    for (int j = 0; j < sp.Length; j++)
                    {
                        sp[j] = sp[j].Replace("\r", "");
                        if (!sp[j].Contains(",")) continue;
                        // A KML tuple is lon,lat[,alt]: index 0 is longitude and index 1 is
                        // latitude, and any altitude is ignored.
                        string[] sp1 = sp[j].Split(',');
                        fmAgroZonePoint t = new fmAgroZonePoint();
                        // Uid is the token index, so the point uids may have gaps.
                        t.Uid = j;
                        t.Lat = Convert.ToDouble(sp1[1].Trim().Replace(".", ","));
                        t.Lon = Convert.ToDouble(sp1[0].Trim().Replace(".", ","));
                        // Any point equal to the first point is dropped. This removes a ring's
                        // closing point: A,B,C,A becomes A,B,C.
                        bool cont = true;
                        if (points.Count > 0)
                        {
                            if (points[0].Lat == t.Lat && points[0].Lon == t.Lon) cont = false;
                        }
                        if (cont)
                        {
                            points.Add(t);
                        }
                    }
                    // A new zone gets an empty culture object and the placemark's name.
                    fmAgroZone nZone = new fmAgroZone();
                    nZone.culture = new fmAgroCulture();
                    nZone.Name = name;
                    nZone.Points = points;
                    // When updating, the zone's identity, group, culture and name come from the
                    // existing zone; only the points come from the file.
                    if (isEdit)
                    {
                        nZone.culture = zone.culture;
                        nZone.Name = zone.Name;
                        nZone.Uid = zone.Uid;
                        nZone.UserGroupId = zone.UserGroupId;
                        nZone.zoneGroupUid = zone.zoneGroupUid;
                        nZone.Points = points;
                    }
                    fmCreateAgroZoneForm frm = new fmCreateAgroZoneForm(_client, map, this, _groups, _cult);
                    frm.zone = nZone;
                    frm.isImport = true;
                    frm.isEdit = isEdit;

                    // ShowDialog is modal, so the loop waits for each zone's dialog to close
                    // before it reads the next placemark.
                    frm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Thins a point list. Points are copied, with Uid renumbered from 1 in kept order. A point
        /// is dropped if it equals the last kept point, lies closer than 15 m to it, or lies within
        /// 10 m of the segment from the last kept point to the next input point. The first point is
        /// always kept, as is the last. Example: points on a straight line at 0, 8 and 40 m give 0
        /// and 40, since 8 m is under 15.
        /// </summary>
        private List<fmAgroZonePoint> minimizeZone(List<fmAgroZonePoint> points)
        {
            List<fmAgroZonePoint> points_out = new List<fmAgroZonePoint>();
            double min_dist = 15;//минимальное расстояние между точками в метрах
            double min_dist_point = 10;//минимальное расстояние от точки до линии в метрах
            try
            {
                fmAgroZonePoint last_p = null;
                CountDistanceClass cda = new CountDistanceClass();
                for (int i = 0; i < points.Count; i++)
                {
                    fmAgroZonePoint t = new fmAgroZonePoint();
                    t.Uid = points_out.Count + 1;
                    t.Lat = points[i].Lat;
                    t.Lon = points[i].Lon;
                    bool add = true;
                    if (last_p != null && last_p.Lat == t.Lat && last_p.Lon == t.Lon) add = false;
                    double d1 = 0;
                    if (add && last_p != null)
                    {
                        d1 = cda.Distance(last_p.Lat, last_p.Lon, t.Lat, t.Lon, 0, 0);
                        if (d1 < min_dist)
                        {
                            add = false;
                        }
                    }
                    // The segment test needs a next input point, so it is skipped for the last
                    // point.
                    if (add && last_p != null && i < points.Count - 1)
                    {
                        // Arguments are passed in lon, lat order.
                        double d2 = FM_Address_math.GetDistToSegment(t.Lon, t.Lat, last_p.Lon, last_p.Lat, points[i + 1].Lon, points[i + 1].Lat);
                        if (d2 < min_dist_point)
                        {
                            add = false;
                        }
                    }
                    // The last point is kept even when a test rejected it, so the outline still
                    // ends at the input's last point.
                    if (!add && i == points.Count - 1) add = true;
                    if (add)
                    {
                        last_p = t;
                        points_out.Add(t);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an error, the points kept so far are returned.
                MainForm.OnError(ex, true);
            }
            return points_out;
        }

        /// <summary>
        /// Looks up a zone by exact, case-sensitive name, and sets exists to true when one is
        /// found. The break only leaves the inner loop, so later groups are still searched and a
        /// match there replaces an earlier one. The result is the first match in the last group
        /// that holds that name.
        /// </summary>
        private fmAgroZone existsZone(string name, out bool exists)
        {
            fmAgroZone zone = null;
            exists = false;
            for (int i = 0; i < _groups.Count; i++)
            {
                for (int j = 0; j < _groups[i].Zones.Count; j++)
                    if (_groups[i].Zones[j].Name == name)
                    {
                        zone = _groups[i].Zones[j];
                        exists = true;
                        break;
                    }
            }
            return zone;
        }

        /// <summary>
        /// The grid is in EditProgrammatically mode, so a click does not change a check box by
        /// itself. Clicks in the visibility column start the 300 ms timer, whose tick flips the
        /// value; clicks in other columns are ignored.
        /// </summary>
        private void treeGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != visibleColumn.Index) return;
            timer1.Start();
        }

        private void treeGridView1_NodeExpanded(object sender, AdvancedDataGridView.ExpandedEventArgs e)
        {

        }

        /// <summary>
        /// Stops the timer first, so the toggle runs once per click. It flips the current row's
        /// check box; for a group row, every zone row under it is set to the group's new value. For
        /// example, an unchecked group with mixed children becomes checked, and so do all its
        /// children. Checking a zone does not change its group row, and the map is not changed
        /// until the form closes.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            try
            {
                string zoneName = "";
                long uId = 0;
                // Reads CurrentNode, that is, the row selected when the tick fires.
                bool visible = Convert.ToBoolean(treeGridView1.CurrentNode.Cells[visibleColumn.Index].Value);
                if (treeGridView1.CurrentNode.Tag.GetType() == typeof(fmAgroZoneGroupClass))
                {
                    uId = ((fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag).Uid;
                    zoneName = ((fmAgroZoneGroupClass)treeGridView1.CurrentNode.Tag).Name;
                    for (int i = 0; i < treeGridView1.CurrentNode.Nodes.Count; i++)
                    {
                        treeGridView1.CurrentNode.Nodes[i].Cells[visibleColumn.Index].Value = !visible;
                    }
                }
                else
                {
                    uId = ((fmAgroZone)treeGridView1.CurrentNode.Tag).Uid;
                    zoneName = ((fmAgroZone)treeGridView1.CurrentNode.Tag).Name;
                }
                treeGridView1.CurrentNode.Cells[visibleColumn.Index].Value = !visible;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Rebuilds the tree with areas computed. Since the rebuild re-reads the saved visible
        /// list, check changes made since the form opened are reset.
        /// </summary>
        private void countSquareButton_Click(object sender, EventArgs e)
        {
            fillTree(true);
        }
    }
}
