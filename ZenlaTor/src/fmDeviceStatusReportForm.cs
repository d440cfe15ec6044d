/*
 * Builds a device-status report. The Create button pauses the main form's background refresh,
 * fetches per-object status records from the server, then restarts the refresh and fills the
 * designer-bound Objects and Data tables behind the report viewer. An object counts as out of
 * contact when its last packet is older than the day limit in MinParkingUpDown, and the single
 * Data row carries the totals. OnLoad registers custom text-box adapters for four exporters, and
 * exportReport writes the rendered document to a file in one of six formats.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using PerpetuumSoft.Reporting.Components;     // ReportManager
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Pdf;     // PdfExportFilter
using PerpetuumSoft.Reporting.Export.Excel;       // ExcelExportFilter
using PerpetuumSoft.Reporting.Export.Html;        // HtmlExportFilter
using PerpetuumSoft.Reporting.Export.Rtf;         // RtfExportFilter

namespace ZenlaTor
{
    public partial class fmDeviceStatusReportForm : Form
    {
        /// <summary>
        /// Keeps the group tree, server client and main form for later calls; the client arrives by
        /// ref, but only its value at this moment is stored.
        /// </summary>
        public fmDeviceStatusReportForm(FM_Library.fmObjectGroupsGroup groups, ref FM_Library.fmServer client, MainForm main)
        {
            InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            this.mainForm = main;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.Icon = MainForm.formIcon;

            // Called on the filter types rather than on this form's filter instances, and repeated
            // on every load of the form.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            this.ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
        }

        /// <summary>
        /// Builds a checkable tree of the non-empty groups and their objects, pre-checks the object
        /// selected in the main form's tree and expands that object's group.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                // Index of the group node just added; it rises only after a node is added, so
                // Nodes[n] stays correct when empty groups are skipped. For example, with groups A
                // (empty) and B, B lands at index 0 and n is 0 when its objects are added.
                int n = 0;
                TreeNode TreeNodeGroup;
                FM_Library.fmObject MainObj = null;
                // Any failure reading the main form's selection is swallowed and leaves MainObj
                // null, so no object is pre-checked and no group is expanded.
                try
                {
                    if ((mainForm.ObjectsTreeView.SelectedNode != null) && (mainForm.ObjectsTreeView.SelectedNode.Tag != null))
                        MainObj = (FM_Library.fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }

                foreach (FM_Library.fmObjectGroup Group in Groups.Groups)
                {
                    if (Group.fmObjects.Count == 0) continue;
                    TreeNodeGroup = new TreeNode(Group.Name);
                    TreeNodeGroup.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", Group.Name, Group.fmObjects.Count);
                    TreeNodeGroup.Tag = Group;
                    TreeNodeGroup.ImageIndex = -1;
                    ObjectsTreeView.Nodes.Add(TreeNodeGroup);

                    foreach (FM_Library.fmObject obj in Group.fmObjects)
                    {
                        if (obj == null)
                            continue;

                        TreeNode TreeNodeObject = new TreeNode(obj.Name);
                        TreeNodeObject.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid.ToString() + "\nТелефон: "
                            + obj.Phone + "\nIMEI: " + obj.IMEI + "\nОписание: " + obj.Description + "\nЧисло датчиков: "
                            + obj.Sensors.Count;
                        TreeNodeObject.Tag = obj;
                        if (MainObj != null && obj.Uid == MainObj.Uid)
                            TreeNodeObject.Checked = true;
                        ObjectsTreeView.Nodes[n].Nodes.Add(TreeNodeObject);

                    }
                    if (MainObj != null && Group.Uid == MainObj.GroupId)
                        ObjectsTreeView.Nodes[n].Expand();
                    n++;
                }
            }
            catch (Exception ex) { MainForm.OnError(ex, false); }
            // Runs even after an error above, ordering nodes with the sorter installed in OnLoad.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Treats both lists as multisets of Uid, ignoring order. With [3,1] and [1,3], both sort
        /// to [1,3] and the result is true. Different lengths return false at once, and [1,1]
        /// against [1,2] gives false.
        /// </summary>
        private bool equalsObjectsList(List<FM_Library.fmObject> objects, List<FM_Library.fmObject> otherObjects)
        {
            List<long> ids1 = new List<long>();
            List<long> ids2 = new List<long>();
            if (objects.Count != otherObjects.Count)
                return false;
            for (int i = 0; i < objects.Count; i++)
            {
                ids1.Add(objects[i].Uid);
                ids2.Add(otherObjects[i].Uid);
            }
            ids1.Sort();
            ids2.Sort();
            bool f = true;
            for (int i = 0; i < ids1.Count; i++)
            {
                if (ids1[i] != ids2[i])
                {
                    f = false;
                    break;
                }
            }
            return f;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<FM_Library.fmObject> selObjects = new List<FM_Library.fmObject>();

            // The date range is clamped to now and only stored in PrevSinceDate and PrevToDate;
            // the server request below takes just the login.
            DateTime sinceDate = mainForm.getSinceTime();
            DateTime toDate = mainForm.getToTime();
            if (toDate > DateTime.Now)
                toDate = DateTime.Now;
            List<FM_Library.fmDeviceStatusReportInfo> data = new List<FM_Library.fmDeviceStatusReportInfo>();

            WaitForm waitform = new WaitForm();
            waitform.Show(this);
            try
            {
                // Stops the ping and refresh timers and r_Timer, then aborts the refresh thread
                // and waits up to 3 seconds for it, so it does not run alongside the report
                // request. Errors while stopping are ignored.
                if (mainForm.IsConnected)
                {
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
                data = Client.getDeviceStatusReport(MainForm.Login);

            }
            finally
            {
                // While still connected, this restarts the ping timer and a new background thread
                // running StartRefreshInfo even if the fetch threw. The wait form closes in every
                // case.
                if (mainForm.IsConnected)
                {
                    mainForm.PingTimer.Enabled = true;
                    System.Threading.ThreadStart ts = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                    mainForm.r_thread = new System.Threading.Thread(ts);
                    mainForm.r_thread.IsBackground = true;
                    mainForm.r_thread.Start();
                }
                waitform.Close();
            }

            // These are stored before the empty check, so they update even when no data came back.
            // selObjects is still the empty list created above.
            PrevSinceDate = sinceDate;
            PrevToDate = toDate;
            prev_obj = selObjects;
            if (data.Count == 0)
            {
                MessageBox.Show("Нет данных для построения отчета");
                return;
            }
            
            // Hides the selection panel so the docked viewer fills the form.
            tableLayoutPanel1.Visible = false;
             generateReport(data);
        }

        /// <summary>
        /// Appends one Objects row per record and one Data totals row, then refreshes the viewer.
        /// Neither table is cleared here, so each call adds to rows already present. Any failure,
        /// such as a missing company or logo file, goes to MainForm.OnError.
        /// </summary>
        public void generateReport(List<FM_Library.fmDeviceStatusReportInfo> data)
        {
            try
            {
                
                string logoPath = MainForm.logoPath;
                string companyPath = MainForm.companyPath;
                // The first line of the company file gives the name. An empty file keeps the
                // default, and a missing file throws.
                string[] lines = File.ReadAllLines(companyPath, Encoding.Default);
                string companyName = "ООО \"Пример Связь\"";
                if (lines.Length > 0)
                    companyName = lines[0];
                Image img = Image.FromFile(logoPath);
                int nums = 0;
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow row = objTable.NewRow();
                    row[nObjUidColumn] = data[i].objId;
                    row[nObjectNameColumn] = data[i].objName;
                    row[nGroupNameColumn] = data[i].groupName;
                    // Only dates after the year 2000 are shown, so default or unset packet times
                    // leave the cell empty.
                    if (data[i].lastPaket.Year > 2000)
                        row[nLastPaketColumn] = data[i].lastPaket.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                    // Subtracts lastPaket from the current UTC time and compares the fractional
                    // days with the spinner value cast to int. With a limit of 3, a packet 3.5
                    // days old gives 3.5 > 3, so "Нет связи" with stat 0. A packet 2 days old
                    // counts as in work and raises nums.
                    if ((DateTime.Now.ToUniversalTime()-data[i].lastPaket).TotalDays>(int)MinParkingUpDown.Value)
                    {
                        row[nStatusColumn] = "Нет связи";
                        row[nStatColumn] = 0;
                    }
                    else
                    {
                        row[nStatusColumn] = "В работе";
                        row[nStatColumn] = 1;
                        nums++;
                    }
                    // The same Image instance is placed in every row.
                    row[nCompanyLogoColumn] = img;
                    row[nCompanyNameColumn] = companyName;
                    // Row numbers are 1-based strings, in the order the server returned the
                    // records.
                    row[nNumColumn] = (i + 1).ToString();
                    FM_Library.fmObject tmpObj = Groups.getObject(data[i].objId);
                    // Fills IMEI only for objects found in Groups. Each Replace works on the
                    // result of the one before, in the order written.
                    if (tmpObj!=null)
                        row[IMEIColumn] =tmpObj.IMEI.Replace("hiton", "").Replace("nuc", "").Replace("granit", "").Replace("ap", "").Replace("agv7", "").Replace("gtvt", "").Replace("loc", "").Replace("statt", "").Replace("itx8", "");
                    objTable.Rows.Add(row);
                }
                // Totals come from the loop. For example, 10 records with 7 in work give a total
                // of 10, not working 3 and working 7.
                DataRow totalRow = dataTable.NewRow();
                totalRow[totalCountColumn] = data.Count;
                totalRow[notWorkColumn] = data.Count-nums;
                totalRow[workColumn] = nums;
                dataTable.Rows.Add(totalRow);

                reportViewer1.RefreshReport();
            }
            catch (Exception ex) { MainForm.OnError(ex, true); }
        }

        /// <summary>
        /// Checking or unchecking a group node copies its state to each child. The children's own
        /// AfterCheck events have Level 1, so they stop here.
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

        /// <summary>
        /// repType is matched case-insensitively. Unknown types write nothing, and every branch
        /// exports the viewer's current document.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            switch (repType.ToLower())
            {
                case "pdf":
                    {
                        pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    }
                    break;
                case "excel":
                    {
                        excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    }
                    break;
                case "rtf":
                    {
                        rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    }
                    break;
                case "html":
                    {
                        htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    }
                    break;
                case "csv":
                    {
                        csvExportFilter1.Export(reportViewer1.Document, filename, false);
                    }
                    break;
                case "emf":
                    {
                        emfExportFilter1.Export(reportViewer1.Document, filename, false);
                    }
                    break;
            }
        }
    }
}
