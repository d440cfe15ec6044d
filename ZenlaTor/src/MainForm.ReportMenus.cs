/*
 * Menu, toolbar and context-menu handlers for the main MDI window. Most of them fetch data through
 * the shared service client for the current Login and then open a report, journal or editor form,
 * usually as an MDI child and often only after CheckServerConnection succeeds. The alarm context
 * menus find the selected alarm by Uid; for task-way alarm kinds they load the task, draw it on
 * the first open map form and open it for editing. Map-wide helpers walk MdiChildren for the four
 * map form types to redraw camera and event overlays. A static pair turns icon file names into
 * indexes and indexes into Icon objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GMO;
using AxGWXLib;
using System.Xml.Serialization;
using ZenlaTor.Properties;
using System.IO;
using MapWinGIS;
using System.Net.Cache;
using System.Net.Sockets;
using System.ComponentModel;


using FM_Library;
using LanviNo;

namespace ZenlaTor
{
    public partial class MainForm : Form
    {
        #region Маршруты

        private void списокЗаданийToolStripMenuItem_Click(object sender, EventArgs e)
        {
                // Builds today's local range, 00:00:00 to 23:59:59, and converts both ends to UTC
                // before querying. For example, at UTC+3 the range becomes 21:00:00 to 20:59:59
                // UTC, each a day earlier. There is no try block here, so a failing call leaves
                // this handler with the exception.
                DateTime dtBeginTime = DateTime.Now;
                DateTime sd = new DateTime(dtBeginTime.Year, dtBeginTime.Month,
                    dtBeginTime.Day).ToUniversalTime();
                DateTime ed = new DateTime(dtBeginTime.Year, dtBeginTime.Month,
                    dtBeginTime.Day, 23,59,59).ToUniversalTime();
                List<fmTaskWayTrimInfo> tasklist = client.getAllTaskWayTrimInfo(Login,sd, ed);
                fmAllWayListsForm afrmawl = new fmAllWayListsForm(AllGroups,ref client, this,tasklist);
                afrmawl.MdiParent = this;
                afrmawl.Show();
        }

        #endregion

        #region Зоны

        private void multZonesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            // client and AllGroups are passed by reference, so the zones form works on the same
            // shared instances as this window.
            fmAllMultiZonesForm fmm = new fmAllMultiZonesForm(this, ref client, ref AllGroups);
            fmm.MdiParent = this;
            fmm.Show();
        }

        #endregion
       
        private void button2_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            // Because lat and lon are out arguments, the callee must assign them and these
            // starting values are never read. The coordinates appear in textBox2 and textBox3,
            // formatted with the current culture.
            double lat =-1000, lon = 0;
            client.getCoordByAddress(Login, textBox1.Text, null, out lat,
                out lon);
            textBox2.Text = lat.ToString();
            textBox3.Text = lon.ToString();       
                
        }

        private void отчетПоЗаданиямToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmNewTaskWayReportFormForm fm = new fmNewTaskWayReportFormForm(AllGroups,ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void userObjReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;

            // This load sits outside the try below, so a failure here stops the handler before the
            // form is built.
            List<UserObjectClass> uoList = new List<UserObjectClass>();
            client.getAllUserObjects(Login,out uoList,true);
            // Only entries with a non-negative iconNum get an Icon. A -1, such as an unknown file
            // name from getIconNumber, leaves Icon unset.
            for (int kk = 0; kk < uoList.Count; kk++)
                if (uoList[kk].iconNum >= 0)
                    uoList[kk].Icon = MainForm.getIcon(uoList[kk].iconNum);
            List<fmUserObjectGroupClass> uogList = new List<fmUserObjectGroupClass>();
            // If the group load fails, the error is reported and uogList stays the empty list
            // created above, so the report still opens with just the placeholder group.
            try
            {
                uogList = client.getAllUserObjectsGroups(Login,false);
            }
            catch (Exception ex)
            {
                OnError(ex,true);
            }

            // A nameless-group placeholder called "Несгруппированные объекты" is always appended
            // last, so objects without a group still have a bucket in the report.
            fmUserObjectGroupClass uog = new fmUserObjectGroupClass();
            uog.Name = "Несгруппированные объекты";
            uogList.Add(uog);
            fmNewUserObjectsReportForm fm = new fmNewUserObjectsReportForm(AllGroups,ref client, this, uoList, uogList);
            fm.MdiParent = this;
            fm.Show();
        }

        private void AlarmsMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The item is hidden first so that every early return below leaves it hidden. Only a
            // task-way alarm reaches the line that shows it.
            showTaskToolStripMenuItem.Visible = false;
            if (EventDataGridView.CurrentRow == null)
                return;
            if (!CheckServerConnection()) return;

            
            // Unboxing with (long) needs the cell to hold a boxed Int64. Any other stored type
            // throws InvalidCastException.
            long id = (long)EventDataGridView.CurrentRow.Cells[UidColumn.Index].Value;
            fmAlarms alarm = null;
            // Linear search for the first alarm with a matching Uid. If no alarm matches, alarm
            // stays null and the menu stays hidden.
            for (int kk = 0; kk < AllAlarms.Count; kk++)
            {
                if (AllAlarms[kk].Uid == id)
                {
                    alarm = AllAlarms[kk];
                    break;
                }
            }
            if (alarm == null)
                return;

            // Only the three task-way alarm kinds can show the task. For these kinds,
            // alarm.SensorId carries the task uid that the click handler passes on.
            if (alarm.Flag != fmAlarmTypeEnum.AT_WayTask && 
                alarm.Flag != fmAlarmTypeEnum.AT_WayTaskAlarm &&
                alarm.Flag != fmAlarmTypeEnum.AT_WayTaskPointInfo)
                return;

            showTaskToolStripMenuItem.Visible = true;
            // When the window caption equals "СМТС", the item's text is replaced. Otherwise the
            // designer text stays.
            if (formCaption == "СМТС")
                showTaskToolStripMenuItem.Text = "Показать заявку";
        }

        private void showTaskWay(long taskuid)
        {
            // Loads the full task by uid. A null result ends the method before any map or form
            // work is done.
            fmTaskWay tw = client.getTaskWayByUId(Login,taskuid);
            if (tw == null) return;
            
            Form frm = null;
            // Takes the first MDI child whose exact runtime type is one of the four map forms, so
            // subclasses of them do not match. The order is MdiChildren order.
            for (int kk = 0; kk < this.MdiChildren.Length; kk++)
                if (this.MdiChildren[kk].GetType() == typeof(GMForm) ||
                    this.MdiChildren[kk].GetType() == typeof(IngitForm) ||
                    this.MdiChildren[kk].GetType() == typeof(WinGISForm)||
                    this.MdiChildren[kk].GetType() == typeof(GMO_Form))
                {
                    frm = this.MdiChildren[kk];
                    break;
                }
            // With no open map, nothing is drawn, but the editor still opens and receives frm as
            // null through cfrm.f.
            if (frm != null)
                MapsPattern.addTaskWay(frm, tw);
            List<UserObjectClass> uokList;
            string retstr = client.getAllUserObjects(Login,out uokList, true);
            for (int kk = 0; kk < uokList.Count; kk++)
                if (uokList[kk].iconNum >= 0)
                    uokList[kk].Icon = MainForm.getIcon(uokList[kk].iconNum);
            List<fmTaskWayTrimInfo> tasklist = new List<fmTaskWayTrimInfo>();
            // Unlike userObjReportToolStripMenuItem_Click, this group load is not wrapped in try,
            // so a failure here propagates out of the click handler.
            List<fmUserObjectGroupClass> uogList = client.getAllUserObjectsGroups(Login,false);
            fmUserObjectGroupClass uog = new fmUserObjectGroupClass();
            uog.Name = "Несгруппированные объекты";
            uogList.Add(uog);
            // An empty task list and a null argument are passed. The existing task is then
            // supplied through editedTask, so the form edits tw. The form is shown as a free
            // window, not an MDI child.
            fmCreateWayListForm cfrm = new fmCreateWayListForm(AllGroups,ref client, this, uokList, tasklist,null,uogList);
            cfrm.editedTask = tw;
            cfrm.f = frm;
            cfrm.Show();
        }

        private void showTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The lookup is repeated here instead of trusting the Opening handler, because the row
            // or AllAlarms may have changed since the menu opened. CurrentRow is not checked for
            // null here; in the normal flow the item is only visible when Opening found a row.
            long id = (long)EventDataGridView.CurrentRow.Cells[UidColumn.Index].Value;
            fmAlarms alarm = null;
            for (int kk = 0; kk < AllAlarms.Count; kk++)
            {
                if (AllAlarms[kk].Uid == id)
                {
                    alarm = AllAlarms[kk];
                    break;
                }
            }
            if (alarm == null)
                return;

            if (alarm.Flag != fmAlarmTypeEnum.AT_WayTask &&
                alarm.Flag != fmAlarmTypeEnum.AT_WayTaskAlarm &&
                alarm.Flag != fmAlarmTypeEnum.AT_WayTaskPointInfo)
                return;
            // SensorId is reused as the task uid for the task-way alarm kinds, matching the flag
            // check above.
            showTaskWay((Int64)alarm.SensorId);
        }

        private void FiltersContextMenu_Opening(object sender, CancelEventArgs e)
        {
            showTaskFiltToolStripMenuItem.Visible = false;
            // The current-events tab and the named alarm tab are excluded, so this menu only
            // handles filter tabs that FilterTabs tracks by tab name.
            if (AlarmsTabControl.SelectedTab.Name == "CurrentTabPage") return;
            if (AlarmsTabControl.SelectedTab.Name == "CerberTabPage") return;
            if (FilterTabs == null) return;
            if (FilterTabs.getGrid(AlarmsTabControl.SelectedTab.Name).CurrentRow == null) return;
            // Uses UidColumn.Index from EventDataGridView as the column index in the filter grid.
            // This relies on every filter grid having the Uid column at the same position.
            long id = (long)FilterTabs.getGrid(AlarmsTabControl.SelectedTab.Name).CurrentRow.Cells[UidColumn.Index].Value;
            MainForm.EventTabInfoClass eti = FilterTabs.getTabInfo(AlarmsTabControl.SelectedTab.Name);
            // getTabInfo can return null for a tab that is not registered. The alarm list searched
            // is then that tab's own eti.alarms, not AllAlarms.
            if (eti == null) return;
            List<fmAlarms> lAlarm = eti.alarms;
            fmAlarms alarm = null;
            for (int kk = 0; kk < lAlarm.Count; kk++)
            {
                if (lAlarm[kk].Uid == id)
                {
                    alarm = lAlarm[kk];
                    break;
                }
            }
            if (alarm == null)
                return;
            if (alarm.Flag != fmAlarmTypeEnum.AT_WayTask && alarm.Flag != fmAlarmTypeEnum.AT_WayTaskAlarm &&
                alarm.Flag != fmAlarmTypeEnum.AT_WayTaskPointInfo)
                return;
            showTaskFiltToolStripMenuItem.Visible = true;
            if (formCaption == "СМТС")
                showTaskFiltToolStripMenuItem.Text = "Показать заявку";
        }

        private void showTaskFiltToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Repeats every guard and lookup from FiltersContextMenu_Opening, so the click is
            // harmless if the selection changed after the menu opened.
            if (AlarmsTabControl.SelectedTab.Name == "CurrentTabPage") return;
            if (AlarmsTabControl.SelectedTab.Name == "CerberTabPage") return;
            if (FilterTabs==null) return;
            if (FilterTabs.getGrid(AlarmsTabControl.SelectedTab.Name).CurrentRow == null) return;
            long id = (long)FilterTabs.getGrid(AlarmsTabControl.SelectedTab.Name).CurrentRow.Cells[UidColumn.Index].Value;
            MainForm.EventTabInfoClass eti = FilterTabs.getTabInfo(AlarmsTabControl.SelectedTab.Name);
            if (eti == null) return;
            List<fmAlarms> lAlarm = eti.alarms;
            fmAlarms alarm = null;
            for (int kk = 0; kk < lAlarm.Count; kk++)
            {
                if (lAlarm[kk].Uid == id)
                {
                    alarm = lAlarm[kk];
                    break;
                }
            }
            if (alarm == null)
                return;
            if (alarm.Flag != fmAlarmTypeEnum.AT_WayTask && alarm.Flag != fmAlarmTypeEnum.AT_WayTaskAlarm &&
                alarm.Flag != fmAlarmTypeEnum.AT_WayTaskPointInfo)
                return;
            showTaskWay((Int64)alarm.SensorId);
        }

        private void shiftReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            // Like most report items, this passes the shared AllGroups and client to the report
            // form and opens it as an MDI child of this window.
            fmShiftsReportForm sfrm = new fmShiftsReportForm(AllGroups,ref client, this);
            sfrm.MdiParent = this;
            sfrm.Show();
        }

        private void rfidreportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmNewRFIDReportForm frm = new fmNewRFIDReportForm(AllGroups, ref client, this);
            frm.MdiParent = this;
            frm.Show();
        }

        private void motorepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmMotoHoursReportForm frm = new fmMotoHoursReportForm(AllGroups, ref client, this);
            frm.MdiParent = this;
            frm.Show();
        }

        private void cerberGroupActRepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmAlarmGroupActionReportForm frm = new fmAlarmGroupActionReportForm(AllGroups, ref client, this);
            frm.MdiParent = this;
            frm.Show();
        }

        /// <summary>
        /// The report lists the operator zones (alarm features marked for operators) to choose from.
        /// </summary>
        private void operZoneReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            // The operator zones are fetched before the form is built. There is no try here, so a
            // service error propagates from the click.
            fmOperatorsZonesReportForm frm = new fmOperatorsZonesReportForm(AllGroups, ref client, this, client.getAllOperatorZones(Login));
            frm.MdiParent = this;
            frm.Show();
        }

        private void MainForm_MdiChildActivate(object sender, EventArgs e)
        {
            // With no active child, the toolbar buttons keep whatever visibility they had last.
            if (this.ActiveMdiChild == null) return;
            // An exact type match is used: the six map tool buttons are hidden only for GMO_Form
            // and shown for every other active child, including non-map forms.
            if (this.ActiveMdiChild.GetType() == typeof(GMO_Form))
            {
                NonetoolStripButton.Visible = false;
                PantoolStripButton.Visible = false;
                ZoomIntoolStripButton.Visible = false;
                ZoomOuttoolStripButton.Visible = false;
                toolStripButton2.Visible = false;
                AddrrtoolStripButton.Visible = false;
            }
            else
            {
                NonetoolStripButton.Visible = true;
                PantoolStripButton.Visible = true;
                ZoomIntoolStripButton.Visible = true;
                ZoomOuttoolStripButton.Visible = true;
                toolStripButton2.Visible = true;
                AddrrtoolStripButton.Visible = true;
            }
        }

        private void sensActivityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both menu items share showSensorActivity so that they behave the same.
            showSensorActivity();
        }

        private void sensActivToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showSensorActivity();
        }

        private void showSensorActivity()
        {
            // Only level-1 tree nodes are accepted, and their Tag is cast directly to fmObject. A
            // level-1 node with a Tag of another type would throw InvalidCastException.
            if (ObjectsTreeView.SelectedNode == null || ObjectsTreeView.SelectedNode.Level != 1) return;
            fmObject fmo = (fmObject)ObjectsTreeView.SelectedNode.Tag;

            // The activity form is shown as a top-level window, not as an MDI child.
            fmShowSensorActivityForm ssaf = new fmShowSensorActivityForm(fmo, this, ref client);
            ssaf.Show();
        }

        public static int getIconNumber(string fileName)
        {
            // -1 marks an unknown name. Callers that check iconNum >= 0 then skip the icon.
            int iconNum = -1;
            // The match is exact and case-sensitive, so "A.ico" or a name with a path falls
            // through to -1. The five known names map to 0 through 4.
            switch (fileName)
            { 
                case "a.ico":
                    iconNum = 0;
                    break;
                case "b.ico":
                    iconNum = 1;
                    break;
                case "c.ico":
                    iconNum = 2;
                    break;
                case "d.ico":
                    iconNum = 3;
                    break;
                case "e.ico":
                    iconNum = 4;
                    break;
            }
            return iconNum;
        }

        public static Icon getIcon(int iconNum)
        {
            // formIcon is the fallback. Any exception from indexing ic_arr is swallowed and the
            // fallback is returned. For example, getIcon(-1) throws an index error and yields
            // formIcon. An in-range slot that holds null is returned as null.
            Icon retIcon = formIcon;
            try
            {
                retIcon = ic_arr[iconNum];
            }
            catch { }
            return retIcon;
        }

        private void EventDataGridView_Paint(object sender, PaintEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void ObjectsInfoGridView_Paint(object sender, PaintEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void fuelgraphsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showFuelGraph();
        }

        private void showFuelGraph()
        {
            // Same selection rule as showSensorActivity: only level-1 nodes whose Tag is an
            // fmObject.
            if (ObjectsTreeView.SelectedNode == null || ObjectsTreeView.SelectedNode.Level != 1) return;
            fmObject fmo = (fmObject)ObjectsTreeView.SelectedNode.Tag;
            fmFuelGraphForm ffgf = new fmFuelGraphForm(fmo,this, ref client);
            ffgf.MdiParent = this;
            ffgf.Show();
        }

        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            // Each of these lines flips visibility. The telriNixUseObjects block below then
            // overrides the left panel, splitters and the second toolbar.
            LeftPanel.Visible = !LeftPanel.Visible; // скрыть список объектов
            toolStripContainer2.Visible = !toolStripContainer2.Visible; // скрыть инструментальную панель
            menuStrip1.Visible = !menuStrip1.Visible; // скрыть главное меню
            splitter1.Visible = !splitter1.Visible;
            splitter2.Visible = !splitter2.Visible;
            statusStrip1.Visible = !statusStrip1.Visible; // скрыть строку состояния
            // The extra panel in toolStripContainer1 is toggled only in isTelriNix mode.
            if (isTelriNix)
            {
                toolStripContainer1.Visible = !toolStripContainer1.Visible; // скрыть панель спец-лаб.
            }
            // When objects are not used, the left panel, both splitters and the second toolbar are
            // forced hidden on every click. Otherwise they follow menuStrip1's new state. Starting
            // with everything visible and telriNixUseObjects true, one click hides them with the
            // menu and the next click shows them again.
            if (!telriNixUseObjects)
            {
                LeftPanel.Visible = telriNixUseObjects;
                splitter2.Visible = telriNixUseObjects;
                toolStripContainer2.Visible = telriNixUseObjects;
                splitter1.Visible = telriNixUseObjects;
            }
            else
            {
                LeftPanel.Visible = menuStrip1.Visible;
                splitter2.Visible = menuStrip1.Visible;
                toolStripContainer2.Visible = menuStrip1.Visible;
                splitter1.Visible = menuStrip1.Visible;
            }
        }

        private void маршрутыToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The route, carrier and transportation forms open without a connection check or a try
            // block.
            fmRoutesForm frf = new fmRoutesForm(ref client, this);
            frf.MdiParent = this;
            frf.Show();
        }

        private void перевозчикиToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            fmCarrierForm fcf = new fmCarrierForm(ref client);
            fcf.MdiParent = this;
            fcf.Show();
        }

        private void планПеревозокToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmTransportationsForm ttf = new fmTransportationsForm(ref client);
            ttf.MdiParent = this;
            ttf.Show();
        }

        private void routeReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            getRouteReport();
        }

        private void getRouteReport()
        {
            fmNewRouteReportForm2 fm = new fmNewRouteReportForm2(AllGroups,ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void routePointReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            getRoutePointReport();
        }

        private void getRoutePointReport()
        {
            try
            {
                // Routes are loaded before the form is built. A failure in the load or in the
                // constructor is reported through OnError and no form opens.
                List<fmRouteClass> routes = client.getRoutes(Login);
                fmNewRoutePointReportForm fm = new fmNewRoutePointReportForm(AllGroups,ref client, this,
                    routes);
                fm.MdiParent = this;
                fm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex,true);
            }
        }

        private void ConnectionStatusLabel_MouseDown(object sender, MouseEventArgs e)
        {
            // Both hidden actions below work only while connected.
            if (!IsConnected) return;
            // ModifierKeys must equal exactly Control, so Ctrl+Shift with the right button does
            // not open the custom query form.
            if (e.Button == System.Windows.Forms.MouseButtons.Right &&
                Control.ModifierKeys == Keys.Control)
            {
                fmCustomQueryForm fmcq = new fmCustomQueryForm(ref client);
                fmcq.Show();
            }
            // Ctrl+Shift+Alt with any mouse button reveals the developer menu. This check runs on
            // its own, and nothing here hides the menu again.
            if (Control.ModifierKeys == (Keys.Control | Keys.Shift | Keys.Alt))
                дляРазработчиковToolStripMenuItem.Visible = true;
        }

        public Form getCurrentMap()
        {
            Form frm = null;
            // Returns the first MDI child whose exact type is one of the four map forms, in
            // MdiChildren order. It returns null when no map is open.
            foreach (Form mdiChild in MdiChildren)
                if (mdiChild.GetType() == typeof(GMForm) ||
                    mdiChild.GetType() == typeof(GMO_Form)||
                    mdiChild.GetType() == typeof(WinGISForm) ||
                    mdiChild.GetType() == typeof(IngitForm))
                {
                    frm = mdiChild;
                    break;
                }
            return frm;
        }

        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            // Shown as a free window, the same as voiceStopsToolStripMenuItem_Click.
            fmAllVoiceStopsForm fmavs = new fmAllVoiceStopsForm(this);
            fmavs.Show();
        }

        private void журналДатчиковновыйToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same level-1 node rule as the other per-object commands. The data is shown by
            // ShowUnitsDataNew.
            if (ObjectsTreeView.SelectedNode == null || ObjectsTreeView.SelectedNode.Level != 1) return;
            fmObject fmobj = (fmObject)ObjectsTreeView.SelectedNode.Tag;
            ShowUnitsDataNew(fmobj);
        }

        private void fillLocalStorageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // client is passed by value here, unlike most forms, which take it by ref.
            fmFillLocalStorageForm form = new fmFillLocalStorageForm(AllGroups, this, client);
            form.Show();
        }

        private void fmWeightReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmNewWeightReportForm fm = new fmNewWeightReportForm(AllGroups,ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void fuelReportNewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmNewFuelReportForm2 fm = new fmNewFuelReportForm2(AllGroups,ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void fullFuelReportNewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmNewFullFuelReportForm fm = new fmNewFullFuelReportForm(AllGroups,ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void fmWorkReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmWorkTimeReportForm fm = new fmWorkTimeReportForm(AllGroups,ref client, this);
            fm.MdiParent = this;
            fm.Show();          
        }

        private void allcamsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmTelriNixCamsForm fm = new fmTelriNixCamsForm(this);
            // this.Left and this.Bottom are run through PointToScreen. The form is then placed 50
            // px to the right and its own height plus 150 px above that point. With a point of
            // (100, 900) and a form height of 300, the location becomes (150, 450).
            Point screenPoint = new Point(this.Left, this.Bottom);
            screenPoint = this.PointToScreen(screenPoint);
            fm.SetDesktopLocation(screenPoint.X+50, screenPoint.Y - fm.Height-150);
            fm.Show();         

        }
        private void allDivisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmAllDivisionsForm fm = new fmAllDivisionsForm(ref client, allDivisions, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void allTelriNixEventsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmAllKUSPCardsForm fm = new fmAllKUSPCardsForm(allKUSPCards, this);
            // Show(this) makes the main window the owner, so the list stays above it and is
            // minimized with it.
            fm.Show(this);
        }

        private void telriNixDivision_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripButton tsb = sender as ToolStripButton;
            // The button turns red on every change of Checked, both checking and unchecking.
            // Nothing here restores the color.
            tsb.BackColor = Color.Red;
        }

        private void telriNixTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                telriNixTimebutton.ForeColor = Color.White;
                // The button shows local wall-clock time in 24-hour HH:mm. Any exception from
                // updating it is ignored.
                telriNixTimebutton.Text = DateTime.Now.ToString("HH:mm");
            }
            catch { }
        }

        public void showCamsOnMap(bool hideOnly)
        {
            try
            {
                // One try covers the whole loop, so an error on one map form stops the processing
                // of the remaining forms and goes to OnError with false.
                foreach (Form frm in MdiChildren)
                    if (frm.GetType() == typeof(WinGISForm) ||
                        frm.GetType() == typeof(IngitForm) ||
                        frm.GetType() == typeof(GMForm)||
                        frm.GetType()==typeof(GMO_Form))
                    {
                        // Existing camera objects are removed first so repeated calls do not stack
                        // duplicates. With hideOnly set, the loop stops after removal for each
                        // form.
                        MapsPattern.RemoveAllCamsObjects(frm);
                        if (hideOnly)
                            continue;
                        MapsPattern.ShowCamsObjects(frm, allCamsGroup);
                    }
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
        }

        private void canva_OverlayCamPoint(int x, int y, List<fmCam> cam)
        {            
            // A click over no cameras does nothing. Several cameras are wrapped in a single
            // fmCamGroup for the search form shown at the cursor. Exactly one camera opens its
            // viewer directly, owned by this window.
            if (cam.Count == 0)
                return;            
            if (cam.Count > 1)
            {
                fmCamGroup cg = new fmCamGroup();
                cg.cams = cam;

                List<fmCamGroup> camG = new List<fmCamGroup>();
                camG.Add(cg);
                fmSearchCamForm frm = new fmSearchCamForm(camG, this);
                frm.SetDesktopLocation(Cursor.Position.X, Cursor.Position.Y);
                frm.Show();
            }
            else
            {
                fmTelriNixActiveXForm sf = new fmTelriNixActiveXForm(cam[0]);
                sf.Show(this);  
            }
        }

        private void toolStripButton15_Click(object sender, EventArgs e)
        {
            // This toolbar button reuses the menu handler, so both open the same card list.
            allTelriNixEventsToolStripMenuItem_Click(sender, e);
        }

        public void redrawAllEvents()
        {
            try
            {
                foreach (Form frm in MdiChildren)
                    if (frm.GetType() == typeof(WinGISForm) ||
                         frm.GetType() == typeof(IngitForm) ||
                         frm.GetType() == typeof(GMForm)||
                         frm.GetType()==typeof(GMO_Form))
                    {
                        // Same remove-then-show order as showCamsOnMap, so each redraw reflects
                        // the current allKUSPCards without leaving stale markers.
                        MapsPattern.RemoveAllTelriNixEvents(frm);
                        MapsPattern.ShowTelriNixEvents(frm, allKUSPCards);
                    }
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
        }

        private void canva_OverlayTelriNixEvent(int x, int y, List<fmKUSPCard> sle)
        {
            // Exactly one card opens that card. Any other count, including zero, opens the list
            // form with whatever was passed.
            if (sle.Count == 1)
            {
                fmKUSPCardForm frm = new fmKUSPCardForm(sle[0],this);
                frm.Show(this);
            }
            else
            {
                fmAllKUSPCardsForm form = new fmAllKUSPCardsForm(sle,this);
                form.Show();
            }
        }

        private void toolStripButton16_Click(object sender, EventArgs e)
        {
            // Delegates to the camera menu handler so both entry points position the form the same
            // way.
            allcamsToolStripMenuItem_Click(sender, e);
        }

        private void agroZonesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                // The elapsed time of each load is appended to agro.log in the startup folder as a
                // TimeSpan. The second timing also includes checkAgroZonesPoints. The file is
                // appended to and never trimmed here.
                DateTime start = DateTime.Now;
                List<fmAgroCulture> cultures = client.getAllCultures(Login);
                File.AppendAllText(Application.StartupPath + "\\agro.log", String.Format("getAllCultures: {0}\r\n",DateTime.Now - start));
                start = DateTime.Now;
                List<fmAgroZoneGroupClass> groups = client.getAllAgroGroups(Login);
                // groups is passed by ref, so checkAgroZonesPoints may adjust or replace the list
                // before the form receives it.
                checkAgroZonesPoints(ref groups);
                File.AppendAllText(Application.StartupPath + "\\agro.log", String.Format("getAllAgroGroups: {0}\r\n",DateTime.Now - start));
                fmAllAgroZonesForm frm = new fmAllAgroZonesForm(client, this, groups, cultures);
                frm.MdiParent = this;
                frm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex,true);
            }
        }

        private void agroCultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                // Loads the same data as the agro zones item, including the checkAgroZonesPoints
                // pass, but without timing.
                List<fmAgroCulture> cultures = client.getAllCultures(Login);
                List<fmAgroZoneGroupClass> groups = client.getAllAgroGroups(Login);
                checkAgroZonesPoints(ref groups);
                fmAllCulturesForm frm = new fmAllCulturesForm(ref client, cultures, groups);
                frm.MdiParent = this;
                frm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void agroTilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                List<fmAgroTailClass> tails = client.loadAllAgroTiles(Login);
                fmAllAgroTailsForm frm = new fmAllAgroTailsForm(client, tails);
                frm.MdiParent = this;
                frm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void regTilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                List<fmAgroTailClass> tails = client.loadAllAgroTiles(Login);
                // Both range bounds are today's local midnight, DateTime.Now.Date, with no UTC
                // conversion.
                List<fmRegAgroTile> regTails = client.loadAllRegTiles(Login, DateTime.Now.Date, DateTime.Now.Date);
                fmRegTilesJournalForm frm = new fmRegTilesJournalForm(regTails, client, this.AllGroups, tails);
                frm.MdiParent = this;
                frm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void setObjToZonesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                List<fmAgroZoneGroupClass> groups = client.getAllAgroGroups(Login);
                // Both lists are loaded before the form is built, so a failure in either one opens
                // nothing and is reported.
                List<fmSetObjToAgroZoneClass> stoas = client.loadAllObjsToZones(Login);
                fmSetObjsToAgroZonesForm frm = new fmSetObjsToAgroZonesForm(client, AllGroups, groups, stoas);
                frm.MdiParent = this;
                frm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void fmAgroZonesReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The constructor is inside try, so an exception thrown while building the report
                // form is reported instead of escaping the click.
                fmAgroZonesReportForm fm = new fmAgroZonesReportForm(AllGroups, ref client, this);
                fm.MdiParent = this;
                fm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void fmDriversRepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                fmDriversReportForm fm = new fmDriversReportForm(AllGroups, ref client, this);
                fm.MdiParent = this;
                fm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void fmDevStatReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                fmDeviceStatusReportForm fm = new fmDeviceStatusReportForm(AllGroups, ref client, this);
                fm.MdiParent = this;
                fm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void toolStripButton17_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmAddrByCoordForm fm = new fmAddrByCoordForm(ref client, this);
            fm.Show(this);
        }

        private void fmMozTaskWayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmNewTaskWayMozReportForm fm = new fmNewTaskWayMozReportForm(AllGroups, ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void fmDisconnRepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            fmDisconnectReportForm fm = new fmDisconnectReportForm(AllGroups, ref client, this);
            fm.MdiParent = this;
            fm.Show();
        }

        private void fmDiagrReportToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // The diagram form receives three fixed TimeSpan values instead of data from the
            // client, and no connection check is made.
            fmWorkTimeDiagrammForm fm = new fmWorkTimeDiagrammForm(new TimeSpan(7,10,9),
                new TimeSpan(10,50,19), new TimeSpan(6,30,9));
            fm.MdiParent = this;
            fm.Show();
        }

        private void voiceStopsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmAllVoiceStopsForm form = new fmAllVoiceStopsForm(this);
            form.Show();
        }

        private void regDriverJournalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                DateTime start = DateTime.Now;
                // Same day range as the task list: local 00:00:00 to 23:59:59 converted to UTC.
                // The three loads that follow all have to succeed before the journal opens.
                DateTime sd = new DateTime(start.Year, start.Month,
                start.Day, 0, 0, 0).ToUniversalTime();
                DateTime ed = new DateTime(start.Year, start.Month,
                    start.Day, 23, 59, 59).ToUniversalTime();
                List<fmDriverRegClass> dr = client.loadAllRegDrivers(Login, sd, ed);
                List<fmRouteClass> routes = client.getRoutes(Login);
                List<fmDriver> drs = client.getAllDrivers(Login, true);
                fmDriverRegJournalForm form = new fmDriverRegJournalForm(dr, client, routes, drs);
                form.MdiParent = this;
                form.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void fmDriverIdentReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Drivers are loaded without a connection check, but inside the try, so a failure
                // is reported rather than thrown.
                List<fmDriver> drs = client.getAllDrivers(Login, true);
                fmDriversIdentReportForm fm = new fmDriversIdentReportForm(AllGroups, ref client, this, drs);
                fm.MdiParent = this;
                fm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void toolStripButton18_Click(object sender, EventArgs e)
        {
            // Toggles the second toolbar and splitter1 together. It does not apply the
            // telriNixUseObjects override used by toolStripButton7_Click.
            toolStripContainer2.Visible = !toolStripContainer2.Visible;
            splitter1.Visible = !splitter1.Visible;
        }

        private void tempReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                fmTermoReportForm fm = new fmTermoReportForm(AllGroups, ref client, this);
                fm.MdiParent = this;
                fm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void vINcodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // searchFieldEnum values are used directly as ImageList indexes. This relies on the
            // enum order matching the image order.
            searchField = searchFieldEnum.SF_VIN;
            SearchSplitButton.Image = SearchFieldsImageList.Images[(int)searchField];
        }

        private void stateNumberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchField = searchFieldEnum.SF_StateNumber;
            SearchSplitButton.Image = SearchFieldsImageList.Images[(int)searchField];
        }

        private void descriptionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            searchField = searchFieldEnum.SF_Description;
            SearchSplitButton.Image = SearchFieldsImageList.Images[(int)searchField];
        }

        private void SearchSplitButton_ButtonClick(object sender, EventArgs e)
        {
            // The search form opens at the mouse position. It receives this window and can read
            // the chosen searchField from it.
            fmSearchObjectForm fso = new fmSearchObjectForm(AllGroups, this);
            fso.SetDesktopLocation(Cursor.Position.X, Cursor.Position.Y);
            fso.Show();
        }

        private void fmDriverCardsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection())
            {
                return;
            }
            try
            {
                // Cards are loaded before the form is built. A failure is reported through OnError
                // and no form opens.
                List<fmDriverCard> dcs = client.loadAllDriverCards(Login);
                fmAllDriverCardsForm frm = new fmAllDriverCardsForm(ref client, dcs);
                frm.MdiParent = this;
                frm.Show();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

    }
}
