/*
 * Lets the user tick tracked objects in a tree grouped by object group, then builds a lateness
 * report for the period chosen on the main form. OnLoad registers the export adapters and fills
 * the tree. CreateButton_Click collects the ticked objects, asks the server for route report data,
 * and passes it to generateReport. generateReport fills the two DataTables of dataSet1, which
 * reportManager exposes to the report under the name "Objects". PrevSinceDate and PrevToDate
 * remember the last period: the server is queried only when that period changes, and the same
 * values become the period line printed on the report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows.Forms;

using FM_Library;
using PerpetuumSoft.Reporting.Components;

using System.Text;

namespace ZenlaTor
{
    public partial class fmElectroLateReportForm : Form
    {
        /// <summary>
        /// Source of the groups and objects that FillObjectsTree turns into tree nodes.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;

        /// <summary>
        /// Both start as DateTime.MinValue, so the first click on Create with any other period
        /// queries the server.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        List<fmObject> prev_obj = new List<fmObject>();

        public fmElectroLateReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Rebuilds the tree as one top-level node per non-empty group, with one child per non-null
        /// object, each node's Tag holding its group or object. The object selected in the main
        /// form's tree is matched by Uid and pre-checked, and its group is matched by GroupId and
        /// expanded. Any failure is passed to MainForm.OnError, and the tree is still sorted
        /// afterwards.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int i = 0;
                TreeNode group;
                fmObject registeredSelectedObject = null;
                // This has its own try, so a failure here (for example, a Tag that is not an
                // fmObject) only leaves nothing preselected, and the tree is still built.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null &&
                        mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        registeredSelectedObject = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                foreach (fmObjectGroup gr in Groups.Groups)
                {
                    // Skipping empty groups means every top-level node has at least one object
                    // child.
                    if (gr.fmObjects.Count == 0)
                    {
                        continue;
                    }
                    group = new TreeNode(gr.Name);
                    group.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", gr.Name, gr.fmObjects.Count);
                    group.Tag = gr;
                    group.ImageIndex = -1;
                    foreach (fmObject o in gr.fmObjects)
                    {
                        if (o == null) continue;
                        TreeNode node = new TreeNode(o.Name);
                        node.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid.ToString() + "\nТелефон: " + o.Phone + "\nIMEI: " + o.IMEI + "\nОписание: " + o.Description + "\nЧисло датчиков: " + o.Sensors.Count.ToString();
                        node.Tag = o;
                        if (registeredSelectedObject != null && o.Uid == registeredSelectedObject.Uid)
                            node.Checked = true;
                        group.Nodes.Add(node);
                    }
                    ObjectsTreeView.Nodes.Add(group);
                    if (registeredSelectedObject != null && gr.Uid == registeredSelectedObject.GroupId)
                        group.Expand();
                    i++;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }

            // TreeView.Sort orders both the group nodes and their children alphabetically by text.
            ObjectsTreeView.Sort();
        }

        private void fmNewRouteReportForm_Load(object sender, EventArgs e)
        {
           
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Icon = MainForm.formIcon;
                        
            // The four registrations tie the report TextBox element to custom adapters for PDF,
            // Excel, HTML and RTF export; they are made before any report can be generated.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            FillObjectsTree();
        }

        /// <summary>
        /// Treats both lists as multisets of Uid: it copies the Uids, sorts them and compares them
        /// pairwise. For example, [3,1] and [1,3] are equal, while [1,1] and [1,2] are not. Lists
        /// of different lengths return false before any copying.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<Int64> sorted1 = new List<Int64>();
            List<Int64> sorted2 = new List<Int64>();
            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                sorted1.Add(objects[i].Uid);
                sorted2.Add(otherObjects[i].Uid);
            }
            sorted1.Sort();
            sorted2.Sort();
            bool equals = true;
            for (int i = 0; i < sorted1.Count; i++)
            {
                if (sorted1[i] != sorted2[i])
                {
                    equals = false;
                    break;
                }
            }
            return equals;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> selected_objects = new List<fmObject>();
            // Only second-level nodes (objects) are collected; a group's check box matters only
            // through ObjectsTreeView_AfterCheck, which copies its state to the children.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        selected_objects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }
            // With nothing ticked, the click does nothing and shows no message.
            if (selected_objects.Count == 0)
                return;
            DateTime sinceDate = mainForm.getSinceTime();
            DateTime toDate = mainForm.getToTime();
            List<fmRouteReportInfo> responce=new List<fmRouteReportInfo>();

            // The server is contacted only when the period differs from the last one recorded.
            if (PrevSinceDate != sinceDate || PrevToDate != toDate)
            {
                TimeSpan ts = sinceDate - sinceDate.ToUniversalTime();
                WaitForm wForm = new WaitForm();
                wForm.Show(this);
                string ex = null;
                try
                {
                    // While the server call runs, the main form's ping and refresh timers are
                    // stopped and its refresh thread is aborted; the finally block restarts the
                    // ping timer and a new refresh thread.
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
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // The period is sent in UTC; generateReport turns the returned times back to
                    // local time with ToLocalTime.
                    responce = Client.getRouteReport(MainForm.Login, selected_objects, sinceDate.ToUniversalTime(), toDate.ToUniversalTime());
                }
                catch (Exception exc)
                {
                    ex = exc.Message;
                }
                finally
                {
                    // The wait form closes whether the request succeeds or fails; the refresh
                    // thread is recreated as a background thread running StartRefreshInfo only if
                    // the main form is still connected.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart r_thread_start = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(r_thread_start);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    wForm.Close();
                }
                // On failure the method returns before PrevSinceDate and PrevToDate are updated,
                // so the next click queries the server again.
                if (ex != null)
                {
                    System.Windows.Forms.MessageBox.Show("Ошибка при генерации отчета.\n" + ex);
                    return;
                }
            }
            PrevSinceDate = sinceDate;
            PrevToDate = toDate;
            prev_obj = selected_objects;
            // Hiding the left panel lets the report viewer, docked Fill, take the whole form.
            tableLayoutPanel1.Visible = false;
            generateReport(responce,selected_objects);
        }

        /// <summary>
        /// Adds one header row (company name, logo, period) to companyTable and one row per
        /// distinct route start to lateDataTable, then refreshes the viewer. The period line comes
        /// from PrevSinceDate and PrevToDate, so those must be set before the call. Any exception,
        /// such as a missing company or logo file, goes to MainForm.OnError.
        /// </summary>
        public void generateReport(List<fmRouteReportInfo> data, List<fmObject> obj)
        {
            try
            {
                DataRow rowCompany = companyTable.NewRow();


                string iconPath = MainForm.logoPath;
                string companyPath = MainForm.companyPath;
                string[] company_strings = System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                // The fixed name is used only when the company file is empty; the file's first
                // line wins otherwise.
                string companyName = "ООО \"Северный Узел\"";
                if (company_strings.Length > 0)
                    companyName = company_strings[0];
                rowCompany[companyNameColumn] = companyName;
                rowCompany[companyLogoColumn] = System.Drawing.Image.FromFile(iconPath);
                rowCompany[periodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                    PrevToDate.ToString("dd.MM.yy HH:mm"));
                companyTable.Rows.Add(rowCompany);

                List<string> reports_ids = new List<string>();

                for (int i = 0; i < data.Count; i++)
                {
                    // The key joins the route id and planned start time as strings; only the first
                    // entry for each key becomes a row.
                    string rep_id=data[i].routeId.ToString()+data[i].planBegTime.ToString();
                    if (reports_ids.Contains(rep_id)) continue;
                    DataRow row = lateDataTable.NewRow();
                    row[lateLateTimeColumn] = data[i].opozdMinutes;
                    // The number comes from the position in data, so skipped duplicates leave
                    // gaps: if entry 1 repeats entry 0, the rows are numbered 1 and 3.
                    row[lateNumColumn] = i + 1;
                    row[lateObjNameColumn] = data[i].objName;
                    row[latePodachaPlanColumn] = data[i].plan_podacha.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                    row[latePodachaRealColumn] = data[i].podacha.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                    row[lateRouteDirectColumn] = data[i].routeName + " (" + data[i].direction + ")";
                    row[lateRouteStartColumn] = data[i].planBegTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm");                    
                    lateDataTable.Rows.Add(row);
                    reports_ids.Add(rep_id);
                }
                reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }     

        /// <summary>
        /// Ticking or unticking a group sets all of its children to match. Changing a child does
        /// not update its group, and the child's own AfterCheck event does nothing because its
        /// Level is 1.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }
    }
}
