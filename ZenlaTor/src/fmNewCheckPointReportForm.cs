/*
 * Builds a check-point report for objects the user ticks in a two-level group/object tree, over
 * the period chosen on the main window. The create handler gathers the ticked objects and asks the
 * server for records only when the period or the object set differs from the last successful run;
 * otherwise it reuses the cached result. The main window's ping, refresh timers and refresh thread
 * are paused during the request and restarted afterwards. generateReport turns the objects,
 * records and per-zone running totals into three linked tables and refreshes the viewer. A
 * hyperlink clicked in the report draws that object's route for the linked interval on a map
 * window the user picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Check-point report window. Ticked objects and the main window's period are sent to the
    /// server, and the result fills the Objects, Data and Total tables that the inline report reads
    /// through the "Base" data source.
    /// </summary>
    public class fmNewCheckPointReportForm : Form
    {
        /// <summary>
        /// Owns the report manager, report slot and export filters created in InitializeComponent,
        /// so disposing it in Dispose releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Exposes dataSet1 to the report under the name "Base" and routes report hyperlink clicks
        /// to reportManager_HyperlinkClick.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// "Objects" table with one row per ticked object, keyed by Uid; the Data and Total tables
        /// point back to it through Relation1 and Relation2.
        /// </summary>
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        /// <summary>
        /// "Data" table with one row per server record, tied to its object through ObRelUidColumn.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn RunColumn;
        private System.Data.DataColumn StopColumn;
        private System.Data.DataColumn ZoneNameColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn ZoneTypeColumn;
        /// <summary>
        /// "Total" table with one row per zone, type and object entry in info, tied to its object
        /// through ObjToTotalUidColumn.
        /// </summary>
        private System.Data.DataTable totalTable;
        private System.Data.DataColumn ObjToTotalUidColumn;
        private System.Data.DataColumn TotalZoneNameColumn;
        private System.Data.DataColumn TotalZoneTypeColumn;
        private System.Data.DataColumn TotalNumColumn;
        private System.Data.DataColumn TotalDistColumn;
        private System.Data.DataColumn TotalProcColumn;
        private System.Data.DataColumn TotalTimeColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Data.DataColumn TextColumn;
        /// <summary>
        /// Stored in the table under the name "Column1" and holds the 10 or -10 record-kind marker.
        /// </summary>
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn TotalAlarmColumn;
        private System.Data.DataColumn FuelColumn;
        private System.Data.DataColumn TotalFuelColumn;
        /// <summary>
        /// Used both to fill the tree and to turn a Uid from a report hyperlink back into an
        /// object.
        /// </summary>
        private FM_Library.fmObjectGroupsGroup Groups;
        /// <summary>
        /// Holds the server reference the caller's variable had at construction; the field does not
        /// follow later reassignments of that variable.
        /// </summary>
        private FM_Library.fmServer Client;
        private MainForm mainForm;

        /// <summary>
        /// Starts at DateTime's default value, so the first click queries the server unless the
        /// chosen period is exactly that value.
        /// </summary>
        public DateTime PrevSinceDate=new DateTime();
        public DateTime PrevToDate=new DateTime();
        /// <summary>
        /// Filled by the server call through its out parameter and kept for reuse when a later
        /// click has the same period and objects.
        /// </summary>
        private List<FM_Library.fmZonesAndCPReportInfo> data1=new List<FM_Library.fmZonesAndCPReportInfo>();
        /// <summary>
        /// Objects sent with the last successful query; the create handler compares them with the
        /// current selection.
        /// </summary>
        private List<FM_Library.fmObject> prev_obj = new List<FM_Library.fmObject>();
        /// <summary>
        /// One entry per zone Uid, type and object Uid, appended by addToZoneInfo and read into the
        /// Total table. Entries stay for the life of the form.
        /// </summary>
        private List<fmZoneInfo> info = new List<fmZoneInfo>();

        /// <summary>
        /// The tree is not filled here but in OnLoad, so it reflects the main window's selection at
        /// the time the form loads.
        /// </summary>
        public fmNewCheckPointReportForm(FM_Library.fmObjectGroupsGroup groups, ref FM_Library.fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Defines the three tables, their columns, key constraints and relations, then the viewer,
        /// export filters and layout. Table and column names set here are the names the "Base" data
        /// source gives the report.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewCheckPointReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(components);
            dataSet1 = new System.Data.DataSet();
            objTable = new System.Data.DataTable();
            nObjUidColumn = new System.Data.DataColumn();
            nObjectNameColumn = new System.Data.DataColumn();
            nPeriodColumn = new System.Data.DataColumn();
            nCompanyNameColumn = new System.Data.DataColumn();
            nCompanyLogoColumn = new System.Data.DataColumn();
            dataTable = new System.Data.DataTable();
            TimeColumn = new System.Data.DataColumn();
            DistColumn = new System.Data.DataColumn();
            RunColumn = new System.Data.DataColumn();
            StopColumn = new System.Data.DataColumn();
            ZoneNameColumn = new System.Data.DataColumn();
            ObRelUidColumn = new System.Data.DataColumn();
            ZoneTypeColumn = new System.Data.DataColumn();
            TextColumn = new System.Data.DataColumn();
            dataColumn1 = new System.Data.DataColumn();
            FuelColumn = new System.Data.DataColumn();
            totalTable = new System.Data.DataTable();
            ObjToTotalUidColumn = new System.Data.DataColumn();
            TotalZoneNameColumn = new System.Data.DataColumn();
            TotalZoneTypeColumn = new System.Data.DataColumn();
            TotalNumColumn = new System.Data.DataColumn();
            TotalDistColumn = new System.Data.DataColumn();
            TotalProcColumn = new System.Data.DataColumn();
            TotalTimeColumn = new System.Data.DataColumn();
            TotalAlarmColumn = new System.Data.DataColumn();
            TotalFuelColumn = new System.Data.DataColumn();
            inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(components);
            pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(components);
            rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(components);
            excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(components);
            excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(components);
            csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(components);
            emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(components);
            htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(components);
            reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ObjectsTreeView = new System.Windows.Forms.TreeView();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            CreateButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(totalTable)).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // reportManager
            // 
            reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(
                new string[] { "Base" }, new object[] { dataSet1 });
            reportManager.OwnerForm = this;
            reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] { inlineReportSlot1 });
            reportManager.StringRegKey = "{REPORTING_LICENSE_KEY}";
            reportManager.HyperlinkClick += new PerpetuumSoft.Reporting.Components.HyperlinkEventHandler(reportManager_HyperlinkClick);
            // 
            // dataSet1
            // 
            dataSet1.DataSetName = "NewDataSet";
            dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
                new System.Data.DataRelation("Relation1", "Objects", "Data",
                    new string[] { "nObjUidColumn" }, new string[] { "ObRelUidColumn" }, false),
                new System.Data.DataRelation("Relation2", "Objects", "Total",
                    new string[] { "nObjUidColumn" }, new string[] { "ObjToTotalUidColumn" }, false)});
            dataSet1.Tables.AddRange(new System.Data.DataTable[] { objTable, dataTable, totalTable });
            // 
            // objTable
            // 
            objTable.Columns.AddRange(new System.Data.DataColumn[] {
                nObjUidColumn,
                nObjectNameColumn,
                nPeriodColumn,
                nCompanyNameColumn,
                nCompanyLogoColumn});
            objTable.Constraints.AddRange(new System.Data.Constraint[] {
                new System.Data.UniqueConstraint("Constraint1", new string[] { "nObjUidColumn" }, false)});
            objTable.TableName = "Objects";
            nObjUidColumn.ColumnName = "nObjUidColumn";
            nObjUidColumn.DataType = typeof(long);
            nObjectNameColumn.Caption = "nObjectNameColumn";
            nObjectNameColumn.ColumnName = "nObjectNameColumn";
            nPeriodColumn.ColumnName = "nPeriodColumn";
            nCompanyNameColumn.ColumnName = "nCompanyNameColumn";
            nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            nCompanyLogoColumn.DataType = typeof(object);
            // 
            // dataTable
            // 
            dataTable.Columns.AddRange(new System.Data.DataColumn[] {
                TimeColumn,
                DistColumn,
                RunColumn,
                StopColumn,
                ZoneNameColumn,
                ObRelUidColumn,
                ZoneTypeColumn,
                TextColumn,
                dataColumn1,
                FuelColumn});
            dataTable.Constraints.AddRange(new System.Data.Constraint[] {
                new System.Data.ForeignKeyConstraint("Relation1", "Objects",
                    new string[] { "nObjUidColumn" }, new string[] { "ObRelUidColumn" },
                    System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            dataTable.TableName = "Data";
            TimeColumn.ColumnName = "TimeColumn";
            DistColumn.ColumnName = "DistColumn";
            DistColumn.DataType = typeof(double);
            RunColumn.ColumnName = "RunColumn";
            StopColumn.ColumnName = "StopColumn";
            ZoneNameColumn.ColumnName = "ZoneNameColumn";
            ObRelUidColumn.ColumnName = "ObRelUidColumn";
            ObRelUidColumn.DataType = typeof(long);
            ZoneTypeColumn.ColumnName = "ZoneTypeColumn";
            TextColumn.ColumnName = "TextColumn";
            dataColumn1.ColumnName = "Column1";
            FuelColumn.ColumnName = "FuelColumn";
            FuelColumn.DataType = typeof(double);
            // 
            // totalTable
            // 
            totalTable.Columns.AddRange(new System.Data.DataColumn[] {
                ObjToTotalUidColumn,
                TotalZoneNameColumn,
                TotalZoneTypeColumn,
                TotalNumColumn,
                TotalDistColumn,
                TotalProcColumn,
                TotalTimeColumn,
                TotalAlarmColumn,
                TotalFuelColumn});
            totalTable.Constraints.AddRange(new System.Data.Constraint[] {
                new System.Data.ForeignKeyConstraint("Relation2", "Objects",
                    new string[] { "nObjUidColumn" }, new string[] { "ObjToTotalUidColumn" },
                    System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            totalTable.TableName = "Total";
            ObjToTotalUidColumn.ColumnName = "ObjToTotalUidColumn";
            ObjToTotalUidColumn.DataType = typeof(long);
            TotalZoneNameColumn.ColumnName = "TotalZoneNameColumn";
            TotalZoneTypeColumn.ColumnName = "TotalZoneTypeColumn";
            TotalNumColumn.ColumnName = "TotalNumColumn";
            TotalDistColumn.ColumnName = "TotalDistColumn";
            TotalDistColumn.DataType = typeof(double);
            TotalProcColumn.ColumnName = "TotalProcColumn";
            TotalTimeColumn.ColumnName = "TotalTimeColumn";
            TotalAlarmColumn.ColumnName = "TotalAlarmColumn";
            TotalFuelColumn.ColumnName = "TotalFuelColumn";
            TotalFuelColumn.DataType = typeof(double);
            // 
            // inlineReportSlot1
            // 
            inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            inlineReportSlot1.ReportName = "";
            // 
            // export filters
            // 
            pdfExportFilter1.Compress = true;
            pdfExportFilter1.ExtraParameters = extraParameters1;
            rtfExportFilter1.ExtraParameters = extraParameters2;
            rtfExportFilter1.JpegQuality = 100;
            excelXmlExportFilter1.ExtraParameters = extraParameters3;
            excelExportFilter1.ExtraParameters = extraParameters4;
            csvExportFilter1.ExtraParameters = extraParameters5;
            emfExportFilter1.ExtraParameters = extraParameters6;
            htmlExportFilter1.ExtraParameters = extraParameters7;
            htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.None;
            htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            htmlExportFilter1.InsertHyperLinks = false;
            // 
            // reportViewer1
            // 
            reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            reportViewer1.Location = new System.Drawing.Point(227, 0);
            reportViewer1.Name = "reportViewer1";
            reportViewer1.PageIndex = 0;
            reportViewer1.ShowContent = false;
            reportViewer1.ShowDesigner = false;
            reportViewer1.ShowOpen = false;
            reportViewer1.ShowRefresh = false;
            reportViewer1.ShowSave = false;
            reportViewer1.ShowStatusBar = false;
            reportViewer1.Size = new System.Drawing.Size(520, 397);
            reportViewer1.Source = inlineReportSlot1;
            reportViewer1.StringRegKey = "{REPORTING_LICENSE_KEY}";
            reportViewer1.TabIndex = 11;
            reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Normal;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 227F));
            tableLayoutPanel1.Controls.Add(ObjectsTreeView, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(227, 397);
            tableLayoutPanel1.TabIndex = 10;
            // 
            // ObjectsTreeView
            // 
            ObjectsTreeView.CheckBoxes = true;
            ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            ObjectsTreeView.Name = "ObjectsTreeView";
            ObjectsTreeView.ShowNodeToolTips = true;
            ObjectsTreeView.Size = new System.Drawing.Size(221, 357);
            ObjectsTreeView.TabIndex = 8;
            ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            tableLayoutPanel2.Controls.Add(CreateButton, 0, 0);
            tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel2.Size = new System.Drawing.Size(221, 28);
            tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            CreateButton.Location = new System.Drawing.Point(3, 3);
            CreateButton.Name = "CreateButton";
            CreateButton.Size = new System.Drawing.Size(75, 22);
            CreateButton.TabIndex = 6;
            CreateButton.Text = "Создать";
            CreateButton.UseVisualStyleBackColor = true;
            CreateButton.Click += new System.EventHandler(CreateButton_Click);
            // 
            // fmNewCheckPointReportForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(747, 397);
            Controls.Add(reportViewer1);
            Controls.Add(tableLayoutPanel1);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "fmNewCheckPointReportForm";
            ShowInTaskbar = false;
            Text = "Отчет по контрольным точкам";
            Load += new System.EventHandler(fmNewCheckPointReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(totalTable)).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the tree from Groups with group nodes at level 0 and object nodes at level 1.
        /// The create handler reads only level-1 nodes, so objects must stay one level below their
        /// group.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int index = 0;
                TreeNode tn;
                // The as cast leaves curObj null when the selected node holds a group rather than
                // an object.
                FM_Library.fmObject curObj = null;
                try
                {
                    // If the main window's selection cannot be read, the tree is filled with
                    // nothing preselected.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && 
                        mainForm.ObjectsTreeView.SelectedNode.Tag != null) 
                        curObj = mainForm.ObjectsTreeView.SelectedNode.Tag as FM_Library.fmObject;
                }
                catch
                {
                }
                foreach(FM_Library.fmObjectGroup g in Groups.Groups)
                {
                    // Groups with no objects are left out of the tree.
                    if (g.fmObjects.Count == 0) continue;
                    tn = new TreeNode(g.Name);
                    tn.ToolTipText=String.Format("Группа объектов {0}\nЧисло объектов: {1}",g.Name, g.fmObjects.Count);
                    tn.Tag = g;
                    tn.ImageIndex = -1;
                    foreach (FM_Library.fmObject o in g.fmObjects)
                    {
                        // Null entries in a group's list get no node.
                        if (o == null) continue;
                        TreeNode tn1 = new TreeNode(o.Name);
                        tn1.ToolTipText="Объект "+o.Name+
                            "\nId: "+o.Uid.ToString()+
                            "\nТелефон: "+o.Phone+
                            "\nIMEI: "+o.IMEI+
                            "\nОписание: "+o.Description+
                            "\nЧисло датчиков: "+o.Sensors.Count.ToString();
                        // The create handler casts this Tag back to an object, so every level-1
                        // node must carry one.
                        tn1.Tag = o;
                        // The object selected in the main window starts ticked, and its group is
                        // expanded.
                        if (curObj != null && o.Uid == curObj.Uid) tn1.Checked = true;
                        tn.Nodes.Add(tn1);
                    }
                    ObjectsTreeView.Nodes.Add(tn);
                    // Called after the group node is in the tree, with all its object nodes
                    // already attached.
                    if (curObj != null && g.Uid == curObj.GroupId)tn.Expand();
                    index++;
                }
            }
            catch (Exception e)
            {
                // Errors are reported without being rethrown, and the partly filled tree stays.
                MainForm.OnError(e,false);
            }
            // Sorts even when filling failed partway, so whatever nodes were added appear in
            // order.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Runs from base.OnLoad, before the icon, adapters and tree are set up in OnLoad.
        /// </summary>
        private void fmNewCheckPointReportForm_Load(object sender, EventArgs e)
        {

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The shared main-window icon replaces the one loaded from resources in
            // InitializeComponent.
            Icon = MainForm.formIcon;
            // The custom text-box adapters are registered with the PDF, Excel, HTML and RTF
            // filters before any report can be exported.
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
        /// Compares the two lists as sorted sets of Uid, so the same objects in a different order
        /// count as equal. Lists of different length are unequal at once.
        /// </summary>
        private bool equalsObjectsList(List<FM_Library.fmObject> objects, List<FM_Library.fmObject> otherObjects)
        {
          List<long> objects_list = new List<long>();
          List<long> prev_objects_list = new List<long>();
          // For example, on the first click prev_obj is empty and any non-empty selection differs
          // in length, so the server is queried.
          if (objects.Count != otherObjects.Count) return false;
          for (int i = 0; i < objects.Count; i++)
          {
              objects_list.Add(objects[i].Uid);
              prev_objects_list.Add(otherObjects[i].Uid);
          }
          // Sorting lets order be ignored: ticked objects 3 and 1 against an earlier 1 and 3 both
          // give 1, 3 and count as equal.
          objects_list.Sort();
          prev_objects_list.Sort();
          bool equal = true;
          for (int i = 0; i < objects_list.Count; i++)
          {
              if (objects_list[i] != prev_objects_list[i])
              {
                  equal = false;
                  break;
              }
          }
          return equal;
        }

        private string timeSpanToStr(TimeSpan ts)
        {
            // If the reformatting throws, the untrimmed ToString text is returned.
            string result = ts.ToString();
            try
            {
                // Cutting to whole seconds drops the fraction from ToString, so the trim below
                // always removes ":ss". For example, 1 day 2:03:04.5 becomes "1.02:03:04", then
                // "1д 02:03:04", then "1д 02:03". Spans under a day have no dot and give "02:03".
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string s = ts.ToString().Replace(".", "д ");
                s = s.Remove(s.Length - 3);
                result = s;
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
            return result;
        }

        /// <summary>
        /// Gathers ticked object nodes in tree order, then either queries the server or reuses
        /// data1, and builds the report.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<FM_Library.fmObject> objectIDList = new List<FM_Library.fmObject>();
            // Only object nodes are examined; a group's own tick matters only through the children
            // it sets.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objectIDList.Add((FM_Library.fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            // With nothing ticked, neither the server nor the report is touched.
            if (objectIDList.Count == 0) return;

            // Both times are local; they are converted to UTC only when sent to the server.
            DateTime sinceTime = mainForm.getSinceTime();
            DateTime toTime = mainForm.getToTime();
            // The server is queried only when the period or the set of ticked objects has changed
            // since the last successful report. Otherwise the cached data1 is rebuilt into a
            // report without a new request.
            if ( (PrevSinceDate != sinceTime) || 
                (PrevToDate != toTime) ||
                (!equalsObjectsList(prev_obj,objectIDList)))
            {
                TimeSpan offset=sinceTime - sinceTime.ToUniversalTime();
                // Shown without blocking, and closed in the finally block even if the request
                // throws.
                WaitForm wf=new WaitForm();
                wf.Show(this);
                string error="";
                try
                {
                    // The ping, refresh timer and refresh thread are stopped before the report
                    // request and restarted in finally, so they do not run alongside
                    // getCheckPointsReport on the same client.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Abort raises an exception in the refresh thread; the surrounding
                                // catch swallows any failure while stopping it.
                                mainForm.r_thread.Abort();
                                // Waits at most 3 seconds for the aborted thread; the reference is
                                // cleared either way and a new thread is started in finally.
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch
                        {
                        }
                    }
                    // The result goes straight into the cached data1. No catch surrounds this
                    // call, so an exception leaves the handler after the finally block has run.
                    error = Client.getCheckPointsReport(MainForm.Login, objectIDList, sinceTime.ToUniversalTime(), toTime.ToUniversalTime(), out data1);
                }
                finally
                { 
                    // Checked again, so the refresh thread is recreated only if the connection is
                    // still up after the request.
                    if (mainForm.IsConnected) 
                    {
                        mainForm.PingTimer.Enabled = true;
                        System.Threading.ThreadStart ts = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(ts);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    // Closed after the refresh thread has been restarted, whether or not the
                    // request succeeded.
                    wf.Close();
                }
                
                // A null result means success. Any other string is shown, and the method returns
                // before the cache fields are updated, so the next click asks the server again.
                if (error != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n"+error);
                    return;
                }
            }

            // This must come before generateReport, because the period text and the percentage
            // both read PrevSinceDate and PrevToDate.
            PrevSinceDate = sinceTime;
            PrevToDate = toTime;
            // Recorded only after a successful query or a cache hit, so the next comparison uses
            // the objects actually reported.
            prev_obj = objectIDList;
            // Hiding the settings panel removes the tree and button, so the report is built once
            // per form.
            tableLayoutPanel1.Visible = false;
            generateReport(data1, objectIDList);
        }
        /// <summary>
        /// Adds an Objects row per object, a Data row per record and a Total row per info entry,
        /// then refreshes the viewer. Any exception is reported through OnError and stops before
        /// RefreshReport.
        /// </summary>
        public void generateReport(List<FM_Library.fmZonesAndCPReportInfo> data, List<FM_Library.fmObject> obj)
        {
            try
            {
                DataRow dr;
                for (int i = 0; i < obj.Count; i++)
                {
                    dr = objTable.NewRow();
                    // Objects has a unique constraint on this Uid, so the same object added twice
                    // throws and ends the build.
                    dr[nObjUidColumn] = obj[i].Uid;
                    dr[nObjectNameColumn] = obj[i].Name;
                    // The period text uses the local times stored by the create handler, with
                    // two-digit years, for example "01.02.24 08:00 - 01.02.24 16:00".
                    dr[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    string logoPath= MainForm.logoPath;
                    string companyPath=MainForm.companyPath;
                    // The first line of the company file is the company name. If the file is
                    // empty, a fixed default name is used.
                    string[] cmCmanyName = System.IO.File.ReadAllLines(companyPath, Encoding.Default);
                    string companyName = "ООО \"Пример\"";
                    if (cmCmanyName.Length > 0) companyName = cmCmanyName[0];

                    // Read from disk once per object row; a missing logo file throws here and rows
                    // already added stay in the table.
                    dr[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    dr[nCompanyNameColumn] = companyName;
                    objTable.Rows.Add(dr);
                }
                for (int i = 0; i < data.Count; i++)
                {
                    dr = dataTable.NewRow();
                    // Task-execution rows keep the zone name and get marker 10 in Column1. All
                    // other rows keep their own text and get -10, and the report layout can tell
                    // the two kinds apart by this value.
                    if (data[i].text.Contains("Выполнение задания"))
                    {
                        dr[ZoneNameColumn] = data[i].Name;
                        dr[TextColumn] = "Выполнение задания";
                        dr[dataColumn1] = 10;//text_type=ВЫПОЛНЕНИЕ ЗАДАНИЯ
                    }
                    else
                    {
                        dr[TextColumn] = data[i].text;
                        dr[dataColumn1] = -10;//text_type=любой другой
                    }
                    // Zone kinds that zoneTypeToStr does not name leave this cell empty.
                    dr[ZoneTypeColumn] = zoneTypeToStr(data[i].type);
                    // Begin times come from the server and are shown in local time.
                    dr[RunColumn] = data[i].begin.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                    // An end of DateTime.MinValue marks an interval that has not closed. Stop,
                    // duration, and later the totals time are then left empty or zero.
                    if (data[i].end != DateTime.MinValue) dr[StopColumn] = data[i].end.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                    // Stored as TimeSpan text, for example a 2.5-hour stay gives "02:30:00".
                    if (data[i].end != DateTime.MinValue) dr[TimeColumn] = (data[i].end - data[i].begin).ToString();
                    dr[ObRelUidColumn] = data[i].ObjUid;
                    // Fuel and distance go into the detail row only for task-execution rows.
                    if (data[i].text.Contains("Выполнение задания"))
                    {
                        dr[FuelColumn] = data[i].fuel; dr[DistColumn] = data[i].dist;
                    }
                    dataTable.Rows.Add(dr);
                    // For an open interval the subtraction is not used; the next line replaces it
                    // with zero, so open intervals add no time to the totals.
                    TimeSpan time = data[i].end - data[i].begin;
                    if (data[i].end == DateTime.MinValue) time = new TimeSpan(0);
                    // Task-execution rows add to the visit count and fuel. Rows that are neither
                    // task execution nor a point visit add to the alarm count. Point visits are
                    // not totalled.
                    if (data[i].text.Contains("Выполнение задания"))
                        addToZoneInfo(data[i].Uid, data[i].type, data[i].dist, time, data[i].Name, data[i].ObjUid, false, data[i].fuel);
                    if (!data[i].text.Contains("Выполнение задания") && !data[i].text.Contains("Посещение точки"))
                        addToZoneInfo(data[i].Uid, data[i].type, data[i].dist, time, data[i].Name, data[i].ObjUid, true, data[i].fuel);
                }
                for (int i = 0; i < info.Count; i++)
                {
                    dr = totalTable.NewRow();
                    dr[ObjToTotalUidColumn] = info[i].obUid;
                    dr[TotalDistColumn] = info[i].dist;
                    dr[TotalNumColumn] = info[i].count;
                    dr[TotalAlarmColumn] = info[i].alarm_count;
                    // Share of the report period spent in the zone, as a percentage. For example,
                    // 2 h in an 8 h period gives 100*7200/28800 = 25.
                    double TotalSeconds=100.0 * info[i].time.TotalSeconds;
                    // Both bounds are the stored local period, so the percentage is relative to
                    // the whole report window.
                    double TotalIntervalSeconds = (PrevToDate - PrevSinceDate).TotalSeconds;
                    dr[TotalProcColumn] = FM_Library.fmUtils.doubleToStr(TotalSeconds/TotalIntervalSeconds);
                    dr[TotalZoneNameColumn] = info[i].Name;
                    dr[TotalZoneTypeColumn] = zoneTypeToStr(info[i].type);
                    // Time is the summed span of every closed interval for this key, in TimeSpan
                    // text form.
                    dr[TotalTimeColumn] = info[i].time.ToString();
                    dr[TotalFuelColumn] = info[i].fuel;
                    totalTable.Rows.Add(dr);
                }
                reportViewer1.RefreshReport();
            }
            catch (System.Exception e)
            {
                MainForm.OnError(e, true);
            }
        }
        /// <summary>
        /// Totals are keyed by zone Uid, zone type and object Uid. Distance and time always
        /// accumulate. The count and fuel grow only for non-alarm calls, and alarm_count only for
        /// alarm calls.
        /// </summary>
        private void addToZoneInfo(long uid, FM_Library.fmAlarmFeatureEnum type, double dist, TimeSpan time, string Name, long obUid, bool alarm, double fuel)
        {
            // For example, two task rows for the same zone and object with 1.5 and 2.0 km give one
            // entry with count 2 and dist 3.5.
            bool found = false;
            // Entries are added only when nothing matches, so at most one entry can match a key.
            for(int i=0; i<info.Count; i++)
            {
                if (info[i].UId == uid && info[i].type == type && info[i].obUid == obUid)
                {
                    found = true;
                    if (!alarm)
                    {
                        // fmZoneInfo is a class, so info[i] returns the stored object and this
                        // change is kept in the list.
                        info[i].count++;
                        info[i].fuel += fuel;
                    }
                    else info[i].alarm_count++;
                    info[i].dist += dist;
                    info[i].time += time;
                    
                }
            }
            if (!found)
            {
                // A new entry gets the name of the first row with its key; later rows with other
                // names for that key do not change it.
                fmZoneInfo zi = new fmZoneInfo();
                // The first entry for a key starts either its count or its alarm_count at 1,
                // matching the kind of row that created it.
                if(!alarm)
                {
                    zi.count = 1;
                    zi.fuel = fuel;
                }
                else zi.alarm_count = 1;
                zi.dist = dist;
                zi.Name = Name;
                zi.time = time;
                zi.type = type;
                zi.UId = uid;
                zi.obUid = obUid;
                info.Add(zi);
            }
        }
        /// <summary>
        /// Types other than the three zone kinds give an empty string.
        /// </summary>
        private string zoneTypeToStr(FM_Library.fmAlarmFeatureEnum type)
        {
            string result = "";
            switch(type)
            {
                case FM_Library.fmAlarmFeatureEnum.AF_AllowZone:
                    result = "Охр. зона";
                    break;
                case FM_Library.fmAlarmFeatureEnum.AF_CheckPoint:
                    result = "Контр. точка";
                    break;
                case FM_Library.fmAlarmFeatureEnum.AF_ForbiddenZone:
                    result = "Запр. зона";
                    break;
            }
            return result;
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Ticking a group ticks or unticks all its objects. The resulting child events have
            // Level 1, so they do not recurse.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Parses an object Uid and a time range from the clicked link and draws that object's
        /// route. Failures are reported without closing anything.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            // Marked handled before parsing, so the report library's own link handling is skipped
            // even when parsing fails.
            e.Handled = true;
            try
            {
                string hyperlink = e.Hyperlink;
                // The link text is read as "objectUid|since|to". A to value of DateTime.MinValue
                // means the interval had no end, so no route is drawn.
                string[] attrs = hyperlink.Split('|');
                // Text that does not split into three convertible parts throws here or in the next
                // lines and ends in the catch below.
                long objUid = Convert.ToInt64(attrs[0]);
                // Convert.ToDateTime parses with the current culture, so the link's date format
                // must match it.
                DateTime sinceTime = Convert.ToDateTime(attrs[1]);
                DateTime toTime = Convert.ToDateTime(attrs[2]);

                if (toTime == DateTime.MinValue) return;
                FM_Library.fmObject o = null;

                o = Groups.getObject(objUid);
                
                // The object may no longer be in Groups, in which case the link does nothing.
                if (o == null) return;
                // The parsed times are treated as local; getRoute converts them to UTC.
                getRoute(o, sinceTime, toTime);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }
        /// <summary>
        /// Lets the user choose an open map window, brings it forward and asks the main window to
        /// draw the object's route between the two local times.
        /// </summary>
        private void getRoute(FM_Library.fmObject obj, DateTime time, DateTime time2)
        {
            try
            {
                // Built from the main window, and shown modally over this form.
                OpenedMapsForm omf = new OpenedMapsForm(mainForm);
                // The user picks an open map to draw on. Cancelling, or choosing no form, stops
                // here.
                if (omf.ShowDialog(this) != DialogResult.OK) return;
                Form f = omf.getSelectedForm();
                if (f == null) return;
                f.Activate();
                // Lets the chosen map window process its activation before the trace is built.
                Application.DoEvents();
                // Report times are local and are converted to UTC for buildTrace, the same way the
                // report request converts them.
                mainForm.buildTrace(obj, time.ToUniversalTime(), time2.ToUniversalTime(), Color.Blue);
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
        }
        /// <summary>
        /// Running totals for one zone and type, gathered while rows are added and turned into the
        /// Total table.
        /// </summary>
        private class fmZoneInfo
        {
            /// <summary>
            /// Zone Uid from the server record; together with type and obUid it forms the entry's
            /// key.
            /// </summary>
            public long UId;
            public string Name;
            public FM_Library.fmAlarmFeatureEnum type;
            public int count=0;
            /// <summary>
            /// Counts records that are neither task execution nor a point visit; starts at zero.
            /// </summary>
            public int alarm_count;
            public double dist=0;
            public TimeSpan time = new TimeSpan();
            /// <summary>
            /// Object Uid that links the total row to its Objects row.
            /// </summary>
            public long obUid = 0;
            public double fuel = 0;
        }
    }
}
