/*
 * Builds and shows a report on how objects moved through zones, in one of two modes chosen by
 * whether a zone list was passed in. With no zone list the left tree lists object groups and their
 * objects; with one it lists the zones, and the viewer switches to the second report template.
 * CreateButton_Click collects the checked nodes and asks the server for the report data, reusing
 * the last result when the period and object set are unchanged. generateReport then loads the
 * Objects, Data and Total tables that the report templates read, using info2 to add up per-zone
 * totals. Hyperlinks in the report open a route on a map chosen by the user, and exportReport
 * writes the rendered document to a file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace ZenlaTor
{
    public partial class fmOperatorsZonesReportForm : Form
    {
        #region Classes, Fields & Properties
        /// <summary>
        /// Running total for one zone, keyed by UId: how many visits, the summed distance and the
        /// summed time, plus the object Uid taken from the first visit that created the entry.
        /// </summary>
        class fmZoneInfo
        {
            public long UId;
            public string Name;
            public int count = 0;
            public double dist = 0;
            public TimeSpan time = TimeSpan.Zero;
            public long obUid = 0;
        }

        FM_Library.fmObjectGroupsGroup Groups;
        FM_Library.fmServer Client;
        MainForm mainForm;

        /// <summary>
        /// When null the form works in object mode; when set it works in zone mode and its entries
        /// fill the tree.
        /// </summary>
        List
            <FM_Library.fmAlarmFeature> zones = null;
        /// <summary>
        /// Period of the last successful request; both start as DateTime.MinValue, so the first
        /// click normally triggers a fetch.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Last server result, keyed by object Uid, each value cast to a List of
        /// fmZonesAndCPReportInfo in generateReport; it is reused when a new request is skipped.
        /// </summary>
        Hashtable data1 = new Hashtable();//информация для отчета
        List<FM_Library.fmObject> prev_obj = new List<FM_Library.fmObject>();//предыдущая информация

        Hashtable info = new Hashtable();//дополнительная информация об объекте (время, пройденные расстояния и т.п.)
        /// <summary>
        /// Filled by addToZoneInfo; in object mode it is flushed into Total and cleared after each
        /// object, in zone mode it is flushed once by fillTotalZones at the end.
        /// </summary>
        List<fmZoneInfo> info2 = new List<fmZoneInfo>();//дополнительная информация об объекте (время, пройденные расстояния и т.п.)


        #endregion

        #region .Ctors
        /// <summary>
        /// Only stores its arguments; the tree is filled later in OnLoad, once the form is loading.
        /// </summary>
        public fmOperatorsZonesReportForm(FM_Library.fmObjectGroupsGroup groups, ref FM_Library.fmServer client, MainForm main, List<FM_Library.fmAlarmFeature> op_zones)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
            zones = op_zones;
        }
        #endregion

        #region Functions & Procedures

        /// <summary>
        /// Завполняем дерево групп и объектов
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int cnt = 0; //индекс текущей отображаемой группы

                //запоминаем выбранный ранее объект
                TreeNode node;
                FM_Library.fmObject selectedObj = null;
                try
                {
                    // The main form's selected node is read so the same object can be pre-checked
                    // here; any failure reading it, such as a Tag that is not an fmObject, just
                    // leaves nothing selected.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selectedObj = (FM_Library.fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch
                {
                }


                foreach (FM_Library.fmObjectGroup g in Groups.Groups)
                {
                    // Groups with no objects get no node at all, so every top-level node in this
                    // tree has children.
                    if (g.fmObjects.Count == 0) continue;
                    //группы объектов
                    node = new TreeNode(g.Name);
                    node.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", g.Name, g.fmObjects.Count);
                    node.Tag = g;
                    node.ImageIndex = -1;
                    ObjectsTreeView.Nodes.Add(node);
                    TreeNode groupNode = node;

                    //объекты группы
                    foreach (FM_Library.fmObject o in g.fmObjects)
                    {
                        if (o == null) continue;
                        node = new TreeNode(o.Name);
                        node.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid.ToString() + "\nТелефон: " + o.Phone + "\nIMEI: " + o.IMEI +
                                "\nОписание: " + o.Description + "\nЧисло датчиков: " + o.Sensors.Count.ToString();
                        node.Tag = o;
                        // Matching is by Uid, so the object is found even if the group holds a
                        // different instance.
                        if (selectedObj != null && o.Uid == selectedObj.Uid) node.Checked = true;
                        // Children are added through the group node itself, so the group's
                        // position in a sorted tree does not matter.
                        groupNode.Nodes.Add(node);
                    }

                    //раскрываем группу объектов, если внутри нее был ранее выбран объект
                    if (selectedObj != null && g.Uid == selectedObj.GroupId) groupNode.Expand();

                    //переходим к следующей отображаемой группе
                    cnt++;

                }
            }

            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            // Sorting happens after the tree is built; the inserts above go through the group
            // nodes directly.
            ObjectsTreeView.Sort();
        }
        /// <summary>
        /// заполняем дерево районов реагирования
        /// </summary>
        private void FillZonesTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                TreeNode node;

                for (int i = 0; i < zones.Count; i++)
                {
                    //районы реагирования
                    node = new TreeNode(zones[i].Name);
                    node.Tag = zones[i];
                    // Zones with a Uid of zero or less are skipped, so the node created for them
                    // is thrown away.
                    if (zones[i].Uid <= 0) continue;
                    ObjectsTreeView.Nodes.Add(node);
                }
                ObjectsTreeView.Sort();
            }

            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            ObjectsTreeView.Sort();
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Icon = MainForm.formIcon;

            // Registers the custom TextBox adapters with the PDF, Excel, HTML and RTF filters
            // before any report can be built or exported. CSV and EMF get none.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(
                typeof
                    (PerpetuumSoft.Reporting.DOM.TextBox),
                typeof
                    (fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(
                typeof
                    (PerpetuumSoft.Reporting.DOM.TextBox),
                typeof
                    (fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(
                typeof
                    (PerpetuumSoft.Reporting.DOM.TextBox),
                typeof
                    (fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(
                typeof
                    (PerpetuumSoft.Reporting.DOM.TextBox),
                typeof
                    (fmCustomTextBoxWordAdapter));

            if (zones == null)
            {
                // The sorter must be in place before FillObjectsTree, which calls Sort at its end.
                ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
                FillObjectsTree();
            }
            else
            {
                this.Text = "Отчет по объектам в районе реагирования";
                FillZonesTree();
                // Zone mode renders with the second report slot; the designer wires the viewer to
                // the first.
                reportViewer1.Source = this.inlineReportSlot2;
            }
        }

        /// <summary>
        /// Compares the two lists as sets of Uids, ignoring order: [3, 1] and [1, 3] give true, and
        /// lists of different lengths return false at once. Both Uid lists are sorted and then
        /// compared position by position.
        /// </summary>
        private bool equalsObjectsList(List<FM_Library.fmObject> objects, List<FM_Library.fmObject> otherObjects)
        {
            List<long> ids1 = new List<long>();
            List<long> ids2 = new List<long>();

            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                ids1.Add(objects[i].Uid);
                ids2.Add(otherObjects[i].Uid);
            }
            ids1.Sort();
            ids2.Sort();
            bool res = true;
            for (int i = 0; i < ids1.Count; i++)
            {
                if (ids1[i] != ids2[i])
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Formats a duration as days, hours and minutes. For 1.02:03:04.5 the fraction is dropped
        /// first, giving 1.02:03:04; the dot becomes "д " and the trailing ":ss" is cut, giving "1д
        /// 02:03". If anything fails, the plain TimeSpan text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string s = ts.ToString();
            try
            {
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string s2 = ts.ToString().Replace(".", "д ");
                s2 = s2.Remove(s2.Length - 3);
                s = s2;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            return s;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<FM_Library.fmObject> obj = new List<FM_Library.fmObject>();
            bool eq = false;
            List<FM_Library.fmAlarmFeature> z = null;

            //заполняем список выбранных объектов (в отчет пойдут только объекты из этого списка)
            if (zones == null)
            {
                // Only second-level nodes, the objects, are collected; a checked group node
                // contributes nothing by itself, but AfterCheck has already checked its children.
                for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                    for (int b = 0; b < ObjectsTreeView.Nodes[i].Nodes.Count; b++)
                        if (ObjectsTreeView.Nodes[i].Nodes[b].Checked)
                        {
                            obj.Add((FM_Library.fmObject)ObjectsTreeView.Nodes[i].Nodes[b].Tag);

                        }
                // In zone mode eq stays false, so a new request is always sent there.
                eq = equalsObjectsList(prev_obj, obj);
            }
            else
            {
                z = new List<FM_Library.fmAlarmFeature>();
                // Zone nodes are all top level, so only the root collection is scanned.
                for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                    if (ObjectsTreeView.Nodes[i].Checked)
                    {
                        z.Add((FM_Library.fmAlarmFeature)ObjectsTreeView.Nodes[i].Tag);

                    }
            }

            DateTime sinceTime = mainForm.getSinceTime();
            DateTime toTime = mainForm.getToTime();
            // The server is asked again only if the period changed or the checked object set
            // differs from the last one; otherwise data1 from the previous request is reused.
            if (PrevSinceDate != sinceTime || PrevToDate != toTime || eq == false)
            {
                WaitForm waitform = new WaitForm();
                waitform.Show(this);
                string error = null;
    
                try
                {
                    //останавливаем автоматическое обновление координат
                    if (mainForm.IsConnected)
                    {
                      
                        // The periodic ping and refresh work of the main form is stopped for the
                        // length of the request. The refresh thread is given up to 3 seconds to
                        // finish and its reference is dropped.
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
                        catch
                        {
                        }
                    }
                    //запрашиваем данные
                    error = Client.getObjectsOperatorZonesReport(MainForm.Login, ref obj, sinceTime.ToUniversalTime(), toTime.ToUniversalTime(), out data1, z);
                    
                }
                catch (Exception ex)
                {
                    MainForm.OnError(ex, false);
                    error = ex.Message;
                }
                finally
                {
                    //восстанавливаем автоматическое обновление координат
                    if (mainForm.IsConnected)
                    {
                        // The ping timer is turned back on and a fresh background refresh thread
                        // is started whether or not the request succeeded. The wait form is closed
                        // either way.
                        mainForm.PingTimer.Enabled = true;
                        mainForm.r_thread = new System.Threading.Thread(new System.Threading.ThreadStart(mainForm.StartRefreshInfo));
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    waitform.Close();
                }

                if (error != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                    // Returning before the Prev fields are updated means the next click repeats
                    // the request.
                    return;
                }

            }
           
            // These must be set before generateReport, because it prints the period from
            // PrevSinceDate and PrevToDate.
            PrevSinceDate = sinceTime;
            PrevToDate = toTime;
            prev_obj = obj;
            // The selection panel is hidden so the docked viewer takes the whole form.
            tableLayoutPanel1.Visible = false;
            generateReport(data1, obj);

        }

        /// <summary>
        /// For each object that has entries in data, adds one Objects row, one Data row per visit
        /// and, in object mode, that object's Total rows. The relations on the Uid columns link
        /// child rows to their object. The company file and logo image are read again for every
        /// object.
        /// </summary>
        public void generateReport(Hashtable data, List<FM_Library.fmObject> obj)
        {
            try
            {
                
                for (int i = 0; i < obj.Count; i++)
                {
                    DataRow dataRow = objTable.NewRow();
                    dataRow[nObjUidColumn] = obj[i].Uid;
                    dataRow[nObjectNameColumn] = obj[i].Name;
                    dataRow[this.nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                                                                PrevToDate.ToString("dd.MM.yy HH:mm"));

                    //заполняем информацию о логотипе и названии компании
                    string logoName = MainForm.logoPath;
                    string companyName = MainForm.companyPath;
                    string[] lines = System.IO.File.ReadAllLines(companyName, System.Text.Encoding.Default);
                    string company = "ООО \"Пример\"";
                    // The first line of the company file is the company name; an empty file keeps
                    // the default text.
                    if (lines.Length > 0) company = lines[0];

                    //добавляем информацию о компании
                    dataRow[this.nCompanyLogoColumn] = Image.FromFile(logoName);
                    dataRow[this.nCompanyNameColumn] = company;


                    //обрабатываем информацию об объекте
                    List<FM_Library.fmZonesAndCPReportInfo> data_i = null;
                    if (data.ContainsKey(obj[i].Uid))
                        data_i = (List<FM_Library.fmZonesAndCPReportInfo>)data[obj[i].Uid];
                    // Objects with no entry in data get no Objects row; the row built above is
                    // simply discarded.
                    if (data_i == null) continue;

                    //если инфомация об объекте есть, то ее нужно вывести
                    objTable.Rows.Add(dataRow);

                    //из-за того, что таблица итогов меняется в зависимости от количества событий - 
                    //строки в ней добавляются динамически
                    //из-за этого строки из таблицы Total по-другому добавлялить не вужно, т.к. при добавлении строки
                    //в дочернюю таблицу, строка сразу же отобразится в отчете
                    for (int i1 = 0; i1 < data_i.Count; i1++)
                    {
                        DataRow dr = dataTable.NewRow();

                        dr[ZoneNameColumn] = data_i[i1].Name;
                        dr[RunColumn] = data_i[i1].begin.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                        // A visit whose end is DateTime.MinValue leaves Stop and Time empty in the
                        // row.
                        if (data_i[i1].end != DateTime.MinValue)
                            dr[StopColumn] = data_i[i1].end.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");

                        if (data_i[i1].end != DateTime.MinValue)
                            dr[TimeColumn] = (data_i[i1].end - data_i[i1].begin).ToString();
                        dr[DistColumn] = data_i[i1].dist;
                        dr[ObRelUidColumn] = data_i[i1].ObjUid;

                        dataTable.Rows.Add(dr);

                        TimeSpan t = data_i[i1].end - data_i[i1].begin;
                        // An unfinished visit still counts once in the totals but adds no time.
                        if (data_i[i1].end == DateTime.MinValue)
                            t = TimeSpan.FromSeconds(0);
                        addToZoneInfo(data_i[i1].Uid, data_i[i1].dist, t, data_i[i1].Name, data_i[i1].ObjUid);
                    }

                    //записываем в таблицу Total
                    if (zones == null)
                    {
                        // In object mode the totals belong to the current object only, so info2 is
                        // written out and emptied before the next object.
                        for (int i1 = 0; i1 < info2.Count; i1++)
                        {
                            DataRow dr = totalTable.NewRow();
                            dr[ObjToTotalUidColumn] = info2[i1].obUid;
                            dr[TotalDistColumn] = info2[i1].dist;
                            dr[TotalNumColumn] = info2[i1].count;
                            dr[TotalZoneNameColumn] = info2[i1].Name;
                            dr[TotalTimeColumn] = info2[i1].time.ToString();

                            totalTable.Rows.Add(dr);
                        }
                        info2.Clear();
                    }
                }
                //если по тем или иным причинам по объекту нет данных, создаем в таблице объектов пустую строку и 
                //ее выводим, т.к. иначе страница с данными не будет напечатана
                if (objTable.Rows.Count == 0)
                {
                    // Uses the first object's Uid and no name, so the page still prints with
                    // header data when nothing else has any data.
                    DataRow dataRow = objTable.NewRow();
                    dataRow[nObjUidColumn] = obj[0].Uid;
                    dataRow[this.nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                                                                PrevToDate.ToString("dd.MM.yy HH:mm"));

                    //заполняем информацию о логотипе и названии компании
                    string logoName = MainForm.logoPath;
                    string companyName = MainForm.companyPath;
                    string[] lines = System.IO.File.ReadAllLines(companyName, System.Text.Encoding.Default);
                    string company = "ООО \"Пример\"";
                    if (lines.Length > 0) company = lines[0];
                    dataRow[this.nCompanyLogoColumn] = Image.FromFile(logoName);
                    dataRow[this.nCompanyNameColumn] = company;

                    objTable.Rows.Add(dataRow);
                }

                // In zone mode info2 has gathered every object's visits, so one set of zone totals
                // is written after the loop.
                if (zones != null)
               //заполняем информацию
                fillTotalZones();
                //пересоздаем отчет, для автоматического разбиения страниц отчета
                reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }


        /// <summary>
        /// заполняем информацию по районам реагирования
        /// </summary>
        private void fillTotalZones()
        {
            try
            {
                // Each total row is linked to the object recorded by the first visit that created
                // that zone's entry.
                for (int i1 = 0; i1 < info2.Count; i1++)
                {
                    DataRow dr = totalTable.NewRow();
                    dr[ObjToTotalUidColumn] = info2[i1].obUid;
                    dr[TotalDistColumn] = info2[i1].dist; ;
                    dr[TotalNumColumn] = info2[i1].count;
                    dr[TotalZoneNameColumn] = info2[i1].Name;

                    dr[TotalTimeColumn] = info2[i1].time.ToString();

                    totalTable.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Adds one visit to the zone's running total, matched by zone uid. Two visits to zone 5 of
        /// 1.5 and 2.0 with 10 and 5 minutes give count 2, dist 3.5 and time 00:15:00. A new entry
        /// takes its name and object Uid from the first visit.
        /// </summary>
        private void addToZoneInfo(long uid, double dist, TimeSpan time, string Name, long obUid)
        {
            bool found = false;
            for (int i = 0; i < info2.Count; i++)
            {
                if (info2[i].UId == uid)
                {
                    found = true;
                    info2[i].count += 1;
                    info2[i].dist += dist;
                    info2[i].time += time;
                }
            }
            if (!found)
            {
                fmZoneInfo zi = new fmZoneInfo();
                zi.count = 1;
                zi.dist = dist;
                zi.Name = Name;
                zi.time = time;
                zi.UId = uid;
                zi.obUid = obUid;
                info2.Add(zi);
            }
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking a group node copies its state to its children; the AfterCheck events those
            // children raise have Level 1, so the cascade stops there.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            // The click is marked handled first, so the report manager's own hyperlink handling is
            // skipped.
            e.Handled = true;
            try
            {
                string s = e.Hyperlink;
                // The link text is split on '|' into an object Uid, a start time and an end time;
                // the dates are parsed with the current culture. An end of DateTime.MinValue opens
                // nothing.
                string[] links = s.Split('|');
                long UId = Convert.ToInt64(links[0]);
                DateTime date1 = Convert.ToDateTime(links[1]);
                DateTime date2 = Convert.ToDateTime(links[2]);
                if (date2 == DateTime.MinValue) return;
                
                FM_Library.fmObject obj = null;
                // The Uid is looked up in the groups passed to the constructor; unknown objects
                // are ignored.
                obj = Groups.getObject(UId);
                if (obj == null) return;
                getRoute(obj, date1, date2);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }

        }

        private void getRoute(FM_Library.fmObject obj, DateTime fromTime, DateTime toTime)
        {
            try
            {

                OpenedMapsForm omf = new OpenedMapsForm(mainForm);
                // The user picks an open map form; cancelling or picking none ends here.
                if (omf.ShowDialog(this) != DialogResult.OK) return;
                Form form = omf.getSelectedForm();
                if (form == null) return;
                form.Activate();
                // Lets the activation be processed before buildTrace is called.
                Application.DoEvents();

                // Times go back to UTC, matching the range used for the report request.
                mainForm.buildTrace(obj, fromTime.ToUniversalTime(), toTime.ToUniversalTime(), Color.Blue);

            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        public void exportReport(string filename, string repType)
        {
            // The type name is matched case-insensitively against six formats; any other value
            // returns without writing a file.
            switch (repType.ToLower())
            {
                case "pdf": pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "excel": excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "rtf": rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "html": htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "csv": csvExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "emf": emfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                default: return;
            }
        }
    }
}
