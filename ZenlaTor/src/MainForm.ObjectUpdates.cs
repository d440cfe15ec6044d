/*
 * Handles object and object-group create, edit and delete from the tree view menus, and keeps the
 * client's cache current from the server. Each user change is sent through client; a null error
 * string means success, and the change is then mirrored in AllGroups and the tree is rebuilt with
 * FillObjectsTree. Web terminals are first handed to PlaceObjOnMapForm on an open map window
 * instead of being saved directly. Two System.Timers timers run in the background: a 30-second
 * ping that reconnects after three failures in a row, and a refresh timer whose tick reads open
 * event uids on the UI thread, fetches fresh info on a worker thread, and applies it on the UI
 * thread through CallbackMethod and RefreshObjectsInfo2. UpdateInfoFinished and
 * UpdateAlarmFinished are cleared when a refresh starts and set again when its callback ends.
 */
using System;
using System.Data.SQLite;
using System.Threading;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Timers;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

using FM_Library;

namespace ZenlaTor
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        private void PingTimer_Tick(object sender, System.EventArgs e)
        {
        }


        private void newObjectToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            AddNewObject();
        }

        /// <summary>
        /// Returns true when the caller should save the object at once, and false when a
        /// PlaceObjOnMapForm has been opened for it over a map window, in which case the caller
        /// does not save it. A map window is the active MDI child if it is a GMForm, WinGISForm,
        /// IngitForm or GMO_Form; otherwise it is the first MDI child of those types. If no map
        /// window is open, a web terminal is also saved directly, with no position.
        /// </summary>
        bool setMapPosition(fmObject obj)
        {
            // Objects that are not terminals have no map position, so they are saved directly.
            // The web terminal is the only terminal class fmObjectClassEnum defines.
            if (obj.ClassType != fmObjectClassEnum.OC_WebTerminal) return true;
            bool isMdiParent = false;
            Form mapForm = new Form();
            if (ActiveMdiChild != null)
            {
                // isMdiParent stays true while no map window has been found; the loop below clears
                // it when one is found.
                if (ActiveMdiChild.GetType() == typeof(GMForm) || ActiveMdiChild.GetType() == typeof(WinGISForm) || ActiveMdiChild.GetType() == typeof(IngitForm) || ActiveMdiChild.GetType() == typeof(GMO_Form))
                {
                    mapForm = ActiveMdiChild;
                }
                else isMdiParent = true;
            }
            else isMdiParent = true;

            if (isMdiParent)
            {
                foreach (Form f in MdiChildren)
                {
                    if (f.GetType() == typeof(GMForm) || f.GetType() == typeof(WinGISForm) || f.GetType() == typeof(IngitForm) || f.GetType() == typeof(GMO_Form))
                    {
                        mapForm = f;
                        isMdiParent = false;
                        break;
                    }
                }
            }
            // Still true here means neither the active child nor any other MDI child is a map
            // window.
            if (isMdiParent) return true;
            else
            {
                // The map window is brought forward so the object can be placed on it; the
                // placement form is modeless, so this method returns before placement ends.
                mapForm.Activate();
                PlaceObjOnMapForm p = new PlaceObjOnMapForm(this, mapForm, obj);
                p.Show(this);
                return false;
            }
        }

        /// <summary>
        /// Creates the object on the server without the map-placement step. The object goes by ref
        /// as an object, and on success the server's returned copy replaces the local one before it
        /// is cached under its GroupId.
        /// </summary>
        public void saveObjectWithoutGPS(fmObject obj)
        {
            object xmlobj = obj;
            string err = client.createObject(Login, ref xmlobj, obj.ClassType);
            if (err != null)
            {
                // The raw server text is kept as the inner exception, and the outer message puts a
                // localized prefix before the same text.
                Exception innerException = new Exception(err);
                Exception e = new Exception("Ошибка создания объекта:\n" + err, innerException);
                OnError(e,true);
            }
            else
            {
                obj = (fmObject)xmlobj;
                AllGroups.getGroup(obj.GroupId).fmObjects.Add(obj);
                FillObjectsTree(false);
            }
        }

        /// <summary>
        /// Sends an edit to the server without the map-placement step. On success the old cached
        /// entry is removed by Uid and the returned copy is added to the group named by its
        /// GroupId, so an object whose group changed moves to the new group; for example, an object
        /// edited from group 3 to group 5 leaves group 3's list and is appended to group 5's.
        /// </summary>
        public void updateObjectWithoutGPS(fmObject obj)
        {
            object xmlobj = obj;
            string err = client.updateObject(Login, ref xmlobj);
            if (err != null)
            {
                Exception innerException = new Exception(err);
                Exception e = new Exception("Ошибка редактирования объекта:\n" + err, innerException);
                OnError(e, true);
            }
            else
            {
                obj = (fmObject)xmlobj;
                AllGroups.deleteObject(obj.Uid);
                AllGroups.getGroup(obj.GroupId).fmObjects.Add(obj);
                FillObjectsTree(false);
            }
        }

        /// <summary>
        /// Create flow: connection and permission checks, lazy loading of zone features, the
        /// NewObjectForm dialog, optional map placement, and then the server create and cache
        /// update.
        /// </summary>
        void AddNewObject()
        {
            try
            {
                if (!CheckServerConnection()) return;
                if (!CurrentUser.ParentGroup.Permissions.Object.CanCreate)
                {
                    MessageBox.Show("Недостаточно прав для создания объекта", "Создание объекта", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Features are fetched only while the cached list is null or empty: allowed zones
                // first, then forbidden zones appended to the same list, which editObject reuses.
                if (AllFeatures == null || AllFeatures.Count == 0)
                {
                    AllFeatures = client.getAllAlarmFeatures(Login, fmAlarmFeatureEnum.AF_AllowZone);
                    AllFeatures.AddRange(client.getAllAlarmFeatures(Login, fmAlarmFeatureEnum.AF_ForbiddenZone));
                }
                
                List<fmDriverCardShort> driverCards = new List<fmDriverCardShort>();
                // A failure to load driver cards is swallowed, so the dialog still opens with an
                // empty card list.
                try
                {
                    driverCards = client.loadAllDriverCardsShort(Login);
                }
                catch { }
                NewObjectForm screen = new NewObjectForm(AllGroups, AlarmPath, AllFeatures, allDivisions, driverCards);
                screen.ShowDialog(this);
                if (screen.DialogResult == DialogResult.OK)
                {
                    fmObject obj = screen.EditedObject;
                    // When setMapPosition returns false the placement form has taken the object
                    // and nothing is created here.
                    if (setMapPosition(obj))
                    {
                        object xmlobj = obj;
                        string err = client.createObject(Login, ref xmlobj, obj.ClassType);
                        if (err != null)
                        {
                            Exception innerException = new Exception(err);
                            Exception e = new Exception("Ошибка создания объекта:\n" + err, innerException);
                            OnError(e,true);
                            return;
                        }
                        // The server's copy, returned through the ref argument, is the one cached.
                        obj = (fmObject)xmlobj;

                        AllGroups.getGroup(obj.GroupId).fmObjects.Add(obj);
                        
                        FillObjectsTree(false);

                    }
                }
            }
            catch (Exception ex) { OnError(ex,true); }
        }
        private void EditObjectToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            editObject();
           
        }

        /// <summary>
        /// Edits the object whose node is selected. Level 1 nodes are objects under level 0 group
        /// nodes; any other selection does nothing. The dialog gets the cached instance looked up
        /// by the node Tag's Uid, not the Tag itself.
        /// </summary>
        void editObject()
        {
            try
            {
                if (!CurrentUser.ParentGroup.Permissions.Object.CanEdit)
                {
                    MessageBox.Show("Недостаточно прав для редактирования объекта", "Редактирование объекта", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (ObjectsTreeView.SelectedNode == null) return;
                if (ObjectsTreeView.SelectedNode.Level != 1) return;
                // Same lazy feature load as AddNewObject; whichever method runs first fills
                // AllFeatures for both.
                if (AllFeatures == null || AllFeatures.Count == 0)
                {
                    AllFeatures = client.getAllAlarmFeatures(Login, fmAlarmFeatureEnum.AF_AllowZone);
                    AllFeatures.AddRange(client.getAllAlarmFeatures(Login, fmAlarmFeatureEnum.AF_ForbiddenZone));
                }

                List<fmDriverCardShort> driverCards = new List<fmDriverCardShort>();
                try
                {
                    driverCards = client.loadAllDriverCardsShort(Login);
                }
                catch { }

                NewObjectForm screen = new NewObjectForm(AllGroups, AlarmPath, AllFeatures, allDivisions, driverCards);

                fmObject obj = AllGroups.getObject(((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
                screen.EditedObject = obj;
                screen.ShowDialog(this);
                if (screen.DialogResult == DialogResult.OK)
                {
                    obj = screen.EditedObject;
                    // Unlike setMapPosition, if no map window is open the edited web terminal
                    // falls through to the plain server update below.
                    if (obj.ClassType == fmObjectClassEnum.OC_WebTerminal)
                    {
                        Form mapForm = null;

                        if (ActiveMdiChild != null)
                        {
                            if (ActiveMdiChild.GetType() == typeof(GMForm) || ActiveMdiChild.GetType() == typeof(WinGISForm) || ActiveMdiChild.GetType() == typeof(IngitForm) || ActiveMdiChild.GetType() == typeof(GMO_Form))
                            {
                                mapForm = ActiveMdiChild;
                            }
                        }
                        if (mapForm == null)
                        {
                            foreach (Form f in MdiChildren)
                            {
                                if (f.GetType() == typeof(GMForm) || f.GetType() == typeof(WinGISForm) || f.GetType() == typeof(IngitForm) || f.GetType() == typeof(GMO_Form))
                                {
                                    mapForm = f;
                                    break;
                                }
                            }
                        }
                        if (mapForm != null)
                        {
                            mapForm.Activate();
                            PlaceObjOnMapForm p = new PlaceObjOnMapForm(this, mapForm, obj);
                            // isEdit tells the placement form it is moving an existing object
                            // rather than placing a new one; this method then returns without
                            // updating the server itself.
                            p.isEdit = true;
                            p.Show(this);
                            return;
                        }
                    }

                    object xmlobj = obj;
                    string err = client.updateObject(Login, ref xmlobj);
                    if (err != null)
                    {
                        Exception innerException = new Exception(err);
                        Exception e = new Exception("Ошибка изменения объекта", innerException);
                        OnError(e, true);
                        return;
                    }
                    obj = (fmObject)xmlobj;
                    // The cache is updated from the server's returned copy, not from the dialog's
                    // object.
                    AllGroups.updateObject(obj);

                    FillObjectsTree(false);
                }
            }
            catch (Exception ex) { OnError(ex,true); }
        }
        private void DelObjectToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            deleteObject();
        }
        /// <summary>
        /// Deletes the selected object after the user confirms. The connection is checked only
        /// after the Yes answer, and on success the object is removed from every MDI child through
        /// MapsPattern.removeObject before the cache and tree are updated.
        /// </summary>
        void deleteObject()
        {
            try
            {
                if (ObjectsTreeView.SelectedNode == null) return;
                if (ObjectsTreeView.SelectedNode.Level != 1) return;
                if (!CurrentUser.ParentGroup.Permissions.Object.CanDelete)
                {
                    MessageBox.Show("Недостаточно прав для удаления объекта", "Удаление объекта", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                DialogResult res = MessageBox.Show("Вы действительно хотите удалить объект '" + ((fmObject)ObjectsTreeView.SelectedNode.Tag).Name + "'?", "Удаление объекта", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (res != DialogResult.Yes) return;
                if (!CheckServerConnection()) return;
                string err = client.deleteObject(Login, ((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
                if (err != null)
                {
                    Exception innerException = new Exception(err);
                    Exception e = new Exception("Ошибка удаления объекта", innerException);
                    OnError(e, true);
                }
                else
                {
                    // Every MDI child is passed, map window or not, so the object disappears from
                    // any open map.
                    foreach (Form f in MdiChildren)
                    {
                        MapsPattern.removeObject(f, ((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
                    }
                    AllGroups.deleteObject(((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
                    FillObjectsTree(false);
                }
            }
            catch (Exception ex) { OnError(ex,true); }
        }

        /// <summary>
        /// Creates a group through AddGroupForm. The group goes by ref, so the cache gets whatever
        /// the server returns in it.
        /// </summary>
        void createGroup()
        {
            try
            {
                if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanCreate)
                {
                    MessageBox.Show("Недостаточно прав для создания группы", "Создание группы", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (!CheckServerConnection()) return;
                AddGroupForm screen = new AddGroupForm(AllGroups);
                screen.ShowDialog(this);
                if (screen.DialogResult == DialogResult.OK)
                {
                    fmObjectGroup group = screen.NewGroup;
                    string err = client.createObjectGroup(Login, ref group);
                    if (err != null)
                    {
                        // The error is logged without OnError's own prompt (false), and a fixed
                        // message box is shown instead.
                        OnError(new Exception(err), false);
                        MessageBox.Show("Ошибка создания группы", "Создание группы", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    AllGroups.Groups.Add(group);

                    FillObjectsTree(false);
                }
            }
            catch (Exception ex) { OnError(ex,true); }
        }

        private void AddgroupToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            createGroup();
        }

        private void delGroupToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            deleteGroup();
        }
        /// <summary>
        /// Deletes the selected group (a level 0 node) after confirmation. The emptiness test reads
        /// the cached fmObjects of the node's group, and it runs only after the user has answered
        /// Yes.
        /// </summary>
        void deleteGroup()
        {
            try
            {
                if (ObjectsTreeView.SelectedNode == null) return;
                if (ObjectsTreeView.SelectedNode.Level != 0) return;
                if (!CheckServerConnection()) return;
                if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanDelete)
                {
                    MessageBox.Show("Недостаточно прав для удаления группы", "Удаление группы", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                DialogResult res = MessageBox.Show("Вы действительно хотите удалить группу объектов?", "Удаление группы объектов", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (res != DialogResult.Yes) return;

                if (((fmObjectGroup)ObjectsTreeView.SelectedNode.Tag).fmObjects.Count > 0)
                {
                    MessageBox.Show("Невозможно удалить группу, содержащую объекты!", "Удаление группы объектов", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    // The uid is read before the server call so the same value is used for the
                    // cache removal after it.
                    long uid = ((fmObjectGroup)ObjectsTreeView.SelectedNode.Tag).Uid;

                    string err = client.deleteObjectGroup(Login, uid);
                    if (err != null)
                    {
                        Exception innerException = new Exception(err);
                        Exception e = new Exception("Ошибка удаления группы", innerException);
                        OnError(e, true);
                        return;
                    }
                    else
                    {
                        AllGroups.removeGroup(uid);

                        FillObjectsTree(false);
                    }
                }
            }
            catch (Exception ex) { OnError(ex,true); }
        }

        private void editGroupToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            editGroup();
        }
        /// <summary>
        /// Edits the selected group through AddGroupForm and sends it to the server. On success the
        /// cached group with the same Uid is replaced in AllGroups.Groups; if none matches, the
        /// list stays unchanged and only the tree is rebuilt.
        /// </summary>
        void editGroup()
        {
            try
            {
                if (ObjectsTreeView.SelectedNode == null) return;
                if (ObjectsTreeView.SelectedNode.Level != 0) return;
                if (!CheckServerConnection()) return;
                if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanEdit)
                {
                    MessageBox.Show("Недостаточно прав для изменения группы", "Изменение группы", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                fmObjectGroup group = (fmObjectGroup)ObjectsTreeView.SelectedNode.Tag;

                AddGroupForm screen = new AddGroupForm(AllGroups);
                screen.EditedGroup = group;
                screen.ShowDialog(this);
                if (screen.DialogResult != DialogResult.OK) { return; }

                group = screen.EditedGroup;

                string err = client.updateObjectGroup(Login, group);
                if (err != null)
                {
                    Exception innerException = new Exception(err);
                    Exception e = new Exception("Ошибка изменения группы", innerException);
                    OnError(e, true);
                    return;
                }

                for (int i = 0; i < AllGroups.Groups.Count; i++)
                    if (group.Uid == AllGroups.Groups[i].Uid)
                    {
                        AllGroups.Groups[i] = group;
                        break;
                    }

                FillObjectsTree(false);
            }
            catch (Exception ex) { OnError(ex,true); }
        }

        private void cascToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.Cascade);
        }

        private void vertToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.TileVertical);
        }

        private void horToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.TileHorizontal);
        }

        /// <summary>
        /// Starts the background refresh timer. Its interval is copied from RefreshInfoTimer once,
        /// at this call. Both finished flags start as true so other code sees no refresh in
        /// progress.
        /// </summary>
        public void StartRefreshInfo()
        {
            try
            {
                r_Timer = new System.Timers.Timer(RefreshInfoTimer.Interval);

                r_Timer.Elapsed += new ElapsedEventHandler(r_Timer_Elapsed);
                r_Timer.Start();

                UpdateInfoFinished = true;
                UpdateAlarmFinished = true;
            }
            catch (Exception ex) { OnError(ex,false); }
        }

        /// <summary>
        /// Starts the connection check every 30 seconds (30*1000 ms).
        /// </summary>
        public void StartPing()
        {
            try
            {
                ping_Timer = new System.Timers.Timer(30*1000);
                ping_Timer.Elapsed += new ElapsedEventHandler(ping_Timer_Elapsed);
                ping_Timer.Start();
            }
            catch (Exception ex) { OnError(ex,false); }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is stopped for the whole handler and restarted
        /// at its end, so ticks never overlap. fault_ping counts consecutive failures; a false ping
        /// and an exception both count, and any successful ping resets it. For example, false,
        /// exception, false gives 1, 2, 3, so the label turns red, ConnectToServer runs and the
        /// count returns to 0. When client is null nothing changes.
        /// </summary>
        private void ping_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ping_Timer.Stop();
            try
            {
                addToLog("Ping timer!");
                if (client != null)
                    if (!client.ping(Login))
                    {
                        fault_ping++;
                        if (fault_ping >= 3)
                        {
                            ConnectionStatusLabel.Text = "Нет соединения с сервером.";
                            ConnectionStatusLabel.BackColor = Color.Red;
                            // The reconnect builds windows and grids: it runs on the UI thread.
                            Invoke(new Action<bool>(ConnectToServer), false);
                            fault_ping = 0;
                        }
                    }
                    else
                    {
                        fault_ping = 0;
                        ConnectionStatusLabel.Text = "Соединено с сервером.";
                        ConnectionStatusLabel.BackColor = Color.Green;
                    }
            }
            catch
            {
                // An exception from ping, including one thrown while reconnecting, counts as one
                // more failure.
                fault_ping++;
                if (fault_ping >= 3)
                {
                    ConnectionStatusLabel.Text = "Нет соединения с сервером.";
                    ConnectionStatusLabel.BackColor = Color.Red;
                    Invoke(new Action<bool>(ConnectToServer), false);
                    fault_ping = 0;
                }
            }
            ping_Timer.Start();
        }

        /// <summary>
        /// Stops the timer so ticks do not overlap, and swallows errors so the timer always
        /// restarts. The restart comes once RefreshObjectsInfo has dispatched its request, not when
        /// the reply has been applied.
        /// </summary>
        private void r_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            r_Timer.Stop();
            try
            {
                // last_req records the time of each refresh attempt.
                last_req = System.DateTime.Now;
                RefreshObjectsInfo();
            }
            catch { }
            
            r_Timer.Start();
        }

        delegate void RefreshObjectsInfoIndirCollback();
        /// <summary>
        /// When called from the timer thread it re-enters itself on the UI thread through Invoke,
        /// which blocks the timer thread until it returns. On the UI thread it collects the IMEI of
        /// every cached object, duplicates included, and starts TestMethod on a thread-pool thread
        /// with the delegate's BeginInvoke. It passes the delegate as the async state so
        /// CallbackMethod can call EndInvoke on it.
        /// </summary>
        private void RefreshObjectsInfo()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    RefreshObjectsInfoIndirCollback rint = new RefreshObjectsInfoIndirCollback(RefreshObjectsInfo);
                    this.Invoke(rint);
                }
                else
                {
                    // Cleared here and set again only at the end of CallbackMethod, so it is false
                    // for as long as a request is in flight.
                    UpdateInfoFinished = false;
                    DateTime t = DateTime.Now;

                    List<string> imeis = new List<string>();
                    for (int i = 0; i < AllGroups.Groups.Count; i++)
                    {
                        for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                        {
                            imeis.Add(AllGroups.Groups[i].fmObjects[j].IMEI);
                        }
                    }

                    UpdateObjectInfoAsyncDelegate r = new UpdateObjectInfoAsyncDelegate(TestMethod);

                    r.BeginInvoke(imeis, new AsyncCallback(CallbackMethod), r);
                    t = DateTime.Now;
                }

            }
            catch (Exception ex)
            {
                // After a failure the connection is checked so a lost server is noticed before the
                // next tick.
                OnError(ex, false);
                CheckServerConnection();
            }
        }

        /// <summary>
        /// Runs on the worker thread that ran TestMethod. EndInvoke returns its result, which
        /// RefreshObjectsInfo2 then applies on the UI thread.
        /// </summary>
        private void CallbackMethod(IAsyncResult ar)
        {
            try
            {
                UpdateObjectInfoAsyncDelegate del = (UpdateObjectInfoAsyncDelegate)ar.AsyncState;
                fmUpdateInfoToClientClass oLastInfo = del.EndInvoke(ar);

                DateTime t2 = DateTime.Now;

                RefreshObjectsInfo2(oLastInfo);

                DateTime t3 = DateTime.Now;
                TimeSpan ts3 = t3 - t2;
            }
            catch (Exception ex) { OnError(ex, false); }
            // Both flags are set outside the try, so they become true again even when applying the
            // info fails.
            UpdateInfoFinished = true;
            UpdateAlarmFinished = true;
        }

        /// <summary>
        /// Runs on a worker thread. Sends the uids of events that are still open (no end value)
        /// and, in Cerber mode, Cerber events with no operator or alarm group, each uid only once;
        /// the event grids are read on the UI thread. On any failure it returns an empty info
        /// object instead of throwing.
        /// </summary>
        fmUpdateInfoToClientClass TestMethod(List<string> imeis)
        {
            fmUpdateInfoToClientClass oLastInfo = new fmUpdateInfoToClientClass();
            try
            {
                List<long> uids = new List<long>();

                // The grids are changed on the UI thread, so they are read there.
                Invoke(new MethodInvoker(delegate
                {
                    // A row whose end-value cell is empty is an open event, and its uid is sent.
                    for (int i = 0; i < EventDataGridView.Rows.Count; i++)
                    {
                        if (EventDataGridView.Rows[i].Cells[ZEndColumn.Index].Value == null)
                            uids.Add((long)EventDataGridView.Rows[i].Cells[UidColumn.Index].Value);
                    }
                    if (isCerber)
                    {
                        for (int i = 0; i < EventCerberDataGridView.Rows.Count; i++)
                        {
                            // A Cerber row qualifies when either the operator or the alarm group
                            // is missing. The Contains check keeps a uid already taken from the
                            // main grid, or from an earlier Cerber row, from being sent twice.
                            if (EventCerberDataGridView.Rows[i].Cells[cerberOperatorColumn.Index].Value == null|| EventCerberDataGridView.Rows[i].Cells[cerberAlarmGroupColumn.Index].Value == null)
                                if(!uids.Contains((long)EventCerberDataGridView.Rows[i].Cells[cerberUidColumn.Index].Value))
                                uids.Add((long)EventCerberDataGridView.Rows[i].Cells[cerberUidColumn.Index].Value);
                        }
                    }
                }));
               
                DateTime t1 = DateTime.Now;
                // The Invoke above is synchronous, so the uid list is complete before this
                // request. The UI thread is free to run it because RefreshObjectsInfo returned as
                // soon as BeginInvoke was called.
                oLastInfo = client.getLastInfo(Login, uids);
                DateTime t2 = DateTime.Now;
                TimeSpan ts2 = t2 - t1;
            }
            catch
            { 
            }
            return oLastInfo;
        }


        delegate void RefreshObjectsInfoIndirCollback2(fmUpdateInfoToClientClass UpdateInfo);
        /// <summary>
        /// Applies one refresh result on the UI thread, marshalling itself there when needed.
        /// Terminal create, edit and delete actions update the cache, tree and maps first; then GPS
        /// info, alarms, server messages and, when enabled, new cards are applied in that order.
        /// </summary>
        private void RefreshObjectsInfo2(fmUpdateInfoToClientClass UpdateInfo)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    RefreshObjectsInfoIndirCollback2 r = new RefreshObjectsInfoIndirCollback2(RefreshObjectsInfo2);
                    Invoke(r, new object[] { UpdateInfo });
                }
                else
                {
                    for (int i = 0; i < UpdateInfo.updateInfo.Count; i++)
                    {
                        if (UpdateInfo.updateInfo[i].ObjectType == fmUserActionObjectTypeEnum.OT_Terminal)
                        {
                            // A created object is added to the cached group whose Uid equals its
                            // GroupId, but only if no object with the same Uid is already there,
                            // so repeated or self-made creates are not duplicated. If no group
                            // matches, the entry is ignored.
                            if (UpdateInfo.updateInfo[i].ActionType == fmUserActionTypeEnum.UA_Create)
                            {
                                for (int g = 0; g < AllGroups.Groups.Count; g++)
                                {
                                    if (((fmObject)UpdateInfo.updateInfo[i].Object).GroupId == AllGroups.Groups[g].Uid)
                                    {
                                        bool needAdd = true;
                                        for (int o = 0; o < AllGroups.Groups[g].fmObjects.Count; o++)
                                        {
                                            if (AllGroups.Groups[g].fmObjects[o].Uid == ((fmObject)UpdateInfo.updateInfo[i].Object).Uid)
                                            {
                                                needAdd = false;
                                                break;
                                            }
                                        }
                                        if (needAdd)
                                        {
                                            AllGroups.Groups[g].fmObjects.Add((fmObject)UpdateInfo.updateInfo[i].Object);
                                            FillObjectsTree(false);
                                        }
                                        break;
                                    }
                                }
                            }
                            else // edit or delete
                            {
                                // Edits and deletes are found by walking the tree (level 0 groups,
                                // level 1 objects) by Uid, so an object with no tree node is
                                // ignored.
                                for (int g = 0; g < ObjectsTreeView.Nodes.Count; g++)
                                {
                                    bool isFind = false;
                                    for (int o = 0; o < ObjectsTreeView.Nodes[g].Nodes.Count; o++)
                                    {
                                        if (((fmObject)ObjectsTreeView.Nodes[g].Nodes[o].Tag).Uid == ((fmObject)UpdateInfo.updateInfo[i].Object).Uid)
                                        {
                                            if (UpdateInfo.updateInfo[i].ActionType == fmUserActionTypeEnum.UA_Edit)
                                            {
                                                // On edit the node's Tag and the cached object are
                                                // replaced, but the tree is not rebuilt here.
                                                ObjectsTreeView.Nodes[g].Nodes[o].Tag = (fmObject)UpdateInfo.updateInfo[i].Object;
                                                AllGroups.updateObject((fmObject)UpdateInfo.updateInfo[i].Object);
                                                isFind = true;
                                                break;
                                            }
                                                
                                            else if (UpdateInfo.updateInfo[i].ActionType == fmUserActionTypeEnum.UA_Delete)
                                            {
                                                // On delete the cache is cleared, the tree rebuilt
                                                // and the object removed from every MDI child. The
                                                // loops stop right after that.
                                                AllGroups.deleteObject(((fmObject)UpdateInfo.updateInfo[i].Object).Uid);
                                                FillObjectsTree(false);

                                                for (int f = 0; f < MdiChildren.Length; f++)
                                                    MapsPattern.removeObject(MdiChildren[f], ((fmObject)UpdateInfo.updateInfo[i].Object).Uid);
                                                isFind = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (isFind)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    ApplyGPSInfoFromServer(UpdateInfo.GPSInfo);


                    refreshAlarms(UpdateInfo.newAlarms, UpdateInfo.editedAlarms);

                    // The message window is created on first use and updated on every refresh. It
                    // is shown only when this refresh carries at least one message and the window
                    // is hidden.
                    if (messageForm == null) messageForm = new fmServerMessageForm();
                    messageForm.updateMessages(UpdateInfo.messages);
                    if (UpdateInfo.messages != null && UpdateInfo.messages.Count > 0 && !messageForm.Visible) messageForm.Show(this);



                    // New cards are fetched on each refresh while both settings are on, and
                    // appended to allKUSPCards before the card views are repainted.
                    if (isTelriNix && telriNixUseCards)
                    {
                        List<fmKUSPCard> newcards = client.getNewKUSPCards(Login);
                        if (newcards.Count > 0)
                        {
                            allKUSPCards.AddRange(newcards);
                            repaintKUSPCards();
                            if (showCardWindow)
                            {
                                // The new-cards window is created once. Later batches are appended
                                // to it, and it is shown again each time new cards arrive.
                                if (kuspNewCardsForm == null)
                                {
                                    kuspNewCardsForm = new fmAllKUSPCardsForm(newcards, this);
                                    kuspNewCardsForm.Text = "Новые события";
                                    kuspNewCardsForm.isNewCardsForm = true;
                                }
                                else
                                {
                                    kuspNewCardsForm.appendCards(newcards);
                                }
                                kuspNewCardsForm.Show();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { OnError(ex, false); }


        }



        /// <summary>
        /// Applies the server's packet list to the cached objects. An empty or null list only
        /// refreshes the tree, with no map repaint. Otherwise each entry is parsed with Razbor and
        /// applied to the object with that IMEI, and a failure in one entry is logged without
        /// stopping the others. The tree, the maps and the selection's details are refreshed at the
        /// end.
        /// </summary>
        void ApplyGPSInfoFromServer(List<fmGPSInfo> UpdateInfo)
        {
            try
            {
                if (UpdateInfo == null || UpdateInfo.Count == 0)
                {
                    UpdateObjectsTree();
                    return;
                }
                LanviNo.LanviNo fm_sc = new LanviNo.LanviNo();

                for (int g = 0; g < AllGroups.Groups.Count; g++)
                {
                    // hasNewCoord is cleared on every object first, so after this pass it marks
                    // only objects moved in this batch.
                    for (int o = 0; o < AllGroups.Groups[g].fmObjects.Count; o++) AllGroups.Groups[g].fmObjects[o].hasNewCoord = false;
                }

                for (int i = 0; i < UpdateInfo.Count; i++)
                {
                    try
                    {
                        LanviNo.Terminal_Paket termpaket = new LanviNo.Terminal_Paket();
                        fmObject obj = AllGroups.getObject(UpdateInfo[i].IMEI);
                        bool rez = false;
                        rez = fm_sc.Razbor(UpdateInfo[i].Paket, out termpaket);
                        // An entry whose packet fails to parse is skipped entirely; the object
                        // keeps its previous data.
                        if (!rez) continue;

                        // The parsed packet carries the cached object's IMEI from here on.
                        termpaket.TerminalInfo.IMEI = obj.IMEI;

                        // The last packet is kept by kind: GPS only for a valid fix, IO and
                        // extended whenever present, and CAN when the extended data holds a CAN
                        // block. One packet can fill several of these.
                        if(termpaket.GPSData!=null && termpaket.GPSData.State == LanviNo.GPSstate.GPS_valid)
                            obj.lastGPSpaket = termpaket;
                        if (termpaket.IOData!=null)
                            obj.lastIOpaket = termpaket;
                        if (termpaket.ExtendedData!=null)
                        {
                            obj.lastExtendPaket = termpaket;
                            if (termpaket.ExtendedData.getCAN() != null)
                                obj.lastCANPaket = termpaket;
                        }
                         
                        LastInfo[obj.IMEI] = UpdateInfo[i];

                        if (obj.hasGPS() && termpaket.GPSData != null && termpaket.GPSData.State == LanviNo.GPSstate.GPS_valid)
                        {
                            CountDistanceClass dist = new CountDistanceClass();
                            // The distance is measured before the object's coordinates are
                            // overwritten, from the old cached position to the Lat/Lon in the
                            // server info.
                            double d = dist.Distance(obj.Lat, obj.Lon, UpdateInfo[i].Lat, UpdateInfo[i].Lon, 0, 0);

                            obj.Alt = termpaket.GPSData.Altitude;
                            obj.Direction = termpaket.GPSData.Direction;
                            obj.Lat = termpaket.GPSData.Latitude;
                            obj.Lon = termpaket.GPSData.Longitude;
                            obj.Speed = termpaket.GPSData.Speed;
                            
                            // Only a move of more than 50 in Distance's unit marks the object as
                            // moved and logs it. For example, d = 73 sets hasNewCoord, while d =
                            // 20 leaves it false.
                            if (d > 50)
                            {
                                obj.hasNewCoord = true;
                                addToLog(String.Format("obj: {0}. dist={1}", obj.Name, d));
                            }
                             
                            obj.CurrentAddress = UpdateInfo[i].Address;
                        }
                        // Status and last action time are updated even when the packet has no
                        // valid fix.
                        obj.Status = UpdateInfo[i].Status;
                        obj.LastActionTime = termpaket.Time;
                        try
                        {
                            obj.alarmsTexts = UpdateInfo[i].alarmsTexts;
                        }
                        catch { }

                        for (int s = 0; s < obj.Sensors.Count; s++)
                        {
                            if (obj.Sensors[s].SensorType == fmSensorTypeEnum.ST_CANWeight)
                            {
                                if (termpaket.ExtendedData == null) continue;
                                LanviNo.Extends_CAN can = termpaket.ExtendedData.getCAN();
                                if (can == null) continue;
                                // A CAN weight sensor reads getCANnagruzkaOsi at index SensorId -
                                // 31; for example, SensorId 33 reads index 2. A zero value is
                                // skipped, so the previous lastWeight stays.
                                if (can.getCANnagruzkaOsi(obj.Sensors[s].SensorId - 31) == 0.0d) continue;
                                ((fmCANWeightSensor)obj.Sensors[s]).lastWeight = can.getCANnagruzkaOsi(obj.Sensors[s].SensorId - 31);
                            }
                        }

                        // Removing and re-adding the same instance appends it to the end of its
                        // group's list, so object order inside a group can change on each refresh.
                        AllGroups.deleteObject(obj.Uid);
                        AllGroups.getGroup(obj.GroupId).fmObjects.Add(obj);

                        // A track point is built only for GPS objects with a valid fix, and it is
                        // checked against observed objects under the IMEI from the server info.
                        if (obj.hasGPS() && termpaket.GPSData != null && termpaket.GPSData.State == LanviNo.GPSstate.GPS_valid)
                        {
                            fmTrackPoint tp = new fmTrackPoint();
                            tp.Reason = UpdateInfo[i].Bind;
                            tp.Lat = termpaket.GPSData.Latitude;
                            tp.Lon = termpaket.GPSData.Longitude;
                            tp.Packet = UpdateInfo[i].Paket;
                            tp.Status = UpdateInfo[i].Status;
                            tp.Uid = UpdateInfo[i].Uid;

                            CheckObservableObjects(tp, UpdateInfo[i].IMEI);
                        }
                    }
                    catch (Exception ex) { OnError(ex, false); }

                }

                UpdateObjectsTree();


                PaintObjectsOnMap();
                // The AfterSelect handler is re-run for the current selection so whatever it shows
                // reflects the new data.
                ObjectsTreeView_AfterSelect(this, new System.Windows.Forms.TreeViewEventArgs(ObjectsTreeView.SelectedNode));
            }
            catch (Exception ex) { OnError(ex, false); }
        }
    }
}
