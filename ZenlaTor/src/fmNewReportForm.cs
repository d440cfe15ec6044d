/*
 * Shows a report window whose column layout is built at runtime from the columns of a
 * caller-supplied DataTable. The constructor puts that table into the dataset the report manager
 * exposes as "Base", along with a one-row "Objects" table holding the company name and logo. It
 * then loads the report template, hides two sample text boxes and clones their formatting into one
 * header box and one detail box per visible column. Each box's width follows a per-column weight.
 * The edited template is saved back to the slot and the viewer refreshed; exportReport later
 * writes the rendered document through the filter picked by a format string.
 */
using System;
using System.Windows.Forms;
using FM_Library;
using System.Data;
using System.IO;
using System.Collections.Generic;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Framework.Drawing;
using TextBox = PerpetuumSoft.Reporting.DOM.TextBox;

namespace ZenlaTor
{
    public class fmNewReportForm : Form
    {
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Total width, before scaling by the document's metric unit factor, that fillGrid spreads
        /// the column weights across.
        /// </summary>
        private double pageWidth = 27.2;
        /// <summary>
        /// Width weight per data column name. fillGrid reads it by indexer, so a column whose name
        /// is absent throws KeyNotFoundException, which ends in fillGrid's catch.
        /// </summary>
        private Dictionary<string, double> cols_price = new Dictionary<string, double>();
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;

        /// <summary>
        ///     Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the report slot, report manager and export filters created in
            // InitializeComponent, so disposing it releases them with the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Обязательный метод для поддержки конструктора - не изменяйте
        ///     содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(612, 427);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORTING_REGISTRATION_KEY}";
            this.reportViewer1.TabIndex = 11;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.PageLayout;
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
                        "Base"}, new object[] {
                        this.dataSet1});
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
                        this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REPORTING_REGISTRATION_KEY}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
                        this.objTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
                        this.nObjUidColumn,
                        this.nObjectNameColumn,
                        this.nPeriodColumn,
                        this.nCompanyNameColumn,
                        this.nCompanyLogoColumn});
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
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters1;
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.ForceInline;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(612, 427);
            this.Controls.Add(this.reportViewer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewReportForm";
            this.Text = "Отчет";
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            this.ResumeLayout(false);

        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clearing first lets this run again without Add throwing on duplicate keys. Address
        /// columns get the widest weight (3) and the row number the narrowest (0.3). The two uid
        /// columns weigh 0 and are skipped by fillGrid anyway.
        /// </summary>
        private void fillPriceCols()
        {
            cols_price.Clear();
            cols_price.Add("NumColumn", 0.3);
            cols_price.Add("ObjectNameColumn", 1);
            cols_price.Add("GroupNameColumn", 1);
            cols_price.Add("SensorColumn", 1);
            cols_price.Add("StartDateColumn", 1);
            cols_price.Add("StopDateColumn", 1);
            cols_price.Add("MessageColumn", 2);
            cols_price.Add("DistanceColumn", 0.5);
            cols_price.Add("MaxSpeedColumn", 0.5);
            cols_price.Add("MinSpeedColumn", 0.5);
            cols_price.Add("AvgSpeedColumn", 0.5);
            cols_price.Add("FuelColumn", 0.5);
            cols_price.Add("NormFuelColumn", 0.5);
            cols_price.Add("RunTimeColumn", 0.5);
            cols_price.Add("ParkingTimeColumn", 0.5);
            cols_price.Add("MotoHoursColumn", 0.5);
            cols_price.Add("MaxDistanceColumn", 0.5);
            cols_price.Add("HoursColumn", 0.5);
            cols_price.Add("MaxParamColumn", 0.5);
            cols_price.Add("MinParamColumn", 0.5);
            cols_price.Add("AvgParamColumn", 0.5);
            cols_price.Add("StartParamColumn", 0.5);
            cols_price.Add("StopParamColumn", 0.5);
            cols_price.Add("StartAddressColumn", 3);
            cols_price.Add("StopAddressColumn", 3);
            cols_price.Add("DistFuelColumn", 0.5);
            cols_price.Add("UidColumn", 0);
            cols_price.Add("ObjectUidColumn", 0);
        }
        #endregion
        /// <summary>
        /// InitializeComponent must run first, because fillGrid uses dataSet1, objTable and
        /// inlineReportSlot1. fillPriceCols must precede fillGrid, whose width lookups need the
        /// weights. client is taken by ref, but only its current value is stored.
        /// </summary>
        public fmNewReportForm(DataTable data, fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
            fillPriceCols();
            fillGrid(data);
        }
        protected override void OnLoad(EventArgs e)
        {

            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            // Adapters are registered on the filter classes rather than on this form's filter
            // instances, so the call repeats on every load of any instance of the form.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(TextBox), typeof(fmCustomTextBoxWordAdapter));
        }
        private void fillGrid(DataTable data)
        {
            try
            {
                // The name "data" must match the binding expressions built below
                // ("Base.data.<column>"). Tables.Add throws if the table already belongs to
                // another DataSet.
                data.TableName = "data";
                this.dataSet1.Tables.Add(data);
                DataRow dr = objTable.NewRow();
                String logoPath = MainForm.logoPath;
                String companyPath = MainForm.companyPath;
                // Only the first line of the company file is used. An empty file leaves the
                // built-in default name in place.
                String[] lines = File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                String company = "ООО \"Вектор-Сервис\"";
                if(lines.Length>0)
                    company = lines[0];
                // A missing or unreadable logo file throws here, which skips the whole layout
                // build and goes to the catch.
                dr[nCompanyLogoColumn] = System.Drawing.Image.FromFile(logoPath);
                dr[nCompanyNameColumn] = company;
                objTable.Rows.Add(dr);
                Document document = inlineReportSlot1.LoadReport();
                // The template must contain controls with these four names and of these types for
                // the casts to succeed.
                Header header = (Header)document.ControlByName("header");
                Detail detail = (Detail)document.ControlByName("data");
                TextBox header_ex = (TextBox)document.ControlByName("header_ex");
                TextBox data_ex = (TextBox)document.ControlByName("data_ex");
                // The sample boxes stay hidden; only their location, text format and font are
                // reused by the generated boxes.
                header_ex.Visible = false;
                data_ex.Visible = false;
                PerpetuumSoft.Framework.Drawing.Vector headerLoc = header_ex.Location;
                PerpetuumSoft.Framework.Drawing.Vector detailLoc = data_ex.Location;
                // pr sums the weights of every shown column. For example, NumColumn 0.3 +
                // ObjectNameColumn 1 + StartAddressColumn 3 + DistanceColumn 0.5 gives pr = 4.8,
                // so K = 27.2 / 4.8 ≈ 5.67.
                double pr = 0;
                for (int i = 0; i < data.Columns.Count; i++)
                {
                    if (data.Columns[i].ColumnName == "UidColumn" || data.Columns[i].ColumnName == "ObjectUidColumn")
                        continue;
                    pr += cols_price[data.Columns[i].ColumnName];
                }
                double K = pageWidth / pr;
                // K is floored at 2. With many columns, e.g. pr = 20, K = 1.36 is raised to 2, so
                // the total width (40) exceeds pageWidth rather than shrinking columns further.
                if (K < 2) K = 2;
               
                for (int i = 0; i < data.Columns.Count; i++)
                {
                    if (data.Columns[i].ColumnName == "UidColumn" || data.Columns[i].ColumnName == "ObjectUidColumn")
                        continue;
                    //Header
                    TextBox hTextBoxEx = new TextBox();
                    // Width is K × weight × the document's unit factor, and height is one unit.
                    // With K ≈ 5.67, an address column (weight 3) gets about 17 units.
                    PerpetuumSoft.Framework.Drawing.Vector hSize = new PerpetuumSoft.Framework.Drawing.Vector(K * cols_price[data.Columns[i].ColumnName] *
                    document.MetricUnit.K, 1 * document.MetricUnit.K);
                    hTextBoxEx.Size = hSize;
                    hTextBoxEx.Location = headerLoc;
                    hTextBoxEx.TextFormat = header_ex.TextFormat;
                    hTextBoxEx.TextFormat.FormatStyle = PerpetuumSoft.Framework.Text.TextFormatStyle.Wrap | PerpetuumSoft.Framework.Text.TextFormatStyle.CalcLineHeight;
                    hTextBoxEx.Text = data.Columns[i].Caption;
                    
                      hTextBoxEx.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    if(header_ex.Font != null)
                      hTextBoxEx.Font = header_ex.Font;
                    // The suffix is the index in data.Columns, including skipped uid columns, so
                    // box numbers can have gaps.
                    hTextBoxEx.Name = "header_" + i.ToString();
                    header.Controls.Add(hTextBoxEx);
                    // Advancing by the box width places each header box directly to the right of
                    // the previous one; the detail row below does the same.
                    headerLoc = headerLoc.Add(new PerpetuumSoft.Framework.Drawing.Vector(hTextBoxEx.Size.X, 0));

                    TextBox dTextBoxEx = new TextBox();
                    PerpetuumSoft.Framework.Drawing.Vector dSize = new PerpetuumSoft.Framework.Drawing.Vector((double)K * cols_price[data.Columns[i].ColumnName] *
                    document.MetricUnit.K, 1 * document.MetricUnit.K);
                    dTextBoxEx.Size = dSize;
                    dTextBoxEx.Location = detailLoc;
                    dTextBoxEx.TextFormat = data_ex.TextFormat;
                    dTextBoxEx.TextFormat.FormatStyle = PerpetuumSoft.Framework.Text.TextFormatStyle.Wrap | PerpetuumSoft.Framework.Text.TextFormatStyle.CalcLineHeight;
                    // For a column named DistanceColumn this yields
                    // GetData("Base.data.DistanceColumn"), reading that field of the current row
                    // of the added table.
                    string str = "GetData(\"" + "Base" + "." + "data" + "." + data.Columns[i].ColumnName + "\")";
                    dTextBoxEx.DataBindings.Add(new ReportDataBinding("Value", str));
                    // Long free-text columns are left-aligned; all others are centred.
                    if (data.Columns[i].ColumnName == "StartAddressColumn" || data.Columns[i].ColumnName == "MessageColumn" || data.Columns[i].ColumnName == "StopAddressColumn")
                        dTextBoxEx.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    else
                        dTextBoxEx.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    if (header_ex.Font != null)
                      dTextBoxEx.Font = data_ex.Font;
                    dTextBoxEx.Name = "data_" + i.ToString();
                    detail.Controls.Add(dTextBoxEx);
                    detailLoc = detailLoc.Add(new PerpetuumSoft.Framework.Drawing.Vector(dTextBoxEx.Size.X, 0));

                }
                // Saving the edited document back into the slot is what makes the viewer render
                // the generated columns. DoEvents lets pending window messages run before the
                // refresh.
                inlineReportSlot1.SaveReport(document);
                Application.DoEvents();
                reportViewer1.RefreshReport();
            }catch(Exception e)
            {
                // Any failure while building is reported through MainForm.OnError. The form stays
                // open with whatever layout was built by then.
                MainForm.OnError(e,true);
            }


        }
        /// <summary>
        /// repType is matched case-insensitively, so "PDF" and "pdf" both work; an unrecognised
        /// type does nothing. The export reads reportViewer1.Document, so the viewer must already
        /// hold the rendered report.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            
            switch (repType.ToLower())
            {
                case "pdf":

                    pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "excel":
                    excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;

                case "rtf":
                    rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;

                case "html":
                    htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;

                case "csv":
                    csvExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;

                case "emf":
                    emfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;

                default:
                    break;
            }
        }
    }
}
