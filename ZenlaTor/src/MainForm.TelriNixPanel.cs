/*
 * Handles a toolbar panel on the main form and keeps a local SQLite cache of agro zone outlines.
 * Button handlers switch map zoom modes and open search, report and card windows. Camera and
 * event-group visibility lives in the flags of allCamsGroup and allKUSPGroups; the checked-list
 * drop-downs change those flags and then redraw the active map window. The not_need_check flag
 * stops ItemCheck handlers from acting again while they check items themselves.
 * checkAgroZonesPoints reads the cache with getZoneCache and asks the server only for zones that
 * are stale or missing. It then deletes their old rows with clearZoneCache and writes fresh rows
 * with addToZoneCache inside one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Data.SQLite;

using FM2LocalStorage;
using FM_Library;
using ZenlaTor.Properties;

namespace ZenlaTor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Server proxy used for every remote call here; each call passes the static Login as its
        /// first argument.
        /// </summary>
        public fmServer client;
        /// <summary>
        /// Model of object groups shown in ObjectsTreeView. The driver-card handler resolves a
        /// selected node's object through it by Uid.
        /// </summary>
        private fmObjectGroupsGroup AllGroups;
        public TreeView ObjectsTreeView;
        private ToolStripButton ZoomIntoolStripButton;
        private ToolStripButton ZoomOuttoolStripButton;
        private ToolStripDropDownButton telriNixMenuButton;
        private ToolStripDropDownButton telriNixSearchToolButton;
        private ToolStripButton telriNixZoomInButton;
        private ToolStripButton telriNixZoomOutButton;
        private ToolStripDropDownButton telriNixAllCamsButton;
        private ToolStripButton telriNixAllObjectsButton;
        private ToolStripButton telriNixAllPolicButton;
        private ToolStripDropDownButton telriNixAllEventsButton;
        /// <summary>
        /// Camera groups whose showOnMap flags decide which cameras MapsPattern.ShowCamsObjects
        /// draws. The camera list, the select-all toggles and the type-G toggle all write into
        /// these flags.
        /// </summary>
        public List<fmCamGroup> allCamsGroup;
        /// <summary>
        /// Event groups; the showOnMap flag of each group decides whether cards whose type is in
        /// its cardTypes table get drawn by repaintKUSPCards.
        /// </summary>
        public List<fmKUSPCardGroup> allKUSPGroups;
        public List<fmKUSPCard> allKUSPCards;
        /// <summary>
        /// Set to true only while telriNixAllObjectsButton_Click changes tree node check states
        /// itself, and reset before the object model is updated.
        /// </summary>
        bool ContinueEvent = false;
        private Random r;
        private CheckedListBox camsCheckedList;
        /// <summary>
        /// Shared by both checked-list ItemCheck handlers. While it is true, those handlers return
        /// at once, so a select-all cascade of SetItemChecked calls does not handle each item
        /// again.
        /// </summary>
        private bool not_need_check = false;
        private CheckedListBox kuspGrpsCheckedList;
        public static string Login = "";

        /// <summary>
        /// Opens the driver card of the selected object. It acts only when a level-1 node (an
        /// object under a group) is selected, the server connection check passes and the object has
        /// a positive driverCardUid. A null card from the server shows nothing.
        /// </summary>
        private void driverCardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ObjectsTreeView.SelectedNode == null) return;
            if (ObjectsTreeView.SelectedNode.Level != 1) return;
            if (!CheckServerConnection()) return;
            // The node's Tag gives only the Uid; the current object is looked up again in
            // AllGroups so its driverCardUid is the model's value.
            fmObject o = AllGroups.getObject(((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
            if (o.driverCardUid > 0)
            {
                fmDriverCard card = client.loadDriverCard(Login, o.driverCardUid);
                if (card != null)
                {
                    fmDriverCardForm dc = new fmDriverCardForm(ref client);
                    dc.card = card;
                    dc.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Loads every cached zone with its points from the SQLite file at baseName. It creates the
        /// file and schema first if the file is missing. A zone is appended only after all its
        /// points are read, so after a caught error the list holds only fully loaded zones. A new
        /// file yields an empty list.
        /// </summary>
        private List<fmAgroZonePointInfo> getZoneCache(string baseName)
        {
            List<fmAgroZonePointInfo> result = new List<fmAgroZonePointInfo>();
            try
            {
                bool CreateTable = false;
                if (!File.Exists(baseName))
                {
                    SQLiteConnection.CreateFile(baseName);
                    CreateTable = true;
                }

                SQLiteConnection conn = new SQLiteConnection();
                conn.ConnectionString = "Data Source = " + baseName;
                conn.Open();
                if (CreateTable)
                {
                    try
                    {
                        using (SQLiteCommand command_table = new SQLiteCommand(conn))
                        {
                            // Schema: one zones row per zone uid with its server update time, and
                            // one points row per vertex keyed by z_uid. Both lookup columns get an
                            // index because rows are read and deleted by uid.
                            command_table.CommandText = @"CREATE TABLE zones (uid LONG NOT NULL, last_time DATETIME NOT NULL);";
                            command_table.CommandType = CommandType.Text;
                            command_table.ExecuteNonQuery();

                            command_table.CommandText = @"CREATE INDEX uid_idx on zones(uid);";
                            command_table.CommandType = CommandType.Text;
                            command_table.ExecuteNonQuery();

                            command_table.CommandText = @"CREATE TABLE points (z_uid LONG NOT NULL, lat TEXT DEFAULT 0, lon TEXT DEFAULT 0,num TEXT DEFAULT 0);";
                            command_table.CommandType = CommandType.Text;
                            command_table.ExecuteNonQuery();

                            command_table.CommandText = @"CREATE INDEX idx_zuid on points(z_uid);";
                            command_table.CommandType = CommandType.Text;
                            command_table.ExecuteNonQuery();
                        }
                    }
                    catch (Exception exc)
                    {
                        // A schema error is reported without the flag that the other error paths
                        // pass, and the method then goes on to query the tables.
                        OnError(exc, false);
                    }
                }

                SQLiteDataAdapter adapter_zones = new SQLiteDataAdapter("select * from zones", conn);
                DataTable sqlitedt_zones = new DataTable();
                adapter_zones.Fill(sqlitedt_zones);
                for (int j = 0; j < sqlitedt_zones.Rows.Count; j++)
                {
                    fmAgroZonePointInfo zone = new fmAgroZonePointInfo();
                    zone.lastZoneUpdateTime = Convert.ToDateTime(sqlitedt_zones.Rows[j]["last_time"]);
                    zone.zoneUid = Convert.ToInt64(sqlitedt_zones.Rows[j]["uid"]);
                    zone.zonePoints = new List<fmAgroZonePoint>();
                    // Points are read with one query per zone, so a cache of N zones costs N+1
                    // queries.
                    SQLiteDataAdapter adapter_points = new SQLiteDataAdapter("select * from points where z_uid=" + zone.zoneUid.ToString(), conn);
                    DataTable sqlitedt_points = new DataTable();
                    adapter_points.Fill(sqlitedt_points);
                    for (int k = 0; k < sqlitedt_points.Rows.Count; k++)
                    {
                        fmAgroZonePoint p = new fmAgroZonePoint();
                        // lat and lon are stored as text and parsed with the current culture. This
                        // pairs with addToZoneCache, which writes them with the same culture's
                        // ToString.
                        p.Lat = Convert.ToDouble(sqlitedt_points.Rows[k]["lat"].ToString());
                        p.Lon = Convert.ToDouble(sqlitedt_points.Rows[k]["lon"].ToString());
                        // The num column holds the point's Uid, giving the vertex's identifier.
                        p.Uid = Convert.ToInt32(sqlitedt_points.Rows[k]["num"].ToString());
                        zone.zonePoints.Add(p);
                    }
                    result.Add(zone);
                }
                conn.Close();
            }
            catch (Exception e)
            {
                OnError(e, true);
            }
            return result;
        }
        /// <summary>
        /// Writes one zone row and then one points row per vertex, all on the caller's transaction.
        /// The caller commits. A failing insert is reported and swallowed, so the caller's commit
        /// still keeps any rows written before it.
        /// </summary>
        private void addToZoneCache(ref SQLiteConnection conn, fmAgroZonePointInfo zone, ref SQLiteTransaction trans)
        {
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // last_time is written to whole seconds; getZoneCache reads this text back
                    // through Convert.ToDateTime.
                    command.CommandText = string.Format(@"insert into zones(uid,last_time) values({0},'{1}');",
                                                                            zone.zoneUid, zone.lastZoneUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    command.CommandType = CommandType.Text;
                    command.Transaction = trans;
                    command.ExecuteNonQuery();
                    
                    for (int k = 0; k < zone.zonePoints.Count; k++)
                    {
                        command.CommandText = string.Format(@"insert into points(z_uid,lat,lon,num) values({0},'{1}','{2}',{3});",
                                                                                    zone.zoneUid, zone.zonePoints[k].Lat.ToString(),zone.zonePoints[k].Lon.ToString(),zone.zonePoints[k].Uid.ToString());
                        command.CommandType = CommandType.Text;
                        command.Transaction = trans;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                OnError(e, false);
            }
        }
        /// <summary>
        /// Deletes the zones and points rows of every uid in uidsZones in a single committed
        /// transaction, then runs VACUUM to shrink the file. VACUUM has to run after Commit because
        /// SQLite refuses it inside an open transaction.
        /// </summary>
        private void clearZoneCache(ref SQLiteConnection conn, List<long> uidsZones)
        {
            DateTime time = DateTime.Now;
            
            try
            {
                SQLiteTransaction trans = conn.BeginTransaction();
                for (int i = 0; i < uidsZones.Count; i++)
                {
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        command.CommandText = string.Format(@"delete from zones where uid={0};", uidsZones[i]);
                        command.CommandType = CommandType.Text;
                        command.Transaction = trans;
                        command.ExecuteNonQuery();

                        command.CommandText = string.Format(@"delete from points where z_uid={0};", uidsZones[i]);
                        command.CommandType = CommandType.Text;
                        command.Transaction = trans;
                        command.ExecuteNonQuery();
                    }
                }
                trans.Commit();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = @"VACUUM;";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                OnError(exp, false);
            }
            // The log line is appended even when the delete failed and was reported, so the count
            // shown is the number requested, not the number removed.
            File.AppendAllText(Application.StartupPath + "\\agro.log",string.Format("clear cache. count:{0}, time {1}\r\n",uidsZones.Count,DateTime.Now-time));
        }

        /// <summary>
        /// Fills the Points of each zone in zones, using the cache when it can. A zone whose uid is
        /// cached with an equal lastUpdateTime takes the cached points. A zone whose time differs,
        /// or that is not cached, goes into uidsToUpdate and is fetched from the server in one
        /// call. The fetched zones then replace their old cache rows. Each phase's elapsed time is
        /// appended to agro.log.
        /// </summary>
        private void checkAgroZonesPoints(ref List<fmAgroZoneGroupClass> zones)
        {
            DateTime time = DateTime.Now;
            try
            {
                // The cache file sits beside the executing assembly, while the log goes to
                // Application.StartupPath.
                string baseName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\fm2agro.db3";
                List<fmAgroZonePointInfo> localstorages = getZoneCache(baseName);
                File.AppendAllText(Application.StartupPath + "\\agro.log", string.Format("Deserialize: {0}\r\n", DateTime.Now - time));
                
                time = DateTime.Now;
                List<long> uidsToUpdate = new List<long>();
                // Example: cache holds uid 7 with time T and uid 8 with time T. A server zone 7
                // with time T reuses the cached points. Zone 8 with time T2 and an uncached zone 9
                // both land in uidsToUpdate, giving [8, 9].
                for (int i = 0; i < zones.Count; i++)
                {
                    for (int j = 0; j < zones[i].Zones.Count; j++)
                    {
                        bool zoneFinded = false;
                        for (int k = 0; k < localstorages.Count; k++)
                        {
                            if (zones[i].Zones[j].Uid == localstorages[k].zoneUid)
                            {
                                if(zones[i].Zones[j].lastUpdateTime != localstorages[k].lastZoneUpdateTime)
                                {
                                    uidsToUpdate.Add(zones[i].Zones[j].Uid);
                                }
                                else
                                {
                                    zones[i].Zones[j].Points = localstorages[k].zonePoints;
                                }
                                zoneFinded = true;
                                break;
                            }
                        }
                        if(!zoneFinded)
                            uidsToUpdate.Add(zones[i].Zones[j].Uid);
                    }
                }
                File.AppendAllText(Application.StartupPath + "\\agro.log", string.Format("fill uidsToUpdate: {0}\r\n", DateTime.Now - time));
                time = DateTime.Now;

                // With nothing stale, neither the server nor the cache file is touched in this
                // phase.
                if (uidsToUpdate.Count > 0)
                {
                    List<fmAgroZonePointInfo> updateStorage = client.getZonesPoints(Login,uidsToUpdate);
                    // Each zone takes the points of the first server entry with its uid; a zone
                    // the server did not return keeps whatever Points it already had.
                    for (int i = 0; i < zones.Count; i++)
                    {
                        for (int j = 0; j < zones[i].Zones.Count; j++)
                        {
                            for (int k = 0; k < updateStorage.Count; k++)
                            {
                                if (zones[i].Zones[j].Uid == updateStorage[k].zoneUid)
                                {
                                    zones[i].Zones[j].Points = updateStorage[k].zonePoints;
                                    break;
                                }
                            }
                        }
                    }

                    SQLiteConnection conn = new SQLiteConnection();
                    conn.ConnectionString = "Data Source = " + baseName;
                    conn.Open();
                    // Old rows must be deleted before the inserts below, because the zones table
                    // has no unique constraint and a second insert for the same uid would leave
                    // two rows.
                    clearZoneCache(ref conn, uidsToUpdate);

                    // Inserts for all updated zones share one transaction, so they are committed
                    // together by the single Commit below.
                    SQLiteTransaction trans = conn.BeginTransaction();
                    for (int i = 0; i < uidsToUpdate.Count; i++)
                    {
                        for (int j = 0; j < zones.Count; j++)
                        {
                            for (int k = 0; k < zones[j].Zones.Count; k++)
                            {
                                // For each uid the search stops at its first match inside one
                                // group, but the outer loop still visits the remaining groups.
                                if (zones[j].Zones[k].Uid == uidsToUpdate[i])
                                {
                                    fmAgroZonePointInfo p = new fmAgroZonePointInfo();
                                    p.lastZoneUpdateTime = zones[j].Zones[k].lastUpdateTime;
                                    p.zonePoints = zones[j].Zones[k].Points;
                                    p.zoneUid = zones[j].Zones[k].Uid;
                                    addToZoneCache(ref conn, p, ref trans);
                                    break;
                                }
                            }
                        }
                    }
                    trans.Commit();

                    conn.Close();
                }
                File.AppendAllText(Application.StartupPath + "\\agro.log", string.Format("upddate + Serialize: {0}\r\n", DateTime.Now - time));
            }
            catch (Exception e)
            {
                OnError(e, true);
            }
        }

        /// <summary>
        /// Fetches all drivers (second argument true) before opening the electronic-ident report as
        /// an MDI child of this form. A server failure is reported and no window opens.
        /// </summary>
        private void electroIdentRepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                List<fmDriver> allDrivers = client.getAllDrivers(Login, true);
                fmElectroIdentsReportForm elr = new fmElectroIdentsReportForm(AllGroups, ref client, this, allDrivers);
                elr.MdiParent = this;
                elr.Show();
            }
            catch (Exception exc)
            {
                OnError(exc, true);
            }
        }

        /// <summary>
        /// Same flow as the detailed report, but opens the summary report form with the fetched
        /// driver list.
        /// </summary>
        private void svoElecIdentReporttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                List<fmDriver> allDrivers = client.getAllDrivers(Login, true);
                fmElectroIdentsSvodReportForm elr = new fmElectroIdentsSvodReportForm(AllGroups, ref client, this, allDrivers);
                elr.MdiParent = this;
                elr.Show();
            }
            catch (Exception exc)
            {
                OnError(exc, true);
            }
        }

        /// <summary>
        /// Opens the late-arrival report as an MDI child; unlike the two reports above it loads no
        /// driver list first.
        /// </summary>
        private void electroLateRepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                fmElectroLateReportForm elr = new fmElectroLateReportForm(AllGroups, ref client, this);
                elr.MdiParent = this;
                elr.Show();
            }
            catch (Exception exc)
            {
                OnError(exc, true);
            }
        }

        /// <summary>
        /// Panel menu entries reuse the existing toolbar handlers so both paths behave the same.
        /// </summary>
        private void telriNixOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripButton7_Click(sender, e);
        }

        private void telriNixAddCamera_Click(object sender, EventArgs e)
        {
            allcamsToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Only the address search needs the server, so only it checks the connection. Each search
        /// window is placed near the cursor, shifted up by a fixed number of pixels (200 here, 70
        /// and 120 below).
        /// </summary>
        private void telriNixSearchAddressButton_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmAddrByCoordForm af = new fmAddrByCoordForm(ref client, this);
            af.SetDesktopLocation(Cursor.Position.X, Cursor.Position.Y - 200);
            af.Show(this);
        }

        private void telriNixSearchCamButton_Click(object sender, EventArgs e)
        {
            fmSearchCamForm fscf = new fmSearchCamForm(allCamsGroup, this);
            fscf.SetDesktopLocation(Cursor.Position.X, Cursor.Position.Y - 70);
            fscf.Show();
        }

        private void telriNixSearchObjectButton_Click(object sender, EventArgs e)
        {
            fmSearchObjectForm fso = new fmSearchObjectForm(AllGroups, this);
            fso.SetDesktopLocation(Cursor.Position.X, Cursor.Position.Y - 120);
            fso.Show();
        }

        /// <summary>
        /// The panel button and ZoomIntoolStripButton are kept checked together. Clicking an
        /// already checked zoom button falls back to pan mode through the pan handler instead of
        /// unchecking it.
        /// </summary>
        private void telriNixZoomInButton_Click(object sender, EventArgs e)
        {
            if (!telriNixZoomInButton.Checked)
            {
                UnCheckAllButton();
                ZoomIntoolStripButton.Checked = true;
                telriNixZoomInButton.Checked = true;
                MapsPattern.ZoomIn(this.ActiveMdiChild);
            }
            else
            {
                this.PantoolStripButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Mirror of the zoom-in handler for zoom-out mode.
        /// </summary>
        private void telriNixZoomOutButton_Click(object sender, EventArgs e)
        {
            if (!telriNixZoomOutButton.Checked)
            {
                UnCheckAllButton();
                ZoomOuttoolStripButton.Checked = true;
                telriNixZoomOutButton.Checked = true;
                MapsPattern.ZoomOut(this.ActiveMdiChild);
            }
            else
            {
                this.PantoolStripButton_Click(sender, e);
            }

        }

        /// <summary>
        /// Rebuilds the camera drop-down as one hosted CheckedListBox. The first entry is the
        /// select-all item, checked at start; every non-type-G camera follows, checked by its
        /// showOnMap flag. Host size grows with item count: 20 items give 505x455, 40 items pass
        /// both tests so the second sets 705x455. At 15 or fewer the host sizes itself.
        /// </summary>
        public void fillCamsButton()
        {
            telriNixAllCamsButton.DropDownItems.Clear();
            camsCheckedList = new CheckedListBox();
            camsCheckedList.Font = telriNixAllCamsButton.Font;
            camsCheckedList.Width = 700;
            camsCheckedList.Height = 400;
            camsCheckedList.Items.Add("Все камеры", true);
            for (int j = 0; j < allCamsGroup.Count; j++)
            {
                for (int k = 0; k < allCamsGroup[j].cams.Count; k++)
                    if (allCamsGroup[j].cams[k].camTp != fmCamType.G)
                        camsCheckedList.Items.Add(allCamsGroup[j].cams[k], allCamsGroup[j].cams[k].showOnMap);
            }

            camsCheckedList.CheckOnClick = true;
            camsCheckedList.MultiColumn = true;
            camsCheckedList.ColumnWidth = 230;
            camsCheckedList.MaximumSize = new Size(700, 450);
            // A new list and handler are created on each call; the old list leaves with the
            // cleared drop-down items.
            camsCheckedList.ItemCheck += new ItemCheckEventHandler(lb_ItemCheck);
            ToolStripControlHost host = new ToolStripControlHost(camsCheckedList);
            if (camsCheckedList.Items.Count > 15)
            {
                host.AutoSize = false;
                host.Size = new Size(505, 455);
            }
            if (camsCheckedList.Items.Count > 30)
                host.Size = new Size(705, 455);
            telriNixAllCamsButton.DropDownItems.Add(host);
        }

        /// <summary>
        /// ItemCheck fires before the box changes, so the new state comes from e.NewValue. A single
        /// camera's flag is copied to every group entry with the same uid. The select-all item sets
        /// all non-type-G cameras and every list item, under not_need_check, and swaps the button
        /// icon. Both paths end by clearing and redrawing cameras on the active map.
        /// </summary>
        private void lb_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (not_need_check) return;
            // The select-all entry is recognised by its text, so a camera whose ToString equals
            // that text would be handled as select-all.
            if (camsCheckedList.Items[e.Index].ToString() != "Все камеры")
            {
                //indiv item check
                fmCam cam = (fmCam)camsCheckedList.Items[e.Index];
                cam.showOnMap = e.NewValue == CheckState.Checked ? true : false;
                for (int j = 0; j < allCamsGroup.Count; j++)
                {
                    for (int k = 0; k < allCamsGroup[j].cams.Count; k++)
                    {
                        if (cam.uid == allCamsGroup[j].cams[k].uid)
                            allCamsGroup[j].cams[k].showOnMap = cam.showOnMap;
                    }
                }
            }
            else//all items check
            {//check all unit cams
                not_need_check = true;
                for (int j = 0; j < allCamsGroup.Count; j++)
                {
                    // Policeman cams are left out of the camera list and of this toggle;
                    // telriNixAllPolicButton controls them.
                    for (int k = 0; k < allCamsGroup[j].cams.Count; k++)
                        if (allCamsGroup[j].cams[k].camTp != fmCamType.G)
                            allCamsGroup[j].cams[k].showOnMap = e.NewValue == CheckState.Checked ? true : false;
                }
                for (int j = 0; j < camsCheckedList.Items.Count; j++)
                    camsCheckedList.SetItemChecked(j, e.NewValue == CheckState.Checked ? true : false);
                not_need_check = false;
                if (e.NewValue == CheckState.Checked)
                    telriNixAllCamsButton.Image = Properties.Resources.cam_press;
                else
                    telriNixAllCamsButton.Image = Properties.Resources.cam_normal1;
            }
            MapsPattern.RemoveAllCamsObjects(this.ActiveMdiChild);
            MapsPattern.ShowCamsObjects(this.ActiveMdiChild, allCamsGroup);
        }

        /// <summary>
        /// Menu-item variant of lb_ItemCheck: the camera comes from the item's Tag and the new
        /// state from its Checked property. The select-all text triggers the same bulk update of
        /// non-type-G cameras, followed by checkAllCams.
        /// </summary>
        private void camToolStripItem_Click(object sender, EventArgs e)
        {
            if (allCamsGroup == null) return;
            try
            {
                ToolStripMenuItem button = (ToolStripMenuItem)sender;
                if (button.Text != "Все камеры")
                {
                    //indiv item check
                    fmCam cam = (fmCam)button.Tag;
                    cam.showOnMap = button.Checked;
                    for (int j = 0; j < allCamsGroup.Count; j++)
                    {
                        for (int k = 0; k < allCamsGroup[j].cams.Count; k++)
                        {
                            if (cam.uid == allCamsGroup[j].cams[k].uid)
                                allCamsGroup[j].cams[k].showOnMap = cam.showOnMap;
                        }
                    }
                }
                else//all items check
                {//check all unit cams
                    for (int j = 0; j < allCamsGroup.Count; j++)
                    {
                        for (int k = 0; k < allCamsGroup[j].cams.Count; k++)
                            if (allCamsGroup[j].cams[k].camTp != fmCamType.G)
                                allCamsGroup[j].cams[k].showOnMap = button.Checked;
                    }
                    checkAllCams(button.Checked);
                }
                MapsPattern.RemoveAllCamsObjects(this.ActiveMdiChild);
                MapsPattern.ShowCamsObjects(this.ActiveMdiChild, allCamsGroup);
            }
            catch (Exception exc)
            {
                OnError(exc, true);
            }
        }

        /// <summary>
        /// Sets Checked on every entry of the camera drop-down and shows the pressed or normal
        /// camera icon to match.
        /// </summary>
        private void checkAllCams(bool checkedAll)
        {
            for (int i = 0; i < telriNixAllCamsButton.DropDownItems.Count; i++)
            {
                ((ToolStripMenuItem)telriNixAllCamsButton.DropDownItems[i]).Checked = checkedAll;
                ((ToolStripMenuItem)telriNixAllCamsButton.DropDown.Items[i]).Checked = checkedAll;
            }
            if (checkedAll)
                telriNixAllCamsButton.Image = Properties.Resources.cam_press;
            else
                telriNixAllCamsButton.Image = Properties.Resources.cam_normal1;
        }

        /// <summary>
        /// Applies the button's checked state to root nodes and their direct children only, then to
        /// every object's ShowOnMap, and redraws objects. Deeper tree levels are not touched.
        /// </summary>
        private void telriNixAllObjectsButton_Click(object sender, EventArgs e)
        {
            if (AllGroups == null) return;
            ContinueEvent = true;
            foreach (TreeNode tn in ObjectsTreeView.Nodes)
            {
                tn.Checked = telriNixAllObjectsButton.Checked;
                foreach (TreeNode tn1 in tn.Nodes)
                {
                    tn1.Checked = telriNixAllObjectsButton.Checked;
                }
            }
            ContinueEvent = false;
            for (int i = 0; i < AllGroups.Groups.Count; i++)
            {
                for (int k = 0; k < AllGroups.Groups[i].fmObjects.Count; k++)
                {
                    AllGroups.Groups[i].fmObjects[k].ShowOnMap = telriNixAllObjectsButton.Checked;
                }
            }
            this.PaintObjectsOnMap();
        }

        /// <summary>
        /// Starts exec.bat from the startup folder through the shell, with that folder as working
        /// directory. Any exception from Process.Start is swallowed with no message.
        /// </summary>
        private void telriNixExceBatButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (File.Exists(Application.StartupPath + "\\exec.bat"))
                {
                    ProcessStartInfo psi = new ProcessStartInfo(Application.StartupPath + "\\exec.bat");
                    psi.WorkingDirectory = Application.StartupPath;
                    psi.UseShellExecute = true;
                    psi.WindowStyle = ProcessWindowStyle.Normal;
                    Process.Start(psi);
                }
                else
                    MessageBox.Show("Файл exec.bat не найден.");
            }
            catch { }
        }

        /// <summary>
        /// Centres the map on the card with the largest uid and opens it. Because max starts at 0,
        /// cards with uid 0 or below are never chosen, and an empty list opens nothing.
        /// </summary>
        private void telriNixLastEventButton_Click(object sender, EventArgs e)
        {
            if (allKUSPCards == null) return;
            long max = 0;
            fmKUSPCard fresh_card = null;
            foreach (fmKUSPCard c in allKUSPCards)
            {
                if (c.uid > max)
                {
                    max = c.uid;
                    fresh_card = c;
                }
            }
            if (fresh_card != null)
            {
                MapsPattern.SetMapCenter(this.ActiveMdiChild, fresh_card.lat, fresh_card.lon);
                fmKUSPCardForm fkc = new fmKUSPCardForm(fresh_card, this);
                fkc.Show(this);
            }
        }

        /// <summary>
        /// Icon swaps follow the Checked state so they also track changes made from code, such as
        /// UnCheckAllButton.
        /// </summary>
        private void telriNixZoomInButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!telriNixZoomInButton.Checked)
                telriNixZoomInButton.Image = Properties.Resources.zoom_in_normal;
            else
                telriNixZoomInButton.Image = Properties.Resources.zoom_in_press;
        }

        private void telriNixZoomOutButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!telriNixZoomOutButton.Checked)
                telriNixZoomOutButton.Image = Properties.Resources.zoom_out_normal;
            else
                telriNixZoomOutButton.Image = Properties.Resources.zoom_out_press;
        }

        private void telriNixAllObjectsButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!telriNixAllObjectsButton.Checked)
                telriNixAllObjectsButton.Image = Properties.Resources.auto_normal;
            else
                telriNixAllObjectsButton.Image = Properties.Resources.auto_press;
        }

        /// <summary>
        /// Besides the icon, sets showOnMap for every type-G camera to the button's state and
        /// redraws all cameras, leaving other cameras' flags unchanged.
        /// </summary>
        private void telriNixAllPolicButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!telriNixAllPolicButton.Checked)
                telriNixAllPolicButton.Image = Properties.Resources.gp_normal;
            else
                telriNixAllPolicButton.Image = Properties.Resources.gp_press;

            for (int j = 0; j < allCamsGroup.Count; j++)
            {
                for (int k = 0; k < allCamsGroup[j].cams.Count; k++)
                    if (allCamsGroup[j].cams[k].camTp == fmCamType.G)
                        allCamsGroup[j].cams[k].showOnMap = telriNixAllPolicButton.Checked;
            }
            MapsPattern.RemoveAllCamsObjects(this.ActiveMdiChild);
            MapsPattern.ShowCamsObjects(this.ActiveMdiChild, allCamsGroup);
        }

        private void telriNixMenuButton_DropDownOpened(object sender, EventArgs e)
        {
            telriNixMenuButton.Image = Properties.Resources.menu_press1_old;
        }

        private void telriNixMenuButton_DropDownClosed(object sender, EventArgs e)
        {
            telriNixMenuButton.Image = Properties.Resources.menu_normal1;
        }

        private void telriNixSearchToolButton_DropDownOpened(object sender, EventArgs e)
        {
            telriNixSearchToolButton.Image = Properties.Resources.search_press;
        }

        private void telriNixSearchToolButton_DropDownClosed(object sender, EventArgs e)
        {
            telriNixSearchToolButton.Image = Properties.Resources.search_normal;
        }

        private void telriNixAllCamsButton_DropDownOpened(object sender, EventArgs e)
        {
        }

        private void telriNixAllCamsButton_DropDownClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads all card types, free card types and card groups from the server before opening the
        /// groups form; a failure in any call is reported and opens nothing.
        /// </summary>
        private void cardTypesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Hashtable kuspTypes = client.getAllKUSPCardTypes(Login);
                Hashtable freeTypes = client.getFreeKUSPCardTypes(Login);
                List<fmKUSPCardGroup> KUSPCardGroups = client.getAllKUSPCardGroups(Login);

                fmKUSPGroupsForm cf = new fmKUSPGroupsForm(this, kuspTypes, freeTypes, KUSPCardGroups);
                cf.Show(this);
            }
            catch (Exception exc)
            {
                OnError(exc, true);
            }
        }

        /// <summary>
        /// Builds the event-group drop-down the same way as fillCamsButton: select-all first, then
        /// each group checked by showOnMap, with the same size steps at more than 15 and more than
        /// 30 items.
        /// </summary>
        public void fillKUSPGroupsMenu()
        {
            telriNixAllEventsButton.DropDownItems.Clear();
            kuspGrpsCheckedList = new CheckedListBox();
            kuspGrpsCheckedList.Font = telriNixAllEventsButton.Font;
            kuspGrpsCheckedList.Width = 500;
            kuspGrpsCheckedList.Height = 400;
            kuspGrpsCheckedList.Items.Add("Все группы", true);

            for (int j = 0; j < allKUSPGroups.Count; j++)
            {
                kuspGrpsCheckedList.Items.Add(allKUSPGroups[j], allKUSPGroups[j].showOnMap);
            }

            kuspGrpsCheckedList.CheckOnClick = true;
            kuspGrpsCheckedList.MultiColumn = true;
            kuspGrpsCheckedList.ColumnWidth = 400;
            kuspGrpsCheckedList.MaximumSize = new Size(700, 450);
            kuspGrpsCheckedList.ItemCheck += new ItemCheckEventHandler(KUSPGroupsList_ItemCheck);
            ToolStripControlHost host = new ToolStripControlHost(kuspGrpsCheckedList);
            if (kuspGrpsCheckedList.Items.Count > 15)
            {
                host.AutoSize = false;
                host.Size = new Size(505, 455);
            }
            if (kuspGrpsCheckedList.Items.Count > 30)
                host.Size = new Size(705, 455);
            telriNixAllEventsButton.DropDownItems.Add(host);

        }
        /// <summary>
        /// Same pattern as lb_ItemCheck for event groups: one group's flag is copied to entries
        /// with the same uid, or select-all sets every group and list item under not_need_check.
        /// Either path ends in repaintKUSPCards. It returns early while allKUSPGroups is null.
        /// </summary>
        private void KUSPGroupsList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (allKUSPGroups == null) return;
            if (not_need_check) return;
            try
            {
                if (kuspGrpsCheckedList.Items[e.Index].ToString() != "Все группы")
                {
                    //indiv item check
                    fmKUSPCardGroup group = (fmKUSPCardGroup)kuspGrpsCheckedList.Items[e.Index];
                    group.showOnMap = e.NewValue == CheckState.Checked ? true : false;
                    for (int j = 0; j < allKUSPGroups.Count; j++)
                    {
                        if (group.uid == allKUSPGroups[j].uid)
                            allKUSPGroups[j].showOnMap = group.showOnMap;
                    }
                }
                else//all items check
                {
                    not_need_check = true;
                    for (int j = 0; j < allKUSPGroups.Count; j++)
                    {
                        allKUSPGroups[j].showOnMap = e.NewValue == CheckState.Checked ? true : false;
                    }
                    for (int j = 0; j < kuspGrpsCheckedList.Items.Count; j++)
                        kuspGrpsCheckedList.SetItemChecked(j, e.NewValue == CheckState.Checked ? true : false);
                    not_need_check = false;
                    if (e.NewValue == CheckState.Checked)
                        telriNixAllEventsButton.Image = Properties.Resources.event_press;
                    else
                        telriNixAllEventsButton.Image = Properties.Resources.event_normal;
                }
                repaintKUSPCards();
            }
            catch (Exception exc)
            {
                OnError(exc, true);
            }
        }
        /// <summary>
        /// Clears event markers and redraws the cards of each shown group. A card is included once
        /// for every shown group whose cardTypes contains its type, and its icon_num ends as the
        /// last such group's icon. Example: card type 3 in shown groups A (icon 1) and B (icon 2)
        /// is added twice with icon_num 2.
        /// </summary>
        private void repaintKUSPCards()
        {
            MapsPattern.RemoveAllTelriNixEvents(this.ActiveMdiChild);
            List<fmKUSPCard> cards = new List<fmKUSPCard>();
            for (int i = 0; i < allKUSPGroups.Count; i++)
            {
                if (!allKUSPGroups[i].showOnMap) continue;
                foreach (fmKUSPCard c in allKUSPCards)
                {
                    if (allKUSPGroups[i].cardTypes.ContainsKey(c.cardType))
                    {
                        c.icon_num = allKUSPGroups[i].icon_num;
                        cards.Add(c);
                    }
                }

            }
            MapsPattern.ShowTelriNixEvents(this.ActiveMdiChild, cards);
        }
        /// <summary>
        /// Event-group counterpart of checkAllCams: sets Checked on every drop-down entry and picks
        /// the pressed or normal event icon.
        /// </summary>
        private void checkAllGroups(bool checkedAll)
        {
            for (int i = 0; i < telriNixAllEventsButton.DropDownItems.Count; i++)
            {
                ((ToolStripMenuItem)telriNixAllEventsButton.DropDownItems[i]).Checked = checkedAll;
                ((ToolStripMenuItem)telriNixAllEventsButton.DropDown.Items[i]).Checked = checkedAll;
            }
            if (checkedAll)
                telriNixAllEventsButton.Image = Properties.Resources.event_press;
            else
                telriNixAllEventsButton.Image = Properties.Resources.event_normal;
        }
    }
}
