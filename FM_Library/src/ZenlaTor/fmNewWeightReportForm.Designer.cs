using System;
using System.Collections.Generic;

namespace ZenlaTor
{
    public class fmNewWeightReportForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public System.DateTime PrevSinceDate = new DateTime();
        public System.DateTime PrevToDate = new DateTime();

        private System.Collections.Hashtable data1 = new System.Collections.Hashtable();

        private System.Collections.Generic.List<FM_Library.fmObject> prev_obj = new List<FM_Library.fmObject>();

        public fmNewWeightReportForm()
        {
            InitializeComponent();
        }

        private void fmNewFuelingReportForm_Load(object sender, System.EventArgs e)
        {

        }
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
        }

        private bool equalsObjectsList(System.Collections.Generic.List<FM_Library.fmObject> list1,System.Collections.Generic.List<FM_Library.fmObject> list2)
        {
            System.Collections.Generic.List<long> list1_uid = new List<long>();            
            System.Collections.Generic.List<long> list2_uid = new List<long>();

            if (list1.Count != list2.Count) return false;

            for (int i = 0;i<list1.Count;i++)
            {
                list1_uid.Add(list1[i].Uid);
                list2_uid.Add(list2[i].Uid);
            }

            list1_uid.Sort();
            list2_uid.Sort();

            bool res = true;

            for(int i=0;i<list1_uid.Count;i++)
            {
                if (list1_uid[i] != list2_uid[i])
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        private void CreateButton_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Generates the report.
        /// </summary>
        public void generateReport(System.Collections.Hashtable data,System.Collections.Generic.List<FM_Library.fmObject> obj)
        {
            try
            {                
                for (int i = 0; i < obj.Count; i++)
                {                    
                    FM_Library.fmFuelingDayReportClass frep = (FM_Library.fmFuelingDayReportClass)data[obj[i].Uid];

                    if (frep == null) continue;

                    System.Data.DataRow objRow;

                    objRow = this.objTable.NewRow();
                    objRow[this.nObjUidColumn] = obj[i].Uid;
                    objRow[this.nObjectNameColumn] = obj[i].Name;
                    objRow[this.nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    
                    string logoPath = FM_Library.fmServer.logoPath;
                    string companyPath = FM_Library.fmServer.companyPath;

                    string[] companyInfo = System.IO.File.ReadAllLines(companyPath,System.Text.Encoding.Default);
                    string companyName = "ООО \"Северный Путь\"";
                    
                    if (companyInfo.Length > 0) companyName = companyInfo[0];                    

                    objRow[this.nCompanyLogoColumn] = System.Drawing.Image.FromFile(logoPath);
                    objRow[this.nCompanyNameColumn] = companyName;

                    this.objTable.Rows.Add(objRow);

                    double totalSliv = 0, totalZapr = 0, totalDT = 0;
                    for (int k = 0; k < frep.Fuelings.Count; k++)
                    {
                        System.Data.DataRow row;
                        row = this.dataTable.NewRow();

                        row[this.TimeColumn] = frep.Fuelings[k].Time.ToString("dd.MM.yy HH:mm");
                        row[this.BeforeColumn] = frep.Fuelings[k].beforeFuel;
                        row[this.AfterColumn] = frep.Fuelings[k].afterFuel;
                        row[this.SensorColumn] = frep.Fuelings[k].sensorName;

                        string _addr = frep.Fuelings[k].Address;

                        if (_addr.Contains("%ingit"))
                        {
                            string ingit_uid = "";

                            /* вырезать%ingit из адреса! */
                            _addr = _addr.Replace("%ingit", ingit_uid);
                        }

                        row[this.AddressColumn] = _addr;
                        row[this.ObRelUidColumn] = obj[i].Uid;
                        row[this.LatColumn] = frep.Fuelings[k].Lat;
                        row[this.LonColumn] = frep.Fuelings[k].Lon;

                        if (frep.Fuelings[k].Value > 0)
                        {
                            row[this.ZaprColumn] = frep.Fuelings[k].Value;
                            totalZapr += frep.Fuelings[k].Value;
                        }
                        else
                        {
                            double slivValue = Math.Abs(frep.Fuelings[k].Value);

                            row[this.SlivColumn] = slivValue;                                 
                            totalSliv += slivValue;                          
                        }
                        this.dataTable.Rows.Add(row);
                    }

                    if (frep.Fuelings.Count == 0)
                    {
                        System.Data.DataRow row;
                        row = this.dataTable.NewRow();

                        row[this.ObRelUidColumn] = obj[i].Uid;
                        this.dataTable.Rows.Add(row);
                    }

                    this.objTable.Rows[this.objTable.Rows.Count - 1][this.nTotalSlivColumn] = totalSliv;                    
                    this.objTable.Rows[this.objTable.Rows.Count - 1][this.nTotalZaprColumn] = totalZapr;                    
                }
            }
            catch (System.Exception exc)
            {
                FM_Library.fmServer.OnError(exc);
            }
        }

        private void ObjectsTreeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (System.Windows.Forms.TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Exports the report.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public void exportReport(ref string filename,string repType)
        {
            try
            {
                PerpetuumSoft.Reporting.DOM.Document doc = this.inlineReportSlot1.RenderDocument();

                if (doc == null)
                {
                    FM_Library.fmServer.debugLog("null document!!!");
                    return;
                }

                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";                        
                        this.pdfExportFilter1.Export(doc, filename, false);
                        break;
                    case "excel":
                        filename = filename + ".xls";                        
                        this.excelExportFilter1.Export(doc, filename, false);
                        break;
                    case "rtf":
                        filename = filename + ".rtf";                        
                        this.rtfExportFilter1.Export(doc, filename, false);
                        break;
                    case "html":
                        filename = filename + ".html";                        
                        this.htmlExportFilter1.Export(doc, filename, false);
                        break;
                    case "csv":
                        filename = filename + ".csv";                        
                        this.csvExportFilter1.Export(doc, filename, false);
                        break;
                    case "emf":
                        filename = filename + ".emf";                        
                        this.emfExportFilter1.Export(doc, filename, false);
                        break;
                }
            }
            catch (System.Exception exc)
            {
                FM_Library.fmServer.OnError(exc);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewWeightReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nTotalZaprColumn = new System.Data.DataColumn();
            this.nTotalSlivColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.ZaprColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.SlivColumn = new System.Data.DataColumn();
            this.AddressColumn = new System.Data.DataColumn();
            this.LatColumn = new System.Data.DataColumn();
            this.LonColumn = new System.Data.DataColumn();
            this.BeforeColumn = new System.Data.DataColumn();
            this.AfterColumn = new System.Data.DataColumn();
            this.SensorColumn = new System.Data.DataColumn();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportManager.HyperlinkClick += new PerpetuumSoft.Reporting.Components.HyperlinkEventHandler(this.reportManager_HyperlinkClick);
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objTable,
            this.dataTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.nCompanyLogoColumn,
            this.nTotalZaprColumn,
            this.nTotalSlivColumn});
            this.objTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "nObjUidColumn"}, false)});
            this.objTable.TableName = "Objects";
            // 
            // nObjUidColumn
            // 
            this.nObjUidColumn.ColumnName = "nObjUidColumn";
            this.nObjUidColumn.DataType = typeof(long);
            // 
            // nObjectNameColumn
            // 
            this.nObjectNameColumn.Caption = "nObjectNameColumn";
            this.nObjectNameColumn.ColumnName = "nObjectNameColumn";
            // 
            // nPeriodColumn
            // 
            this.nPeriodColumn.ColumnName = "nPeriodColumn";
            // 
            // nCompanyNameColumn
            // 
            this.nCompanyNameColumn.ColumnName = "nCompanyNameColumn";
            // 
            // nTotalZaprColumn
            // 
            this.nTotalZaprColumn.Caption = "nTotalZaprColumn";
            this.nTotalZaprColumn.ColumnName = "nTotalZaprColumn";
            this.nTotalZaprColumn.DataType = typeof(double);
            // 
            // nTotalSlivColumn
            // 
            this.nTotalSlivColumn.ColumnName = "nTotalSlivColumn";
            this.nTotalSlivColumn.DataType = typeof(double);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.ZaprColumn,
            this.ObRelUidColumn,
            this.SlivColumn,
            this.AddressColumn,
            this.LatColumn,
            this.LonColumn,
            this.BeforeColumn,
            this.AfterColumn,
            this.SensorColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.dataTable.TableName = "Data";
            // 
            // TimeColumn
            // 
            this.TimeColumn.ColumnName = "TimeColumn";
            // 
            // ZaprColumn
            // 
            this.ZaprColumn.ColumnName = "ZaprColumn";
            this.ZaprColumn.DataType = typeof(double);
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // SlivColumn
            // 
            this.SlivColumn.ColumnName = "SlivColumn";
            this.SlivColumn.DataType = typeof(double);
            // 
            // AddressColumn
            // 
            this.AddressColumn.ColumnName = "AddressColumn";
            // 
            // LatColumn
            // 
            this.LatColumn.ColumnName = "LatColumn";
            // 
            // LonColumn
            // 
            this.LonColumn.ColumnName = "LonColumn";
            // 
            // BeforeColumn
            // 
            this.BeforeColumn.ColumnName = "BeforeColumn";
            this.BeforeColumn.DataType = typeof(double);
            // 
            // AfterColumn
            // 
            this.AfterColumn.ColumnName = "AfterColumn";
            this.AfterColumn.DataType = typeof(double);
            // 
            // SensorColumn
            // 
            this.SensorColumn.ColumnName = "SensorColumn";
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = ((string)(resources.GetObject("inlineReportSlot1.DocumentStream")));
            this.inlineReportSlot1.ReportName = "";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters1;
            this.pdfExportFilter1.ImageQuality = 100;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraParameters2;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraParameters3;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraParameters4;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters5;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.ExternalCss;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Gif;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 231F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(231, 374);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 137F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 88F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(225, 28);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 3);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(70, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(225, 334);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(231, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(521, 374);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.WholePage;
            // 
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // fmNewWeightReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(752, 374);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewWeightReportForm";
            this.Text = "Отчет по загрузкам и выгрузкам";
            this.Load += new System.EventHandler(this.fmNewFuelingReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }



        #endregion
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nTotalZaprColumn;
        private System.Data.DataColumn nTotalSlivColumn;
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn ZaprColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn SlivColumn;
        private System.Data.DataColumn AddressColumn;
        private System.Data.DataColumn LatColumn;
        private System.Data.DataColumn LonColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataColumn BeforeColumn;
        private System.Data.DataColumn AfterColumn;
        private System.Data.DataColumn SensorColumn;
    }
}
