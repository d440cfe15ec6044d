/*
 * Builds a summary report of employee marks. The employee list passed to the constructor fills a
 * tree of checkboxes; the create button takes the checked employees and the main form's time
 * range, asks the server for ident data, and hands it to generateReport. generateReport fills the
 * caption, conductor, guard and cleaner tables that feed the report, then refreshes the viewer.
 * PrevSinceDate and PrevToDate carry the last requested range from the click handler into the
 * report's period caption, and the server is queried only when that range changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Data;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.View;
using PerpetuumSoft.Reporting.Export;
using System.Threading;

namespace ZenlaTor
{

    public partial class fmElectroIdentsSvodReportForm : Form
    {
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        /// <summary>
        /// Last requested range, written by CreateButton_Click and read by generateReport for the
        /// period caption; it must be set before generateReport runs.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        private List<fmObject> prev_obj = new List<fmObject>();
        private MainForm mainForm;
        /// <summary>
        /// Source list for the tree; each node's Tag holds one of these objects, and selectProf and
        /// CreateButton_Click cast it back.
        /// </summary>
        List<fmDriver> drivers;

        /// <summary>
        /// The client is passed by ref, but only the reference held at construction is stored, so
        /// later reassignment by the caller is not seen here.
        /// </summary>
        public fmElectroIdentsSvodReportForm( fmObjectGroupsGroup groups, ref fmServer client, MainForm main, List<fmDriver> allDrivers)
        {
            InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            this.mainForm = main;
            this.drivers = allDrivers;
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.Icon = MainForm.formIcon;

            // Static registrations on the filter classes route report TextBox items through the
            // custom adapters for PDF, Excel, HTML and RTF export; they run on every form load.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));


            this.FillObjectsTree();
        }

        #region Заполнение дерева объектов
        /// <summary>
        /// Adds one top-level node per employee, labelled "fio (profession)", with the RFID as
        /// tooltip; on an exception, the nodes added so far stay and Sort still runs.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();

                for (int i = 0; i < drivers.Count; i++)
                {
                    TreeNode node = new TreeNode(drivers[i].fio + " (" + drivers[i].getProfName() + ")");
                    node.Tag = drivers[i];
                    node.ToolTipText = "RFID: " + drivers[i].rfid;
                    ObjectsTreeView.Nodes.Add(node);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }

            ObjectsTreeView.Sort();
        }
        #endregion

        /// <summary>
        /// Only top-level nodes are scanned, which matches the flat tree built by FillObjectsTree;
        /// with nothing checked the click does nothing.
        /// </summary>
        private void CreateButton_Click(object sender, System.EventArgs e)
        {
            List<fmDriver> objs = new List<fmDriver>();
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                if (ObjectsTreeView.Nodes[i].Checked == true)
                {
                    objs.Add((fmDriver)ObjectsTreeView.Nodes[i].Tag);
                }


            if (objs.Count == 0) return;

            DateTime start = mainForm.getSinceTime();
            DateTime end = mainForm.getToTime();
            List<fmDriverRouteIdentInfo> data = new List<fmDriverRouteIdentInfo>();
            // A changed range triggers a server request; otherwise no request is made and data
            // stays an empty list.
            if (PrevSinceDate != start || PrevToDate != end)
            {
                WaitForm wait = new WaitForm();
                wait.Show(this);

                try
                {
                    // While connected, the ping and refresh timers are disabled and the refresh
                    // thread aborted so the report request runs without them; errors while
                    // stopping them are swallowed.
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
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }


                   data = Client.getRouteDriverIdentsReport(MainForm.Login, objs, start.ToUniversalTime(), end.ToUniversalTime());
                }
                finally
                {
                    // Runs even if the request throws: the ping timer is re-enabled and a new
                    // background refresh thread started, then the wait window closes.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart tstart = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(tstart);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();

                    }

                    wait.Close();
                }
            }
            // Reached only when no exception escaped, so a failed request leaves the previous
            // range in place and the next click queries again.
            PrevSinceDate = start;
            PrevToDate = end;

            // Hiding the left panel lets the fill-docked viewer take the whole form.
            this.tableLayoutPanel1.Visible = false;

            this.generateReport(objs, data);
        }

        /// <summary>
        /// One caption row gets the period as "dd.MM.yy HH:mm - dd.MM.yy HH:mm", the first line of
        /// the company file as the name (a fixed name if the file is empty), and the logo image
        /// loaded from disk; a missing file throws here.
        /// </summary>
        public void generateReport(List<fmDriver> objs, List<fmDriverRouteIdentInfo> data)
        {
            System.Data.DataRow dr = captionsTable.NewRow();
            dr[periodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

            string logo = MainForm.logoPath;
            string compF = MainForm.companyPath;
            string[] details = System.IO.File.ReadAllLines(compF, System.Text.Encoding.Default);
            string compName = "ООО \"Северный Узел\"";
            if (details.Length > 0)
                compName = details[0];
            dr[logoColumn] = System.Drawing.Image.FromFile(logo);
            dr[companyColumn] = compName;

            captionsTable.Rows.Add(dr);
            // Per-profession row counters, so each table is numbered from 1 independently.
            int condper = 1;
            int ohrper = 1;
            int cleanper = 1;
            int ohrValue = 0;


            for (int i = 0; i < data.Count; i++)
            {
                int totalAlarmCount = 0;
                ohrValue = 0;


                for (int j = 0; j < data[i].routes.Count; j++)
                {
                    for (int k = 0; k < data[i].routes[j].idents.Count; k++)
                    {
                        // An ident with objUid 0 counts as an alarm; for a guard it also adds that
                        // route's ohranPeriodMinutes, so a 30-minute route with two such idents
                        // adds 60.
                        if (data[i].routes[j].idents[k].objUid == 0)
                        {
                            totalAlarmCount++;

                            if(data[i].prof == "Охранник")
                                ohrValue += data[i].routes[j].ohranPeriodMinutes;
                        }

                    }
                }


                // The profession string picks the table; any other profession produces no row.
                DataRow drwork;
                if (data[i].prof == "Кондуктор")
                {
                    drwork = condDateTable.NewRow();
                    drwork[condDateAlarmColumn] = totalAlarmCount;
                    drwork[condDateFIOColumn] = data[i].name;
                    drwork[condDateNumColumn] = condper;
                    condDateTable.Rows.Add(drwork);
                    condper++;
                }
                else
                if (data[i].prof == "Охранник")
                {
                    drwork = ohrDataTable.NewRow();
                    drwork[ohrDateAlarmColumn] = totalAlarmCount;
                    drwork[ohrDataFIOColumn] = data[i].name;
                    drwork[ohrDataNumColumn] = ohrper;
                    drwork[ohrDateProstoyColumn] = timeSpanToStr(TimeSpan.FromMinutes(ohrValue));
                    ohrDataTable.Rows.Add(drwork);
                    ohrper++;
                }
                else
                    if (data[i].prof == "Уборщик")
                    {
                        drwork = uborDateTable.NewRow();
                        drwork[uborDateAlarmColumn] = totalAlarmCount;
                        drwork[uborDateFIOColumn] = data[i].name;
                        drwork[uborDateNumColumn] = cleanper;
                        uborDateTable.Rows.Add(drwork);
                        cleanper++;
                    }
            }

           
            this.reportViewer1.RefreshReport();
        }

        /// <summary>
        /// Truncates to whole seconds, then reshapes TimeSpan.ToString: "." after days becomes "д "
        /// and the trailing ":ss" is cut. 90 minutes gives "01:30:00" then "01:30"; 1500 minutes
        /// gives "1.01:00:00" then "1д 01:00". On an exception the untruncated ToString text is
        /// returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string res = ts.ToString();
            try
            {
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string str;
                str = ts.ToString().Replace(".", "д ");
                str = str.Remove(str.Length - 3);
                res = str;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            
            return res;
        }

        /// <summary>
        /// Exports the viewer's current document, so a report must have been generated first; the
        /// type is matched case-insensitively and unlisted types write nothing.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            switch (repType.ToLower())
            {
                case "pdf":
                    pdfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "excel":
                    excelExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "rtf":
                    rtfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "html":
                    htmlExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "csv":
                    csvExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "emf":
                    emfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
            }
        }

        private void selOhrbutton_Click(object sender, EventArgs e)
        {
            this.selectProf(1, true);
        }

        /// <summary>
        /// Checks or unchecks each top-level node whose employee has the given profId; the buttons
        /// pass 1 for guards, 0 for conductors and 2 for cleaners.
        /// </summary>
        private void selectProf(int prof, bool select)
        {
            for (int i = 0; i < this.ObjectsTreeView.Nodes.Count; i++)
            {
                fmDriver d = (fmDriver)ObjectsTreeView.Nodes[i].Tag;
                if (d.profId == prof)
                {
                    ObjectsTreeView.Nodes[i].Checked = select;
                }
            }
        }

        private void delCondbutton_Click(object sender, EventArgs e)
        {
            this.selectProf(0, false);
        }

        private void selCondbutton_Click(object sender, EventArgs e)
        {
            this.selectProf(0, true);
        }

        private void SelCleanbutton_Click(object sender, EventArgs e)
        {
            this.selectProf(2, true);
        }

        private void delOhrbutton_Click(object sender, EventArgs e)
        {
            this.selectProf(1, false);
        }

        private void delCleanbutton_Click(object sender, EventArgs e)
        {
            this.selectProf(2, false);
        }

        /// <summary>
        /// Marks every hyperlink click as handled, which stops the reporting library's default
        /// action for it.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;
        }
    }
}
