/*
 * A window that builds a summary report of object visits to map zones over the main window's
 * selected period. On load it registers custom text box export adapters and fills a checkbox tree
 * of object groups from the shared group list. The Create button collects the checked objects and
 * asks the server for per-visit rows, but only when the period or the object set differs from the
 * previous request. generateReport then folds those rows into one total per zone, zone type and
 * object, and writes them into the tables that the report viewer binds to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Graph;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.View;
using System.IO;
using System.Text;
using PerpetuumSoft.Reporting.Export;

namespace ZenlaTor
{
    /// <summary>
    /// Окно отчета по зонам на карте
    /// </summary>
    public partial class fmAvtoNavZonesReportForm : Form
    {
        /// <summary>
        /// Period of the last successful server request; together with prev_obj it decides whether
        /// the data in data1 can be reused without a new request.
        /// </summary>
        public DateTime PrevSinceDate = default(DateTime);
        public DateTime PrevToDate = default(DateTime);
        /// <summary>
        /// Raw per-visit rows from the last successful server request, reused when the period and
        /// object set have not changed.
        /// </summary>
        private List<fmZonesAndCPReportInfo> data1 = new List<fmZonesAndCPReportInfo>();
        private List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Per zone, zone type and object totals built by addToZoneInfo and read by generateReport
        /// to fill the report rows.
        /// </summary>
        private List<fmZoneInfo> info = new List<fmZoneInfo>();
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;

        /// <summary>
        /// Конструктор класса fmAvtoNavZonesReportForm
        /// </summary>
        /// <param name="groups">ссылка на группы объектов</param>
        /// <param name="client">ссылка на сервер</param>
        /// <param name="main">ссылка на главное окно</param>
        public fmAvtoNavZonesReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }
        /// <summary>
        /// Заполняет дерево ObjectsTreeView информацией о объектах
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Groups become top-level nodes and objects become their children, which is the
                // two-level shape that CreateButton_Click and ObjectsTreeView_AfterCheck walk.
                ObjectsTreeView.Nodes.Clear();
                int id = 0;
                TreeNode gr_n;
                fmObject selectedObject = null;
                // The cast throws when the main tree's selected node holds something other than an
                // fmObject, such as a group; the empty catch then leaves no object preselected.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selectedObject = (fmObject)(mainForm.ObjectsTreeView.SelectedNode.Tag);
                }
                catch
                {
                }
                foreach (fmObjectGroup group in Groups.Groups)
                {
                    // Groups with no objects get no node, so every top-level node has at least one
                    // child.
                    if (group.fmObjects.Count == 0)
                        continue;
                    gr_n = new TreeNode(group.Name);
                    gr_n.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", group.Name, group.fmObjects.Count);
                    gr_n.Tag = group;
                    gr_n.ImageIndex = -1;
                    foreach (fmObject obj in group.fmObjects)
                    {
                        if (obj != null)
                        {
                            TreeNode ob_n = new TreeNode(obj.Name);
                            ob_n.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid.ToString()
                                + "\nТелефон: " + obj.Phone + "\nIMEI: " + obj.IMEI
                                + "\nОписание: " + obj.Description
                                + "\nЧисло датчиков: " + obj.Sensors.Count.ToString();
                            ob_n.Tag = obj;
                            // The object selected in the main window starts checked, and its group
                            // is expanded below, so it can be reported at once.
                            if (selectedObject != null && obj.Uid == selectedObject.Uid)
                                ob_n.Checked = true;
                            gr_n.Nodes.Add(ob_n);
                        }
                    }
                    ObjectsTreeView.Nodes.Add(gr_n);
                    if (selectedObject != null && group.Uid == selectedObject.GroupId)
                        gr_n.Expand();
                    id++;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            // Sorting runs even after an error, on whatever nodes were added before it.
            ObjectsTreeView.Sort();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            // The custom TextBox adapters are registered before any report can be built or
            // exported, so PDF, Excel, HTML and RTF exports use them.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            FillObjectsTree();
        }
        /// <summary>
        /// Сравнение списков с объектами на равенство
        /// </summary>
        /// <param name="list1">списка объектов №1</param>
        /// <param name="list2"> списка объектов №2</param>
        /// <returns></returns>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Compares the sets of Uids regardless of order, for example lists with Uids [5, 2]
            // and [2, 5] both sort to [2, 5] and count as equal.
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();
            // Lists of different length differ at once, so the loop below can index both lists by
            // the same i.
            if (objects.Count != otherObjects.Count)
                return false;
            else
            {

                for (int i = 0; i < objects.Count; i++)
                {
                    l1.Add(objects[i].Uid);
                    l2.Add(otherObjects[i].Uid);
                }
                l1.Sort();
                l2.Sort();
                bool equal = true;
                for (int i = 0; i < l1.Count; i++)
                {
                    if (l1[i] != l2[i])
                    {
                        equal = false;
                        break;
                    }
                }
                return equal;
            }
        }
        /// <summary>
        /// перобразование timespan в строку
        /// </summary>
        /// <param name="ts">timespan</param>
        /// <returns></returns>
        private string timeSpanToStr(TimeSpan ts)
        {
            string strTime = ts.ToString();
            try
            {
                // Rebuilding from days, hours, minutes and seconds drops milliseconds. For 1 day
                // 2:05:30, TotalHours is about 26.09, so Hours is 26, Minutes is 5 and the result
                // is "26:05"; seconds are not shown.
                TimeSpan time = new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
                int Hours = (int)Math.Floor(time.TotalHours);
                int Minutes = (int)Math.Floor(time.TotalMinutes - Hours * 60);
                // "#00" gives at least two digits, so 3 hours becomes "03" and hours above 99 keep
                // all their digits.
                strTime = Hours.ToString("#00") + ":" + Minutes.ToString("00");
            }
            catch (Exception error)
            {
                MainForm.OnError(error,false);
            }
            return strTime;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objs = new List<fmObject>();
            // Only second-level nodes, which hold objects, are collected; group nodes are checked
            // only to toggle their children.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objs.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            // With nothing checked, the click does nothing and no server request is made.
            if (objs.Count == 0)
                return;
            DateTime since = mainForm.getSinceTime();
            DateTime to = mainForm.getToTime();
            // A new request is made only when the period or the checked object set changed;
            // because objs is never empty here, the first click always differs from the empty
            // prev_obj.
            if (PrevSinceDate != since || PrevToDate != to || (!equalsObjectsList(prev_obj, objs)))
            {
                // The local offset from UTC; for example, at UTC+3 this is 3 hours, and it goes to
                // the server as TotalHours alongside UTC bounds.
                TimeSpan diff = (since - since.ToUniversalTime());
                WaitForm waitForm = new WaitForm();
                waitForm.Show(this);
                string error = null;
                try
                {
                    if (mainForm.IsConnected)
                    {
                        // The main window's ping, refresh timer and refresh thread are paused
                        // while the report request uses the connection; the thread is given up to
                        // 3 seconds to finish after Abort.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    error = Client.getAvtoNavZonesReport(MainForm.Login, objs, since.ToUniversalTime(), to.ToUniversalTime(), out data1, diff.TotalHours);
                }
                finally
                {
                    // The finally block restarts pinging and a new background refresh thread even
                    // when the request throws, and always closes the wait window.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        System.Threading.ThreadStart SetStateTh = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(SetStateTh);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    waitForm.Close();
                }
                // On error the method returns before the Prev* fields are updated, so the next
                // click repeats the request.
                if (error != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                    return;
                }
            }
            // The period and object set are stored only after a successful request or a reuse of
            // data1; generateReport reads PrevSinceDate and PrevToDate for the caption.
            PrevSinceDate = since;
            PrevToDate = to;
            prev_obj = objs;
            // Hiding the left panel leaves the docked report viewer alone on the form.
            this.tableLayoutPanel1.Visible = false;
            generateReport(data1, objs);
        }
        /// <summary>
        /// Генерация отчета
        /// </summary>
        /// <param name="data">отчет</param>
        /// <param name="obj">объекты по которым бдут сгенерированы отчеты</param>
        public void generateReport(List<fmZonesAndCPReportInfo> data, List<fmObject> obj)
        {
            try
            {
                DataRow newRow = captTable.NewRow();
                // The caption row holds the period, the company name and the logo; dates use the
                // day.month.year hour:minute pattern, for example "01.02.24 08:00".
                newRow[captPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                string logoPath = MainForm.logoPath;
                string companyPath = MainForm.companyPath;
                // Only the first line of the company file is used; an empty file keeps the
                // built-in name from the next line.
                string[] lines = System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                string comp = "ООО \"Северный Сигнал\"";
                if (lines.Length > 0)
                    comp = lines[0];
                newRow[captLogoColumn] = Image.FromFile(logoPath);
                newRow[captNameColumn] = comp;
                captTable.Rows.Add(newRow);

                for (int i = 0; i < data.Count; i++)
                {
                    TimeSpan time = data[i].end - data[i].begin;
					// A visit whose end is DateTime.MinValue has no end, so its time counts as
					// zero instead of a negative span.
					if (data[i].end == DateTime.MinValue) time = new TimeSpan(0);
                    // Each visit row is merged into info, so a zone entered three times by one
                    // object becomes one row with count 3 and summed distance and times.
                    addToZoneInfo(data[i].zone_uid, data[i].type, data[i].dist, time, data[i].Name, data[i].ObjUid, data[i].motohours, data[i].dopDeviceHours);
                }
                for (int i = 0; i < info.Count; i++)
                {
                    DataRow row = dataTable.NewRow();
                    fmObject ob = Groups.getObject(info[i].obUid);
                    fmObjectGroup group = Groups.getGroup(ob.GroupId);
                    // The state number is shown when set; an empty one falls back to the object's
                    // name.
                    row[objNumberColumn] = ob.StateNumber;
                    if (ob.StateNumber == "")
                        row[objNumberColumn] = ob.Name;
                    row[objGroupColumn] = group.Name;
                    row[ZoneNameColumn] = info[i].Name;
                    row[ZoneTypeColumn] = zoneTypeToStr(info[i].type);
                    row[zonesCountColumn] = info[i].count;
                    // Summed distance is rounded to two decimals, for example 12.3456 becomes
                    // 12.35.
                    row[DistColumn] = Math.Round(info[i].dist, 2);
                    row[TimeColumn] = timeSpanToStr(info[i].time);
                    row[motoHoursColumn] = timeSpanToStr(info[i].motohours);
                    row[dopDeviceTimeColumn] = timeSpanToStr(info[i].dopDeviceHours);
                    dataTable.Rows.Add(row);
                }
                // The viewer re-reads the tables of dataSet1, which the report manager exposes as
                // "Base".
                reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        /// <summary>
        /// Данные о зоне, для статистики
        /// </summary>
        private class fmZoneInfo
        {
            public string Name;
            public long UId;
            public fmAlarmFeatureEnum type;
            public int count = 0;
            public long obUid = 0;
            public long zone_uid = 0;
            public TimeSpan time = default(TimeSpan);
            public TimeSpan motohours = default(TimeSpan);
            public TimeSpan dopDeviceHours = default(TimeSpan);
            public double dist = 0;
        }
        private void addToZoneInfo(long zone_uid, fmAlarmFeatureEnum type, double dist, TimeSpan time, string Name, long obUid, TimeSpan moto, TimeSpan dopDevice)
        {
            // Entries are keyed by zone, zone type and object together, and a new entry is added
            // only when no match exists, so at most one entry matches each key.
            bool find = false;
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].zone_uid == zone_uid && info[i].type == type && info[i].obUid == obUid)
                {
                    find = true;
                    info[i].count++;
                    info[i].dist += dist;
                    info[i].time += time;
                    info[i].dopDeviceHours += dopDevice;
                    info[i].motohours += moto;
                }
            }
            if (!find)
            {
                // A first visit starts the count at 1 with its own distance and times as the
                // totals.
                fmZoneInfo newInfo = new fmZoneInfo();
                newInfo.count = 1;
                newInfo.dist = dist;
                newInfo.Name = Name;
                newInfo.time = time;
                newInfo.type = type;
                newInfo.zone_uid = zone_uid;
                newInfo.obUid = obUid;
                newInfo.dopDeviceHours = dopDevice;
                newInfo.motohours = moto;
                info.Add(newInfo);
            }
        }
        private string zoneTypeToStr(fmAlarmFeatureEnum type)
        {
            string str = "";
            // Zone types not listed here map to an empty string in the report.
            switch (type)
            {
                case fmAlarmFeatureEnum.AF_AllowZone:
                    str = "Охр. зона";
                    break;
                case fmAlarmFeatureEnum.AF_CheckPoint:
                    str = "Контр. точка";
                    break;
                case fmAlarmFeatureEnum.AF_ForbiddenZone:
                    str = "Запр. зона";
                    break;
                case fmAlarmFeatureEnum.AF_MultZone:
                    str = "Сост. зона";
                    break;

            }
            return str;
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking or unchecking a group node applies the same state to all its objects; the
            // events this raises for child nodes do nothing because they are at level 1.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode n in e.Node.Nodes)
                {
                    n.Checked = e.Node.Checked;
                }
            }
        }

        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // Marking the click handled keeps the report library from taking its own action on
            // hyperlinks in the report.
            e.Handled = true;
        }
    }
}
