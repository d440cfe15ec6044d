/*
 * Builds a report of visits by vehicles to user-defined objects over the period set in the main
 * form. OnLoad fills two check-box trees, vehicles grouped by vehicle group and user objects
 * grouped by user object group. CreateButton_Click collects the ticked leaf nodes and asks the
 * server for visit records, but only when the period or either selection differs from the previous
 * request; otherwise it reuses the cached records. generateReport turns the records into the
 * master table "Objects" (one row per user object) and the detail table "data" of dataSet1, which
 * are linked by uid, and then refreshes the viewer. The three Hashtables are filled by
 * generateReport and addActionPoint and hold per-user-object totals.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using FM_Library;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;

namespace ZenlaTor
{
    public partial class fmNewUserObjectsReportForm : Form
    {
        //=====================================================================================
        // Создание экземпляра формы,
        // Инициализация формы,
        // Установка глобальной переменной
        //=====================================================================================
        public fmNewUserObjectsReportForm(fmObjectGroupsGroup groups,ref fmServer client, MainForm main,List<UserObjectClass> userObjs,List<fmUserObjectGroupClass> userObjGroups)
        {
            // InitializeComponent has to run first, because it creates the trees, tables and
            // viewer that the other methods use.
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
            userObjects = userObjs;
            objGroups = userObjGroups;
        }
        //=====================================================================================
        // Заполнение дерева объектов
        //=====================================================================================
        List<fmObject> obj1 = new List<fmObject>();
        /// <summary>
        /// The user objects ticked at the last click. Like obj1, this list is refilled by each
        /// CreateButton_Click and passed to generateReport.
        /// </summary>
        List<UserObjectClass> userObjs1 = new List<UserObjectClass>();
        List<UserObjectClass> userObjects = new List<UserObjectClass>();
        List<fmUserObjectGroupClass> objGroups = new List<fmUserObjectGroupClass>();
        /// <summary>
        /// PrevSinceDate, PrevToDate, prev_obj and prev_userObjs together form the key of the
        /// cached data1, and they change only after a successful fetch. PrevSinceDate and
        /// PrevToDate also supply the period text of the report.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        private List<fmUserObjectReportInfo> data1 = new List<fmUserObjectReportInfo>();
        List<fmObject> prev_obj = new List<fmObject>();
        List<UserObjectClass> prev_userObjs = new List<UserObjectClass>();
        /// <summary>
        /// These are keyed by user object Uid. The values are boxed: an int count of sensor
        /// actions, an int count of visits, and a TimeSpan of total time spent at the object.
        /// </summary>
        Hashtable pointsActionTotal = new Hashtable();
        Hashtable pointsArriveTotal = new Hashtable();
        Hashtable pointsTimeTotal= new Hashtable();
        /// <summary>
        /// Rebuilds the vehicle tree so that each group has its vehicles as level-1 children, which
        /// is the level CreateButton_Click reads.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int i = 0;
                TreeNode gnode;
                fmObject selectObject=null;
                try
                {
                    // Pre-ticks the vehicle that is selected in the main form. If the selected
                    // node's Tag is not an fmObject, the cast throws, the empty catch swallows it,
                    // and nothing is pre-ticked.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selectObject = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }catch{}
                foreach (fmObjectGroup og in Groups.Groups)
                {
                    gnode = new TreeNode(og.Name);
                    gnode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", og.Name,og.fmObjects.Count);
                    gnode.Tag = og;

                    gnode.ImageIndex = -1;
                    foreach (fmObject o in og.fmObjects)
                    {
                        // Null entries are skipped. A group whose entries are all null ends up
                        // with no children and is not added to the tree.
                        if (o == null) continue;
                        TreeNode objNode = new TreeNode(o.Name);
                        objNode.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid.ToString() + "\nТелефон: " + o.Phone + "\nIMEI: " + o.IMEI + "\nОписание: " + o.Description + "\nЧисло датчиков: " + o.Sensors.Count.ToString();
                        objNode.Tag = o;
                           
                        if (selectObject!=null && o.Uid==selectObject.Uid)
                            objNode.Checked = true;
                        gnode.Nodes.Add(objNode);
                      
                    }
                    if (gnode.Nodes.Count>0)
                        ObjectsTreeView.Nodes.Add(gnode);
                    // Expands only the group whose Uid matches the selected vehicle's GroupId.
                    if (selectObject!=null && og.Uid==selectObject.GroupId)
                        gnode.Expand();
                    i++;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex,false);
            }
            // Sorting runs after the catch, so whatever nodes were added before an error still get
            // sorted.
            ObjectsTreeView.Sort();
        }
        //=====================================================================================
        // Заполнение дерева пользовательских объектов
        //=====================================================================================
        private void FillUserObjectsTree()
        {
            // Puts one root-level node per user object, with no grouping.
            try
            {
                userObjTreeView.Nodes.Clear();
                for (int i = 0; i < userObjects.Count; i++)
                {
                    TreeNode gnode = new TreeNode(userObjects[i].Name);
                    gnode.Tag = userObjects[i];
                    userObjTreeView.Nodes.Add(gnode);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex,false);
            }
            userObjTreeView.Sort();
        }
        /// <summary>
        /// Builds the user object tree as group nodes with the matching user objects under them. A
        /// user object whose userObjectGroupId matches no group does not appear in the tree. Group
        /// nodes are added even when they have no children.
        /// </summary>
        private void fillUserObjectsTreeNew()
        {
            userObjTreeView.Nodes.Clear();
            try
            {
                for (int j = 0; j < objGroups.Count; j++)
                {
                    TreeNode node = new TreeNode(objGroups[j].Name);
                    node.Tag = objGroups[j];
                    for (int i = 0; i < userObjects.Count; i++)
                    {
                        if (userObjects[i].userObjectGroupId == objGroups[j].Uid)
                        {
                            TreeNode gnode = new TreeNode(userObjects[i].Name);
                            // A null Address is replaced by an empty string in the object itself,
                            // so the Contains check that follows cannot meet null.
                            if (userObjects[i].Address == null) userObjects[i].Address = "";
                            string address = userObjects[i].Address;
                            // The token "%ingit" is replaced by an address that the main form
                            // computes from the object's first point, and the result is written
                            // back to Address. Because the token is then gone, a later fill does
                            // not compute the address again. This needs Points to have at least
                            // one entry; any exception ends the whole loop and goes to OnError.
                            if (address.Contains("%ingit"))
                            {
                                string CurAdr = "";
                                CurAdr =mainForm.GetCurrentAddress(userObjects[i].Points[0].Lat, userObjects[i].Points[0].Lon,false);
                                address = address.Replace("%ingit",CurAdr);
                                userObjects[i].Address = address;
                            }
                            gnode.Tag = userObjects[i];
                            node.Nodes.Add(gnode);
                        }
                    }
                    userObjTreeView.Nodes.Add(node);
                    
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex,true);
            }
            userObjTreeView.Sort();
        }
        //=====================================================================================
        // Функция проверки выбравшихся объектов
        //=====================================================================================
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Compares two vehicle lists as sets of Uids, ignoring order. For example, Uids {3,1}
            // and {1,3} are equal. Duplicates still count: {1,1} and {1,2} are not equal, because
            // the sorted lists differ at index 1.
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            if (objects.Count != otherObjects.Count)
                return false;
            for (int i = 0; i < objects.Count; i++)
            {
                uids1.Add(objects[i].Uid);
                uids2.Add(otherObjects[i].Uid);
            }
            uids1.Sort();
            uids2.Sort();
            bool result = true;
            for (int i = 0; i < uids1.Count; i++)
            {
                if (uids1[i] != uids2[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        //=====================================================================================
        // Создать отчет
        //=====================================================================================
        private void CreateButton_Click(object sender, EventArgs e)
        {
            try
            {
                // obj1 and userObjs1 are fields and are cleared here, so each click collects only
                // the currently ticked nodes. Only level-1 nodes are read;
                // group nodes at level 0 are skipped.
                obj1.Clear();
                userObjs1.Clear();
                for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                    for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                        if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        {
                            obj1.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                        }

                for (int i = 0; i < userObjTreeView.Nodes.Count; i++)
                    for (int j = 0; j < userObjTreeView.Nodes[i].Nodes.Count; j++)
                        if (userObjTreeView.Nodes[i].Nodes[j].Checked)
                        {
                            userObjs1.Add((UserObjectClass)userObjTreeView.Nodes[i].Nodes[j].Tag);
                        }

                // The period is read from the main form on every click. If nothing is ticked in
                // either tree, the method returns with no message.
                DateTime sinceTime = mainForm.getSinceTime();
                DateTime toTime = mainForm.getToTime();
                if (obj1.Count == 0) return;
                if (userObjs1.Count == 0) return;
                // A fresh server request is made only when the period, the set of ticked
                // vehicles or the set of ticked user objects differs from the last one. Otherwise
                // the report is rebuilt from data1 without a fetch.
                if (PrevSinceDate != sinceTime || PrevToDate != toTime || !equalsObjectsList(obj1, prev_obj)
                    || !userObjs1.Select(u => u.Uid).SequenceEqual(prev_userObjs.Select(u => u.Uid)))
                {
                    WaitForm w = new WaitForm();
                    w.Show(this);
                    try
                    {
                        // Before the server call, the main form's ping and refresh timers are
                        // stopped, and its refresh thread is aborted and waited on for up to 3
                        // seconds. The finally block restarts the ping timer and a new background
                        // refresh thread.
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = false;
                            mainForm.RefreshInfoTimer.Enabled = false;
                            try
                            {
                                if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                                if (mainForm.r_thread != null)
                                {
                                    mainForm.r_thread.Abort();
                                    mainForm.r_thread.Join(3000);
                                    mainForm.r_thread = null;
                                }
                            }
                            catch { }
                        }
                        // The period is sent in UTC, and generateReport converts the returned
                        // times back to local time.
                        data1=Client.getUserObjectReport(MainForm.Login, obj1, userObjs1, sinceTime.ToUniversalTime(), toTime.ToUniversalTime());
                        PrevSinceDate = sinceTime;
                        PrevToDate = toTime;
                        // prev_obj holds a copy of obj1, so later changes to obj1 do not change
                        // prev_obj.
                        prev_obj = new List<fmObject>(obj1);
                        prev_userObjs = new List<UserObjectClass>(userObjs1);
                        // Hides the left panel once data has arrived, so the docked viewer takes
                        // the whole form.
                        panel1.Visible = false;
                        generateReport(data1, obj1, userObjs1);
                    }
                    catch (Exception oe)
                    {
                        MainForm.OnError(oe,true);
                    }
                    finally
                    {
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = true;
                            ThreadStart ts = new ThreadStart(mainForm.StartRefreshInfo);
                            mainForm.r_thread = new Thread(ts);
                            mainForm.r_thread.IsBackground = true;
                            mainForm.r_thread.Start();
                        }
                        w.Close();
                    }
                }
                else generateReport(data1, obj1, userObjs1);
            }
            catch (Exception oe)
            {
                MainForm.OnError(oe,false);
            }
        }

        /// <summary>
        /// Fills the two report tables. It first adds master rows and resets the totals, then adds
        /// a detail row per visit record while accumulating totals, then applies the visited or
        /// not-visited filter and appends an "Итого" row per user object. Removals are collected
        /// and done after the loop, because removing rows while indexing through nObjectsTable
        /// would skip rows.
        /// </summary>
        public void generateReport(List<fmUserObjectReportInfo> data, List<fmObject> obj, List<UserObjectClass> userObjs)
        {
            // Генерация отчета
            try
            {
                // Both tables are cleared before the empty-data check, so when there is no data
                // the viewer gets empty tables.
                dataTable.Rows.Clear();
                nObjectsTable.Rows.Clear();
                if (data.Count == 0)
                {
                    MessageBox.Show("Нет данных для отчета");
                    return;
                }
                for (int i = 0; i < userObjs.Count; i++)
                {
                    DataRow nrow = nObjectsTable.NewRow();
                    nrow[nObjectUidColumn] = userObjs[i].Uid;
                    nrow[nObjectNameColumn] = userObjs[i].Name;
                    nrow[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    // The company file and logo are read again for every user object. The first
                    // line of the file is used as the company name, and if the file is empty a
                    // fixed name is used instead. If a file is missing, the exception aborts the
                    // report through the outer catch.
                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;
                    string[] companyData = File.ReadAllLines(companyPath, Encoding.Default);
                    string companyName = "ООО \"Пример\"";
                    if (companyData.Length > 0)
                        companyName = companyData[0];
                    nrow[nCompanyLogoColumn] = System.Drawing.Image.FromFile(logoPath);
                    nrow[nCompanyNameColumn] = companyName;
                    // The totals must be seeded here for every user object Uid. addActionPoint
                    // unboxes these entries, so a record whose pointUid is not among userObjs
                    // would fail and abort the report.
                    pointsActionTotal[userObjs[i].Uid] = 0; //число смен состояний датчиков
                    pointsArriveTotal[userObjs[i].Uid] = 0; // число посещений
                    pointsTimeTotal[userObjs[i].Uid] = new TimeSpan(); // время на объекте
                    nObjectsTable.Rows.Add(nrow);
                }
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow row = dataTable.NewRow();
                    row[nRelObjectUidColumn] = data[i].pointUid;
                    row[objNameColumn] = data[i].objName;
                    row[inputTimeColumn] = data[i].inTime.ToLocalTime();
                    row[outputTimeColumn] = data[i].outTime.ToLocalTime();
                    // Durations that are zero or negative are clamped to zero. For example, in at
                    // 10:00 and out at 09:50 gives -10 minutes, which is shown as 00:00:00 and
                    // adds nothing to the total.
                    TimeSpan dTime = data[i].outTime.ToLocalTime() - data[i].inTime.ToLocalTime();
                    if (dTime.TotalHours <= 0) dTime = new TimeSpan();
                    row[inTimeColumn] = timeSpanToStr(dTime);
                    // The vehicle's StateNumber is filled in only if the vehicle is found in
                    // Groups; otherwise numberColumn stays empty.
                    fmObject dataObject = Groups.getObject(data[i].objUid);
                    if (dataObject != null)
                        row[numberColumn] = dataObject.StateNumber;
                    row[numSensorActColumn] = data[i].numSensorAction;
                    addActionPoint(data[i].pointUid, data[i].numSensorAction, dTime);
                    dataTable.Rows.Add(row);
                }
                List<DataRow> forRemove = new List<DataRow>();
                for (int i = 0; i < nObjectsTable.Rows.Count; i++)
                {
                    // The visit count is the number of detail records added for this uid. A user
                    // object with no records keeps the seeded 0.
                    long uid = (long)nObjectsTable.Rows[i][nObjectUidColumn];
                    string name = nObjectsTable.Rows[i][nObjectNameColumn].ToString();
                    int arrive = (int)pointsArriveTotal[uid];
                    // With "only visited" ticked, user objects with 0 visits are marked for
                    // removal. The continue skips both the name suffix and the "Итого" row.
                    if (showVistiPointscheckBox.Checked)
                    {
                        if (arrive == 0)
                        {
                            forRemove.Add(nObjectsTable.Rows[i]);
                            continue;
                        }
                    }
                    // With "only not visited" ticked, all detail rows of a visited user object are
                    // removed at once, and its master row is marked for removal.
                    if (showNotVisistPointscheckBox.Checked)
                    {
                        if (arrive > 0)
                        {

                            List<DataRow> forRemove1 = new List<DataRow>();
                            for (int j = 0; j < dataTable.Rows.Count; j++)
                            {
                                if ((long)dataTable.Rows[j][nRelObjectUidColumn] == uid)
                                    forRemove1.Add(dataTable.Rows[j]);
                            }
                            for (int j = 0; j < forRemove1.Count; j++)
                            {
                                try
                                {
                                    dataTable.Rows.Remove(forRemove1[j]);
                                }
                                catch (Exception oe)
                                { 
                                    MainForm.OnError(oe,false);
                                }
                            }
                            forRemove.Add(nObjectsTable.Rows[i]);
                        }
                    }
                    // For example, "Склад" with 3 visits becomes "Склад (Число посещений: 3)".
                    name = name + " (Число посещений: " + arrive.ToString() + ")";
                    nObjectsTable.Rows[i][nObjectNameColumn] = name;

                    // The totals row reuses the detail table and carries the summed sensor actions
                    // and time for this uid.
                    DataRow row = dataTable.NewRow();
                    row[nRelObjectUidColumn] = uid;
                    row[objNameColumn] = "Итого";
                    row[numSensorActColumn] = pointsActionTotal[uid];
                    row[inTimeColumn] = timeSpanToStr((TimeSpan)pointsTimeTotal[uid]);
                    dataTable.Rows.Add(row);
                }
                for (int i = 0; i < forRemove.Count; i++)
                {
                    try
                    {
                        nObjectsTable.Rows.Remove(forRemove[i]);
                    }
                    catch (Exception oe)
                    {
                        MainForm.OnError(oe,false);
                    }
                }
                // The second check covers the case where the filter removed every user object.
                if (nObjectsTable.Rows.Count == 0)
                {
                    MessageBox.Show("Нет данных для отчета");
                    return;
                }
                reportViewer1.RefreshReport();
            }
            catch (Exception oe)
            {
                MainForm.OnError(oe,true);
            }
        }
        /// <summary>
        /// Drops fractions of a second and marks days with "д". For example, 1 day 2:03:04.7
        /// becomes "1.02:03:04" and then "1д 02:03:04". Under a day there is no dot, so 2:03:04.7
        /// gives "02:03:04". If the conversion fails, the untruncated text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string time = ts.ToString();
            try
            {
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);

                time = ts.ToString().Replace(".", "д ");
            }
            catch (Exception oe)
            {
                MainForm.OnError(oe,false);
            }
            return time;
        }
        /// <summary>
        /// Each call stands for one visit record. It adds num to the action total, adds 1 to the
        /// visit count and adds ts to the time total for pointUid, whose entries generateReport
        /// must already have seeded.
        /// </summary>
        private void addActionPoint(long pointUid, int num, TimeSpan ts)
        {
            int n = (int)pointsActionTotal[pointUid];
            n += num;
            pointsActionTotal[pointUid] = n;

            int a = (int)pointsArriveTotal[pointUid];
            a++;
            pointsArriveTotal[pointUid] = a;

            TimeSpan t = (TimeSpan)pointsTimeTotal[pointUid];
            t += ts;
            pointsTimeTotal[pointUid] = t;
        }
        //=====================================================================================
        // При загрузке формы
        //=====================================================================================
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load, so fmNewUserObjectsReportForm_Load runs inside this call,
            // before the code that follows.
            base.OnLoad(e);
            Icon = MainForm.formIcon;

            // Registers custom text-box adapters on the PDF, Excel, HTML and RTF export filter
            // types. This is done before any report is built or exported from this form.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            FillObjectsTree();
            fillUserObjectsTreeNew();
        }

        private void ObjectsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }

        private void fmNewUserObjectsReportForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
        }

        /// <summary>
        /// Ticking a group node sets the same state on all its children. Each child change raises
        /// AfterCheck again at level 1, where nothing happens, so the change goes only one level
        /// deep.
        /// </summary>
        private void userObjTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode tn in e.Node.Nodes)
                {
                    tn.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Keeps the two filters mutually exclusive. Unticking the other box raises its handler,
        /// whose condition is then false, so the changes stop there. The filter is applied at the
        /// next CreateButton_Click.
        /// </summary>
        private void showVistiPointscheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if(showVistiPointscheckBox.Checked && showNotVisistPointscheckBox.Checked)
                showNotVisistPointscheckBox.Checked = false;
        }

        private void showNotVisistPointscheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (showVistiPointscheckBox.Checked && showNotVisistPointscheckBox.Checked)
                showVistiPointscheckBox.Checked = false;
        }

        /// <summary>
        /// Same propagation as userObjTreeView_AfterCheck: a vehicle group's check state is copied
        /// to its vehicle nodes.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode tn in e.Node.Nodes)
                {
                    tn.Checked = e.Node.Checked;
                }
            }
        }
        
        
    }
}
