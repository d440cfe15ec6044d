/*
 * Fills the designer's DataSet with device status rows and exports the rendered report to a file.
 * The report manager exposes that DataSet as the source "Base" to the inline report slot.
 * generateReport must therefore run before exportReport, or the report renders without this data.
 * Each generateReport call appends rows and nothing here clears the tables. Both public methods
 * pass exceptions to fmServer.OnError instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Rtf;

namespace ZenlaTor
{
    public partial class fmDeviceStatusReportForm : Form
    {
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        fmServer Client = null;
        List<fmObject> prev_obj = new List<fmObject>();

        public fmDeviceStatusReportForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Registers custom TextBox adapters for the PDF, Excel, HTML and RTF filters on the
            // filter types, not on this form's instances. CSV and EMF exports keep their default
            // TextBox handling.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
        }
        /// <summary>
        /// Compares two lists as multisets of Uid, ignoring order: it checks the counts, then sorts
        /// both id lists and compares them pair by pair. For example, [3,1] against [1,3] gives
        /// true, and [1,1] against [1,2] gives false.
        /// </summary>
        bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> id_list1 = new List<long>();
            List<long> id_list2 = new List<long>();
            if (list1.Count != list2.Count)
                return false;
            for (int i = 0; i < list1.Count; i++)
            {
                id_list1.Add(list1[i].Uid);
                id_list2.Add(list2[i].Uid);
            }
            id_list1.Sort();
            id_list2.Sort();
            bool res = true;
            for (int i = 0; i < id_list1.Count; i++)
            {
                if (id_list1[i] != id_list2[i])
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The company name comes from the first line of the company file, with a built-in default
        /// if the file is empty. A missing company or logo file throws before the loop, so no rows
        /// are added. A failure inside the loop leaves a partial Objects table and no totals row.
        /// </summary>
        public void generateReport(List<fmDeviceStatusReportInfo> data, int daysInactive)
        {
            try
            {
                string logoPath = fmServer.logoPath;
                string companyPath = fmServer.companyPath;
                string[] cpmpanyData = System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                string companyName = "ООО \"Пример-Сервис\"";
                if (cpmpanyData.Length > 0) companyName = cpmpanyData[0];
                System.Drawing.Image logo = System.Drawing.Image.FromFile(logoPath);
                int working = 0;
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow r = objTable.NewRow();
                    r[nObjUidColumn] = data[i].objId;
                    r[nObjectNameColumn] = data[i].objName;
                    r[nGroupNameColumn] = data[i].groupName;
                    // A timestamp in year 2000 or earlier leaves the date cell empty, but the
                    // status check below still runs for that row.
                    if(data[i].lastPaket.Year>2000)
                    r[nLastPaketColumn] = data[i].lastPaket.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                    // lastPaket is treated as UTC. With daysInactive = 3, a gap of 3.5 days gives
                    // "no link" (0), while exactly 3.0 days still counts as working.
                    if ((DateTime.Now.ToUniversalTime() - data[i].lastPaket).TotalDays > daysInactive)
                    {
                        r[nStatusColumn] = "Нет связи";
                        r[nStatColumn]= 0;
                    }
                    else
                    {
                        r[nStatusColumn] = "В работе";
                        r[nStatColumn] = 1;
                        working++;
                    }
                    r[nCompanyLogoColumn] = logo;
                    r[nCompanyNameColumn] = companyName;
                    // Numbering is 1-based and follows the input order.
                    r[nNumColumn] = (i + 1).ToString();
                    // The substrings are removed in the listed order. A match formed by an earlier
                    // removal can be taken out by a later one. A null imei throws.
                    r[IMEIColumn] = data[i].imei.Replace("hiton", "").Replace("nuc", "").Replace("granit", "").Replace("ap", "").Replace("agv7", "").Replace("gtvt", "").Replace("loc", "").Replace("statt", "").Replace("itx8","");
                    objTable.Rows.Add(r);
                }
                // One totals row per call, where not working = total − working. For example, 10
                // devices with 7 working give 3.
                DataRow totalsRow = dataTable.NewRow();
                totalsRow[totalCountColumn] = data.Count;
                totalsRow[notWorkColumn] = data.Count - working;
                totalsRow[workColumn] = working;
                dataTable.Rows.Add(totalsRow);
               
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only root nodes push their state, and only to direct children. The children's own
            // AfterCheck events run at level 1, so the change stops there.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                // Renders from the current contents of dataSet1.
                Document doc = inlineReportSlot1.RenderDocument();
                if (doc == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }
                // filename is extended in place with the chosen extension. An unknown type leaves
                // filename unchanged and writes nothing. A null repType throws, and the catch
                // below handles it.
                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";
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
                        filename = filename + ".html";
                        htmlExportFilter1.Export(doc, filename, false);
                        break;
                    case "csv":
                        filename = filename + ".csv";
                        csvExportFilter1.Export(doc, filename, false);
                        break;
                    case "emf":
                        filename = filename + ".emf";
                        emfExportFilter1.Export(doc, filename, false);
                        break;
                    default:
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
