/*
 * Builds a parking-stop report for a set of objects and writes it to a file. generateReport fills
 * two related tables in dataSet1: one row per object in the parent table, and one row per
 * qualifying stop in the child table, linked by Uid. reportManager exposes these tables under the
 * name "Base" to the inline report template. exportReport renders that template and saves it with
 * the export filter chosen by a type string. Callers set PrevSinceDate and PrevToDate, then call
 * generateReport, then exportReport; errors go to fmServer.OnError and are not thrown back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Collections;

namespace ZenlaTor
{
    public class fmNewParkingReportForm : Form
    {
        /// <summary>
        /// Start of the period shown in the report header.
        /// </summary>
        public DateTime PrevSinceDate=new DateTime();
        /// <summary>
        /// End of the report period. Together with PrevSinceDate it forms each object row's period
        /// text, such as "01.02.24 08:00 - 07.02.24 18:00".
        /// </summary>
        public DateTime PrevToDate=new DateTime();
        Hashtable data1=new Hashtable();
        List<fmObject> prev_obj=new List<fmObject>();
        /// <summary>
        /// Holds the non-visual components built in InitializeComponent: the report manager, the
        /// report slot and the export filters. Dispose releases them through this container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    
        /// <summary>
        /// InitializeComponent builds the controls, both tables with their unique and foreign-key
        /// constraints, and the report binding, so the tables can be filled once the constructor
        /// returns.
        /// </summary>
        public fmNewParkingReportForm()
        {
            InitializeComponent();
        }

        private void fmNewParkingReportForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Treats the lists as equal when they hold the same Uids in any order. For example, [3,1]
        /// matches [1,3]. Lists of different length never match.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1,List<fmObject> list2)
        {
            // Only Uids are compared, so other fields of the objects never affect the result.
            List<Int64> uid_list1 = new List<Int64>();
            List<Int64> uid_list2 = new List<Int64>();
            if(list1.Count!=list2.Count)
                return false;
            for (int i = 0; i < list1.Count; i++)
            {
                uid_list1.Add(list1[i].Uid);
                uid_list2.Add(list2[i].Uid);
            }
            // Sorting both copies makes order irrelevant, but duplicates still count, so [1,1,2]
            // does not match [1,2,2].
            uid_list1.Sort();
            uid_list2.Sort();
            bool res = true;
            for (int i = 0; i < uid_list1.Count; i++)
                if (uid_list1[i] != uid_list2[i])
                {
                    res = false;
                    break;
                }
            return res;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills objTable with one row per object and dataTable with its stops, linked by Uid
        /// through Relation1. Objects with no entry in data are skipped. Each Uid in obj must
        /// appear only once, because the unique constraint rejects a second row and the catch then
        /// ends the whole run.
        /// </summary>
        public void generateReport(Hashtable data,List<fmObject> obj)
        {
            try
            {
                // Rows are appended to whatever the tables already hold, and nothing here clears
                // them, so a Uid left over from an earlier call also fails the unique constraint.
                for (int j = 0; j < obj.Count; j++)
                {
                    // The Hashtable indexer returns null for a missing key, and casting null to
                    // the list type is allowed, so an absent object reaches the skip below instead
                    // of throwing.
                    List<fmParkingDayReportClass> week_data = (List<fmParkingDayReportClass>)data[obj[j].Uid];
                    if (week_data == null)
                        continue;
                    // The object row must be added before its stop rows, or the foreign key on
                    // ObRelUidColumn rejects them.
                    DataRow row = objTable.NewRow();
                    row[nObjUidColumn] = obj[j].Uid;
                    row[nObjectNameColumn] = obj[j].Name;
                    // The period text uses PrevSinceDate and PrevToDate, so they must be set
                    // before this call.
                    row[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // The logo and the company file are read again for every object. A missing or
                    // unreadable file throws, and the catch ends the run with the earlier objects
                    // already in the tables.
                    string logo_path = fmServer.logoPath;
                    string comp_path = fmServer.companyPath;
                    // The company name is the first line of the company file. If the file is
                    // empty, the default name below is used.
                    string[] lines = File.ReadAllLines(comp_path, Encoding.Default);
                    string comp_name = "ООО \"Пример-Сервис\"";
                    if (lines.Length > 0)
                        comp_name = lines[0];
                    row[nCompanyLogoColumn] = Image.FromFile(logo_path);
                    row[nCompanyNameColumn] = comp_name;
                    objTable.Rows.Add(row);
                    // Counts the stops listed for this object. Zero triggers the placeholder row
                    // below.
                    int park_count = 0;

                    // Sums only the listed stops. Stops of 10 and 20 minutes give 00:30:00, which
                    // is shown as "00:30".
                    TimeSpan total=new TimeSpan();
                    double total_dis=0;

                    for (int i = 0; i < week_data.Count; i++)
                    {
                        // With the default of 5, a stop from 10:00:00 to 10:04:59 lasts about 4.98
                        // minutes and is skipped, while one from 10:00 to 10:05 is listed.
                        for (int n = 0; n < week_data[i].Parkings.Parking.Count; n++)
                        {
                            // Only stops lasting at least the chosen number of whole minutes are
                            // listed. MinParkingUpDown allows 1 to 10000 and defaults to 5.
                            if ((week_data[i].Parkings.Parking[n].StopTime - week_data[i].Parkings.Parking[n].StartTime).TotalMinutes >= (double)MinParkingUpDown.Value)
                            {
                                DataRow park_row = dataTable.NewRow();
                                // This Uid links the stop to its object row through Relation1,
                                // which is how the report nests stops under objects.
                                park_row[ObRelUidColumn] = obj[j].Uid;
                                park_row[StartColumn] = week_data[i].Parkings.Parking[n].StartTime.ToString("dd.MM.yy HH:mm");
                                park_row[EndColumn] = week_data[i].Parkings.Parking[n].StopTime.ToString("dd.MM.yy HH:mm");
                                // Duration text without seconds: a 90-minute stop gives "01:30".
                                park_row[ParkColumn] = timeSpanToStr(week_data[i].Parkings.Parking[n].StopTime - week_data[i].Parkings.Parking[n].StartTime);
                                park_row[DistColumn] = week_data[i].Parkings.Parking[n].Distance;
                                park_row[AddressColumn] = week_data[i].Parkings.Parking[n].Address;
                                park_row[LatColumn] = week_data[i].Parkings.Parking[n].lat;
                                park_row[LonColumn] = week_data[i].Parkings.Parking[n].lon;
                                dataTable.Rows.Add(park_row);
                                total += week_data[i].Parkings.Parking[n].StopTime - week_data[i].Parkings.Parking[n].StartTime;
                                total_dis = week_data[i].Parkings.Parking[n].Distance;
                                park_count++;
                            }
                        }
                    }
                    // Writes the total to the row just added, which is the current object's row.
                    objTable.Rows[objTable.Rows.Count - 1][nTotalStopColumn] = timeSpanToStr(total);
                    // When no stop passes the filter, an empty stop row keeps the object in the
                    // report and its total is cleared.
                    if (park_count == 0)
                    {
                        DataRow empty_row = dataTable.NewRow();
                        empty_row[ObRelUidColumn] = obj[j].Uid;
                        dataTable.Rows.Add(empty_row);
                        objTable.Rows[objTable.Rows.Count - 1][nTotalStopColumn] = "";
                    }
              }
            }
            catch (Exception err)
            {
                // Rows added before the failure stay in the tables, and the objects after it are
                // not processed.
                fmServer.OnError(err); 
            }
         
        }

        /// <summary>
        /// Checking or unchecking a top-level node applies the same state to its children. The
        /// child changes raise AfterCheck again at level 1, which stops the cascade there.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only top-level nodes cascade. Checking a child never changes its parent.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Turns a span into the report's duration text. The day separator "." becomes "д " and the
        /// seconds are cut off: 1.02:30:00 gives "1д 02:30", and 02:30:00 gives "02:30".
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            // res starts as the unformatted text, so the caller still gets a readable duration if
            // formatting throws.
            string res = ts.ToString();
            try
            {
                string formatted = ts.ToString().Replace(".", "д ");
                // Drops the last three characters ":ss", so the text keeps days, hours and
                // minutes.
                formatted = formatted.Remove(formatted.Length - 3);
                res = formatted;
            }
            catch (Exception e)
            {

                fmServer.OnError(e);
            }
            return res;             
        }

        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            // Marks every report hyperlink click as handled.
            e.Handled = true;
        }

        /// <summary>
        /// Renders the report and appends the extension for repType to filename. The caller gets
        /// the final path back through the ref parameter. If repType is unknown, or the document is
        /// null, nothing is written and filename stays unchanged.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            // A null repType throws at ToLower. The catch reports it, and filename is left
            // unchanged.
            try {
                
                fmServer.debugLog(filename);
                // Rendering reads dataSet1 through reportManager's "Base" source, so
                // generateReport should have filled the tables before this call.
                PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.RenderDocument();
                if (doc == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }
                // repType is matched case-insensitively. Excel uses the .xls filter.
                switch (repType.ToLower()) { 
                
                // Each case appends the extension before exporting, so filename already holds the
                // new path even if Export then throws.
                case "pdf":
                       filename = filename + ".pdf" ;
                        pdfExportFilter1.Export(doc, filename, false);
                        break;
                case "excel":
                        filename = filename + ".xls";
                        excelExportFilter1.Export(doc, filename, false);

                        break;
                case "rtf":
                        filename = filename + ".rtf";
                        rtfExportFilter1.Export(doc, filename, false);
                        break;
                case "html":
                        filename = filename + ".html" ;
                        htmlExportFilter1.Export(doc, filename, false);
                        break;
                case "csv":
                        filename = filename + ".csv" ;
                        csvExportFilter1.Export(doc, filename, false);
                        break;
                case "emf":
                        filename = filename + ".emf" ;
                        emfExportFilter1.Export(doc, filename, false);
                        break;
                }
            } catch (Exception e) { fmServer.OnError(e); }
    } 

        /// <summary>
        /// The container releases the report manager, the slot and the filters. base.Dispose
        /// releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed-width left column with the date and time pickers, the minimum-minutes
        /// box, the Create button and the object tree. reportViewer1 fills the rest of the form and
        /// shows inlineReportSlot1. This method also builds dataSet1 with the Objects and Data
        /// tables, a unique constraint on the object Uid, and a foreign key from stop rows to it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewParkingReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FirstDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.FirstTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.CreateButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.MinParkingUpDown = new System.Windows.Forms.NumericUpDown();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.nTotalDistColumn1 = new System.Data.DataColumn();
            this.nTotalStopColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.DistColumn = new System.Data.DataColumn();
            this.ParkColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.StartColumn = new System.Data.DataColumn();
            this.EndColumn = new System.Data.DataColumn();
            this.AddressColumn = new System.Data.DataColumn();
            this.LatColumn = new System.Data.DataColumn();
            this.LonColumn = new System.Data.DataColumn();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MinParkingUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 167F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(242, 452);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 99F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.label3, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.MinParkingUpDown, 1, 4);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(237, 161);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(132, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Показать данные с";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(132, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FirstDatedateTimePicker
            // 
            this.FirstDatedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FirstDatedateTimePicker.Location = new System.Drawing.Point(3, 23);
            this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
            this.FirstDatedateTimePicker.Size = new System.Drawing.Size(132, 20);
            this.FirstDatedateTimePicker.TabIndex = 2;
            // 
            // SecondDatedateTimePicker
            // 
            this.SecondDatedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SecondDatedateTimePicker.Location = new System.Drawing.Point(3, 69);
            this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
            this.SecondDatedateTimePicker.Size = new System.Drawing.Size(132, 20);
            this.SecondDatedateTimePicker.TabIndex = 3;
            // 
            // FirstTimedateTimePicker
            // 
            this.FirstTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FirstTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new System.Drawing.Point(141, 23);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new System.Drawing.Size(93, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            // 
            // SecondTimedateTimePicker
            // 
            this.SecondTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new System.Drawing.Point(141, 69);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new System.Drawing.Size(93, 20);
            this.SecondTimedateTimePicker.TabIndex = 5;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 137);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 92);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(132, 42);
            this.label3.TabIndex = 7;
            this.label3.Text = "Минимальная длительность стоянки (минуты)";
            // 
            // MinParkingUpDown
            // 
            this.MinParkingUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MinParkingUpDown.Location = new System.Drawing.Point(141, 95);
            this.MinParkingUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.MinParkingUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MinParkingUpDown.Name = "MinParkingUpDown";
            this.MinParkingUpDown.Size = new System.Drawing.Size(93, 20);
            this.MinParkingUpDown.TabIndex = 8;
            this.MinParkingUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 170);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(237, 279);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            ((object)(this.dataSet1))});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REPORT_LICENSE_KEY}";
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
            this.nTotalDistColumn1,
            this.nTotalStopColumn});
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
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // nTotalDistColumn1
            // 
            this.nTotalDistColumn1.ColumnName = "nTotalDistColumn1";
            this.nTotalDistColumn1.DataType = typeof(double);
            // 
            // nTotalStopColumn
            // 
            this.nTotalStopColumn.ColumnName = "nTotalStopColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.DistColumn,
            this.ParkColumn,
            this.ObRelUidColumn,
            this.StartColumn,
            this.EndColumn,
            this.AddressColumn,
            this.LatColumn,
            this.LonColumn});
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
            // DistColumn
            // 
            this.DistColumn.ColumnName = "DistColumn";
            this.DistColumn.DataType = typeof(double);
            // 
            // ParkColumn
            // 
            this.ParkColumn.ColumnName = "ParkColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // StartColumn
            // 
            this.StartColumn.ColumnName = "StartColumn";
            // 
            // EndColumn
            // 
            this.EndColumn.ColumnName = "EndColumn";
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
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(242, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.Size = new System.Drawing.Size(467, 452);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORT_LICENSE_KEY}";
            this.reportViewer1.TabIndex = 9;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Normal;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraParameters1;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraParameters2;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraParameters3;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters4;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters5;
            this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
            this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters6;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters7;
            this.pdfExportFilter1.ImageQuality = 100;
            // 
            // fmNewParkingReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(709, 452);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewParkingReportForm";
            this.Text = "Отчет по стоянкам";
            this.Load += new System.EventHandler(this.fmNewParkingReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MinParkingUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ResumeLayout(false);
        }

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    public System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    /// <summary>
    /// Date pickers sit in the left column and time pickers in the right. The time pickers use Time
    /// format with up-down buttons.
    /// </summary>
    private System.Windows.Forms.DateTimePicker FirstDatedateTimePicker;
    private System.Windows.Forms.DateTimePicker SecondDatedateTimePicker;
    private System.Windows.Forms.DateTimePicker FirstTimedateTimePicker;
    private System.Windows.Forms.DateTimePicker SecondTimedateTimePicker;
    private System.Windows.Forms.Button CreateButton;
    private System.Windows.Forms.Label label3;
    /// <summary>
    /// Public, so code outside the form can read or set the minimum stop length that generateReport
    /// applies.
    /// </summary>
    public System.Windows.Forms.NumericUpDown MinParkingUpDown;
    /// <summary>
    /// Shows checkboxes. Checking a root node checks or unchecks all its children through
    /// ObjectsTreeView_AfterCheck.
    /// </summary>
    private System.Windows.Forms.TreeView ObjectsTreeView;
    private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
    private System.Data.DataSet dataSet1;
    /// <summary>
    /// Parent table "Objects": one row per reported object, with nObjUidColumn unique.
    /// </summary>
    private System.Data.DataTable objTable;
    private System.Data.DataColumn nObjUidColumn;
    private System.Data.DataColumn nObjectNameColumn;
    private System.Data.DataColumn nPeriodColumn;
    private System.Data.DataColumn nCompanyNameColumn;
    private System.Data.DataColumn nTotalDistColumn1;
    private System.Data.DataColumn nTotalStopColumn;
    /// <summary>
    /// Child table "Data": one row per listed stop, or one empty placeholder row for an object with
    /// none.
    /// </summary>
    private System.Data.DataTable dataTable;
    private System.Data.DataColumn TimeColumn;
    private System.Data.DataColumn DistColumn;
    private System.Data.DataColumn ParkColumn;
    /// <summary>
    /// Holds a long that must match an existing nObjUidColumn value, or the foreign key rejects the
    /// row.
    /// </summary>
    private System.Data.DataColumn ObRelUidColumn;
    /// <summary>
    /// The report template is loaded from the form's resources in InitializeComponent.
    /// </summary>
    private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
    /// <summary>
    /// Displays inlineReportSlot1, with the open, save and designer buttons hidden.
    /// </summary>
    private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
    private System.Data.DataColumn nCompanyLogoColumn;
    private System.Data.DataColumn StartColumn;
    private System.Data.DataColumn EndColumn;
    private System.Data.DataColumn AddressColumn;
    private System.Data.DataColumn LatColumn;
    private System.Data.DataColumn LonColumn;
    private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
    private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
    private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
    private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
    /// <summary>
    /// Configured with hyperlinks turned off in InitializeComponent.
    /// </summary>
    private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
    private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
    /// <summary>
    /// Writes compressed PDF with image quality set to 100.
    /// </summary>
    private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;

    }
}
