/*
 * Builds a report of response-group actions for the objects the user ticks in a two-level tree
 * (groups, then their objects), using data fetched from the server for the period set on the main
 * form. OnLoad sets up the tree and fills it through FillObjectsTree. CreateButton_Click collects
 * the checked objects and calls the server only when the period or the object set differs from the
 * last request. It then passes the rows to generateReport, which appends them to the "Objects"
 * table feeding the report viewer. During the server call the main form's ping and refresh timers
 * and its refresh thread are paused and then restarted, and exportReport writes the shown document
 * through the export filter named by a type string.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace ZenlaTor
{
    public partial class fmAlarmGroupActionReportForm :Form
    {
        /// <summary>
        /// Groups is the source of every tree node, and Client is the server that answers the
        /// report request.
        /// </summary>
        private FM_Library.fmObjectGroupsGroup Groups;
        private FM_Library.fmServer Client;

        /// <summary>
        /// These two dates and prev_obj hold the parameters of the last successful request, so a
        /// repeat click can skip the server. They start at DateTime.MinValue, and they are also the
        /// period printed in the report rows.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        /// <summary>
        /// Last server result; generateReport reuses it unchanged when the request parameters match
        /// the previous ones.
        /// </summary>
        private List<FM_Library.fmCerberGroupsReportInfo> data1 = new List<FM_Library.fmCerberGroupsReportInfo>();
        private List<FM_Library.fmObject> prev_obj = new List<FM_Library.fmObject>();

        private MainForm mainForm;

        /// <summary>
        /// The client is taken by ref but only its current value is stored, so if the caller later
        /// assigns a new server object to its variable, this form keeps the old one.
        /// </summary>
        public fmAlarmGroupActionReportForm(FM_Library.fmObjectGroupsGroup groups, ref FM_Library.fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        private void FillObjectsTree()
        {
            //Заполнить список объектами
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int i = 0;
                TreeNode groupNode;
                FM_Library.fmObject selObj = null; 
                // Any failure reading the main form's selection, such as a Tag that is not an
                // fmObject, is swallowed and leaves selObj null, so nothing is pre-checked.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode!=null && mainForm.ObjectsTreeView.SelectedNode.Tag!=null)
                    selObj =(FM_Library.fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                } catch {}
                foreach (FM_Library.fmObjectGroup group in Groups.Groups)
                {
                    //Создаем группу
                    groupNode = new TreeNode(group.Name);
                    groupNode.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}",group.Name,group.fmObjects.Count);
                    groupNode.Tag = group;

                    groupNode.ImageIndex = -1;

                    //Добавляем объекты в группу
                    foreach (FM_Library.fmObject obj in group.fmObjects)
                    {
                        // Null entries in a group are skipped and get no node.
                        if (obj != null)
                        {
                            TreeNode objectNode = new TreeNode(obj.Name);
                            objectNode.ToolTipText = 
                                "Объект " + obj.Name +
                                "\nId: " + obj.Uid.ToString() +
                                "\nТелефон: " + obj.Phone +
                                "\nIMEI: " + obj.IMEI +
                                "\nОписание: " + obj.Description +
                                "\nЧисло датчиков: " + obj.Sensors.Count.ToString();
                            objectNode.Tag = obj;

                            // Only the object whose Uid matches the main form's selection starts
                            // checked.
                            if (selObj != null && obj.Uid == selObj.Uid)
                                objectNode.Checked = true;

                            groupNode.Nodes.Add(objectNode);
                        }
                    }
                    // A group is added only if it has at least one non-null object, so empty
                    // groups never appear.
                    if (groupNode.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(groupNode);

                    // Expands the group that holds the selected object, matched by the object's
                    // GroupId.
                    if (selObj != null && group.Uid == selObj.GroupId)
                        groupNode.Expand();
                    i++;
                }
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
          
            // Sorting uses the TreeViewNodeSorter that OnLoad assigns before calling this method.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares two lists as multisets of Uids, ignoring order. For example, [5,3] and [3,5]
        /// both sort to [3,5] and match, while [3,3] and [3,5] differ at index 1 and do not. Lists
        /// of different length fail at once, and neither list may be null.
        /// </summary>
        private bool equalsObjectsList(List<FM_Library.fmObject> objects, List<FM_Library.fmObject> otherObjects)
        {
            List<long> uidsList1 = new List<long>();
            List<long> uidsList2 = new List<long>();
            if (objects.Count != otherObjects.Count) 
                return false;
           
            for (int i = 0; i < objects.Count; i++)
            {
                uidsList1.Add(objects[i].Uid);
                uidsList2.Add(otherObjects[i].Uid);
            }
            uidsList1.Sort();
            uidsList2.Sort();
            bool result = true;
            for (int i = 0; i < uidsList1.Count; i++)
            {
                if (uidsList1[i] != uidsList2[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<FM_Library.fmObject> objects = new List<FM_Library.fmObject>();
            // Only second-level object nodes are read. A group node's own check state counts only
            // through ObjectsTreeView_AfterCheck, which copies it to its children.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                {
                    objects.Add((FM_Library.fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);             
                }

            // With nothing checked, no request is made and the report is left as it is.
            if (objects.Count == 0) return;
            //получение данных
            DateTime sinceDate = mainForm.getSinceTime();
           
            DateTime toDate = mainForm.getToTime();

            // A new server request is made only when a date or the set of object Uids changed
            // since the last successful request. Otherwise data1 from that request is used.
            if (PrevSinceDate != sinceDate || PrevToDate != toDate || !equalsObjectsList(objects,prev_obj))
            {
                TimeSpan sinceshift = sinceDate - sinceDate.ToUniversalTime();

                WaitForm w = new WaitForm();
                w.Show(this);
               
                string mess = null;
                try
                {
                    //replacing thread and timer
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
                        } catch {}
                    }
                    // Local dates are sent as UTC. A non-null return is an error message, and
                    // data1 receives the rows.
                    mess = Client.getCerberGroupActionsReport(MainForm.Login, objects, sinceDate.ToUniversalTime(), toDate.ToUniversalTime(), out data1);
                }
                finally
                {
                    // Runs whether or not the request threw. It re-enables pinging and starts a
                    // fresh background thread on StartRefreshInfo rather than resuming the aborted
                    // one.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;

                        System.Threading.ThreadStart ts = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(ts);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    w.Close();
                }
                // On error the method returns before the Prev fields are updated, so the next
                // click repeats the request.
                if (mess != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + mess);
                    return;
                }
            } 
            
            PrevSinceDate =sinceDate ;
            PrevToDate = toDate;
            prev_obj = objects;

            // Hiding the left panel leaves the docked viewer filling the whole form.
            tableLayoutPanel1.Visible = false;
            generateReport(data1, objects);
        }
         
        /// <summary>
        /// Reads the logo image and company file, then appends one row per result to objTable. Any
        /// exception, such as a missing logo or company file, goes to MainForm.OnError, and the
        /// viewer is then not refreshed.
        /// </summary>
        public void generateReport(List<FM_Library.fmCerberGroupsReportInfo> data, List<FM_Library.fmObject> obj)
        {
            try
            {
                //данные о компании
                string companyName = "ООО \"Пример-Сервис\"";
                string fileName = MainForm.logoPath;
                string fileName1 = MainForm.companyPath;
                System.Drawing.Image im = System.Drawing.Image.FromFile(fileName);
                string[] lines = System.IO.File.ReadAllLines(fileName1, System.Text.Encoding.Default);
                // The first line of the company file replaces the default company name, and an
                // empty file keeps the default.
                if (lines.Length > 0)
                    companyName = lines[0];
                //заполнение отчета
                for (int i = 0; i < data.Count; i++)
                {
                    System.Data.DataRow row = objTable.NewRow();
                    row[nObjectNameColumn] = data[i].ObjectName;
                    // The period comes from PrevSinceDate and PrevToDate, which CreateButton_Click
                    // sets just before calling this method.
                    row[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    row[nCompanyLogoColumn] = im;
                    row[nCompanyNameColumn] = companyName;
                    row[nZoneColumn] = data[i].ZoneName;
                    row[nOperatorColumn] = data[i].OperatorName;
                    row[nGroupColumn] = data[i].GroupName;
                    // Server times are UTC and are shown in local time.
                    row[nStartColumn] = data[i].startAlarm.ToLocalTime().ToString();
                    // DateTime.MinValue marks a group that has no arrival time, and the arrival
                    // column then stays empty.
                    if (data[i].arriveGroup != DateTime.MinValue)
                        row[nArriveColumn] = data[i].arriveGroup.ToLocalTime().ToString();
                    row[nAddressColumn] =data[i].address;
                    objTable.Rows.Add(row);
                }

                // With no results, one row holding only the period, logo and company name is
                // added, so the report still shows its header.
                if (data.Count == 0)
                {
                    System.Data.DataRow row = objTable.NewRow();
                    row[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    row[nCompanyLogoColumn] = im;
                    row[nCompanyNameColumn] = companyName;
                    objTable.Rows.Add(row);
                }
                reportViewer1.RefreshReport();
            }
            catch (Exception error)
            {
                MainForm.OnError(error,true);
            }
        }

        /// <summary>
        /// Setting a child's Checked raises this handler again at level 1, which does nothing, so
        /// checking a group changes only its direct children.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode childNode in e.Node.Nodes)
                {
                    childNode.Checked = e.Node.Checked;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;

            // Registers custom TextBox adapters for the PDF, Excel, HTML and RTF exporters. The
            // CSV, EMF and Excel XML filters keep their defaults.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                                                                                               typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                                                                                              typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                                                                                              typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                                                                                              typeof(fmCustomTextBoxWordAdapter));

            // The sorter must be set before FillObjectsTree, whose final Sort uses it.
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();

            FillObjectsTree();
        }

        /// <summary>
        /// The type name is matched case-insensitively, so "PDF" and "pdf" both work, and an
        /// unknown name writes nothing. "excel" uses excelExportFilter1, not the Excel XML filter.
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
            } 
        }
    }
}
