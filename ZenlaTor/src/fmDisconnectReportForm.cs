/*
 * Builds a report of connection-loss intervals for objects chosen in a checkbox tree. On load the
 * tree is filled from the object groups, and the object selected in the main form's tree is
 * checked in advance. The create button collects the checked objects and takes the period from the
 * main form. It then either asks the server for intervals or reuses the last result when the
 * period and the object set are unchanged. While it asks, the main form's ping timer and refresh
 * thread are stopped and afterwards restarted. generateReport fills the company, object and
 * interval tables that the report viewer reads, and sums per-object totals for each cause in
 * objInfo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;
using System.Data.SQLite;
using PerpetuumSoft.Reporting.DOM;
using System.Data;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Text;
using System.Collections;

namespace ZenlaTor
{
    public partial class fmDisconnectReportForm : Form
    {
        /// <summary>
        /// Running totals for one object: the number of intervals and their summed duration for
        /// each cause code, filled by addObjInfo.
        /// </summary>
        class objDisconnInfo
        {
            public int gpsCount = 0;
            public TimeSpan gpsTime = new TimeSpan();
            public int gsmCount = 0;
            public TimeSpan gsmTime = new TimeSpan();
            public int pwrCount = 0;
            public TimeSpan pwrTime = new TimeSpan();
        }

        /// <summary>
        /// Maps an object uid (boxed long) to its objDisconnInfo; generateReport clears it, and
        /// addObjInfo fills it for each interval kept in the report.
        /// </summary>
        private Hashtable objInfo = new Hashtable();

        /// <summary>
        /// Period, objects and data of the last request that returned rows. CreateButton_Click
        /// compares against them to skip a repeat server call, and generateReport prints
        /// PrevSinceDate and PrevToDate as the report period, so they must be set before it runs.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        private List<fmObject> prev_obj = new List<fmObject>();
        private List<fmDisconnectInfoClass> prev_data = new List<fmDisconnectInfoClass>();
        private fmObjectGroupsGroup Groups;
        private fmServer Client;

        private MainForm mainForm;

        /// <summary>
        /// client arrives by ref, but only its current value is stored, so a later reassignment of
        /// the caller's variable is not seen here.
        /// </summary>
        public fmDisconnectReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;

            // Makes the PDF, Excel, HTML and RTF exports render report TextBox items through the
            // custom adapters; this happens before the tree is filled.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            FillObjectsTree();
        }

        /// <summary>
        /// Adds one root node per group that has at least one object and one child per non-null
        /// object, with the group or object in Tag. Any error is passed to OnError without
        /// rethrowing, and the tree is sorted in either case.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int iCount = 0;
                TreeNode kNode;
                fmObject selObj = null;
                try
                {
                    // If the selected node's Tag is not an fmObject, the cast throws, the empty
                    // catch swallows it, and nothing is pre-checked.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch
                {
                }

                foreach (fmObjectGroup i in Groups.Groups)
                {
                    if (i.fmObjects.Count == 0)
                        continue;

                    kNode = new TreeNode(i.Name);
                    kNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", i.Name, i.fmObjects.Count);
                    kNode.Tag = i;
                    kNode.ImageIndex = -1;

                    foreach (fmObject o in i.fmObjects)
                    {
                        if (o != null)
                        {
                            TreeNode otn = new TreeNode(o.Name);
                            otn.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid + "\nТелефон: " + o.Phone + "\nIMEI: " + o.IMEI + "\nОписание: " + o.Description + "\nЧисло датчиков: " + o.Sensors.Count;
                            otn.Tag = o;

                            if (selObj != null && o.Uid == selObj.Uid)
                                otn.Checked = true;

                            kNode.Nodes.Add(otn);
                        }
                    }


                    ObjectsTreeView.Nodes.Add(kNode);
                    // Expands only the group whose uid matches the preselected object's GroupId.
                    if (selObj != null && i.Uid == selObj.GroupId)
                        kNode.Expand();
                    iCount++;
                }
            }
            catch (Exception ex)
            { MainForm.OnError(ex, false); }

            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares the two lists as multisets of uids: both are mapped to uids, sorted and
        /// compared position by position. Example: {3,1} vs {1,3} sorts to [1,3] twice and gives
        /// true; {1,1} vs {1,2} gives false. Lists of different length return false before any
        /// sorting.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> list1_ids = new List<long>();
            List<long> list2_ids = new List<long>();

            if (objects.Count != otherObjects.Count)
                return false;

            for (int i = 0; i < objects.Count; i++) 
            {
                list1_ids.Add(objects[i].Uid);
                list2_ids.Add(otherObjects[i].Uid);
            }
            list1_ids.Sort();
            list2_ids.Sort();

            bool retVal = true;

            for (int i = 0; i < list1_ids.Count; i++) 
            {
                if (list1_ids[i] != list2_ids[i])
                {
                    retVal = false;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads only second-level nodes, so a group checkbox matters only through the AfterCheck
        /// handler that checks its children. With nothing checked the click does nothing.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objects = new List<fmObject>();
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            if (objects.Count == 0)
                return;
            DateTime SinceDate = mainForm.getSinceTime();

            DateTime ToDate = mainForm.getToTime();
            if (ToDate > DateTime.Now)
            { ToDate = DateTime.Now; }

            List<fmDisconnectInfoClass> data = new List<fmDisconnectInfoClass>();

            // если запрос повторяется - возьмем данные, которые уже получили
            if (PrevSinceDate != SinceDate || PrevToDate != ToDate || !equalsObjectsList(prev_obj, objects))
            {
                TimeSpan ts = SinceDate - SinceDate.ToUniversalTime();

                {
                    WaitForm w = new WaitForm();
                    w.Show(this);
                    string errorstr = null;
                    try
                    {
                        // приостановим общение с сервером
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = false;
                            mainForm.RefreshInfoTimer.Enabled = false;

                            try
                            {
                                if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                                if (mainForm.r_thread != null)
                                {
                                    // The refresh thread is aborted and joined for up to 3
                                    // seconds. Any exception in this block is ignored, so the
                                    // server request still runs.
                                    mainForm.r_thread.Abort();
                                    mainForm.r_thread.Join(3000);
                                    mainForm.r_thread = null;
                                }
                            }
                            catch
                            {
                            }
                        }

                        // The server gets UTC bounds; generateReport turns the returned start and
                        // stop times back into local time.
                        data = Client.getDisconnectReport(MainForm.Login, objects, SinceDate.ToUniversalTime(), ToDate.ToUniversalTime());
                    }
                    catch (Exception ex)
                    {
                        errorstr = ex.Message;
                    }
                    finally
                    {
                        // возобновим общение с сервером
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = true;
                            // Restarting always creates a new background thread running
                            // StartRefreshInfo rather than reusing the old one, which was set to
                            // null above.
                            System.Threading.ThreadStart threadDelegate = new ThreadStart(mainForm.StartRefreshInfo);
                            mainForm.r_thread = new Thread(threadDelegate);
                            mainForm.r_thread.IsBackground = true;
                            mainForm.r_thread.Start();
                        }
                        w.Close();
                    }

                    // When the request throws, data stays empty and this message is shown with
                    // the error text.
                    if (data.Count == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Нет данных для отчета.\n" + errorstr);
                        return;
                    }
                }
            }
            

            else
                data = prev_data;

            // Reached only with non-empty data, because an empty or failed request returns above,
            // so the cache keeps the previous successful request.
            PrevSinceDate = SinceDate;
            PrevToDate = ToDate;
            prev_obj = objects;
            prev_data = data;

            // The left panel is hidden so the docked viewer fills the form; nothing shown here
            // makes it visible again.
            tableLayoutPanel1.Visible = false;
            generateReport(data);
        }

        /// <summary>
        /// Clears all tables and objInfo, adds one company row, then one Data row per interval that
        /// passes the minimum-duration filter, then copies the per-object totals into the Objects
        /// rows. The company name is the first line of the company file, read with the system
        /// default encoding, and the name literal is used when that file is empty. A missing file
        /// or logo throws, goes to OnError, and the viewer is not refreshed.
        /// </summary>
        public void generateReport(List<fmDisconnectInfoClass> data)
        {
            try
            {
                List<long> objUids = new List<long>();
                dataTable.Clear();
                objTable.Clear();
                compDataTable.Clear();
                objInfo.Clear();
                // сначала формируем строку компании
                DataRow crow = compDataTable.NewRow();
                crow[compPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                string filepath = MainForm.logoPath;
                string infoPath = MainForm.companyPath;
                string[] ss = File.ReadAllLines(infoPath, Encoding.Default);
                string name = "ООО \"Пример-Сервис\"";
                if (ss.Length > 0)
                    name = ss[0];

                crow[compLogoColumn] = Image.FromFile(filepath);
                crow[compNameColumn] = name;
                compDataTable.Rows.Add(crow);

                for (int i = 0; i < data.Count; i++)
                {
                    // Compares the duration in minutes with the box value cut to an int. With 5, a
                    // 4.9-minute interval is skipped and a 5-minute one is kept. Skipped intervals
                    // also stay out of the totals, since addObjInfo runs below.
                    if ((data[i].stopTime - data[i].startTime).TotalMinutes < (int)(minTimenumericUpDown.Value))
                        continue;
                    // objUids keeps one Objects row per uid even when an object's intervals are
                    // not consecutive; Relation1 links Data rows to it through ObRelUidColumn.
                    if (!objUids.Contains(data[i].objUid))
                    {
                        DataRow row = objTable.NewRow();
                        row[nObjUidColumn] = data[i].objUid;
                        row[nObjectNameColumn] = data[i].objName; 
                        objTable.Rows.Add(row);

                        objUids.Add(data[i].objUid);

                    }
                    DataRow drow = dataTable.NewRow();
                    drow[ObRelUidColumn] = data[i].objUid;
                    // Times are stored as formatted local-time strings, not as DateTime values.
                    drow[StartColumn] = data[i].startTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                    drow[EndColumn] = data[i].stopTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                    drow[ParkColumn] = timeSpanToStr(data[i].stopTime - data[i].startTime);
                    drow[AddressColumn] = data[i].text;
                    addObjInfo(data[i]);
                    dataTable.Rows.Add(drow);
                }

                // теперь добавим справочную информацию
                for (int i = 0; i < objTable.Rows.Count;i++)
                {
                    long uid = (long)objTable.Rows[i][nObjUidColumn];
                    // Each object row got its uid from a kept interval, and addObjInfo ran for
                    // that interval, so an entry is normally present.
                    if (objInfo.ContainsKey(uid))
                    {
                        objDisconnInfo obi = (objDisconnInfo)objInfo[uid];
                        objTable.Rows[i][gpsCountColumn] = obi.gpsCount;
                        objTable.Rows[i][gpsTimeColumn] = timeSpanToStr(obi.gpsTime);
                        objTable.Rows[i][gsmCountColumn] = obi.gsmCount;
                        objTable.Rows[i][gsmTimeColumn] = timeSpanToStr(obi.gsmTime);
                        objTable.Rows[i][pwrCountColumn] = obi.pwrCount;
                        objTable.Rows[i][pwrTimeColumn] = timeSpanToStr(obi.pwrTime);
                    }
                }


                inlineReportSlot1.ReportName = "Отчет по разрывам связи";
                reportViewer1.RefreshReport();

            }
            catch (Exception ex)
            { MainForm.OnError(ex, true); }
        }

        /// <summary>
        /// Takes the object's existing totals or a new zeroed entry, adds the interval to the cause
        /// it matches, and stores the entry back. A cause code other than 0, 1 or 2 still creates
        /// an entry, but with zero counts.
        /// </summary>
        private void addObjInfo(fmDisconnectInfoClass info)
        { 
            // objInfo is a field and is cleared at the start of each report.
            objDisconnInfo odi = new objDisconnInfo();
            if (objInfo.ContainsKey(info.objUid))
                odi = (objDisconnInfo)objInfo[info.objUid];

            // 0- gps, 1- связи, 2- питания
            if (info.couseCode == 0)
            {
                odi.gpsCount++;
                odi.gpsTime += info.stopTime - info.startTime;
            }
            if (info.couseCode == 1)
            {
                odi.gsmCount++;
                odi.gsmTime += info.stopTime - info.startTime;
            }
            if (info.couseCode == 2)
            {
                odi.pwrCount++;
                odi.pwrTime += info.stopTime - info.startTime;
            }

            objInfo[info.objUid] = odi;
        }

        /// <summary>
        /// Gives every direct child the parent's check state. Setting Checked raises AfterCheck
        /// again for each child, so deeper levels follow as well.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            for (int i = 0; i < e.Node.Nodes.Count; i++)
                e.Node.Nodes[i].Checked = e.Node.Checked;
        }

        /// <summary>
        /// Cuts the span to whole seconds and formats it as [d.]hh:mm:ss. It then replaces the day
        /// dot with "д " and drops the last three characters (":ss"). Example: 1 day 2 h 5 min 30.7
        /// s gives "1.02:05:30", then "1д 02:05:30", then "1д 02:05". 45 minutes gives "00:45". If
        /// anything throws, the untruncated ts.ToString() is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string dd_hh_mm = ts.ToString();
            try
            {
                ts = TimeSpan.FromSeconds((int)(ts.TotalSeconds));
                string dd_hh_mm_ss = ts.ToString().Replace(".", "д ");
                dd_hh_mm_ss = dd_hh_mm_ss.Remove(dd_hh_mm_ss.Length - 3);
                dd_hh_mm = dd_hh_mm_ss;
            }
            catch (Exception ex)
            { MainForm.OnError(ex, false); }
            return dd_hh_mm;
        }
    }
}
