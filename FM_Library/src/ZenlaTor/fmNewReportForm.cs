/*
 * Builds a tabular report from a DataTable supplied by the caller and exports it to a file. The
 * constructor loads the designer components and fills a table of width weights per column. It then
 * rewrites the embedded report layout: a one-row Objects table carries the company name and logo,
 * and each data column gets a header box and a bound detail box, placed side by side and sized by
 * the column's weight. The altered layout is saved back into the report slot, so a later call to
 * exportReport renders that layout and writes it in the format the caller names. Errors in both
 * steps go to fmServer.OnError and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using System.Data;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Graph;

using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Framework.Text;

using System.IO;
using FM_Library;
using TextBox = PerpetuumSoft.Reporting.DOM.TextBox;

namespace ZenlaTor
{
    public partial class fmNewReportForm : Form
    {
        /// <summary>
        /// Total row width, before scaling by the document's metric factor, that is shared out
        /// among the visible columns by their weights.
        /// </summary>
        private double pageWidth = 27.2;
        /// <summary>
        /// Relative width weight for each column name. fillGrid looks up every column of the
        /// incoming table here, so a name missing from this map throws KeyNotFoundException, and
        /// the error is reported before any layout is saved.
        /// </summary>
        private Dictionary<string, double> cols_price = new Dictionary<string, double>();
        public fmNewReportForm(System.Data.DataTable data)
        {
            // Order matters: the designer components must exist before fillGrid uses dataSet1 and
            // the report slot, and the weights must be filled before fillGrid reads them.
            InitializeComponent();            
            fillPriceCols();
            fillGrid(data);
        }

        private void fillPriceCols()
        {
            // Clearing first keeps the call repeatable, because Add throws ArgumentException on a
            // duplicate key.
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
            cols_price.Add("UidColumn", 0);
            cols_price.Add("ObjectUidColumn", 0);
        }

        private void fillGrid(System.Data.DataTable data)
        {
            try
            {
                // The binding expressions below rely on this name. "Base" is the name dataSet1 is
                // registered under in the report manager, so each detail box reads
                // Base.data.<column>. Adding the table throws if it already belongs to another
                // DataSet.
                data.TableName = "data";
                dataSet1.Tables.Add(data);
                // Objects gets a single row that holds only the company name and logo; its other
                // columns stay DBNull.
                DataRow objRow = objTable.NewRow();
                string logoPath = fmServer.logoPath;
                string companyPath = fmServer.companyPath;
                // A missing company file leaves the built-in name, and a missing logo leaves the
                // logo cell empty, so the layout below is still built.
                string[] lines_company = System.IO.File.Exists(companyPath) ? System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default) : new string[0];
                // This name is used when the company file is absent or empty; otherwise the file's
                // first line, read in the system default encoding, replaces it.
                string company = "ООО \"Пример Компания\"";
                if (lines_company.Length > 0) company = lines_company[0];
                objRow[nCompanyLogoColumn] = System.IO.File.Exists(logoPath) ? (object)System.Drawing.Image.FromFile(logoPath) : DBNull.Value;
                objRow[nCompanyNameColumn] = company;
                objTable.Rows.Add(objRow);                

                // header, data, header_ex and data_ex must exist in the embedded layout with these
                // control types; otherwise the code below throws and the catch reports the error.
                Document doc = inlineReportSlot1.LoadReport();
                Header head = (Header)doc.ControlByName("header");
                Detail detail = (Detail)doc.ControlByName("data");

                TextBox head_ex = (TextBox)doc.ControlByName("header_ex");
                TextBox data_ex = (TextBox)doc.ControlByName("data_ex");
                // The two template boxes are hidden and only supply the starting position, text
                // format and font for the generated boxes.
                head_ex.Visible = false;
                data_ex.Visible = false;

                Vector head_loc = head_ex.Location;
                Vector data_loc = data_ex.Location;

                // Sum of the weights of the visible columns. For example, NumColumn 0.3,
                // ObjectNameColumn 1, MessageColumn 2 and StartAddressColumn 3 give 6.3.
                double col_price_sum = 0;
                for(int i = 0; i < data.Columns.Count; i++)
                {
                    if (data.Columns[i].ColumnName == "UidColumn" || data.Columns[i].ColumnName == "ObjectUidColumn") continue;
                    col_price_sum += cols_price[data.Columns[i].ColumnName];
                }
                // Width per weight unit: 27.2 / 6.3 ≈ 4.32, so the example columns get about 1.30,
                // 4.32, 8.63 and 12.95, which fill 27.2 exactly. The unit is clamped at 2, so once
                // the sum exceeds 13.6 the row grows past the page width (a sum of 20 gives 40).
                // With no visible columns the sum is 0, the division yields infinity and the loop
                // adds nothing.
                double col_width = pageWidth / col_price_sum;
                if (col_width < 2) col_width = 2;
                for(int i = 0; i < data.Columns.Count; i++)
                {

                    if (data.Columns[i].ColumnName == "UidColumn" || data.Columns[i].ColumnName == "ObjectUidColumn") continue;
                    
                    // Each header box starts where the previous one ended, because head_loc moves
                    // right by the box width after the box is added. data_loc does the same for
                    // the detail row, so header and data cells line up column by column.
                    TextBox text_box_head = new TextBox();
                    // Width is the column's weight times the unit width and height is one unit,
                    // both scaled by doc.MetricUnit.K.
                    Vector size = new Vector(col_width * cols_price[data.Columns[i].ColumnName] * doc.MetricUnit.K, 1 * doc.MetricUnit.K);
                    text_box_head.Size = size;
                    text_box_head.Location = head_loc;
                    text_box_head.TextFormat = head_ex.TextFormat;
                    text_box_head.TextFormat.FormatStyle = TextFormatStyle.Wrap;
                    text_box_head.Text = data.Columns[i].Caption;
                    text_box_head.TextAlign = ContentAlignment.MiddleCenter;
                    if(head_ex.Font != null)
                    {
                        text_box_head.Font = head_ex.Font;
                    }
                    // Names use the source column index, so skipped Uid columns leave gaps in the
                    // numbering.
                    text_box_head.Name = "header_" + i.ToString();
                    head.Controls.Add(text_box_head);
                    head_loc = head_loc.Add(new Vector(text_box_head.Size.X, 0));

                    TextBox text_box_data = new TextBox();
                    size = new Vector(col_width * cols_price[data.Columns[i].ColumnName] * doc.MetricUnit.K, 1 * doc.MetricUnit.K);
                    text_box_data.Size = size;
                    text_box_data.Location = data_loc;
                    text_box_data.TextFormat = data_ex.TextFormat;
                    text_box_data.TextFormat.FormatStyle = TextFormatStyle.Wrap;
                    // Binds the box's Value to the same-named column of the added table for each
                    // detail row.
                    ReportDataBinding reportDataBinding = new ReportDataBinding("Value", "GetData(\"Base.data."+ data.Columns[i].ColumnName + "\")");
                    text_box_data.DataBindings.Add(reportDataBinding);
                    // Message and address columns are left-aligned; all other columns are
                    // centered.
                    if(data.Columns[i].ColumnName == "StartAddressColumn" || data.Columns[i].ColumnName == "MessageColumn" 
                        || data.Columns[i].ColumnName == "StopAddressColumn")
                        text_box_data.TextAlign = ContentAlignment.MiddleLeft;
                    else
                        text_box_data.TextAlign = ContentAlignment.MiddleCenter;
                    if (head_ex.Font != null)
                    {
                        text_box_data.Font = data_ex.Font;
                    }
                    text_box_data.Name = "data_" + i.ToString();
                    detail.Controls.Add(text_box_data);
                    data_loc = data_loc.Add(new Vector(text_box_data.Size.X, 0));
                }

                // Writing the altered document back into the slot is what makes RenderDocument in
                // exportReport use the generated columns.
                inlineReportSlot1.SaveReport(doc);
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// filename is passed by ref: the matching extension is appended and the caller gets the
        /// full name back. repType is matched case-insensitively; an unknown type writes nothing
        /// and leaves filename unchanged.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                fmServer.debugLog(filename);
                PerpetuumSoft.Reporting.DOM.Document mydocument = inlineReportSlot1.RenderDocument();
                // A null render is only logged; filename comes back without an extension and no
                // file is written.
                if (mydocument == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }

                switch (repType.ToLower())
                {
                    case "pdf":
                        // The extension is added before Export runs, so if the export throws, the
                        // caller still sees the extended name while the error goes only to
                        // fmServer.OnError.
                        filename = filename + ".pdf";
                        pdfExportFilter1.Export(mydocument, filename, false);
                        break;
                    case "excel":
                        filename = filename + ".xls";
                        excelExportFilter1.Export(mydocument, filename, false);
                        break;
                    case "rtf":
                        filename = filename + ".rtf";
                        rtfExportFilter1.Export(mydocument, filename, false);
                        break;
                    case "html":
                        filename = filename + ".html";
                        htmlExportFilter1.Export(mydocument, filename, false);
                        break;                    
                    case "csv":
                        filename = filename + ".csv";
                        csvExportFilter1.Export(mydocument, filename, false);
                        break;
                    case "emf":
                        filename = filename + ".emf";
                        emfExportFilter1.Export(mydocument, filename, false);
                        break;
                }
                
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
    }
}
