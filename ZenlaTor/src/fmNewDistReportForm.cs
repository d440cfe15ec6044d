using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export.Pdf;
using System.Collections;
using PerpetuumSoft.Reporting.DOM;
using System.Threading;
using System.IO;
using PerpetuumSoft.Reporting;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;


namespace ZenlaTor
{
    
    public partial class fmNewDistReportForm : Form
    {
        /// <summary>
        /// The form keeps the group list, server client and main form for later use by the tree,
        /// the report request and the map tracing. Because client is stored by value, a later
        /// reassignment of the caller's variable is not seen here.
        /// </summary>
        public fmNewDistReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Rebuilds the tree with one top-level node per group and one child node per object; each
        /// node's Tag holds its group or fmObject, which CreateButton_Click and the hyperlink
        /// handler read back.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int k = 0;
                TreeNode group_node;
                TreeNode object_node;
                //Группы объектов
                fmObject check_node = null;

                // If the main form's selected node has a Tag that is not an fmObject, the cast
                // throws and the empty catch leaves check_node null, so nothing is pre-checked.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        check_node = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch
                { }

                foreach (fmObjectGroup group in Groups.Groups)
                {
                    // Groups with no objects get no node at all.
                    if (group.fmObjects.Count == 0) continue;

                    group_node = new TreeNode(group.Name);

                    group_node.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", group.Name, group.fmObjects.Count);
                    group_node.Tag = group;
                    group_node.ImageIndex = -1;

                    foreach (fmObject obj in group.fmObjects)
                    {
                        if (obj == null) continue;

                        object_node = new TreeNode(obj.Name);
                        object_node.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid.ToString() + "\n" + "Телефон: " + obj.Phone + "\nIMEI: " + obj.IMEI +
                                                  "\nОписание: " + obj.Description + "\nЧисло датчиков: " + obj.Sensors.Count.ToString();
                        object_node.Tag = obj;

                        // The object selected in the main form is matched by Uid, not by
                        // reference, so it is pre-checked even if it is a different instance.
                        if (check_node != null && obj.Uid == check_node.Uid)
                            object_node.Checked = true;

                        group_node.Nodes.Add(object_node);
                    }

                    ObjectsTreeView.Nodes.Add(group_node);

                    // The group whose Uid equals the selected object's GroupId is expanded so the
                    // pre-checked object is visible.
                    if (check_node != null && group.Uid == check_node.GroupId)
                        group_node.Expand();

                    k++;
                }


            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }

            // Sorting by node text also runs after a caught error, so a partly built tree still
            // ends up ordered.
            ObjectsTreeView.Sort();
        }


        #region Переменные

        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;

        /// <summary>
        /// These three values are passed unchanged to the server call in CreateButton_Click;
        /// nothing in this form changes them.
        /// </summary>
        private int period = 50; // период времени в секундах через который данные считаются ложными
        private int max_range = 200; // максимальное кол-во метров между двумя координатами
        private int epsilon = 5;  // кол-во ложных сигналов лежащих друг за другом которые не будут включены в отчет

        /// <summary>
        /// Both start as the default DateTime, and prev_obj starts empty, so the first click with
        /// at least one checked object never hits the cache.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        /// <summary>
        /// Keyed by object Uid with a List&lt;DistanceDayReportClass&gt; per object; replaced by
        /// the out parameter of the server call and reused as is when the inputs repeat.
        /// </summary>
        Hashtable data1 = new Hashtable(); // данные по всем машинам

        private List<fmObject> prev_obj = new List<FM_Library.fmObject>();

        #endregion

        private void fmNewDistReportForm_Load(object sender, EventArgs e)
        {           
        }

        /// <summary>
        /// The custom TextBox adapters are registered for the PDF, Excel, HTML and RTF filters
        /// before any report is built; the CSV, EMF and Excel XML filters get no adapter here.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;

            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            FillObjectsTree();
        }

        /// <summary>
        /// Compares two object lists by their Uids regardless of order: [3,1] and [1,3] both sort
        /// to [1,3] and are equal. Duplicates count, so [1,1] and [1,2] differ, and different
        /// lengths return false at once.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> id1 = new List<long>();
            List<long> id2 = new List<long>();

            if (objects.Count != otherObjects.Count) return false;

            for (int i=0; i<objects.Count; i++)
            {
                id1.Add(objects[i].Uid);
                id2.Add(otherObjects[i].Uid);
            }

            id1.Sort();
            id2.Sort();

            bool equals = true;

            for (int i = 0; i < id1.Count; i++)
            {
                if (id1[i] != id2[i])
                {
                    equals = false;
                    break;
                }
            }

            return equals;
            
        }

        /// <summary>
        /// Drops fractional seconds, turns the day separator into "д " and cuts the trailing ":ss".
        /// For 1 day 2 h 3 min 4.7 s: "1.02:03:04" becomes "1д 02:03:04", then "1д 02:03"; without
        /// whole days "02:03:04" gives "02:03". If anything throws, the plain ts.ToString() is
        /// returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string retval = ts.ToString();

            try
            {
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string s = ts.ToString().Replace(".", "д ");
                s = s.Remove(s.Length - 3);
                retval = s;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }

            return retval;
        }

        /// <summary>
        /// Builds the report for the checked objects, asking the server only when the period or
        /// object set changed since the last successful run.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {               
            
            List<fmObject> selectedObjects = new List<fmObject>();
            // Only second-level nodes (objects) are read; a group node's own check mark is not
            // used here.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++ )
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked == true)
                    {
                        selectedObjects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }

            // With nothing checked the click does nothing, not even a message.
            if (selectedObjects.Count == 0) return;
         
            DateTime givenTime = mainForm.getSinceTime();
            DateTime givenToTime = mainForm.getToTime();
             
            if ((PrevSinceDate != givenTime) || (PrevToDate != givenToTime) || !equalsObjectsList(prev_obj, selectedObjects))
            {
                // Offset of local time from UTC at the start time; for a local time at UTC+3,
                // 12:00 minus 09:00 gives 3 hours, passed on as tsLocal.TotalHours.
                TimeSpan tsLocal = givenTime - givenTime.ToUniversalTime();
                WaitForm wf = new WaitForm();
                wf.Show(this);

                string error = null;

                try
                {
                    // The main form's ping and refresh timers and its refresh thread are stopped
                    // so they do not run alongside the report request; Join waits at most 3
                    // seconds for the aborted thread.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;

                        try
                        {
                            if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                            if(mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch {                        
                        }
                    }

                    int repId = 0;
                    // Returns null on success or an error text; on success data1 holds the new
                    // per-object day lists.
                    error = Client.getDistanceReport(MainForm.Login, selectedObjects, givenTime.ToUniversalTime(), givenToTime.ToUniversalTime(), out data1, tsLocal.TotalHours, period, max_range, epsilon, ref repId, false, fmReportTypeEnum.RT_Distance);
                }
                catch (Exception ex)
                {
                    // On an exception the method returns before the Prev values are cached, so the
                    // next click asks the server again; the finally block still runs first.
                    MainForm.OnError(ex, true);
                    return;
                }
                finally
                {
                    // Restarts the ping timer and starts a fresh background thread running
                    // StartRefreshInfo, then closes the wait form whether or not the request
                    // succeeded.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart th_start = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(th_start);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }

                    wf.Close();   
                }

                // A server error is shown and, as with an exception, nothing is cached.
                if (error != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                    return;
                }
            }
            
            
            // Reached after a successful request or on a cache hit; the cached values decide
            // whether the next click needs the server.
            PrevSinceDate = givenTime;
            PrevToDate = givenToTime;
             
            prev_obj = selectedObjects;

            // The selection panel is hidden once a report is built, leaving the viewer to fill the
            // form; nothing in this form shows it again.
            tableLayoutPanel1.Visible = false;

            generateReport(data1, selectedObjects);
        }

        /// <summary>
        /// Fills the Objects and Data tables from the per-object day lists and refreshes the
        /// viewer; any uncaught exception inside ends the whole report through OnError.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                // The detail named "data" is shown only when SplitCheckBox is checked; the edited
                // template is saved back into the slot the viewer renders.
                if (!SplitCheckBox.Checked)
                {
                    Document d = inlineReportSlot1.LoadReport();
                    Detail det = (Detail)(object)d.ControlByName("data");
                    det.Visible = false;
                    inlineReportSlot1.SaveReport(d);
                }

                // Likewise the "map" detail is shown only when PrintCheckBox is checked.
                if (!PrintCheckBox.Checked)
                {
                    Document d = inlineReportSlot1.LoadReport();
                    Detail det = (Detail)(object)d.ControlByName("map");
                    det.Visible = false;
                    inlineReportSlot1.SaveReport(d);
                }

                Form form = null;

                // The first MDI child that is a GMForm or GMO_Form becomes the map source; if none
                // is open, form stays null and no map pictures are made.
                if (PrintCheckBox.Checked)
                {
                    for (int i = 0; i < mainForm.MdiChildren.Length; i++)
                    {
                        if (mainForm.MdiChildren[i].GetType() == typeof(GMForm))
                        {
                            form = mainForm.MdiChildren[i];
                            break;
                        }

                        if (mainForm.MdiChildren[i].GetType() == typeof(GMO_Form))
                        {
                            form = mainForm.MdiChildren[i];
                            break;
                        }
                    }
                }
                else
                    form = null;

                for (int i = 0; i < obj.Count; i++)
                {
                    // Objects with no entry in the result get no Objects row and no Data rows at
                    // all.
                    List<DistanceDayReportClass> days = (List<DistanceDayReportClass>)data[obj[i].Uid];
                    if (days == null) continue;

                    TimeSpan total_day = new TimeSpan(24, 0, 0);

                    DataRow objectRow = this.objTable.NewRow();
                    objectRow[nObjUidColumn] = obj[i].Uid;
                    objectRow[nObjectNameColumn] = obj[i].Name;
                    // This flag is 1 when map printing is on and 0 when it is off; it is set to 0
                    // again later for objects without days.
                    objectRow[VisiblePrintColumn] = 1;

                    if (!PrintCheckBox.Checked)
                        objectRow[VisiblePrintColumn] = 0;

                    // The period text comes from the values CreateButton_Click stored just before
                    // calling, in "dd.MM.yy HH:mm" form.
                    objectRow[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;
                    // The company name is the first line of the file at MainForm.companyPath, read
                    // again for every object; an empty file leaves the built-in name, and a
                    // missing file throws into the outer catch.
                    string[] companyN = File.ReadAllLines(companyPath, Encoding.Default);
                    String companyName = ("ООО \"Пример-Сервис\"");
                    if (companyN.Length > 0)
                        companyName = companyN[0];

                    objectRow[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    objectRow[nCompanyNameColumn] = companyName;

                    
                    // Temporary picture file per object in the startup folder; it is deleted at
                    // the end of this object's iteration.
                    string path = Application.StartupPath + "\\map" + obj[i].Uid.ToString() + ".jpg";   
                    if (days.Count > 0)
                    {
                        try
                        {
                            // При включении трассы на печать необходимо, чтобы карта была активна, поэтому в процедуре она активируется.
                            // Перед созданием картинки нам необходимо подождать пока карта загрузится. 
                            if (PrintCheckBox.Checked && form != null)
                            {

                                form.Activate();

                                // Прорисовываем на форме трассу
                                mainForm.buildTrace(form, obj[i], this.PrevSinceDate.ToUniversalTime(),
                                    this.PrevToDate.ToUniversalTime(), mainForm.toolStripButton4.BackColor);
                                // Переводим приложение в режим ожидания на 100 мсек, т.к. карта отдает картинку не сразу, 
                                // а при возникновении события повторной отрисовки.
                                System.Threading.Thread.Sleep(100);

                                // Загрузка тайлов может затянуться, поэтому ожидаем, пока признак загрузки
                                // не станет false, но не более 20 секунд. Если за это время карта не загрузилась,
                                // используем то, что успело отрисоваться.

                                int MaxSeconds = 20;
                                // DoEvents around each one-second sleep lets the UI thread keep
                                // processing messages so the map can finish downloading and
                                // repaint; the download flag is checked first, so an already
                                // loaded map exits without waiting.
                                DateTime start = DateTime.Now;

                                while (true)
                                {
                                    if (form.GetType() == typeof (GMO_Form))
                                    {
                                        if (!((GMO_Form)form).NowDownloading) break;
                                    }
                                    else
                                    {
                                        if (!((GMForm)form).MainMap.NowDownloading) break;
                                    }
                                    Application.DoEvents();
                                    Thread.Sleep(1000);
                                    Application.DoEvents();

                                    if (form.GetType() == typeof (GMO_Form))
                                    {
                                        ((GMO_Form) form).Invalidate();
                                    }
                                    else
                                    {
                                        ((GMForm) form).MainMap.Refresh();
                                    }
                                    Application.DoEvents();

                                    if ((DateTime.Now - start).TotalSeconds > MaxSeconds) break;
                                }

                                // One more repaint after the wait, so the capture gets the latest
                                // drawing.
                                if (form.GetType() == typeof (GMO_Form))
                                {
                                    ((GMO_Form) form).Invalidate();
                                }
                                else
                                {
                                    ((GMForm) form).MainMap.Refresh();
                                }
                                Application.DoEvents();

                                // Создаем картинку
                                if (MapsPattern.GetMapPrintImage(form, path))
                                {
                                    // The original is disposed right after the resized copy is
                                    // made, because an image loaded from a file keeps that file
                                    // locked and File.Delete at the end of the iteration would
                                    // fail.
                                    Image image = Image.FromFile(path);
                                    Image resized = resizeImage(image);
                                    image.Dispose();
                                    // Если картинка успешно создана добавим ее в строку таблицы по траектории и устройству
                                    objectRow[nPrintColumn] = resized;
                                    System.Threading.Thread.Sleep(300);
                                }
                                // Удаляем трассу с формы. Это необходимо, т.к. при обращении к процедуре рисования трассы
                                // она всегда удаляет старую трассу данного устройства.
                                MapsPattern.ClearTrace(form, obj[i].Uid);
                            }
                        }
                        catch { }
                         }                  

                    // The object row is added before its day rows because the Relation1 foreign
                    // key needs a parent row with the same uid; a second object with the same uid
                    // breaks the unique constraint and the exception ends the report.
                    this.objTable.Rows.Add(objectRow);
                    //Формируем строчки данных по устройству
                    long uid = obj[i].Uid;
                    // Per-object totals accumulated over the day list.
                    double dist = 0;
                    TimeSpan total_run = new TimeSpan(0);
                    TimeSpan total_stop = new TimeSpan(0);
                    double total_avg_speed = 0;
                    double total_avg_fuel = 0;
                    double total_max_speed = 0;
                    DateTime total_start_run = DateTime.MinValue;
                    DateTime total_stop_run = DateTime.MinValue;
                    for (int j = 0; j < days.Count; j++)
                    {
                        DataRow row = this.dataTable.NewRow();
                        row[ObRelUidColumn] = uid;
                        // The day is shown as a short date in the current culture.
                        row[TimeColumn] = days[j].Day.ToShortDateString();
                        row[RunColumn] = timeSpanToStr(days[j].RunTime);
                        // DateTime.MinValue marks a day without a movement start or stop; the cell
                        // is then left empty.
                        if(days[j].StartRunTime != DateTime.MinValue)        
                            row[StartRunColumn] = days[j].StartRunTime.ToString("HH:mm");
                        if (days[j].StopRunTime != DateTime.MinValue)
                            row[StopRunColumn] = days[j].StopRunTime.ToString("HH:mm");
                        row[StopColumn] = timeSpanToStr(days[j].ParkingTime);
                        // Metres to kilometres, e.g. 12345 becomes 12.345.
                        row[DistColumn] = days[j].Distance / 1000d;
                        row[SpeedColumn] = days[j].AvgSpeed;
                        row[FuelColumn] = days[j].NormFuel;
                        // If reading maxSpeed throws, the cell stays empty and the day row is
                        // still added.
                        try
                        {
                            row[maxSpeedColumn] = days[j].maxSpeed;
                        }
                        catch { }    
                        this.dataTable.Rows.Add(row);

                        dist += (days[j].Distance / 1000);
                        total_run += days[j].RunTime;
                        total_stop += days[j].ParkingTime;
                        total_avg_speed += days[j].AvgSpeed;
                        total_avg_fuel += days[j].NormFuel;
                        try
                        {
                            total_max_speed = Math.Max(total_max_speed, days[j].maxSpeed);
                        }
                        catch { }
                        
                        //устанавливаем общую дату начала движения на период
                        if (total_start_run == DateTime.MinValue && days[j].StartRunTime != DateTime.MinValue) total_start_run = days[j].StartRunTime;

                        if (days[j].StopRunTime != DateTime.MinValue) total_stop_run = days[j].StopRunTime;

                       

                    }
                    // The last Objects row is the one added above for this object, so totals land
                    // on the right row.
                    this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalDistColumn1] = dist;
                    this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalRunColumn] = timeSpanToStr(total_run);
                    this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalStopColumn] = timeSpanToStr(total_stop);
                    // Average speed is total kilometres over running hours, e.g. 120 km in 2 h 30
                    // min gives 48; with no running time the cell is left empty instead of
                    // dividing by zero.
                    if (total_run.TotalHours != 0)
                        this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalSpeedColumn] = dist / total_run.TotalHours;
                    this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalFuelColumn] = total_avg_fuel;
                    this.objTable.Rows[this.objTable.Rows.Count - 1][nStartRunColumn] = total_start_run.ToString("dd.MM.yy HH:mm");
                    this.objTable.Rows[this.objTable.Rows.Count - 1][nStopRunColumn] = total_stop_run.ToString("dd.MM.yy HH:mm");
                    this.objTable.Rows[this.objTable.Rows.Count - 1][totalMaxSpeedColumn] = total_max_speed;
                    
                    

                    // An object with an empty day list still gets one Data row holding only its
                    // uid, and its totals are blanked or zeroed and its map hidden.
                    if (days.Count == 0)
                    {
                        DataRow row = this.dataTable.NewRow();
                        row[ObRelUidColumn] = uid;
                        this.dataTable.Rows.Add(row);
                        this.objTable.Rows[this.objTable.Rows.Count - 1][nStartRunColumn] = ""; //для пустого значения
                        this.objTable.Rows[this.objTable.Rows.Count - 1][nStopRunColumn] = ""; //для пустого значения
                        this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalSpeedColumn] = 0;
                        this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalRunColumn] = "";
                        this.objTable.Rows[this.objTable.Rows.Count - 1][nTotalStopColumn] = "";
                        this.objTable.Rows[this.objTable.Rows.Count - 1][VisiblePrintColumn] = 0;
                        this.objTable.Rows[this.objTable.Rows.Count - 1][totalMaxSpeedColumn] = 0;
                    }

                    try
                    {
                        // Deletes the temporary picture; a missing file or any other failure is
                        // ignored.
                        File.Delete(path);
                    }
                    catch { }
                 }
                    

                // The viewer renders the template from the filled tables only at this point.
                reportViewer1.RefreshReport();

            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }

            // Brings this form back to the front after map forms were activated for the pictures.
            this.Activate();
        }

        /// <summary>
        /// Scales the picture to fit within 982 by 604 keeping its proportions, using the larger of
        /// the two ratios: 1964 by 906 gives wk 2 and hk 1.5, so k is 2 and the result is 982 by
        /// 453. Smaller pictures are enlarged the same way. Drawing starts 30 pixels down, so the
        /// top 30 rows stay blank and the bottom 30 rows of the scaled picture fall outside the
        /// bitmap.
        /// </summary>
        public Image resizeImage(Image srcImg)
        {
            double wk = srcImg.Width/(double) 982;
            double hk = srcImg.Height/(double) 604;
            var k = Math.Max(wk, hk);

            var destWidth = (int) (srcImg.Width/k);
            var destHeight = (int) (srcImg.Height/k);

            var newBmp = new Bitmap(destWidth, destHeight);
            var grN = Graphics.FromImage(newBmp);

            grN.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            grN.DrawImage(srcImg, 0, 30, destWidth, destHeight);
            return newBmp;

        }

        /// <summary>
        /// Checking or unchecking a group node applies the same state to all its objects; the child
        /// events that follow are at level 1 and do nothing, so there is no recursion.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// The hyperlink text is split at commas into an object id and a date; setting Handled
        /// marks the click as handled by this form.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            e.Handled = true;

            try
            {

                string hyperlink = e.Hyperlink;
                string[] arr = hyperlink.Split(new char[] { ',' });
                long objectId = Convert.ToInt64(arr[0]);
                DateTime time = Convert.ToDateTime(arr[1]);

                // An id not found in the groups returns null and the click is ignored; a malformed
                // link throws and is reported through OnError.
                fmObject obj = Groups.getObject(objectId);
                if (obj == null) return;

                getRoute(obj, time);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        /// <summary>
        /// The user picks an open map form in a dialog; cancelling or picking nothing stops here.
        /// The chosen form is activated and messages pumped before drawing, since this buildTrace
        /// overload receives no form argument.
        /// </summary>
        private void getRoute(fmObject obj, DateTime time)
        {
            try
            {
                OpenedMapsForm mapForm = new OpenedMapsForm(mainForm);
                if (mapForm.ShowDialog(this) != DialogResult.OK) return;

                Form form = mapForm.getSelectedForm();
                if (form == null) return;

                DateTime sin_date = time;
                // The day runs from the given time to 23:59:59 later, so a midnight value covers
                // that whole calendar day.
                DateTime to_date = time.AddHours(23).AddMinutes(59).AddSeconds(59);
                
                form.Activate();
                Application.DoEvents();
                
                mainForm.buildTrace(obj, sin_date.ToUniversalTime(), to_date.ToUniversalTime(), Color.Blue);

            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        /// <summary>
        /// Exports the document currently held by reportViewer1; the type is matched after ToLower,
        /// so "PDF" reaches the PDF filter, and any other text does nothing.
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
