/*
 * Builds a report on counter inputs for the objects checked in a tree, over the period set in the
 * main form. OnLoad fills the tree with objects that have counter sensors. CreateButton_Click
 * fetches per-day counter data from the server into data1, or reuses data1 when the period and
 * objects match the last run, and then calls generateReport. generateReport fills the three tables
 * of dataSet1 that the report template reads. For charts it calls fillGraph once per day, which
 * writes graphTable rows raw or through minutesSplit, hoursSplit or daySplit, and getGraphPoints
 * reads them back per object afterwards. A report hyperlink leads to getRoute, which draws a route
 * on an open map, and exportReport writes the shown document to a file.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Collections;

using FM_Library;

namespace ZenlaTor
{
	/// <summary>
	/// The form owns its DataSet, and nothing in this class clears its tables, so rows added by
	/// generateReport stay for the life of the form.
	/// </summary>
	public class fmNewCounterReportForm : System.Windows.Forms.Form
	{
        #region переменные

        /// <summary>
        /// Supplies the groups and objects listed in the tree, and turns an object uid from a
        /// report hyperlink back into an object.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Server connection whose getCounterReport call fills data1.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Gives the selected object, the report period, the background refresh timers and thread,
        /// and the map trace drawing. This form stops that refresh around each fetch and starts it
        /// again afterwards.
        /// </summary>
        private MainForm mainForm;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Has two levels: group nodes, then object nodes whose Tag is the fmObject.
        /// CreateButton_Click reads only the second level.
        /// </summary>
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// Month split turns the Data rows into one row per run of days in the same month.
        /// </summary>
        private System.Windows.Forms.CheckBox SplitMonthCheckBox;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// Sends the chart flag to the server and adds a chart image to each object row. It also
        /// enables GraphcomboBox.
        /// </summary>
        private System.Windows.Forms.CheckBox GraphcheckBox;
        /// <summary>
        /// The selected index picks raw points or the bucket size used by fillGraph.
        /// </summary>
        private System.Windows.Forms.ComboBox GraphcomboBox;
        /// <summary>
        /// Shows the document built from inlineReportSlot1. Its Document is what exportReport
        /// writes out.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        /// <summary>
        /// Exposes dataSet1 to the report under the name "Base" and raises HyperlinkClick for links
        /// in the rendered report.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds objTable, dataTable and graphTable. Relation1 ties each Data row to its Objects
        /// row by uid, so the template can list an object's rows under its header.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Table "Objects" has one row per object. The unique constraint on nObjUidColumn allows
        /// only one row per uid.
        /// </summary>
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataColumn nTotalCount1Column;
        private System.Data.DataColumn nTotalCount2Column;
        private System.Data.DataColumn nNameCount2Column;
        private System.Data.DataColumn nNameCount1Column;
        /// <summary>
        /// Table "Data" holds day or month rows. Its foreign key to Objects is why generateReport
        /// adds an object's header row before any of its Data rows.
        /// </summary>
        private System.Data.DataTable dataTable;
        
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn Count1Column;
        private System.Data.DataColumn Count2Column;
        private System.Data.DataColumn ObRelUidColumn;
        /// <summary>
        /// Holds the report template loaded from the form resources. generateReport loads it, hides
        /// sections and saves it back into the slot.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        
        /// <summary>
        /// Filled through the out parameter of getCounterReport. It maps an object uid to that
        /// object's list of CounterDayReportClass days, and it stays in place between clicks as the
        /// cache.
        /// </summary>
        private System.Collections.Hashtable data1 = new Hashtable();
        /// <summary>
        /// exportReport picks one of these filters by the type name it is given.
        /// </summary>
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Subtraction mode shows counters 1 and 2, and counters 3 and 4, as one difference per
        /// pair. The subCounter of the first counter in each pair sets the order.
        /// </summary>
        private System.Windows.Forms.CheckBox UseSubcheckBox;
        /// <summary>
        /// Chart points for all objects together, tagged with the object uid. The X and Y columns
        /// have no DataType set, so they hold text written by ToString.
        /// </summary>
        private System.Data.DataTable graphTable;
        private System.Data.DataColumn XColumn;
        private System.Data.DataColumn YColumn;
        private System.Data.DataColumn Y2Column;
        private System.Data.DataColumn graphSensUidColumn;
        private System.Data.DataColumn nGraphColumn;
        /// <summary>
        /// Day split only decides, together with SplitMonthCheckBox, whether the template's data
        /// section is hidden, since per-day Data rows are written whenever month split is off.
        /// </summary>
        public CheckBox SplitCheckBox;
        private int period = 50;
        private int max_range = 200;
        private int epsilon = 5;
        /// <summary>
        /// Starts empty, and a click always has at least one object, so the first click always
        /// fetches from the server.
        /// </summary>
        private List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Period of the last fetch. It is part of the cache key together with prev_obj, and it is
        /// printed as the report period.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// The third and fourth counters form a second pair and are handled like counters one and
        /// two throughout.
        /// </summary>
        private System.Data.DataColumn Count3Column;
        private System.Data.DataColumn Count4Column;
        private System.Data.DataColumn nNameCount3Column;
        private System.Data.DataColumn nNameCount4Column;
        private System.Data.DataColumn Y3Column;
        private System.Data.DataColumn Y4Column;
        private System.Data.DataColumn nTotalCount3Column;
        private System.Data.DataColumn nTotalCount4Column;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
        /// <summary>
        /// client is passed by ref, but only its current value is stored.
        /// </summary>
        public fmNewCounterReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
		{
			// Creates the controls and tables first. The tree is filled later in OnLoad, which
			// needs the Groups and mainForm values set on the lines below.
			InitializeComponent();

            Groups = groups;
            Client = client;
            mainForm = main;
		}
        /// <summary>
        /// Day split and month split exclude each other. Checking one clears the other.
        /// </summary>
        private void SplitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing SplitMonthCheckBox raises its own handler. That handler finds the box
            // unchecked and changes nothing, so the two handlers do not call each other in a loop.
            if (SplitCheckBox.Checked) SplitMonthCheckBox.Checked = false;
            if (SplitMonthCheckBox.Checked) SplitCheckBox.Checked = false;
        }
        /// <summary>
        /// Lists only objects that have at least one counter sensor, grouped as in the main tree.
        /// The object selected in the main form is pre-checked and its group expanded.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first keeps a repeated call from adding every group twice.
                ObjectsTreeView.Nodes.Clear();
                int i = 0;
                TreeNode gNode;
                fmObject curSelObj = null;

                // A Tag of another type makes the cast throw. The empty catch then leaves
                // curSelObj null, so nothing is pre-checked and no group is expanded.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        curSelObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                foreach (fmObjectGroup group in Groups.Groups)
                {
                    // Groups with no objects are skipped. A group whose objects all lack counter
                    // sensors still appears, with no children.
                    if (group.fmObjects.Count == 0) continue;
                    gNode = new TreeNode(group.Name);
                    // The count in the tooltip includes objects that are left out below for having
                    // no counter sensor.
                    gNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", group.Name, group.fmObjects.Count);
                    gNode.Tag = group;
                    gNode.ImageIndex = -1;
                    foreach (fmObject obj in group.fmObjects)
                    {
                        // Null entries in a group are skipped without a node.
                        if (obj == null) continue;

                        bool flag_counter = false;
                        // The scan stops at the first counter sensor, so one such sensor is enough
                        // to list the object.
                        foreach (fmSensor sens in obj.Sensors)
                        {
                            if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                            {
                                flag_counter = true;
                                break;
                            }
                        }
                        if (!flag_counter)
                        {
                            continue;
                        }
                        
                        TreeNode objNode = new TreeNode(obj.Name);
                        objNode.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid.ToString() +
                            "\nТелефон: " + obj.Phone + "\nIMEI: " + obj.IMEI + "\nОписание: " +
                            obj.Description + "\nЧисло датчиков: " + obj.Sensors.Count;

                        // CreateButton_Click casts this Tag back to fmObject, so object nodes must
                        // keep it.
                        objNode.Tag = obj;
                        // Matching is by Uid, so the main form's object is checked even when it is
                        // a different instance with the same uid.
                        if (curSelObj != null && obj.Uid == curSelObj.Uid)
                            objNode.Checked = true;

                        gNode.Nodes.Add(objNode);
                    }
                    ObjectsTreeView.Nodes.Add(gNode);
                    // The group of the pre-checked object is opened so its check mark is visible
                    // at once.
                    if (curSelObj != null && group.Uid == curSelObj.GroupId)
                        gNode.Expand();

                    i++;
                }
            }
            catch (Exception ex)
            {
                // A failure part way through leaves the groups added so far in the tree.
                MainForm.OnError(ex);
            }

            // Sorting runs even if filling failed, so whatever nodes were added are still ordered.
            ObjectsTreeView.Sort();
        }
        private void fmNewCounterReportForm_Load(object sender, System.EventArgs e)
        {
        }
		/// <summary>
		/// Registers custom TextBox adapters with the export filters before the report can be
		/// exported.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// base.OnLoad raises the Load event, whose handler fmNewCounterReportForm_Load is
			// empty, so the steps below run after it.
			base.OnLoad(e);
			this.Icon = MainForm.formIcon;
            // These are static calls on the filter classes, so they run again each time a form of
            // this kind loads.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            // The tree reads mainForm and Groups, which the constructor has set by now.
            FillObjectsTree();
            // Index 0 shows raw points unless the user picks a split.
            GraphcomboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// Compares two object lists by uid, ignoring order. Example: uids {3,1} and {1,3} are
        /// equal, and lists of different length never are.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // The uids are copied into separate lists, so the sorting below does not reorder the
            // callers' lists.
            List<long> uid1 = new List<long>();
            List<long> uid2 = new List<long>();

            // The count check must come first, because the loop below indexes both lists up to
            // objects.Count.
            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                uid1.Add(objects[i].Uid);
                uid2.Add(otherObjects[i].Uid);
            }
            // Sorting makes this a match of multisets. Example: {1,1,2} and {1,2,2} differ at the
            // second item, so the result is false.
            uid1.Sort();
            uid2.Sort();
            bool eq = true;
            for (int i = 0; i < uid1.Count; i++)
            {
                if (uid1[i] != uid2[i])
                {
                    eq = false;
                    break;
                }
            }
            return eq;
        }
        /// <summary>
        /// Collects the checked objects and fetches data from the server only if the period or the
        /// object set differs from the last successful run. Otherwise the cached data1 is rebuilt
        /// with the current check boxes.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
        
            // objTable rows are added later in the order of this list, which follows the sorted
            // tree.
            List<fmObject> selectedObjects = new List<fmObject>();
            // Only second-level nodes are objects. Group nodes at the first level are not read,
            // even when checked.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        // The Tag of each second-level node is the fmObject set in
                        // FillObjectsTree.
                        selectedObjects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            
            // With nothing checked, the click does nothing and shows no message.
            if (selectedObjects.Count == 0)
                return;
            // The period is read at click time, so a change in the main form since the last click
            // counts as a new period.
            DateTime SinceDate = mainForm.getSinceTime();
            DateTime ToDate = mainForm.getToTime();
            // Only the dates and the object set are compared. Changes to the split, subtraction or
            // graph boxes alone reuse the cached data.
            if (PrevSinceDate != SinceDate || PrevToDate != ToDate || !equalsObjectsList(prev_obj, selectedObjects))
            {
                // This is the local UTC offset at the start date. Example: at UTC+3 it gives 3,
                // which goes to the server as hours.
                TimeSpan tt = SinceDate - SinceDate.ToUniversalTime();

                // The wait form is modeless and owned by this form. The finally block closes it
                // whether the fetch succeeds or not.
                WaitForm wf = new WaitForm();
                wf.Show(this);
                // getCounterReport returns null on success. Any other value is treated below as
                // error text.
                string ret = null;
                try
                {
                    // The background refresh is stopped while the report request runs, so the two
                    // do not use the client connection at the same time.
                    if (mainForm.IsConnected)
                    {
                        // Both timers are turned off here. Only PingTimer is turned back on in
                        // finally, and refresh resumes through the new thread started there.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Abort, then wait up to 3 s. The reference is cleared even if the
                                // thread has not ended by then.
                                mainForm.r_thread.Abort();
                                // Join returns after at most 3000 ms, whether or not the thread
                                // has ended.
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // Both dates go to the server in UTC, together with the local offset in hours,
                    // and GraphcheckBox asks for chart points. data1 is replaced through the out
                    // parameter.
                    ret = Client.getCounterReport(MainForm.Login, selectedObjects, SinceDate.ToUniversalTime(), ToDate.ToUniversalTime(),
                    out data1, tt.TotalHours, GraphcheckBox.Checked);
                }
                finally
                {
                    // A fresh background refresh thread is started in finally, so it is restarted
                    // even when the request throws.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        // The new thread runs mainForm.StartRefreshInfo. As a background thread,
                        // it does not keep the process alive on exit.
                        System.Threading.ThreadStart start = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);

                        mainForm.r_thread = new System.Threading.Thread(start);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    wf.Close();
                }
                // A non-null return is an error text. Returning here leaves the cached dates and
                // objects unchanged, so the next click fetches again.
                if (ret != null)
                {
                    // The selection panel stays visible, because it is hidden only after this
                    // check.
                    MessageBox.Show("Ошибка при генерации отчета.\n" + ret);
                    return;
                }
            }
            // These are updated only after a successful fetch or a cache hit. generateReport
            // prints the period from these fields.
            PrevSinceDate = SinceDate;
            PrevToDate = ToDate;
            // prev_obj keeps the same list object that is passed to generateReport below.
            prev_obj = selectedObjects;
            // Hides the selection panel, so the report viewer gets the whole form.
            this.tableLayoutPanel1.Visible = false;
            // The field data1 is passed, either fresh from the server or left from the previous
            // fetch.
            generateReport(data1, selectedObjects);
        }
        /// <summary>
        /// Fills objTable, dataTable and graphTable from the per-object day lists in data, keyed by
        /// object uid. It then refreshes the viewer.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            // Any exception from here on stops the object loop and goes to MainForm.OnError. Rows
            // added before it stay in the tables, and the viewer is not refreshed.
            try
            {
                // The template is edited and saved back into the slot. Nothing here sets these
                // sections visible again, so a section hidden once stays hidden for later runs of
                // this form.
                if (!SplitCheckBox.Checked && !SplitMonthCheckBox.Checked)
                {
                    // The template sections are found by the names "data" and "graph", and the
                    // casts expect both to be Detail sections.
                    PerpetuumSoft.Reporting.DOM.Document doc = this.inlineReportSlot1.LoadReport();
                    PerpetuumSoft.Reporting.DOM.Detail data_detail = (PerpetuumSoft.Reporting.DOM.Detail)
                            doc.ControlByName("data");
                    PerpetuumSoft.Reporting.DOM.Detail graph_detail = (PerpetuumSoft.Reporting.DOM.Detail)
                            doc.ControlByName("graph");

                    // With no split, only each object's header with its totals stays visible.
                    data_detail.Visible = false;

                    if (!GraphcheckBox.Checked)
                        graph_detail.Visible = false;

                    inlineReportSlot1.SaveReport(doc);
                }
                
                if (!GraphcheckBox.Checked)
                {
                    // This second pass covers the day and month split cases, where the block above
                    // did not run. With no split, it hides the same section again.
                    PerpetuumSoft.Reporting.DOM.Document doc = this.inlineReportSlot1.LoadReport();
                    PerpetuumSoft.Reporting.DOM.Detail graph_detail = (PerpetuumSoft.Reporting.DOM.Detail)
                            doc.ControlByName("graph");
                    
                    graph_detail.Visible = false;
                    inlineReportSlot1.SaveReport(doc);
                }

                // Objects are handled in the order of obj, and each object's rows are complete
                // before the next object starts.
                for (int i=0;i<obj.Count; i++)
                {
                    // An object the server returned nothing for gets no row at all. An empty list
                    // still gets a header row with no totals.
                    List<CounterDayReportClass> values = (List<CounterDayReportClass>)data[obj[i].Uid];

                    if (values == null) continue;

                    DataRow ObjRow;

                    ObjRow = objTable.NewRow();
                    ObjRow[nObjUidColumn] = obj[i].Uid;
                    ObjRow[nObjectNameColumn] = obj[i].Name;
                    // The period text comes from PrevSinceDate and PrevToDate, which
                    // CreateButton_Click sets just before this call. Example: "01.03.24 00:00 -
                    // 31.03.24 23:59".
                    ObjRow[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // Both paths are read inside the loop, so the logo and the company file are
                    // loaded again for every object in the report.
                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;
                    // The company name is the first line of the company file, read in the system
                    // ANSI code page. An empty file keeps the built-in name.
                    string[] rez = File.ReadAllLines(companyPath, Encoding.Default);
                    string comp_name = "ООО \"Северный Узел\"";

                    if (rez.Length > 0)
                        comp_name = rez[0];
                    
                    // Each object row gets its own Image loaded from the logo file. A missing logo
                    // or company file throws, which ends the whole report in the catch below.
                    ObjRow[nCompanyLogoColumn] = System.Drawing.Image.FromFile(logoPath);
                    ObjRow[nCompanyNameColumn] = comp_name;
                    
                    // An empty list still gets its header row, but totals and chart are skipped,
                    // so those columns stay empty.
                    if (values.Count == 0)
                    {
                        objTable.Rows.Add(ObjRow);
                        continue;
                    }

                    int cr_num = 0;
                    fmCounterSensorClass cr1 = null;
                    fmCounterSensorClass cr2 = null;
                    fmCounterSensorClass cr3 = null;
                    fmCounterSensorClass cr4 = null;
                    // Sensors are matched to the four report columns by the counter ids of the
                    // first day only.
                    for (int ind = 0; ind < obj[i].Sensors.Count; ind++)
                    {
                        // A slot whose id matches no counter sensor stays null. Its name column
                        // and its chart are then left out below.
                        if (obj[i].Sensors[ind].SensorType == fmSensorTypeEnum.ST_Counter)
                        {
                            cr_num++;
                            if (values[0].Counter1Id == obj[i].Sensors[ind].SensorId)
                                cr1 = (fmCounterSensorClass)obj[i].Sensors[ind];
                            if (values[0].Counter2Id == obj[i].Sensors[ind].SensorId)
                                cr2 = (fmCounterSensorClass)obj[i].Sensors[ind];

                            if (values[0].Counter3Id == obj[i].Sensors[ind].SensorId)
                                cr3 = (fmCounterSensorClass)obj[i].Sensors[ind];
                            if (values[0].Counter4Id == obj[i].Sensors[ind].SensorId)
                                cr4 = (fmCounterSensorClass)obj[i].Sensors[ind];
                        }
                    }

                    if (!UseSubcheckBox.Checked)
                    {
                        // Each header shows the sensor name and its units in brackets. Example: a
                        // sensor "Water" in "m3" gives "Water (m3)".
                        if (cr1 != null) ObjRow[nNameCount1Column] = cr1.Name + " (" + cr1.CalibrationUnits + ")";
                        if (cr2 != null) ObjRow[nNameCount2Column] = cr2.Name + " (" + cr2.CalibrationUnits + ")";

                        if (cr3 != null) ObjRow[nNameCount3Column] = cr3.Name + " (" + cr3.CalibrationUnits + ")";
                        if (cr4 != null) ObjRow[nNameCount4Column] = cr4.Name + " (" + cr4.CalibrationUnits + ")";
                    }
                    else
                    {
                        // A pair is subtracted only when both sensors are present and both have
                        // useSub set. Otherwise the name column stays empty.
                        if (cr1 != null && cr2 != null && cr1.useSub && cr2.useSub)
                        {
                            // subCounter 1 puts the first counter first: sensors A and B give "A -
                            // B" with the units of A. subCounter 2 gives "B - A" with the units of
                            // B. Any other value leaves the column empty.
                            if (cr1.subCounter == 1)
                            {
                                ObjRow[nNameCount1Column] = string.Format("{0} - {1} ({2})", cr1.Name, cr2.Name, cr1.CalibrationUnits);
                            }
                            if (cr1.subCounter == 2)
                                ObjRow[nNameCount1Column] = string.Format("{0} - {1} ({2})", cr2.Name, cr1.Name, cr2.CalibrationUnits);
                        }
                        
                        // The second pair follows the same rules with counters three and four.
                        // nNameCount2Column and nNameCount4Column are never set in this mode.
                        if (cr3 != null && cr4 != null && cr4.useSub && cr3.useSub)
                        {
                            if (cr3.subCounter == 1)
                            {
                                ObjRow[nNameCount3Column] = string.Format("{0} - {1} ({2})", cr3.Name, cr4.Name, cr3.CalibrationUnits);
                            }
                            if (cr3.subCounter == 2)
                                ObjRow[nNameCount3Column] = string.Format("{0} - {1} ({2})", cr4.Name, cr3.Name, cr4.CalibrationUnits);
                        }
                    }
                    // From here on, objTable.Rows[Count - 1] is this object's row, and the totals
                    // and graph are written into it.
                    objTable.Rows.Add(ObjRow);
                   
                    long obRelUid = obj[i].Uid;
                    double count1, count1total = 0;
                    double count2, count2total = 0;
                    double count3, count3total = 0;
                    double count4, count4total = 0;

                    double total1 = 0;
                    double total2 = 0;
                    double total3 = 0;
                    double total4 = 0;

                    double value1 = 0;
                    double value2 = 0;
                    double value3 = 0;
                    double value4 = 0;

                    // curSplitDay marks the month being summed in month mode. It starts at the
                    // first day returned.
                    DateTime curSplitDay = values[0].Day;
                    value1 = values[0].StartCounter1Value;
                    value2 = values[0].StartCounter2Value;

                    value3 = values[0].StartCounter3Value;
                    value4 = values[0].StartCounter4Value;

                    List<CounterDayReportClass> mayby = new List<CounterDayReportClass>();

                    // In day mode each pass writes one Data row. In month mode a row appears only
                    // when a month is flushed.
                    for (int j = 0; j < values.Count; j++)
                    {
                        // Month split groups consecutive days by Month number only. The year is
                        // not compared.
                        if (SplitMonthCheckBox.Checked)
                        {
                            // Days of the running month add to its totals. A day from a new month
                            // is skipped here and added when the month is flushed below.
                            if (values[j].Day.Month == curSplitDay.Month)
                            {
                                count1total += values[j].Counter1Value;
                                count2total += values[j].Counter2Value;

                                count3total += values[j].Counter3Value;
                                count4total += values[j].Counter4Value;

                                mayby.Add(values[j]);
                            }
                            // A month row is flushed when the month changes or on the last day.
                            // The day that triggered the flush then seeds the next month's totals.
                            if (values[j].Day.Month != curSplitDay.Month || j == values.Count - 1)
                            {
                                count2 = values[j].EndCounter2Value;
                                count1 = values[j].EndCounter1Value;

                                count3 = values[j].EndCounter3Value;
                                count4 = values[j].EndCounter4Value;

                                DataRow Row = dataTable.NewRow();
                                Row[ObRelUidColumn] = obRelUid;
                                // The label uses curSplitDay with the current culture's month
                                // name, for example "March 2024".
                                Row[TimeColumn] = curSplitDay.ToString("MMMM yyyy");
                                if (UseSubcheckBox.Checked)
                                {
                                    // In subtraction mode a pair whose sensor was not matched
                                    // leaves its column empty.
                                    if (cr1 != null && cr1.subCounter == 1)
                                        Row[Count1Column] = count1total - count2total;
                                    if (cr1 != null && cr1.subCounter == 2)
                                        Row[Count1Column] = count2total - count1total;

                                    if (cr3 != null && cr3.subCounter == 1)
                                        Row[Count3Column] = count3total - count4total;
                                    if (cr3 != null && cr3.subCounter == 2)
                                        Row[Count3Column] = count4total - count3total;
                                }
                                else
                                {
                                    Row[Count1Column] = count1total;
                                    Row[Count2Column] = count2total;
                                    Row[Count3Column] = count3total;
                                    Row[Count4Column] = count4total;
                                }

                                dataTable.Rows.Add(Row);

                                count1total = 0;
                                count2total = 0;
                                count3total = 0;
                                count4total = 0;

                                // Example: days 30.03, 31.03 and 01.04, the last one in April. At
                                // 01.04 the March row is written, then j steps back so 01.04 runs
                                // again as its own April month and is written on that second pass.
                                // The first pass skips the totals and fillGraph below through
                                // continue, so the day is counted once.
                                if (j == values.Count - 1 && values[j].Day.Month != curSplitDay.Month)
                                {
                                    curSplitDay = values[j].Day;
                                    j--;
                                    continue;
                                }
                                // When the month changes before the last day, the day that closed
                                // the old month opens the new one and is added to it here, since
                                // the add above skipped it.
                                curSplitDay = values[j].Day;

                                count1total += values[j].Counter1Value;
                                count2total += values[j].Counter2Value;

                                count3total += values[j].Counter3Value;
                                count4total += values[j].Counter4Value;
                                mayby.Clear();
                                mayby.Add(values[j]);
                            }
                        }
                        else
                        {
                            // Day rows are labelled with the short date of the current culture.
                            DataRow Row = dataTable.NewRow();
                            Row[ObRelUidColumn] = obRelUid;
                            Row[TimeColumn] = values[j].Day.ToShortDateString();
                            if (UseSubcheckBox.Checked)
                            {
                                // Example: 50 on counter 1 and 20 on counter 2 give 30 for
                                // subCounter 1 and -30 for subCounter 2. Count2Column and
                                // Count4Column stay empty in this mode.
                                if (cr1 != null && cr1.subCounter == 1)
                                    Row[Count1Column] = values[j].Counter1Value - values[j].Counter2Value;
                                if (cr1 != null && cr1.subCounter == 2)
                                    Row[Count1Column] = values[j].Counter2Value - values[j].Counter1Value;

                                if (cr3 != null && cr3.subCounter == 1)
                                    Row[Count3Column] = values[j].Counter3Value - values[j].Counter4Value;
                                if (cr3 != null && cr3.subCounter == 2)
                                    Row[Count3Column] = values[j].Counter4Value - values[j].Counter3Value;
                            }
                            else
                            {
                                Row[Count1Column] = values[j].Counter1Value;
                                Row[Count2Column] = values[j].Counter2Value;

                                Row[Count3Column] = values[j].Counter3Value;
                                Row[Count4Column] = values[j].Counter4Value;
                            }

                            dataTable.Rows.Add(Row);
                        }

                        // Report totals always sum every day, whatever the split mode.
                        total1 += values[j].Counter1Value;
                        total2 += values[j].Counter2Value;

                        total3 += values[j].Counter3Value;
                        total4 += values[j].Counter4Value;
                        // One fillGraph call per day. Every day adds its own rows to graphTable
                        // for this object.
                        fillGraph(obRelUid, values[j].Graph, cr1, cr3);
                    }
                    
                    // The report totals use the same subtraction as the rows. Example: totals of
                    // 120 and 45 give 75 with subCounter 1.
                    if (UseSubcheckBox.Checked)
                    {
                        if (cr1 != null && cr1.subCounter == 1)
                            objTable.Rows[objTable.Rows.Count - 1][nTotalCount1Column] = (total1 - total2);
                        if (cr1 != null && cr1.subCounter == 2)
                            objTable.Rows[objTable.Rows.Count - 1][nTotalCount1Column] = (total2 - total1);
                        
                        if (cr3 != null && cr3.subCounter == 1)
                            objTable.Rows[objTable.Rows.Count - 1][nTotalCount3Column] = (total3 - total4);
                        if (cr3 != null && cr3.subCounter == 2)
                            objTable.Rows[objTable.Rows.Count - 1][nTotalCount3Column] = (total4 - total3);
                    }
                    else
                    {
                        // Without subtraction all four totals are written, whether or not a sensor
                        // matched that counter.
                        objTable.Rows[objTable.Rows.Count - 1][nTotalCount1Column] = total1;
                        objTable.Rows[objTable.Rows.Count - 1][nTotalCount2Column] = total2;
                        objTable.Rows[objTable.Rows.Count - 1][nTotalCount3Column] = total3;
                        objTable.Rows[objTable.Rows.Count - 1][nTotalCount4Column] = total4;
                    }
                    if (GraphcheckBox.Checked)
                    {
                        // The chart image is written to report_graph under the program folder,
                        // named by object uid.
                        string resPath = System.Windows.Forms.Application.StartupPath + "\\report_graph";
                        // Every chart of this object goes to the same file path.
                        string graphPath = resPath + "\\" + obj[i].Uid.ToString() + ".jpg";
                        List<object> xVals;
                        List<double> yVals;
                        List<double> y2Vals;
                        List<double> y3Vals;
                        List<double> y4Vals;

                        // The points are read from graphTable after fillGraph has run for every
                        // day of this object, and each series starts at 0.
                        getGraphPoints(obj[i].Uid, true, out xVals, out yVals, out y2Vals, out y3Vals, out y4Vals);
                        fmReportGraphForm graphForm = new fmReportGraphForm();
                        
                        // Each getGraph call overwrites nGraphColumn, so the last present
                        // counter's chart is the one kept.
                        if (cr1 != null)
                            objTable.Rows[objTable.Rows.Count - 1][nGraphColumn] = graphForm.getGraph(graphPath, true, xVals, yVals, cr1.CalibrationUnits, cr1.Name, "Дата приема");
                        // With subtraction on, the second and fourth series are skipped, because
                        // fillGraph set them to 0 wherever their pair was matched.
                        if (cr2 != null && !UseSubcheckBox.Checked)
                            objTable.Rows[objTable.Rows.Count - 1][nGraphColumn] = graphForm.getGraph(graphPath, true, xVals, y2Vals, cr2.CalibrationUnits, cr2.Name, "Дата приема");
                        if (cr3 != null)
                            objTable.Rows[objTable.Rows.Count - 1][nGraphColumn] = graphForm.getGraph(graphPath, true, xVals, y3Vals, cr3.CalibrationUnits, cr3.Name, "Дата приема");
                        if (cr4 != null && !UseSubcheckBox.Checked)
                            objTable.Rows[objTable.Rows.Count - 1][nGraphColumn] = graphForm.getGraph(graphPath, true, xVals, y4Vals, cr4.CalibrationUnits, cr4.Name, "Дата приема");
                    }
                }
                // The viewer is refreshed once, after the rows for all objects are in place.
                this.reportViewer1.RefreshReport();

            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }

        }
        /// <summary>
        /// Turns one day's raw points into graphTable rows for one object. With subtraction on, a
        /// counter pair is merged into its first series and the partner series is set to 0.
        /// </summary>
        private void fillGraph(long SensUid, fmGraphInfoClass graph, fmCounterSensorClass cr1, fmCounterSensorClass cr3) 
        {
            try
            {
                // The split methods index these five lists together by position, one entry per
                // point.
                List<DateTime> x_data = new List<DateTime>();
                List<double> y1 = new List<double>();
                List<double> y2 = new List<double>();
                List<double> y3 = new List<double>();
                List<double> y4 = new List<double>();
                for (int i = 0; i < graph.normListPoint.Count; i++)
                {
                    // X values come back as text or date objects, and Convert.ToDateTime parses
                    // them with the current culture.
                    x_data.Add(Convert.ToDateTime(graph.normListPoint[i].X));
                    // Without subtraction, the four series are copied as they come.
                    if (!UseSubcheckBox.Checked)
                    {
                        y1.Add(graph.normListPoint[i].Y);
                        y2.Add(graph.normListPoint[i].Y2);

                        y3.Add(graph.normListPoint[i].Y3);
                        y4.Add(graph.normListPoint[i].Y4);
                    }
                    else
                    {
                        // A null cr1 or cr3 means that pair was not matched to a sensor, so its
                        // raw values are kept unchanged even with subtraction on.
                        if (cr1 != null)
                        {
                            // subCounter 1 gives first minus second, and 2 gives second minus
                            // first. Example: Y=50, Y2=20 gives 30 for 1 and -30 for 2.
                            if (cr1.subCounter == 1)
                                y1.Add(graph.normListPoint[i].Y - graph.normListPoint[i].Y2);
                            if (cr1.subCounter == 2)
                                y1.Add(graph.normListPoint[i].Y2 - graph.normListPoint[i].Y);

                            // The partner series is set to 0, so the merged value is not shown
                            // twice.
                            y2.Add(0);
                        }
                        else
                        {
                            y1.Add(graph.normListPoint[i].Y);
                            y2.Add(graph.normListPoint[i].Y2);
                        }
                        if (cr3 != null)
                        {
                            if (cr3.subCounter == 1)
                                y3.Add(graph.normListPoint[i].Y3 - graph.normListPoint[i].Y4);
                            if (cr3.subCounter == 2)
                                y3.Add(graph.normListPoint[i].Y4 - graph.normListPoint[i].Y3);

                            y4.Add(0);
                        }
                        else
                        {
                            y3.Add(graph.normListPoint[i].Y3);
                            y4.Add(graph.normListPoint[i].Y4);
                        }
                    }
                }

                // The index follows the combo order: 0 raw points, 1 minutes, 2 hours, 3 days.
                switch (GraphcomboBox.SelectedIndex)
                {
                    case 0:
                        // Each raw point becomes one row, with all values stored as text.
                        for (int i = 0; i < x_data.Count; i++)
                        {
                            DataRow Row = graphTable.NewRow();
                            Row[XColumn] = x_data[i].ToString();
                            Row[YColumn] = y1[i].ToString();
                            Row[Y2Column] = y2[i].ToString();

                            Row[Y3Column] = y3[i].ToString();
                            Row[Y4Column] = y4[i].ToString();

                            Row[graphSensUidColumn] = SensUid;
                            graphTable.Rows.Add(Row);
                        }
                        break;
                    case 1:
                        // Each split method reads x_data[0] first, so a day with no points ends in
                        // the catch below.
                        minutesSplit(SensUid, cr1 , x_data, y1, y2, y3, y4);
                        break;
                    case 2:
                        hoursSplit(SensUid, cr1 , x_data, y1, y2, y3, y4);
                        break;
                    case 3:
                        daySplit(SensUid, cr1, x_data, y1, y2, y3, y4);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // A failure here is reported, and generateReport then carries on with the next
                // day.
                MainForm.OnError(e, true);
            }
        }
        /// <summary>
        /// Same algorithm as hoursSplit, with one-minute buckets and a rate per second. It has no
        /// single-bucket padding row, so a chart covering one minute gets one point.
        /// </summary>
        private void minutesSplit(long SensUid, fmCounterSensorClass cr1, List<DateTime> x_data, List<double> y1, List<double> y2
            , List<double> y3, List<double> y4)
        {
            // Bucket keys are times cut down to the minute. Example: 10:07:42 gives 10:07:00.
            DateTime curDateTime = new DateTime(x_data[0].Year, x_data[0].Month, x_data[0].Day, x_data[0].Hour, x_data[0].Minute, 0);

            // prevDay holds the share of a boundary rise that belongs to the open bucket. curDay
            // holds the share for the bucket being closed.
            double prevDay1 = 0;
            double prevDay2 = 0;
            double prevDay3 = 0;
            double prevDay4 = 0;
            double curDay1 = 0;
            double curDay2 = 0;
            double curDay3 = 0;
            double curDay4 = 0;
            double value1 = 0;
            double value2 = 0;
            double value3 = 0;
            double value4 = 0;

            // These lists hold the readings of the open bucket in arrival order.
            List<DateTime> curDate = new List<DateTime>();
            List<double> curY1 = new List<double>();
            List<double> curY2 = new List<double>();
            List<double> curY3 = new List<double>();
            List<double> curY4 = new List<double>();

            // Every reading is bucketed; a single reading gives one row with no rise.
            for (int i = 0; i < x_data.Count; i++)
            {
                // Readings are taken in list order, so a new bucket opens whenever the minute
                // differs from the open one, even if the time went backwards.
                DateTime tp = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, x_data[i].Minute, 0);
                // The last reading always forces a flush, so the last open bucket is written
                // even when its time key has not changed.
                if (curDateTime == tp && i != x_data.Count - 1)
                {
                    curDate.Add(x_data[i]);
                    curY1.Add(y1[i]);
                    curY2.Add(y2[i]);
                    curY3.Add(y3[i]);
                    curY4.Add(y4[i]);
                }
                else
                {
                    double count1 = 0;
                    double count2 = 0;
                    double count3 = 0;
                    double count4 = 0;
                    // On the final flush the current reading joins the bucket before the deltas
                    // are summed. On any other flush it instead starts the next bucket, further
                    // down.
                    if (i == x_data.Count - 1)
                    {
                        curDate.Add(x_data[i]);
                        curY1.Add(y1[i]);
                        curY2.Add(y2[i]);
                        curY3.Add(y3[i]);
                        curY4.Add(y4[i]);
                    }

                    // Example of the final flush: readings 10:00:30 = 0, 10:00:50 = 10 and a last
                    // 10:01:10 = 20 all fall into the 10:00 bucket, whose row gets 10 + 10 = 20.
                    for (int j = 0; j < curDate.Count - 1; j++)
                    {
                        // Only non-negative steps count. A reading lower than the one before it is
                        // treated as a restart and contributes zero rather than a negative amount.
                        if((curY1[j + 1] - curY1[j]) >= 0)
                            count1 += curY1[j + 1] - curY1[j];
                        if ((curY2[j + 1] - curY2[j]) >= 0)
                            count2 += curY2[j + 1] - curY2[j];
                        if ((curY3[j + 1] - curY3[j]) >= 0)
                            count3 += curY3[j + 1] - curY3[j];
                        if ((curY4[j + 1] - curY4[j]) >= 0)
                            count4 += curY4[j + 1] - curY4[j];
                    }

                    // lastDate is taken before curDateTime moves to the new minute below.
                    DateTime lastDate = curDateTime;
                    // value is the last reading of the closing bucket, and nextValue is the
                    // reading that opened the next one. On the final flush they are the same
                    // reading.
                    value1 = curY1[curY1.Count - 1];
                    double nextValue1 = y1[i]; 

                    value2 = curY2[curY2.Count - 1];
                    double nextValue2 = y2[i]; 

                    value3 = curY3[curY3.Count - 1];
                    double nextValue3 = y3[i]; 

                    value4 = curY4[curY4.Count - 1];
                    double nextValue4 = y4[i];

                    double avgDay1 = 0;
                    double avgDay2 = 0;
                    double avgDay3 = 0;
                    double avgDay4 = 0;

                    if (i != x_data.Count - 1)
                    {
                        // diff is the real time between the two readings on either side of the
                        // boundary.
                        TimeSpan diff = (x_data[i] - curDate[curDate.Count - 1]);
                        double avgVal1 = nextValue1 - value1;
                        double avgVal2 = nextValue2 - value2;
                        double avgVal3 = nextValue3 - value3;
                        double avgVal4 = nextValue4 - value4;
                        // If the next reading is below the last one, the whole next value is taken
                        // as the rise since the restart. Example: last 900, next 30 gives a rise
                        // of 30, not -870.
                        if (avgVal1 < 0) avgVal1 = nextValue1;
                        if (avgVal2 < 0) avgVal2 = nextValue2;
                        if (avgVal3 < 0) avgVal3 = nextValue3;
                        if (avgVal4 < 0) avgVal4 = nextValue4;
                        // The rate is the rise per second over the real gap between the two
                        // readings that straddle the boundary.
                        avgDay1 = avgVal1 / (diff.TotalSeconds);
                        avgDay2 = avgVal2 / (diff.TotalSeconds);

                        avgDay3 = avgVal3 / (diff.TotalSeconds);
                        avgDay4 = avgVal4 / (diff.TotalSeconds);

                        // curDateTime moves to the start of the new minute. curDay is the part of
                        // the rise between the last old reading and that boundary.
                        curDateTime = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, x_data[i].Minute, 0);
                        // This share is credited to the bucket being closed now.
                        curDay1 = ((curDateTime - curDate[curDate.Count - 1]).TotalSeconds) * avgDay1;
                        curDay2 = ((curDateTime - curDate[curDate.Count - 1]).TotalSeconds) * avgDay2;

                        curDay3 = ((curDateTime - curDate[curDate.Count - 1]).TotalSeconds) * avgDay3;
                        curDay4 = ((curDateTime - curDate[curDate.Count - 1]).TotalSeconds) * avgDay4;
                    }
                    else
                    {
                        // Nothing is extrapolated past the last bucketed reading, because no later
                        // reading is used to estimate a rate.
                        curDay1 = 0;
                        curDay2 = 0;
                        curDay3 = 0;
                        curDay4 = 0;
                    }

                    // A bucket's total is its internal rises, plus the share carried in from the
                    // previous boundary, plus the share up to its own closing boundary.
                    count1 += prevDay1 + curDay1;
                    count2 += prevDay2 + curDay2;
                    count3 += prevDay3 + curDay3;
                    count4 += prevDay4 + curDay4;

                    // Each flush writes exactly one row, for the bucket being closed.
                    DataRow Row = graphTable.NewRow();
                    // The row is stamped with the start of the bucket being closed, not with the
                    // time of any reading.
                    Row[XColumn] = lastDate.ToString();
                    Row[YColumn] = count1.ToString();
                    Row[Y2Column] = count2.ToString();

                    Row[Y3Column] = count3.ToString();
                    Row[Y4Column] = count4.ToString();
                    Row[graphSensUidColumn] = SensUid;
                    graphTable.Rows.Add(Row);

                    // The reading at i opens the new bucket. On the final flush it is already in
                    // the written bucket, so this reset has no further effect.
                    curDate.Clear();
                    curY1.Clear();
                    curY2.Clear();
                    curY3.Clear();
                    curY4.Clear();
                    curDate.Add(x_data[i]);
                    curY1.Add(y1[i]);
                    curY2.Add(y2[i]);
                    curY3.Add(y3[i]);
                    curY4.Add(y4[i]);

                    // The share from the new boundary up to the first reading of the new bucket is
                    // carried into the next flush.
                    prevDay1 = ((x_data[i] - curDateTime).TotalSeconds) * avgDay1;
                    prevDay2 = ((x_data[i] - curDateTime).TotalSeconds) * avgDay2;

                    prevDay3 = ((x_data[i] - curDateTime).TotalSeconds) * avgDay3;
                    prevDay4 = ((x_data[i] - curDateTime).TotalSeconds) * avgDay4;
                }
            }
        }
        /// <summary>
        /// Splits the chart points into one-hour buckets and writes one graphTable row per bucket.
        /// Inside a bucket only rises between neighbouring readings are summed, so a drop (such as
        /// a counter reset) adds nothing. Across a bucket boundary, the rise between the last
        /// reading of the closing bucket and the first reading of the next is spread over time at a
        /// constant rate. The share before the boundary goes to the closing bucket and the share
        /// after it is carried into the next one. Example: readings of 100 at 10:50 and 140 at
        /// 11:10 give a rate of 120 per hour. The 10:00 bucket gets 20 and the 11:00 bucket starts
        /// with 20. Needs a non-empty x_data, because x_data[0] is read first.
        /// </summary>
        private void hoursSplit(long SensUid, fmCounterSensorClass cr1, List<DateTime> x_data, List<double> y1, List<double> y2
            , List<double> y3, List<double> y4)
        {
            // Bucket keys are times cut down to the hour. Example: 10:47 gives 10:00.
            DateTime curDateTime = new DateTime(x_data[0].Year, x_data[0].Month, x_data[0].Day, x_data[0].Hour, 0, 0);
            // Counts the rows written so far. After the loop, only a count of 1 matters.
            int hourNumber = 0;
            double prevDay1 = 0;
            double prevDay2 = 0;
            double prevDay3 = 0;
            double prevDay4 = 0;
            double curDay1 = 0;
            double curDay2 = 0;
            double curDay3 = 0;
            double curDay4 = 0;
            double value1 = 0;
            double value2 = 0;
            double value3 = 0;
            double value4 = 0;
            
            List<DateTime> curDate = new List<DateTime>();
            List<double> curY1 = new List<double>();
            List<double> curY2 = new List<double>();
            List<double> curY3 = new List<double>();
            List<double> curY4 = new List<double>();

            // A placeholder until the first row is written, and read only after a row has been
            // written.
            DateTime firstValDate = System.DateTime.Now;
            double firstY1 = 0;
            double firstY2 = 0;
            double firstY3 = 0;
            double firstY4 = 0;
            for (int i = 0; i < x_data.Count; i++)
            {
                DateTime tp = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, 0, 0);
                // The same rule as in minutesSplit applies: a reading joins the open hour unless
                // it is the last reading or starts a new hour.
                if (curDateTime == tp && i != x_data.Count-1)
                {
                    curDate.Add(x_data[i]);
                    curY1.Add(y1[i]);
                    curY2.Add(y2[i]);
                    curY3.Add(y3[i]);
                    curY4.Add(y4[i]);
                }
                else
                {
                    double count1 = 0;
                    double count2 = 0;
                    double count3 = 0;
                    double count4 = 0;
                    if (i == x_data.Count - 1)
                    {
                        curDate.Add(x_data[i]);
                        curY1.Add(y1[i]);
                        curY2.Add(y2[i]);
                        curY3.Add(y3[i]);
                        curY4.Add(y4[i]);
                    }
                    // Rises inside the hour are summed between neighbours. Example: 100, 130, 20,
                    // 50 adds 30 + 0 + 30 = 60.
                    for (int j = 0; j < curDate.Count - 1; j++)
                    {
                        if ((curY1[j + 1] - curY1[j]) >= 0)
                            count1 += curY1[j + 1] - curY1[j];
                        if ((curY2[j + 1] - curY2[j]) >= 0)
                            count2 += curY2[j + 1] - curY2[j];
                        if ((curY3[j + 1] - curY3[j]) >= 0)
                            count3 += curY3[j + 1] - curY3[j];
                        if ((curY4[j + 1] - curY4[j]) >= 0)
                            count4 += curY4[j + 1] - curY4[j];
                    }

                    // The row will carry the start of the hour being closed.
                    DateTime lastDate = curDateTime;
                    double nextValue1 = y1[i];
                    value1 = curY1[curY1.Count - 1];
                   
                    double nextValue2 = y2[i];
                    value2 = curY2[curY2.Count - 1];

                    double nextValue3 = y3[i];
                    value3 = curY3[curY3.Count - 1];

                    double nextValue4 = y4[i];
                    value4 = curY4[curY4.Count - 1];

                    double avgDay1 = 0;
                    double avgDay2 = 0;
                    double avgDay3 = 0;
                    double avgDay4 = 0;

                    if (i != x_data.Count-1)
                    {
                        // The gap runs from the last reading of the old hour to the first reading
                        // of the new one. The rate below is per hour.
                        TimeSpan diff = (x_data[i] - curDate[curDate.Count - 1]);
                        double avgVal1 = nextValue1 - value1; 
                        double avgVal2 = nextValue2 - value2;
                        double avgVal3 = nextValue3 - value3; 
                        double avgVal4 = nextValue4 - value4;
                        if (avgVal1 < 0) avgVal1 = nextValue1;
                        if (avgVal2 < 0) avgVal2 = nextValue2;
                        if (avgVal3 < 0) avgVal3 = nextValue3;
                        if (avgVal4 < 0) avgVal4 = nextValue4;
                        avgDay1 = avgVal1 / (diff.TotalHours) * 1;
                        avgDay2 = avgVal2 / (diff.TotalHours) * 1;

                        avgDay3 = avgVal3 / (diff.TotalHours) * 1;
                        avgDay4 = avgVal4 / (diff.TotalHours) * 1;

                        // curDateTime moves to the start of the new reading's hour. This may be
                        // several hours later when readings skip hours, and the hours in between
                        // get no row.
                        curDateTime = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, 0, 0);
                        // This is the share of the boundary rise from the last old reading up to
                        // the new hour start.
                        curDay1 = ((curDateTime - curDate[curDate.Count - 1]).TotalHours) * avgDay1;
                        curDay2 = ((curDateTime - curDate[curDate.Count - 1]).TotalHours) * avgDay2;

                        curDay3 = ((curDateTime - curDate[curDate.Count - 1]).TotalHours) * avgDay3;
                        curDay4 = ((curDateTime - curDate[curDate.Count - 1]).TotalHours) * avgDay4;
                    }
                    else
                    {
                        curDay1 = 0;
                        curDay2 = 0;
                        curDay3 = 0;
                        curDay4 = 0;
                    }


                    // A row's total is the rises inside the hour, plus the share carried from the
                    // previous boundary, plus the share up to this boundary.
                    count1 += prevDay1 + curDay1;
                    count2 += prevDay2 + curDay2;

                    count3 += prevDay3 + curDay3;
                    count4 += prevDay4 + curDay4;

                    DataRow Row = graphTable.NewRow();
                    // Times are written with ToString in the current culture, and getGraphPoints
                    // parses them back the same way.
                    Row[XColumn] = lastDate.ToString();
                    Row[YColumn] = count1.ToString();
                    Row[Y2Column] = count2.ToString();

                    Row[Y3Column] = count3.ToString();
                    Row[Y4Column] = count4.ToString();
                    Row[graphSensUidColumn] = SensUid;
                    graphTable.Rows.Add(Row);
                    
                    // Keeps the first written bucket, so that a chart with only one hourly bucket
                    // can be padded below.
                    if (hourNumber == 0)
                    {
                        firstValDate = lastDate;
                        firstY1 = count1;
                        firstY2 = count2;

                        firstY3 = count3;
                        firstY4 = count4;
                    }
                    hourNumber++;

                    curDate.Clear();
                    curY1.Clear();
                    curY2.Clear();
                    curY3.Clear();
                    curY4.Clear();
                    // The reading that opened the new hour becomes its first entry.
                    curDate.Add(x_data[i]);
                    curY1.Add(y1[i]);
                    curY2.Add(y2[i]);
                    curY3.Add(y3[i]);
                    curY4.Add(y4[i]);

                    // This is the share from the new hour start up to that reading, carried into
                    // the next row.
                    prevDay1 = ((x_data[i] - curDateTime).TotalHours) * avgDay1;
                    prevDay2 = ((x_data[i] - curDateTime).TotalHours) * avgDay2;

                    prevDay3 = ((x_data[i] - curDateTime).TotalHours) * avgDay3;
                    prevDay4 = ((x_data[i] - curDateTime).TotalHours) * avgDay4;
                }
            }
            // A single bucket would draw as one point, so the same totals are repeated one hour
            // later to give the chart two points.
            if (hourNumber == 1)
            {
                DataRow Row = graphTable.NewRow();
                // Example: a single 10:00 row gets a copy stamped 11:00.
                Row[XColumn] = firstValDate.AddHours(1).ToString();
                Row[YColumn] = firstY1.ToString();
                Row[Y2Column] = firstY2.ToString();

                Row[Y3Column] = firstY3.ToString();
                Row[Y4Column] = firstY4.ToString();
                
                Row[graphSensUidColumn] = SensUid;
                graphTable.Rows.Add(Row);
            }
        }

        /// <summary>
        /// Same algorithm as hoursSplit, with calendar-day buckets and a rate per day.
        /// </summary>
        private void daySplit(long SensUid, fmCounterSensorClass cr1, List<DateTime> x_data, List<double> y1, List<double> y2
            , List<double> y3, List<double> y4)
        {
            // Bucket keys are the reading dates at 00:00. Example: 14:30 on 05.03 gives 05.03
            // 00:00.
            DateTime curDateTime = new DateTime(x_data[0].Year, x_data[0].Month, x_data[0].Day, 0, 0, 0);
            // Counts the rows written, as in hoursSplit.
            int hourNumber = 0;

            double prevDay1 = 0;
            double prevDay2 = 0;
            double prevDay3 = 0;
            double prevDay4 = 0;
            double curDay1 = 0;
            double curDay2 = 0;
            double curDay3 = 0;
            double curDay4 = 0;
            double value1 = 0;
            double value2 = 0;
            double value3 = 0;
            double value4 = 0;

            List<DateTime> curDate = new List<DateTime>();
            List<double> curY1 = new List<double>();
            List<double> curY2 = new List<double>();
            List<double> curY3 = new List<double>();
            List<double> curY4 = new List<double>();

            DateTime firstValDate = System.DateTime.Now;
            double firstY1 = 0;
            double firstY2 = 0;
            double firstY3 = 0;
            double firstY4 = 0;
            for (int i = 0; i < x_data.Count; i++)
            {
                DateTime tp = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, 0, 0, 0);
                
                // A reading joins the open day unless it is the last reading or falls on another
                // date.
                if (curDateTime == tp && i != x_data.Count-1)
                {
                    curDate.Add(x_data[i]);
                    curY1.Add(y1[i]);
                    curY2.Add(y2[i]);
                    curY3.Add(y3[i]);
                    curY4.Add(y4[i]);
                }
                else
                {
                    double count1 = 0;
                    double count2 = 0;
                    double count3 = 0;
                    double count4 = 0;
                    if (i == x_data.Count - 1)
                    {
                        curDate.Add(x_data[i]);
                        curY1.Add(y1[i]);
                        curY2.Add(y2[i]);
                        curY3.Add(y3[i]);
                        curY4.Add(y4[i]);
                    }
                    // Rises inside the day are summed between neighbours, and drops add nothing.
                    for (int j = 0; j < curDate.Count - 1; j++)
                    {
                        if ((curY1[j + 1] - curY1[j]) >= 0)
                            count1 += curY1[j + 1] - curY1[j];
                        if ((curY2[j + 1] - curY2[j]) >= 0)
                            count2 += curY2[j + 1] - curY2[j];
                        if ((curY3[j + 1] - curY3[j]) >= 0)
                            count3 += curY3[j + 1] - curY3[j];
                        if ((curY4[j + 1] - curY4[j]) >= 0)
                            count4 += curY4[j + 1] - curY4[j];
                    }

                    // The row will carry the date of the day being closed.
                    DateTime lastDate = curDateTime;
                    double nextValue1 = y1[i];
                    value1 = curY1[curY1.Count - 1];
                    
                    double nextValue2 = y2[i];
                    value2 = curY2[curY2.Count - 1];

                    double nextValue3 = y3[i];
                    value3 = curY3[curY3.Count - 1];

                    double nextValue4 = y4[i];
                    value4 = curY4[curY4.Count - 1];
                    double avgDay1 = 0;
                    double avgDay2 = 0;
                    double avgDay3 = 0;
                    double avgDay4 = 0;

                    if (i != x_data.Count - 1)
                    {
                        // The gap between the two readings that straddle midnight, measured in
                        // days. Example: 23:00 to 01:00 gives 1/12 day.
                        TimeSpan diff = (x_data[i] - curDate[curDate.Count - 1]);
                        double avgVal1 = nextValue1 - value1; 
                        double avgVal2 = nextValue2 - value2;
                        double avgVal3 = nextValue3 - value3; 
                        double avgVal4 = nextValue4 - value4;
                        if (avgVal1 < 0) avgVal1 = nextValue1;
                        if (avgVal2 < 0) avgVal2 = nextValue2;
                        if (avgVal3 < 0) avgVal3 = nextValue3;
                        if (avgVal4 < 0) avgVal4 = nextValue4;
                        // Example: a rise of 12 over 1/12 day gives a rate of 144 per day.
                        avgDay1 = avgVal1 / (diff.TotalDays) * 1;
                        avgDay2 = avgVal2 / (diff.TotalDays) * 1;

                        avgDay3 = avgVal3 / (diff.TotalDays) * 1;
                        avgDay4 = avgVal4 / (diff.TotalDays) * 1;
                        curDateTime = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, 0, 0, 0);
                        // With readings at 23:00 and 01:00, the closing day gets 1/24 day × 144 =
                        // 6.
                        curDay1 = ((curDateTime - curDate[curDate.Count - 1]).TotalDays) * avgDay1;
                        curDay2 = ((curDateTime - curDate[curDate.Count - 1]).TotalDays) * avgDay2;

                        curDay3 = ((curDateTime - curDate[curDate.Count - 1]).TotalDays) * avgDay3;
                        curDay4 = ((curDateTime - curDate[curDate.Count - 1]).TotalDays) * avgDay4;
                    }
                    else
                    {
                        curDay1 = 0;
                        curDay2 = 0;
                        curDay3 = 0;
                        curDay4 = 0;
                    }

                    count1 += prevDay1 + curDay1;
                    count2 += prevDay2 + curDay2;

                    count3 += prevDay3 + curDay3;
                    count4 += prevDay4 + curDay4;

                    DataRow Row = graphTable.NewRow();
                    Row[XColumn] = lastDate.ToString();
                    Row[YColumn] = count1.ToString();
                    Row[Y2Column] = count2.ToString();

                    Row[Y3Column] = count3.ToString();
                    Row[Y4Column] = count4.ToString();
                    Row[graphSensUidColumn] = SensUid;
                    graphTable.Rows.Add(Row);
                    if (hourNumber == 0)
                    {
                        firstValDate = lastDate;
                        firstY1 = count1;
                        firstY2 = count2;

                        firstY3 = count3;
                        firstY4 = count4;
                    }
                    hourNumber++;
                    curDate.Clear();
                    curY1.Clear();
                    curY2.Clear();
                    curY3.Clear();
                    curY4.Clear();
                    curDate.Add(x_data[i]);
                    curY1.Add(y1[i]);
                    curY2.Add(y2[i]);
                    curY3.Add(y3[i]);
                    curY4.Add(y4[i]);


                    // The other 6 from that example is carried into the next day's row.
                    prevDay1 = ((x_data[i] - curDateTime).TotalDays) * avgDay1;
                    prevDay2 = ((x_data[i] - curDateTime).TotalDays) * avgDay2;

                    prevDay3 = ((x_data[i] - curDateTime).TotalDays) * avgDay3;
                    prevDay4 = ((x_data[i] - curDateTime).TotalDays) * avgDay4;
                }
            }
            // Same single-bucket padding as in hoursSplit, shifted by one day.
            if (hourNumber == 1)
            {
                DataRow Row = graphTable.NewRow();
                // Example: a single 05.03 row gets a copy stamped 06.03.
                Row[XColumn] = firstValDate.AddDays(1).ToString();
                Row[YColumn] = firstY1.ToString();
                Row[Y2Column] = firstY2.ToString();

                Row[Y3Column] = firstY3.ToString();
                Row[Y4Column] = firstY4.ToString();
                
                Row[graphSensUidColumn] = SensUid;
                graphTable.Rows.Add(Row);
            }
        }
        /// <summary>
        /// Builds cumulative chart series for one object from graphTable. The first matching row is
        /// the baseline, so each series starts at 0. Every later point adds the increase since the
        /// previous row, with decreases counted as 0. Example: Y values 5, 8, 6, 10 give 0, 3, 3,
        /// 7.
        /// </summary>
        private void getGraphPoints(long sensUid, bool isDate, out List<object> xVals, out List<double> yVals, out List<double> y2Vals, out List<double> y3Vals, out List<double> y4Vals)
        {
            // The lists are created empty, so a uid with no rows gives five empty lists.
            xVals = new List<object>();
            yVals = new List<double>();
            y2Vals = new List<double>();

            y3Vals = new List<double>();
            y4Vals = new List<double>();

            double prevCount = 0;
            double prevCount2 = 0;
            double prevCount3 = 0;
            double prevCount4 = 0;

            double value = 0;
            double value2 = 0;
            double value3 = 0;
            double value4 = 0;
            // The whole graphTable is scanned on every call, since the rows of all objects share
            // it.
            for (int i = 0; i < graphTable.Rows.Count; i++)
            {
                // The empty catch skips a row that fails to convert, and nothing from that row is
                // added to the lists.
                try
                {
                    // graphTable holds rows for every object in the report, so rows are filtered
                    // by uid here.
                    if (Convert.ToInt64(graphTable.Rows[i][graphSensUidColumn]) == sensUid)
                    {
                        // Only the true branch builds points, and the one caller passes true.
                        if (isDate)
                        {
                            // Rows with no X are skipped and do not move the baseline.
                            if (graphTable.Rows[i][XColumn] != null && graphTable.Rows[i][XColumn] != DBNull.Value)
                            {
                                // The first matching row sets the baseline values, so its own
                                // increase works out to 0.
                                if (xVals.Count == 0)
                                {
                                    value = Convert.ToDouble(graphTable.Rows[i][YColumn]);
                                    value2 = Convert.ToDouble(graphTable.Rows[i][Y2Column]);

                                    value4 = Convert.ToDouble(graphTable.Rows[i][Y4Column]);
                                    value3 = Convert.ToDouble(graphTable.Rows[i][Y3Column]);
                                }
                                // The Y columns hold strings written with ToString. They parse
                                // back correctly only under the same current culture.
                                double curVal = Convert.ToDouble(graphTable.Rows[i][YColumn]) - value;
                                double curVal2 = Convert.ToDouble(graphTable.Rows[i][Y2Column]) - value2;

                                double curVal3 = Convert.ToDouble(graphTable.Rows[i][Y3Column]) - value3;
                                double curVal4 = Convert.ToDouble(graphTable.Rows[i][Y4Column]) - value4;
                                
                                if (curVal < 0) curVal = 0;
                                if (curVal2 < 0) curVal2 = 0;

                                if (curVal3 < 0) curVal3 = 0;
                                if (curVal4 < 0) curVal4 = 0;
                                // The X text is parsed back with the current culture.
                                xVals.Add(Convert.ToDateTime(graphTable.Rows[i][XColumn]));
                                prevCount2 += curVal2;
                                prevCount += curVal;
                                prevCount3 += curVal3;
                                prevCount4 += curVal4;
                                yVals.Add(prevCount);
                                y2Vals.Add(prevCount2);
                                y3Vals.Add(prevCount3);
                                y4Vals.Add(prevCount4);

                                // The baseline moves to this row, so the next point adds only its
                                // own rise.
                                value = Convert.ToDouble(graphTable.Rows[i][YColumn]);
                                value2 = Convert.ToDouble(graphTable.Rows[i][Y2Column]);

                                value3 = Convert.ToDouble(graphTable.Rows[i][Y3Column]);
                                value4 = Convert.ToDouble(graphTable.Rows[i][Y4Column]);
                            }
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// The report hyperlink text is expected as "objectUid,date". Bad text ends up in OnError.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            // The event is marked handled before parsing, so it stays handled even when the text
            // is bad.
            e.Handled = true;
            try
            {
                string val = e.Hyperlink;
                string[] param = val.Split(new char[] { ',' });
                long objUid = Convert.ToInt64(param[0]);
                // The date in the link is parsed with the current culture.
                DateTime dateTime = Convert.ToDateTime(param[1]);
                fmObject obj = Groups.getObject(objUid);
                // A uid not found in Groups ends the click with no message.
                if (obj == null) return;
                getRoute(obj, dateTime);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex);
            }
        }

        /// <summary>
        /// Asks which open map to use and draws the object's route there. The route covers one day,
        /// or one month with month split on.
        /// </summary>
        private void getRoute(fmObject obj, DateTime time)
        {
            try
            {

                // Lists the map forms open in the main form and lets the user pick one.
                OpenedMapsForm OMF = new OpenedMapsForm(mainForm);
                // Cancelling the dialog, or picking no map, draws no route.
                if (OMF.ShowDialog(this) != DialogResult.OK) return;
                Form MF = OMF.getSelectedForm();
                if (MF == null) return;

                // The route starts at the exact time given in the hyperlink.
                DateTime CurDate = time;
                // Extends the range to the end of the day. Example: 01.03 00:00 becomes 01.03
                // 23:59:59.
                DateTime LastDate = time.AddHours(23);
                LastDate = LastDate.AddMinutes(59);
                LastDate = LastDate.AddSeconds(59);
                if (SplitMonthCheckBox.Checked)
                {
                    // Adds the rest of the month. Example: 01.03 23:59:59 becomes 31.03 23:59:59.
                    LastDate = LastDate.AddDays(DateTime.DaysInMonth(LastDate.Year, LastDate.Month) - 1);
                }
                // The chosen map is brought to the front before drawing.
                MF.Activate();

                // Lets the activated map form process its pending messages before the trace is
                // built.
                Application.DoEvents();
                // The main form draws the trace in blue for this object over the computed range.
                mainForm.buildTrace(obj, CurDate, LastDate, System.Drawing.Color.Blue);
            }
            catch (Exception e)
            {
                MainForm.OnError(e);
            }
        }
        private void SplitMonthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing SplitCheckBox runs its handler, which only sets the box to false again, and
            // that raises no further event.
            if (SplitMonthCheckBox.Checked) SplitCheckBox.Checked = false;
        }
        private void GraphcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts the combo disabled, which matches the unchecked graph box.
            GraphcomboBox.Enabled = GraphcheckBox.Checked;
        }
        /// <summary>
        /// repType is matched without regard to case. An unknown type exports nothing and raises no
        /// error.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            // The type is lowered with the current culture, so "PDF" and "Pdf" both pick the PDF
            // filter.
            switch (repType.ToLower())
            {
                case "pdf":
                    // Every branch writes reportViewer1.Document, the document currently shown.
                    this.pdfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "excel":
                    this.excelExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "rtf":
                    this.rtfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "html":
                    this.htmlExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "csv":
                    this.csvExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "emf":
                    this.emfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// disposing is true only on an explicit Dispose call, when managed parts may be
			// released.
			if (disposing)
			{
				if (components != null) 
				{
					// components owns the report slot, the report manager and the export filters,
					// all created with it in InitializeComponent.
					components.Dispose();
				}
			}
			// The base form releases its child controls.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewCounterReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extrapars7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
            this.SplitMonthCheckBox = new System.Windows.Forms.CheckBox();
            this.CreateButton = new System.Windows.Forms.Button();
            this.GraphcheckBox = new System.Windows.Forms.CheckBox();
            this.GraphcomboBox = new System.Windows.Forms.ComboBox();
            this.UseSubcheckBox = new System.Windows.Forms.CheckBox();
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
            this.nTotalCount1Column = new System.Data.DataColumn();
            this.nTotalCount2Column = new System.Data.DataColumn();
            this.nNameCount2Column = new System.Data.DataColumn();
            this.nNameCount1Column = new System.Data.DataColumn();
            this.nGraphColumn = new System.Data.DataColumn();
            this.nNameCount3Column = new System.Data.DataColumn();
            this.nNameCount4Column = new System.Data.DataColumn();
            this.nTotalCount3Column = new System.Data.DataColumn();
            this.nTotalCount4Column = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.Count1Column = new System.Data.DataColumn();
            this.Count2Column = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.Count3Column = new System.Data.DataColumn();
            this.Count4Column = new System.Data.DataColumn();
            this.graphTable = new System.Data.DataTable();
            this.XColumn = new System.Data.DataColumn();
            this.YColumn = new System.Data.DataColumn();
            this.Y2Column = new System.Data.DataColumn();
            this.graphSensUidColumn = new System.Data.DataColumn();
            this.Y3Column = new System.Data.DataColumn();
            this.Y4Column = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.graphTable)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(200, 100);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(106, 100);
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
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 259F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 115F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(259, 448);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 118);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(253, 327);
            this.ObjectsTreeView.TabIndex = 8;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.SplitCheckBox, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.SplitMonthCheckBox, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.CreateButton, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.GraphcheckBox, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.GraphcomboBox, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.UseSubcheckBox, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 4;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(253, 108);
            this.tableLayoutPanel3.TabIndex = 7;
            // 
            // SplitCheckBox
            // 
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitCheckBox.Location = new System.Drawing.Point(141, 26);
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.Size = new System.Drawing.Size(112, 24);
            this.SplitCheckBox.TabIndex = 7;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            this.SplitCheckBox.CheckedChanged += new System.EventHandler(this.SplitCheckBox_CheckedChanged);
            // 
            // SplitMonthCheckBox
            // 
            this.SplitMonthCheckBox.AutoSize = true;
            this.SplitMonthCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitMonthCheckBox.Location = new System.Drawing.Point(3, 26);
            this.SplitMonthCheckBox.Name = "SplitMonthCheckBox";
            this.SplitMonthCheckBox.Size = new System.Drawing.Size(132, 24);
            this.SplitMonthCheckBox.TabIndex = 11;
            this.SplitMonthCheckBox.Text = "Разбить по месяцам";
            this.SplitMonthCheckBox.UseVisualStyleBackColor = true;
            this.SplitMonthCheckBox.CheckedChanged += new System.EventHandler(this.SplitMonthCheckBox_CheckedChanged);
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 83);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // GraphcheckBox
            // 
            this.GraphcheckBox.AutoSize = true;
            this.GraphcheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GraphcheckBox.Location = new System.Drawing.Point(3, 56);
            this.GraphcheckBox.Name = "GraphcheckBox";
            this.GraphcheckBox.Size = new System.Drawing.Size(132, 21);
            this.GraphcheckBox.TabIndex = 12;
            this.GraphcheckBox.Text = "Строить графики";
            this.GraphcheckBox.UseVisualStyleBackColor = true;
            this.GraphcheckBox.CheckedChanged += new System.EventHandler(this.GraphcheckBox_CheckedChanged);
            // 
            // GraphcomboBox
            // 
            this.GraphcomboBox.DropDownWidth = 120;
            this.GraphcomboBox.Enabled = false;
            this.GraphcomboBox.FormattingEnabled = true;
            this.GraphcomboBox.Items.AddRange(new object[] {
            "Не разбивать",
            "Разбить по минутам",
            "Разбить по часам",
            "Разбить по дням"});
            this.GraphcomboBox.Location = new System.Drawing.Point(141, 56);
            this.GraphcomboBox.Name = "GraphcomboBox";
            this.GraphcomboBox.Size = new System.Drawing.Size(112, 21);
            this.GraphcomboBox.TabIndex = 13;
            // 
            // UseSubcheckBox
            // 
            this.UseSubcheckBox.AutoSize = true;
            this.UseSubcheckBox.Location = new System.Drawing.Point(3, 3);
            this.UseSubcheckBox.Name = "UseSubcheckBox";
            this.UseSubcheckBox.Size = new System.Drawing.Size(98, 17);
            this.UseSubcheckBox.TabIndex = 14;
            this.UseSubcheckBox.Text = "С вычитанием";
            this.UseSubcheckBox.UseVisualStyleBackColor = true;
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(259, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(448, 448);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = (PerpetuumSoft.Reporting.View.ViewMode)1;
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
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY}";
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
            this.dataTable,
            this.graphTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.nCompanyLogoColumn,
            this.nTotalCount1Column,
            this.nTotalCount2Column,
            this.nNameCount2Column,
            this.nNameCount1Column,
            this.nGraphColumn,
            this.nNameCount3Column,
            this.nNameCount4Column,
            this.nTotalCount3Column,
            this.nTotalCount4Column});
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
            // nTotalCount1Column
            // 
            this.nTotalCount1Column.ColumnName = "nTotalCount1Column";
            this.nTotalCount1Column.DataType = typeof(double);
            // 
            // nTotalCount2Column
            // 
            this.nTotalCount2Column.ColumnName = "nTotalCount2Column";
            this.nTotalCount2Column.DataType = typeof(double);
            // 
            // nNameCount2Column
            // 
            this.nNameCount2Column.ColumnName = "nNameCount2Column";
            // 
            // nNameCount1Column
            // 
            this.nNameCount1Column.ColumnName = "nNameCount1Column";
            // 
            // nGraphColumn
            // 
            this.nGraphColumn.ColumnName = "nGraphColumn";
            this.nGraphColumn.DataType = typeof(object);
            // 
            // nNameCount3Column
            // 
            this.nNameCount3Column.ColumnName = "nNameCount3Column";
            // 
            // nNameCount4Column
            // 
            this.nNameCount4Column.ColumnName = "nNameCount4Column";
            // 
            // nTotalCount3Column
            // 
            this.nTotalCount3Column.ColumnName = "nTotalCount3Column";
            this.nTotalCount3Column.DataType = typeof(double);
            // 
            // nTotalCount4Column
            // 
            this.nTotalCount4Column.ColumnName = "nTotalCount4Column";
            this.nTotalCount4Column.DataType = typeof(double);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.Count1Column,
            this.Count2Column,
            this.ObRelUidColumn,
            this.Count3Column,
            this.Count4Column});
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
            // Count1Column
            // 
            this.Count1Column.ColumnName = "Count1Column";
            this.Count1Column.DataType = typeof(double);
            // 
            // Count2Column
            // 
            this.Count2Column.ColumnName = "Count2Column";
            this.Count2Column.DataType = typeof(double);
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // Count3Column
            // 
            this.Count3Column.ColumnName = "Count3Column";
            this.Count3Column.DataType = typeof(double);
            // 
            // Count4Column
            // 
            this.Count4Column.ColumnName = "Count4Column";
            this.Count4Column.DataType = typeof(double);
            // 
            // graphTable
            // 
            this.graphTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.XColumn,
            this.YColumn,
            this.Y2Column,
            this.graphSensUidColumn,
            this.Y3Column,
            this.Y4Column});
            this.graphTable.TableName = "graphTable";
            // 
            // XColumn
            // 
            this.XColumn.ColumnName = "XColumn";
            // 
            // YColumn
            // 
            this.YColumn.ColumnName = "YColumn";
            // 
            // Y2Column
            // 
            this.Y2Column.ColumnName = "Y2Column";
            // 
            // graphSensUidColumn
            // 
            this.graphSensUidColumn.ColumnName = "graphSensUidColumn";
            this.graphSensUidColumn.DataType = typeof(long);
            // 
            // Y3Column
            // 
            this.Y3Column.ColumnName = "Y3Column";
            // 
            // Y4Column
            // 
            this.Y4Column.ColumnName = "Y4Column";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extrapars1;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extrapars2;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extrapars3;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extrapars4;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extrapars5;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extrapars6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.None;
            this.htmlExportFilter1.ImagesFormat = (PerpetuumSoft.Reporting.Export.Html.ImagesFormat)0;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extrapars7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewCounterReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(707, 448);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewCounterReportForm";
            this.Text = "Отчет по счетным входам";
            this.Load += new System.EventHandler(this.fmNewCounterReportForm_Load);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.graphTable)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
