/*
 * Builds a load and unload (weight) report for the vehicles a user ticks in a checkbox tree of
 * groups, which lists only vehicles that have a weight sensor. Clicking Create collects the ticked
 * vehicles, takes the period from the main form and calls Client.getWeightReport, pausing the main
 * form's background refresh while the call runs. The result is cached in data1, together with the
 * period and vehicle list that produced it. The result is then written into the Objects and Data
 * tables of dataSet1, which the inline report renders. Hyperlinks in the rendered report put a
 * labelled point on a map window the user picks, and exportReport writes the rendered document to
 * a file in a named format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Pdf;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// The last request's result and parameters are kept in instance fields between clicks, so the
    /// form decides on each click whether the server must be asked again.
    /// </summary>
    public class fmNewWeightReportForm : Form
    {
        /// <summary>
        /// Source of the tree's groups and vehicles, and of the Uid lookup when a report hyperlink
        /// is clicked.
        /// </summary>
        private fmObjectGroupsGroup Groups = null;
        /// <summary>
        /// Server connection used for the weight request. The constructor receives it by ref but
        /// keeps only the reference it holds at construction.
        /// </summary>
        private fmServer Client = null;

        /// <summary>
        /// Supplies the period, the selected vehicle, connection state, timers, the refresh thread,
        /// address lookup and the list of open map windows.
        /// </summary>
        private MainForm mainForm = null;

        /// <summary>
        /// Exposes dataSet1 to the report under the name "Base" and forwards hyperlink clicks to
        /// reportManager_HyperlinkClick.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds two tables: Objects, with one row per reported vehicle, and Data, with one row per
        /// load or unload event. Relation1 joins them on the vehicle Uid.
        /// </summary>
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nTotalZaprColumn;
        private System.Data.DataColumn nTotalSlivColumn;
        /// <summary>
        /// The "Data" table. Its rows refer to an Objects row through ObRelUidColumn.
        /// </summary>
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

        /// <summary>
        /// These three values are sent unchanged with every weight request. This form never
        /// interprets them.
        /// </summary>
        private int period = 50;
        private int max_range = 200;
        private int epsilon = 5;
        
        /// <summary>
        /// Period of the last request that returned without error. Until then both fields hold the
        /// default DateTime.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Result of the last request, filled through the out parameter of getWeightReport. It is
        /// keyed by vehicle Uid, and each value is cast to fmFuelingDayReportClass.
        /// </summary>
        Hashtable data1 = new Hashtable();
        /// <summary>
        /// Starts empty, so on the very first click the count comparison with a non-empty ticked
        /// list fails and the server is always asked.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// Container that owns the report components created in InitializeComponent. Dispose
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only stores the references. The tree is built later, in OnLoad, once mainForm is
        /// available.
        /// </summary>
        public fmNewWeightReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();

            Groups = groups;
            Client = client;
            mainForm = main;
        }

        #region Events

        /// <summary>
        /// Raised from base.OnLoad inside the OnLoad override, before the icon and the tree are set
        /// up. It does nothing.
        /// </summary>
        private void fmNewFuelingReportForm_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// TextBox export adapters are registered before anything is exported. EMF and CSV keep the
        /// library defaults.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Raises Load first, so the rest of the setup runs after any Load handlers.
            base.OnLoad(e);

            // Replaces the icon set by the designer with the main form's shared icon.
            this.Icon = MainForm.formIcon;

            // указываем перехватчики
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            
            // The sorter is set before the tree is filled, so the Sort call at the end of
            // FillObjectsTree uses it.
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
            
            FillObjectsTree();
        }

        /// <summary>
        /// Only vehicles with a weight sensor are listed, and groups with none of them are left
        /// out. The vehicle selected in the main form is pre-ticked, and its group is expanded.
        /// </summary>
        void FillObjectsTree()
        {
            try
            {
                // Clearing first lets a later call rebuild the tree from scratch.
                ObjectsTreeView.Nodes.Clear();
                int counter = 0;

                TreeNode node_group;
                fmObject obj = null;
                try
                {
                    // Failing to read the main form's selection is ignored. The tree is then built
                    // with nothing pre-ticked.
                    if (mainForm.ObjectsTreeView.SelectedNode != null &&
                        mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        obj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch
                {
                }
                foreach (fmObjectGroup og in Groups.Groups)
                {
                    node_group = new TreeNode(og.Name);
                    // The count in the tooltip covers every entry in the group, including vehicles
                    // without a weight sensor. A group of 5 vehicles with 2 weight sensors shows 5
                    // here but has 2 children.
                    node_group.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", og.Name, og.fmObjects.Count);
                    node_group.Tag = og;
                    node_group.ImageIndex = -1;

                    foreach (fmObject o in og.fmObjects)
                    {
                        // Null entries in a group's list are skipped without affecting the other
                        // vehicles.
                        if (o != null)
                        {
                            TreeNode node_object;

                            node_object = new TreeNode(o.Name);
                            node_object.ToolTipText = "Объект " + o.Name + "\n" +
                                                        "Id: " + o.Uid.ToString() + "\n" +
                                                        "Телефон: " + o.Phone + "\n" +
                                                        "IMEI: " + o.IMEI + "\n" +
                                                        "Описание: " + o.Description + "\n" +
                                                        "Число датчиков: " + o.Sensors.Count.ToString();
                            node_object.Tag = o;
                            if (obj != null && o.Uid == obj.Uid)
                                node_object.Checked = true;
                            // The node is built and possibly ticked before this filter. A selected
                            // vehicle without a weight sensor is therefore simply not added to the
                            // tree.
                            if (o.hasWeightSensor() > 0)
                                node_group.Nodes.Add(node_object);

                        }
                    }

                    // A group is added only when at least one of its vehicles passed the
                    // weight-sensor filter.
                    if (node_group.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(node_group);
                    if ((obj != null) && (og.Uid == obj.GroupId))
                        node_group.Expand();

                    counter++;
                }


            }
            catch (Exception exc)
            {
                // An error is reported without a dialog flag. Whatever part of the tree was built
                // stays, and it is still sorted below, because Sort runs after the catch.
                MainForm.OnError(exc, false);
            }
            ObjectsTreeView.Sort();
        }
        /// <summary>
        /// Two lists are equal when they have the same count and the same Uids after sorting. With
        /// duplicate Uids, only the multiset of Uids is compared.
        /// </summary>
        bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // For example, Uids {3,1} and {1,3} compare equal, while {1,1} and {1,2} do not.
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();
            // Checking the counts first lets the loop below index both lists with the same i.
            if (objects.Count != otherObjects.Count)
                return false;

            for (int i=0; i< objects.Count; i++)
            {
                l1.Add(objects[i].Uid);
                l2.Add(otherObjects[i].Uid);
            }
            // Sorting both Uid lists makes the comparison independent of tree order.
            l1.Sort();
            l2.Sort();
            bool result = true;
            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Collects the ticked vehicles, fetches data only when the request differs from the cached
        /// one, records the request, then hides the selection panel and renders.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            try
            { 
                // Vehicles are collected in the tree's sorted order, and that order becomes the
                // row order of the report.
                List<fmObject> obj = new List<fmObject>();
                // Only second-level nodes (vehicles) are collected. Group nodes are only used to
                // tick their children.
                for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                {
                    for (int k = 0; k < ObjectsTreeView.Nodes[i].Nodes.Count; k++)
                        if (ObjectsTreeView.Nodes[i].Nodes[k].Checked)
                        {
                            obj.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[k].Tag);
                        }
                }
                // With nothing ticked, the click returns silently and leaves the cache unchanged.
                if (obj.Count == 0)
                    return;

                DateTime SinceDate = mainForm.getSinceTime();
                // Both bounds are local times from the main form. They are sent as UTC together
                // with the local offset in hours measured at SinceDate; for example, a UTC+3 zone
                // sends 3.0.
                DateTime ToDate = mainForm.getToTime();
                // Ask the server only when the period or the set of ticked vehicles changed since
                // the last run. Otherwise the cached data1 is rendered again. The set comparison
                // ignores order.
                if (PrevSinceDate != SinceDate || PrevToDate != ToDate || !equalsObjectsList(prev_obj, obj))
                {
                    // Получим разницу в данной зоне относительно "0".
                    TimeSpan diffSpan = SinceDate - SinceDate.ToUniversalTime();

                    // The wait window is owned by this form and shown without blocking. The
                    // finally block closes it on success, on an exception and on the early return
                    // from the catch.
                    WaitForm wForm = new WaitForm();
                    wForm.Show(this);

                    // Stays null when the request succeeds. Otherwise it receives the error text
                    // returned by getWeightReport.
                    string err = null;
                    try
                    {
                        // While the request runs, the main form's ping and refresh timers and its
                        // refresh thread are stopped. They are restarted in finally whether or not
                        // the request succeeded. The main form is connected at both points only if
                        // connection state did not change in between.
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = false;
                            mainForm.RefreshInfoTimer.Enabled = false;
                            try
                            {
                                // The refresh timer and thread are checked for null because the
                                // main form may not have started them.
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
                        // The weight request sends period, max_range and epsilon exactly as the
                        // fields hold them. Nothing in this form ever changes those fields.
                        err = Client.getWeightReport(MainForm.Login, obj, SinceDate.ToUniversalTime(),
                            ToDate.ToUniversalTime(), out data1, diffSpan.TotalHours, period, max_range, epsilon);
                    }
                    catch (Exception exc)
                    {
                        // An exception during the request ends the click here, after finally has
                        // run. The Prev* fields, prev_obj and the panel are left as they were.
                        MainForm.OnError(exc, true);
                        return;
                    }
                    finally
                    {
                        if (mainForm.IsConnected)
                        {
                            // Only the ping timer is re-enabled here. The refresh work resumes as
                            // a new thread running StartRefreshInfo.
                            mainForm.PingTimer.Enabled = true;

                            ThreadStart ts = new ThreadStart(mainForm.StartRefreshInfo);
                            mainForm.r_thread = new Thread(ts);
                            // A background thread does not keep the process alive when the
                            // application exits.
                            mainForm.r_thread.IsBackground = true;
                            mainForm.r_thread.Start();
                        }
                        // Closed after the main form's refresh has been restarted.
                        wForm.Close();
                    }

                    // On a server error the Prev* values and prev_obj are not updated. The next
                    // click therefore asks the server again instead of reusing data1.
                    if (err != null)
                    {
                        MessageBox.Show("Ошибка при генерации отчета.\n" + err);
                        return;
                    }
                }

                // These are saved before rendering. generateReport prints the period from
                // PrevSinceDate and PrevToDate, so they must already hold the current period.
                PrevSinceDate = SinceDate;
                PrevToDate = ToDate;
                // prev_obj now refers to the same list instance as obj, not a copy.
                prev_obj = obj;
                // Hides the tree and the Create button, so the viewer, docked Fill, takes the
                // whole client area.
                tableLayoutPanel1.Visible = false;
                generateReport(data1, obj);
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }
        /// <summary>
        /// Appends one Objects row and its Data rows for each vehicle found in data, then
        /// re-renders the viewer from dataSet1. The period text comes from PrevSinceDate and
        /// PrevToDate, not from parameters.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                for (int i = 0; i < obj.Count; i++)
                {
                    // The server result is keyed by object Uid. A ticked vehicle with no entry
                    // gets no Objects row and no Data rows, so it is left out of the report.
                    fmFuelingDayReportClass rep = (fmFuelingDayReportClass)data[obj[i].Uid];
                    if (rep == null)
                        continue;
                    DataRow row = objTable.NewRow();
                    row[nObjUidColumn] = obj[i].Uid;
                    row[nObjectNameColumn] = obj[i].Name;
                    // Both bounds use the day.month.two-digit-year hour:minute pattern, joined by
                    // " - ".
                    row[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // The company file and logo are read again for each vehicle on every call.
                    string logoPath = MainForm.logoPath;
                    string comp_filename = MainForm.companyPath;

                    // The first line of the company file is the company name. An empty file keeps
                    // the default name. A missing company file or logo file throws, and the catch
                    // below reports the error.
                    string[] comp_arr = System.IO.File.ReadAllLines(comp_filename, System.Text.Encoding.Default);
                    string company = "ООО \"Пример\"";
                    if (comp_arr.Length > 0)
                        company = comp_arr[0];
                    // Each vehicle row gets its own Image object loaded from the logo file. The
                    // column's type is object, so it can hold the image.
                    row[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    row[nCompanyNameColumn] = company;

                    // The Objects row is added before its Data rows. With the foreign key on Data
                    // enforced, a Data row whose Uid has no parent row would throw.
                    objTable.Rows.Add(row);
                    // The totals restart at zero for each vehicle.
                    double total_slivColumn = 0;
                    double total_zaprColumn = 0;
                    for (int k = 0; k < rep.Fuelings.Count; k++)
                    {
                        DataRow newrow = dataTable.NewRow();
                        // The time is stored as formatted text, not as a DateTime.
                        newrow[TimeColumn] = rep.Fuelings[k].Time.ToString("dd.MM.yy HH:mm");
                        newrow[BeforeColumn] = rep.Fuelings[k].beforeFuel;
                        newrow[AfterColumn] = rep.Fuelings[k].afterFuel;
                        newrow[SensorColumn] = rep.Fuelings[k].sensorName;
                        string address = rep.Fuelings[k].Address;
                        // "%ingit" in a server address is a placeholder. It is replaced by the
                        // address the main form resolves from the event's coordinates.
                        if (address.Contains("%ingit"))
                        {
                            // The address is resolved only for addresses that contain the
                            // placeholder, once per event.
                            string ingittext = mainForm.GetCurrentAddress(rep.Fuelings[k].Lat, rep.Fuelings[k].Lon, false);
                            address = address.Replace("%ingit", ingittext);
                        }
                        newrow[AddressColumn] = address;
                        // Links the event row to its vehicle through Relation1.
                        newrow[ObRelUidColumn] = obj[i].Uid;
                        // LatColumn and LonColumn have no DataType set, so they hold the
                        // coordinates as text.
                        newrow[LatColumn] = rep.Fuelings[k].Lat;
                        newrow[LonColumn] = rep.Fuelings[k].Lon;
                        // The sign of Value picks the column. A positive value is a load and goes
                        // to ZaprColumn; zero or a negative value is an unload stored as its
                        // absolute value in SlivColumn. For example, -120 puts 120 in SlivColumn
                        // and adds 120 to the unload total.
                        if (rep.Fuelings[k].Value > 0)
                        {
                            newrow[ZaprColumn] = rep.Fuelings[k].Value;
                            total_zaprColumn += rep.Fuelings[k].Value;
                        }
                        else
                        {
                            double slivValue = Math.Abs(rep.Fuelings[k].Value);
                            newrow[SlivColumn] = slivValue;
                            total_slivColumn += slivValue;
                        }
                        dataTable.Rows.Add(newrow);
                    }
                    // A vehicle whose list is empty still gets one Data row holding only its Uid.
                    // That keeps the Objects–Data relation non-empty for that vehicle.
                    if (rep.Fuelings.Count == 0)
                    {
                        DataRow newrow = dataTable.NewRow();
                        newrow[ObRelUidColumn] = obj[i].Uid;
                        dataTable.Rows.Add(newrow);
                    }
                    // Totals are written after the event rows, onto the Objects row just added.
                    // That row is the last one in objTable only because nothing else adds rows in
                    // between.
                    objTable.Rows[objTable.Rows.Count - 1][nTotalSlivColumn] = total_slivColumn;
                    objTable.Rows[objTable.Rows.Count - 1][nTotalZaprColumn] = total_zaprColumn;
                }
                // Renders the report again from the current contents of dataSet1.
                reportViewer1.RefreshReport();
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }
        #endregion

        /// <summary>
        /// Ticking a group ticks or unticks all its vehicles. Setting Checked on a child raises
        /// AfterCheck again at level 1, which does nothing here.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Level 0 nodes are groups, and their children are vehicles.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// A hyperlink holds fields separated by '|', in the order given below. A link with fewer
        /// than five fields throws inside the try and is reported without closing the window. Empty
        /// weight fields count as 0.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // The click is marked handled before anything can fail, so the library's own hyperlink
            // handling does not run even when parsing throws.
            e.Handled = true;
            
            try
            {
                string hyperlink = e.Hyperlink;
                string[] arr = hyperlink.Split('|');

                // 0 - uid, 1 - Lat, 2 - Lon, 3 - weightToLoad, 4 - weightToUnload
                long uid = Convert.ToInt64(arr[0]);
                double lat = Convert.ToDouble(arr[1]);
                double lon = Convert.ToDouble(arr[2]);
                double weightToLoad = 0;
                if (!String.IsNullOrEmpty(arr[3]))
                    weightToLoad = Convert.ToDouble(arr[3]);

                double weightToUnload = 0;
                if (!String.IsNullOrEmpty(arr[4]))
                    weightToUnload = Convert.ToDouble(arr[4]);

                // A Uid that is not found in Groups ends the click without opening the map dialog.
                fmObject obj = Groups.getObject(uid);
                if (obj == null)
                    return;

                // The user picks one of the open map windows. Cancelling the dialog does nothing.
                OpenedMapsForm dlg = new OpenedMapsForm(mainForm);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                Form mapForm = dlg.getSelectedForm();
                if (mapForm == null)
                    return;

                string weightStr = "Загрузка " + fmUtils.doubleToStr(weightToLoad) + " кг";
                // Any unload above zero replaces the load text, so the point label shows only one
                // of the two weights.
                if (weightToUnload > 0)
                    weightStr = "Выгрузка " + fmUtils.doubleToStr(weightToUnload) + " кг";

                // Bring the chosen map to the front and let pending messages run before the point
                // is drawn and centered.
                mapForm.Activate();
                Application.DoEvents();

                string str = obj.Name + "\n" + weightStr;
                // The label has two lines: the vehicle name, then the weight text.
                MapsPattern.ShowUserPoint(mapForm, str, gisOverlay.ovUserPointType.UP_Unknown, false, lat, lon);
                // The map is centred on the same coordinates after the point is drawn.
                MapsPattern.SetMapCenter(mapForm, lat, lon);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }

        }

        /// <summary>
        /// The format name is not case-sensitive. An unknown name writes nothing and does not
        /// throw. The excelXml filter is never chosen here.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            // A null repType throws here when ToLower is called.
            switch (repType.ToLower())
            {
                case "pdf":
                    // Each branch exports whatever document the viewer currently holds to the
                    // given path.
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
        /// <summary>
        /// Disposing components also disposes the report manager, the inline slot and the export
        /// filters, because each was created with this.components as its container.
        /// </summary>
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
        /// Builds the report schema. Objects has a unique constraint on nObjUidColumn. Data is tied
        /// to it both by Relation1 and by a foreign key on ObRelUidColumn, whose update, delete and
        /// accept rules are None. The report manager publishes dataSet1 as "Base". The viewer shows
        /// the inline slot, whose layout is loaded from the form's resources, and hides its open,
        /// save, refresh and designer controls. The HTML filter is set not to insert hyperlinks.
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
            this.reportManager.StringRegKey = "{REPORTING-REGISTRATION-KEY}";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.None;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Auto;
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
            this.reportViewer1.StringRegKey = "{REPORTING-REGISTRATION-KEY}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Content;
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
    }
}
