/*
 * Lets the user check objects in a tree of object groups, fetches their work and rest statistics
 * from the server for the main window's time range, and shows them in an inline report. OnLoad
 * registers custom text-box export adapters and fills the tree. CreateButton_Click collects the
 * checked objects, queries the server unless the range and selection match the last run, and then
 * calls generateReport. generateReport fills four tables of the shared DataSet: one company row,
 * rows per object and day in Objects, and per-zone rows in Data linked to their Objects row by a
 * combined id-and-day key. exportReport writes whatever the viewer currently holds, so it must
 * follow a generateReport call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using System.IO;
using System.Threading;
using FM_Library;

namespace ZenlaTor
{
    public partial class fmWorkTimeReportForm : Form
    {
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;

        /// <summary>
        /// PrevSinceDate, PrevToDate and prev_obj remember the last queried range and selection;
        /// CreateButton_Click skips the server call when all three match.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        private List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// The client is kept for the report request; the main form supplies the time range,
        /// connection state, timers and the selected object.
        /// </summary>
        public fmWorkTimeReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Rebuilds the tree with one root per non-empty group and one checkable child per non-null
        /// object; the object selected in the main window starts checked and its group starts
        /// expanded.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // очищаем дерево
                ObjectsTreeView.Nodes.Clear();
                // index is the position of the group node just added, since empty groups are
                // skipped; it stays valid because sorting happens only after the loop.
                int index = 0;
                TreeNode trNode;
                // объект, выбранный в главном окне
                fmObject selectedObject = null;
                // The main tree's selected node may hold something other than an fmObject, so a
                // failed cast is ignored and nothing is preselected.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selectedObject = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch
                {
                }
                // в цикле добавляем корневые элементы дерева - группы объектов
                foreach (fmObjectGroup gp in Groups.Groups)
                {
                    // добавляем в дерево текущую группу
                    // и настраиваем иконку группы
                    if (gp.fmObjects.Count == 0)
                        continue;

                    trNode = new TreeNode(gp.Name);
                    trNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", gp.Name, 
                        gp.fmObjects.Count);
                    trNode.Tag = gp;    // у корневых элементов поле Tag содержит сам объект группу


                    trNode.ImageIndex = -1;
                    // добавляем корневой элемент в дерево
                    ObjectsTreeView.Nodes.Add(trNode);
                    // в цикле по всем объектам текущей группы
                    foreach (fmObject o in gp.fmObjects)
                    {
                        if (o == null)
                            continue;
                        // добавляем дочерние объекты
                        trNode = new TreeNode(o.Name);
                        trNode.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid +
                            "\nТелефон: " + o.Phone + "\nIMEI: " + o.IMEI + "\nОписание: " + o.Description +
                            "\nЧисло датчиков: " + o.Sensors.Count;
                        trNode.Tag = o; // у дочерних элементов поле Tag содержит сам объект (класс fmObject)
                        if (selectedObject != null && o.Uid == selectedObject.Uid)
                            trNode.Checked = true;
                        ObjectsTreeView.Nodes[index].Nodes.Add(trNode);
                    }
                    if (selectedObject != null && gp.Uid == selectedObject.GroupId)
                        ObjectsTreeView.Nodes[index].Expand();
                    index++;
                }
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, false);
            }

            // Sorting happens after all nodes are placed by index; CreateButton_Click later walks
            // the sorted tree.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// The custom TextBox adapters must be registered before any exportReport call so that PDF,
        /// Excel, HTML and RTF output use them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            this.FillObjectsTree();
        }

        /// <summary>
        /// Compares selections by Uid regardless of order: both Uid lists are sorted and compared
        /// element by element, so {3,7} equals {7,3}, while {3,3} differs from {3,7}; lists of
        /// different length fail at once.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> list1tmp = new List<long>();
            List<long> list2tmp = new List<long>();
            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                list1tmp.Add(objects[i].Uid);
                list2tmp.Add(otherObjects[i].Uid);
            }
            list1tmp.Sort();
            list2tmp.Sort();
            bool equal = true;
            for (int i = 0; i < list1tmp.Count; i++)
            {
                if (list1tmp[i] != list2tmp[i])
                {
                    equal = false;
                    break;
                }
            }
            return equal;
        }

        /// <summary>
        /// Truncates to whole seconds and drops the seconds field: 1 day 2:03:04.7 becomes
        /// "1.02:03:04", then "1д 02:03:04", then "1д 02:03"; without days, 02:03:04 gives "02:03".
        /// If a step throws, the error is reported and the untrimmed ToString text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string res = ts.ToString();
            try
            {
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string strTime = ts.ToString().Replace(".", "д ");
                strTime = strTime.Remove(strTime.Length - 3);
                res = strTime;
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, false);
            }
            return res;
        }

        /// <summary>
        /// Only second-level nodes are read, so a group node's own check state matters only through
        /// the children it toggled; an empty selection does nothing.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objectsList = new List<fmObject>();
            // проходим всех выбранных объектов
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objectsList.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }

            if (objectsList.Count == 0) return;

            DateTime sinceTime = mainForm.getSinceTime(); // состояния с этого момента
            DateTime toTime = mainForm.getToTime(); // состояния до этого момента

            List<fmObjWorkTimeInfo> data = new List<fmObjWorkTimeInfo>();

            // On a repeat with the same range and objects, data stays empty and Objects and Data
            // keep their rows from the last run, so generateReport only rebuilds the company row
            // and refreshes the viewer.
            if (!(PrevSinceDate == sinceTime && PrevToDate == toTime && equalsObjectsList(prev_obj, objectsList)))
            {
                // Local UTC offset at the start time, e.g. 3 hours for UTC+3; the server gets both
                // bounds in UTC plus this offset in hours.
                TimeSpan ts = sinceTime - sinceTime.ToUniversalTime();
                WaitForm wf = new WaitForm();
                wf.Show(this);
                String errorMessage = null;
                try
                {
                    // While connected, the ping and refresh timers are disabled and the background
                    // refresh thread is aborted and awaited for up to 3000 ms so it does not run
                    // during the report request; failures while stopping are ignored.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null) {
                                mainForm.r_Timer.Stop();
                            }
                            if (mainForm.r_thread != null) {
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch {}
                    }
                    // запрос в базу данных
                    data = Client.getWorkTimeReport(MainForm.Login, objectsList, sinceTime.ToUniversalTime(),
                        toTime.ToUniversalTime(), ts.TotalHours);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
                finally
                {
                    // Runs on both success and failure: if still connected, the ping timer is
                    // re-enabled and StartRefreshInfo starts on a new background thread, then the
                    // wait form closes.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart threadDelegate = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(threadDelegate);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    wf.Close();
                }
                // errorMessage holds the text of an exception thrown by the request.
                if (errorMessage != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + errorMessage);
                    return;
                }
                // Old rows are cleared only after a successful fetch, so a failed request leaves
                // the previous report's tables in place.
                dataTable.Rows.Clear();
                objTable.Rows.Clear();
            }
            // The cache is updated on both paths; hiding tableLayoutPanel1 leaves only the viewer
            // on the form.
            PrevSinceDate = sinceTime;
            PrevToDate = toTime;
            prev_obj = objectsList;
            tableLayoutPanel1.Visible = false;
            generateReport(data);
        }

        public void generateReport(List<fmObjWorkTimeInfo> data)
        {
            try
            {
                // заполняем таблицу для отчета
                compDataTable.Rows.Clear();
                DataRow drComp = compDataTable.NewRow();

                // The period text comes from the cached range, so the caller must set
                // PrevSinceDate and PrevToDate first, as CreateButton_Click does.
                drComp[compPeriodColumn] = string.Format(@"{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                    PrevToDate.ToString("dd.MM.yy HH:mm"));
                string previewLogoPath = MainForm.logoPath;
                string destCompFilePath = MainForm.companyPath;
                string[] lines = { };
                // The company file is read with the system default code page and its first line
                // becomes the company name; a missing company or logo file throws and is reported
                // through OnError with true.
                lines = System.IO.File.ReadAllLines(destCompFilePath, System.Text.Encoding.Default);
                string compName = @"ООО ""Ромашка""";
                if (lines.Length > 0) compName = lines[0];
                drComp[compLogoColumn] = Image.FromFile(previewLogoPath);
                drComp[compNameColumn] = compName;
                compDataTable.Rows.Add(drComp);

                // Holds the ids of objects already written, used to print each object's name once.
                List<long> objectTemp = new List<long>();
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow drR = objTable.NewRow();

                    drR[objRestDistColumn] = fmUtils.doubleToStr(data[i].restDist);
                    drR[objRestFuelColumn] = fmUtils.doubleToStr(data[i].restFuel);
                    drR[objRestMotoColumn] = timeSpanToStr(data[i].restMoto);
                    drR[objRestParkColumn] = timeSpanToStr(data[i].restPark);
                    drR[objRestRunColumn] = timeSpanToStr(data[i].restRun);
                    drR[objWorkDistColumn] = fmUtils.doubleToStr(data[i].workDist);
                    drR[objWorkFuelColumn] = fmUtils.doubleToStr(data[i].workFuel);
                    drR[objWorkMotoColumn] = timeSpanToStr(data[i].workMoto);
                    drR[objWorkParkColumn] = timeSpanToStr(data[i].workPark);
                    drR[objWorkRunColumn] = timeSpanToStr(data[i].workRun);
                    // The key joins object id and day text, e.g. id 12 followed by that day's
                    // string; Objects has a unique constraint on this column, so two entries for
                    // the same object and day throw and stop the fill.
                    drR[nObjUidColumn] = data[i].objId.ToString() + data[i].day.ToString();
                    drR[nObjectNameColumn] = data[i].objName + " (" + data[i].workTime + ")";
                    // DateTime.MaxValue marks an object's whole-period total, which is always
                    // added; per-day entries, with their zone rows, are skipped unless the split
                    // box is checked.
                    if (data[i].day == DateTime.MaxValue)
                        drR[objWorkDataColumn] = "Итого";
                    else
                    {
                        drR[objWorkDataColumn] = data[i].day.ToLocalTime().ToString("dd.MM.yy");
                        if (!splitcheckBox.Checked)
                            continue;
                    }
                    // The parent row is added before its zone rows because the Data foreign key on
                    // ObRelUidColumn needs an existing Objects key while constraints are enforced.
                    objTable.Rows.Add(drR);
 
                    // The first row of each object keeps the name with flag "1"; later rows get
                    // flag "0" and an empty name, so the name prints once per object in data
                    // order.
                    if (!objectTemp.Contains(data[i].objId))
                        drR[objNeedNameColumn] = "1";
                    else
                    {
                        drR[objNeedNameColumn] = "0";
                        drR[nObjectNameColumn] = "";
                    }
                    objectTemp.Add(data[i].objId);

                    // Running sums over this entry's zones, written as the zone total row below.
                    double workDist = 0;
                    double workFuel = 0;
                    TimeSpan workTime = new TimeSpan();

                    double restDist = 0;
                    double restFuel = 0;
                    TimeSpan restTime = new TimeSpan();

                    for (int j = 0; j < data[i].zonesInfo.Count; j++)
                    {
                        DataRow dr = dataTable.NewRow();

                        dr[ZoneNameColumn] = data[i].zonesInfo[j].zoneName;
                        dr[ObRelUidColumn] = data[i].objId.ToString() + data[i].day.ToString();
                        dr[zoneRestDistColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].restDist);
                        dr[zoneRestFuelColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].restFuel);
                        dr[zoneRestTimeColumn] = timeSpanToStr(data[i].zonesInfo[j].restTime);
                        dr[zoneWorkDistColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].workDist);
                        dr[zoneWorkFuelColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].workFuel);
                        dr[zoneWorkTimeColumn] = timeSpanToStr(data[i].zonesInfo[j].workTime);

                        dataTable.Rows.Add(dr);

                        workDist += data[i].zonesInfo[j].workDist;
                        workFuel += data[i].zonesInfo[j].workFuel;
                        workTime += data[i].zonesInfo[j].workTime;

                        restDist += data[i].zonesInfo[j].restDist;
                        restFuel += data[i].zonesInfo[j].restFuel;
                        restTime += data[i].zonesInfo[j].restTime;

                    }
                    // The total row is added only when zone rows exist, so an entry without zones
                    // gets no Data rows at all.
                    if (data[i].zonesInfo.Count > 0)
                    {
                        DataRow dr = dataTable.NewRow();

                        dr[ZoneNameColumn] = "Итого";
                        dr[ObRelUidColumn] = data[i].objId.ToString() + data[i].day.ToString();
                        dr[zoneRestDistColumn] = fmUtils.doubleToStr(restDist);
                        dr[zoneRestFuelColumn] = fmUtils.doubleToStr(restFuel);
                        dr[zoneRestTimeColumn] = timeSpanToStr(restTime);
                        dr[zoneWorkDistColumn] = fmUtils.doubleToStr(workDist);
                        dr[zoneWorkFuelColumn] = fmUtils.doubleToStr(workFuel);
                        dr[zoneWorkTimeColumn] = timeSpanToStr(workTime);

                        dataTable.Rows.Add(dr);
                    }
                }

                // The viewer re-renders the inline report from the DataSet registered under
                // "Base".
                reportViewer1.RefreshReport();
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        /// <summary>
        /// Checking a group sets all its children; each child change raises this handler again at
        /// level 1, where it does nothing, so the cascade stops there.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode child in e.Node.Nodes)
                {
                    child.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// repType is matched case-insensitively; any other value writes no file.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            switch (repType.ToLower())
            {
                case "pdf":
                    pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    return;
                case "excel":
                    excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    return;
                case "rtf":
                    rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    return;
                case "html":
                    htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    return;
                case "csv":
                    csvExportFilter1.Export(reportViewer1.Document, filename, false);
                    return;
                case "emf":
                    emfExportFilter1.Export(reportViewer1.Document, filename, false);
                    return;
            }
        }
    }
}
