/*
 * Draws a ZedGraph chart of counter readings for one object over the date range chosen on the main
 * form. On load, every counter-type sensor is listed, and the sensors with ids 26 and 27 are kept
 * as the two counters. On Показать, the checked ones are taken. History is fetched from the server
 * only when the date range changed, then parsed and cached in term_packets. CreateUnitGraphic
 * turns that cache into one curve per counter, either as raw calibrated readings or as totals per
 * minute, hour, day or month, and the split methods share term_packets and the two counter fields.
 * While the request runs, the main form's timers and refresh thread are stopped; the ping timer
 * and a new refresh thread are started again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using LanviNo;

namespace ZenlaTor
{
    public partial class fmCounterGraphForm : Form
    {
        /// <summary>
        /// Parsed history packets with local times, replaced only when a click fetches a new date
        /// range. The split methods index its first element, so it must hold at least one packet
        /// when they run; ShowButton_Click returns before drawing when a fresh fetch parses to
        /// nothing.
        /// </summary>
        List<Terminal_Paket> term_packets = new List<Terminal_Paket>();
        MainForm frm; //ссылка на форму, для обработки свзяанных событий
        /// <summary>
        /// Server client passed in by the caller; used only for the history request in
        /// ShowButton_Click.
        /// </summary>
        FM_Library.fmServer client;
        /// <summary>
        /// Set by fillUnits from sensor id 26 and set again from the checked list in
        /// ShowButton_Click. While null, no curve is added for it and the split methods return an
        /// empty list for it.
        /// </summary>
        FM_Library.fmCounterSensorClass counter1 = null;//ссылка на счетчик 1
        /// <summary>
        /// Same as the field above for sensor id 27; its curve is drawn in red.
        /// </summary>
        FM_Library.fmCounterSensorClass counter2 = null;//ссылка на счетчик 2
        /// <summary>
        /// Its Sensors list is searched both when filling the list and when mapping checked names
        /// back to sensors, and its IMEI keys the history request.
        /// </summary>
        FM_Library.fmObject obj; //ссылка на объект, по которому получена история.
        //Для оптимизации, сохраняем тут параметры даты и если они не изменились, 
        //то заново перечитывать историю не придется
        DateTime PrevSinceDate = new DateTime();
        DateTime PrevToDate = new DateTime();       
       
        /// <summary>
        /// конструктор формы. Для функионирования нуждается в ссылке на форму, через котороую она запускается, 
        /// настроенный для подключения клиент и объекта, по которому строится история.
        /// </summary>
        /// <param name="Client">настроенный для подключения клиент</param>
        /// <param name="Obj">объект, по которому строится история</param>
        /// <param name="form">форма, через которую вызвана эта форма</param>
        public fmCounterGraphForm(FM_Library.fmServer Client, FM_Library.fmObject Obj, MainForm form)
        {
            // Controls must exist before Load runs, and Load fires later when the form is shown;
            // Load reads obj, so obj must be set by then.
            InitializeComponent();
            client = Client;
            frm = form;
            obj = Obj;
        }

        /// <summary>
        /// событие загрузки формы. Устанавливает иконку окна, отключает заголовок графика,
        /// выбирает интервал по умолчанию, получает датчики, по которым ведется наблюдение.
        /// </summary>
        /// <param name="sender">обязательный параметр</param>
        /// <param name="e">обязательный параметр</param>
        private void fmCounterGraphForm_Load(object sender, EventArgs e)
        {
            // Replaces the icon loaded from resources in InitializeComponent with the shared icon
            // of the main form.
            this.Icon = MainForm.formIcon;
            // The title is hidden here and hidden again on every redraw in ShowButton_Click.
            this.zg1.GraphPane.Title.IsVisible = false;  
            TimeComboBox.SelectedIndex = 0;//по умолчанию не разбивать по интервалу
            // Must run before the first click. It decides whether UnitsListBox is visible, and
            // ShowButton_Click re-reads the counters from the list only when it is.
            fillUnits(); //выбираем нужные датчики счетчиков
        }

        /// <summary>
        /// Выбираем нужные датчики, которые передают параметр "импульсы" с объекта
        /// и отображаем их в списке.
        /// </summary>
        private void fillUnits()
        {
            // Clearing first avoids duplicate entries if the list is refilled.
            UnitsListBox.Items.Clear();
            // Every counter-type sensor is listed by name, but only ids 26 and 27 are kept as the
            // two counters. A counter with another id appears in the list yet never gets a curve.
            for (int i = 0; i < obj.Sensors.Count; i++)
                if (obj.Sensors[i].SensorType == (FM_Library.fmSensorTypeEnum.ST_Counter))
                {
                    UnitsListBox.Items.Add(obj.Sensors[i].Name);
                    // SensorId minus 25 later picks the counter inside each packet: id 26 reads
                    // counter 1 and id 27 reads counter 2.
                    if (obj.Sensors[i].SensorId == 26) counter1 = (FM_Library.fmCounterSensorClass)obj.Sensors[i];
                    if (obj.Sensors[i].SensorId == 27) counter2 = (FM_Library.fmCounterSensorClass)obj.Sensors[i];
                }
            //если не найдены оба датчика, то список датчиков не отображаем
            if (counter2 == null || counter1 == null) UnitsListBox.Visible = false;
        }

        /// <summary>
        /// событие нажатия на кнопку Закрыть.
        /// </summary>
        /// <param name="sender">обязательный параметр</param>
        /// <param name="e">обязательный параметр</param>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// событие нажатия кнопки Показать: отображает график, созданный по данным датчикам с указанным интервалом и указанными параметрами времени.
        /// </summary>
        /// <param name="sender">обязательный параметр</param>
        /// <param name="e">обязательный параметр</param>
        private void ShowButton_Click(object sender, EventArgs e)
        {
            // The list is visible only when fillUnits found both counters. Otherwise the counters
            // it found are used as they are, and one of them may be null.
            if (UnitsListBox.Visible)
            {   //если не выбраны датчики, предупреждаем
                if (UnitsListBox.CheckedIndices.Count == 0)
                {
                    MessageBox.Show("Выберите хотя бы один датчик");
                    return;
                }
                //получаем датчики из списка
                counter1 = null; counter2 = null;
                // Each checked name is matched to a sensor. Both fields were cleared just before,
                // so an unchecked counter stays null and gets no curve.
                for (int i = 0; i < UnitsListBox.CheckedIndices.Count; i++)                
                    for (int j = 0; j < obj.Sensors.Count; j++)
                        if (obj.Sensors[j].Name == UnitsListBox.Items[UnitsListBox.CheckedIndices[i]].ToString())
                        {
                            if (obj.Sensors[j].SensorId == 26) counter1 = (FM_Library.fmCounterSensorClass)obj.Sensors[j];
                            if (obj.Sensors[j].SensorId == 27) counter2 = (FM_Library.fmCounterSensorClass)obj.Sensors[j];
                            // The break stops at the first name match, so if two sensors share a
                            // name only the earlier one in obj.Sensors is considered.
                            break;
                        }
            }

            ProgressForm frmProgress = new ProgressForm();            
            // Stays null unless a request is made; it is checked only inside the branch that makes
            // the request.
            List<FM_Library.fmTrackPoint> info = null;
            try
            {
                //получаем диапазон дат для истории, если не совпадает с предыдущим диапазоном, то произодим запрос 
                //на сервер и получение истории для дальнейшего построения графика
                DateTime sinceTimeGraph = frm.getSinceTime();
              
                // Both dates come from the main form and are compared below with the last range
                // that produced packets.
                DateTime toTimeGraph = frm.getToTime();

                // Created on every click but shown only when a request is needed; the finally
                // block closes it either way.
                WaitForm wfrm = new WaitForm();

                // Example: clicking again with the same dates skips the request and redraws from
                // term_packets, so changing only the interval or the checked counters costs no
                // server call.
                if (PrevSinceDate != sinceTimeGraph || PrevToDate != toTimeGraph)
                {
                    try
                    {
                        
                        // Shown modeless with this form as owner, and the request below then runs
                        // on the UI thread while it is visible.
                        wfrm.Show(this);                        

                        if (frm.IsConnected)
                        {
                            // Stops the main form's ping timer, refresh timer, r_Timer and refresh
                            // thread for the duration of the history request.
                            frm.PingTimer.Enabled = false;
                            frm.RefreshInfoTimer.Enabled = false;
                            // Any failure while stopping them falls into the empty catch, so the
                            // request is still made.
                            try
                            {                                
                                if (frm.r_Timer != null)
                                    frm.r_Timer.Stop();
                                if (frm.r_thread != null)
                                {
                                    frm.r_thread.Abort();
                                    // Waits at most 3000 ms for the aborted thread to end before
                                    // the reference is dropped.
                                    frm.r_thread.Join(3000);
                                    frm.r_thread = null;
                                }
                            }
                            catch
                            { }
                        }

                        // The range is sent in UTC; parsePakets converts packet times back to
                        // local time.
                        info = client.getObjectInfo(MainForm.Login, obj.IMEI,
                                sinceTimeGraph.ToUniversalTime(), toTimeGraph.ToUniversalTime(), false);        
                    }
                    finally
                    {
                        // Runs even if the request throws. The ping timer is switched back on, a
                        // new background thread running StartRefreshInfo takes the place of the
                        // aborted one, and the wait form is closed.
                        if (frm.IsConnected)
                        {
                            frm.PingTimer.Enabled = true;
                            System.Threading.ThreadStart ts =
                                new System.Threading.ThreadStart(frm.StartRefreshInfo);
                            frm.r_thread = new System.Threading.Thread(ts);
                            frm.r_thread.IsBackground = true;
                            frm.r_thread.Start();
                        }
                        wfrm.Close();
                    }

                    //если информация отсутствует
                    if (info == null || info.Count == 0)
                    {
                        MessageBox.Show("Информация отсутствует");
                        return;
                    }

                    //парсим полученные пакеты истории
                    term_packets = parsePakets(info);

                    // Packets that fail to parse or lack ExtendedData are dropped, so a non-empty
                    // answer can still leave nothing to draw.
                    if (term_packets == null || term_packets.Count == 0)
                    {
                        MessageBox.Show("Информация отсутствует");
                        return;
                    }

                    // The period is stored only once packets were parsed, so an empty answer is
                    // requested again on the next click with the same dates.
                    PrevSinceDate = sinceTimeGraph;
                    PrevToDate = toTimeGraph;
                }
                //получаем график указанного класса, очищаем его и выставляем стандартные настройки
                GraphPane myPane = zg1.GraphPane;

                // Axes are set up on every click. Clearing the zoom stack, curves and graph
                // objects keeps anything from an earlier click off the new chart.
                myPane.Title.IsVisible = false;
                myPane.XAxis.Title.Text = "Дата приема";
                // With a Date axis, X values are XDate numbers, which is why the split methods add
                // points through XDate.
                myPane.XAxis.Type = ZedGraph.AxisType.Date;
                myPane.XAxis.Scale.Format = "dd.MM.yyyy HH:mm:ss";
                myPane.ZoomStack.Clear();
                myPane.CurveList.Clear();
                myPane.GraphObjList.Clear();

                //заполняем данными и добавляем кривые на график
                string Units = CreateUnitGraphic(ref myPane);
                // Units is the combined unit text of the drawn counters, or импульсы when none was
                // drawn.
                myPane.YAxis.Title.Text = Units;

                myPane.XAxis.MajorGrid.IsVisible = true;
                myPane.YAxis.MajorGrid.IsZeroLine = false;
                myPane.YAxis.Scale.Align = AlignP.Inside;
                myPane.Chart.Fill = new Fill(Color.White, Color.LightGray, 45F);

                //настраиваем график
                zg1.IsShowHScrollBar = true;
                zg1.IsShowVScrollBar = true;
                zg1.IsAutoScrollRange = true;
                zg1.IsShowPointValues = true;
                // The handler builds the tooltip text shown because IsShowPointValues is on.
                zg1.PointValueEvent += new ZedGraph.ZedGraphControl.PointValueHandler(this.MyPointValueHandler);
                zg1.ZoomEvent += new ZedGraph.ZedGraphControl.ZoomEventHandler(this.MyZoomEvent);

                SetSize();
                // The scroll range is set from the curves just added, ZoomOutAll returns to the
                // full extent, and AxisChange recalculates the scales before Invalidate repaints.
                zg1.SetScrollRangeFromData();
                zg1.ZoomOutAll(myPane);

                zg1.AxisChange();
                zg1.Invalidate();
            }
            catch (Exception ex)
            {
                // Any failure during fetching or drawing goes to the main form's error handler
                // with false as its second argument.
                MainForm.OnError(ex, false);
            }
        }

        /// <summary>
        /// делаем парсинг истории
        /// </summary>
        /// <param name="info">список пакетов.</param>
        /// <returns>List типа Terminal_Paket - распарсенная история</returns>
        private List<Terminal_Paket> parsePakets(List<FM_Library.fmTrackPoint> info)
        {
            // This is a new local list that hides the field of the same name; the caller stores
            // the returned list in the field.
            List<Terminal_Paket> term_packets = new List<Terminal_Paket>();
            if (info == null) return term_packets;
            Terminal_Paket packet = null;
            // Razbor reports whether the raw packet parsed and hands the result back through
            // packet.
            LanviNo.LanviNo scrutinizer = new LanviNo.LanviNo();
            for (int i = 0; i < info.Count; i++)
            {
                if (scrutinizer.Razbor(info[i].Packet, out packet))
                {
                    // Only packets with ExtendedData are kept, because every split method reads
                    // the counters from it.
                    if (packet.ExtendedData != null)
                    {
                        // Local time makes the grouping by minute, hour, day or month follow local
                        // calendar boundaries.
                        packet.Time = packet.Time.ToLocalTime();
                        term_packets.Add(packet);
                    }
                }
            }
            return term_packets;
        }

        /// <summary>
        ///  строим графики, передавая каждое значение как DateTime - double на график
        /// </summary>
        /// <param name="myPane">График</param>
        /// <returns>string - единица измерения счетчика</returns>
        private string CreateUnitGraphic(ref GraphPane myPane)
        {           
            // Starts empty so the checks below can tell whether a unit has been taken yet.
            string units ="";
            try
            {
                PointPairList l_values1 = new PointPairList();//сохраняем список для первого счетчика
                PointPairList l_values2 = new PointPairList();//сохраняем список для второго счетчика

                // The index follows the TimeComboBox items in order: 0 Не разбивать, 1 Минута, 2
                // Час, 3 День, 4 Месяц. Any other value falls back to raw readings.
                switch (TimeComboBox.SelectedIndex)
                {
                    case 0: l_values1 = nonSplit(counter1); l_values2 = nonSplit(counter2); break;
                    case 1: l_values1 = minutesSplit(counter1); l_values2 = minutesSplit(counter2); break;
                    case 2: l_values1 = hoursSplit(counter1); l_values2 = hoursSplit(counter2); break;
                    case 3: l_values1 = daysSplit(counter1); l_values2 = daysSplit(counter2); break;
                    case 4: l_values1 = monthSplit(counter1); l_values2 = monthSplit(counter2); break;
                    default: l_values1 = nonSplit(counter1); l_values2 = nonSplit(counter2); break;
                }

                LineItem CounterCurve1;
                if (counter1 != null)
                {                   
                    // Counter 1 is drawn in blue and counter 2 in red, each labelled with its
                    // sensor name.
                    CounterCurve1 = myPane.AddCurve(counter1.Name, l_values1, Color.Blue, SymbolType.None);
                    CounterCurve1.Symbol.Fill = new Fill(Color.Blue);
                    units = counter1.CalibrationUnits;
                }
                if (counter2 != null)
                {
                    CounterCurve1 = myPane.AddCurve(counter2.Name, l_values2, Color.Red, SymbolType.None);
                    CounterCurve1.Symbol.Fill = new Fill(Color.Red);
                    // Example: units L and L give "L, L", while only counter 2 drawn gives its
                    // unit alone.
                    if (units == "") units = counter2.CalibrationUnits;
                    else units = units + ", " + counter2.CalibrationUnits;
                }
                if (units == "") units = "импульсы";           
            }
            catch (Exception ex)
            {
                // On error the units collected so far are still returned, so the Y axis gets
                // whatever label had been reached.
                MainForm.OnError(ex, true);                
            }

            return units;
        }

        /// <summary>
        /// информация не разбивается
        /// </summary>
        /// <param name="sens"></param>
        /// <returns></returns>
        private PointPairList nonSplit(FM_Library.fmCounterSensorClass sens)
        {
            // One point per packet holding the calibrated cumulative reading, so the curve shows
            // the counter level over time rather than per-interval totals.
            PointPairList l_values = new PointPairList();
            if (sens == null) return l_values;

            for (int i = 0; i < term_packets.Count; i++)
            {
                // SensorId minus 25 selects the packet counter, 1 for id 26 and 2 for id 27, and
                // getCalibrValue converts the raw count into calibrated units.
                double value = sens.getCalibrValue(term_packets[i].ExtendedData.getCounter(sens.SensorId-25));
                XDate xDate = new XDate(term_packets[i].Time);
                l_values.Add(xDate, value);
            }
            return l_values;
        }

        /// <summary>
        /// разбивание по минутам
        /// </summary>
        /// <param name="sens"></param>
        /// <returns></returns>
        private PointPairList minutesSplit(FM_Library.fmCounterSensorClass sens)
        {
            // Returns one point per calendar minute holding the calibrated amount counted during
            // that minute, placed at the start of the minute.
            PointPairList l_values = new PointPairList();
            if (sens == null) return l_values;

            List<Terminal_Paket> term_packets_split = new List<Terminal_Paket>();

            // comparedTime is the start of the minute group being collected. A group closes as
            // soon as a packet falls in a different minute.
            DateTime comparedTime = new DateTime(term_packets[0].Time.Year, term_packets[0].Time.Month,
                term_packets[0].Time.Day, term_packets[0].Time.Hour, term_packets[0].Time.Minute, 0);

            // begin_val carries the share of a gap that lies after a minute boundary into the next
            // group; begin_val12 is the share before the boundary and goes to the group being
            // closed.
            double begin_val = 0;
            double begin_val12 = 0;
            // The loop visits every packet, and the final packet always closes the last group.
            for (int i = 0; i < term_packets.Count; i++)
            {
                DateTime curTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month, 
                    term_packets[i].Time.Day, term_packets[i].Time.Hour, term_packets[i].Time.Minute, 0);
                
                // The last packet never takes this branch, so it always reaches the closing code
                // below and joins whichever group is open.
                if (comparedTime == curTime && i != term_packets.Count - 1)
                    term_packets_split.Add(term_packets[i]);
                else
                {
                    double sumCounters = 0;
                    if (i == term_packets.Count - 1)
                    {
                        term_packets_split.Add(term_packets[i]);
                    }
                   
                    // Only increases between consecutive packets of the group are added. A drop to
                    // a lower reading is skipped instead of being subtracted.
                    for (int j = 0; j < term_packets_split.Count - 1; j++)
                    {
                        double v1 = sens.getCalibrValue(term_packets_split[j].ExtendedData.getCounter(sens.SensorId-25));
                        double v2 = sens.getCalibrValue(term_packets_split[j + 1].ExtendedData.getCounter(sens.SensorId-25));
                        if (v2 - v1 >= 0)
                            sumCounters += v2 - v1;
                    }

                    XDate xDate = new XDate(comparedTime);
                    double lastValue = sens.getCalibrValue(term_packets_split[term_packets_split.Count - 1].ExtendedData.getCounter(sens.SensorId-25));
                    double curValue = sens.getCalibrValue(term_packets[i].ExtendedData.getCounter(sens.SensorId-25));

                    double averageVelocity = 0;
                    // The gap between the group's last packet and the first packet of the next
                    // minute is split at a straight-line rate. Example: a reading of 100 at
                    // 10:00:50 and 120 at 10:01:10 give 20 over 20 s, a rate of 1 per second. The
                    // 10 s before 10:01:00 add 10 to the 10:00 point, and the 10 s after it carry
                    // 10 into 10:01.
                    if (i != term_packets.Count - 1)
                    {
                        TimeSpan ts = new TimeSpan();
                        ts = term_packets[i].Time - term_packets_split[term_packets_split.Count - 1].Time;
                      
                        double dif_v = (curValue - lastValue);
                        // When the reading falls, the new reading itself is used as the increase
                        // across the gap, as if counting had started again from zero.
                        if (dif_v < 0)
                            dif_v = curValue;
                        averageVelocity = dif_v / ts.TotalSeconds;

                        // comparedTime jumps straight to the new packet's minute, so minutes with
                        // no packets in between get no point.
                        comparedTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month, term_packets[i].Time.Day, 
                            term_packets[i].Time.Hour, term_packets[i].Time.Minute, 0);

                        begin_val12 = (comparedTime - term_packets_split[term_packets_split.Count - 1].Time).TotalSeconds * averageVelocity;
                    }
                    else begin_val12 = 0;
                    // The closed group's point is its own increases, plus the share carried in
                    // from the previous gap, plus the share of the current gap up to the boundary.
                    sumCounters += begin_val + begin_val12;
                    l_values.Add(xDate, sumCounters);

                    // Logs the carried-in share, the share up to the boundary and the resulting
                    // total for each closed minute.
                    MainForm.addToLog(String.Format("begin_val={0}, end_val={1}, cnt={2}", begin_val, begin_val12, sumCounters));

                    // The packet that opened the new minute starts the next group, so its reading
                    // is the base for the next increases.
                    term_packets_split.Clear();
                    term_packets_split.Add(term_packets[i]);
                    // Time from the new boundary to this packet times the rate. On the final
                    // packet the rate is 0, so nothing is carried.
                    begin_val = (term_packets[i].Time - comparedTime).TotalSeconds * averageVelocity;                   

                }
            }

            return l_values;
        }

        /// <summary>
        /// разбивание по часам
        /// </summary>
        /// <param name="sens"></param>
        /// <returns></returns>
        private PointPairList hoursSplit(FM_Library.fmCounterSensorClass sens)
        {
            // Same grouping and gap interpolation as minutesSplit, but per calendar hour with the
            // rate measured per hour.
            PointPairList l_values = new PointPairList();
            if (sens == null) return l_values;
            List<Terminal_Paket> term_packets_split = new List<Terminal_Paket>();

            DateTime comparedTime = new DateTime(term_packets[0].Time.Year, term_packets[0].Time.Month,
                term_packets[0].Time.Day, term_packets[0].Time.Hour, 0, 0);

            double begin_val = 0;
            double begin_val12 = 0;

            for (int i = 0; i < term_packets.Count; i++)
            {
                DateTime curTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month,
                    term_packets[i].Time.Day, term_packets[i].Time.Hour, 0, 0);
               
                if (comparedTime == curTime && i != term_packets.Count - 1)                
                    term_packets_split.Add(term_packets[i]);                
                else
                {
                    double sumCounters = 0;
                    // sumCounters2 adds the raw counter increases without calibration; it is only
                    // written to the log and never plotted.
                    long sumCounters2 = 0;

                    if (i == term_packets.Count - 1)
                    {
                        term_packets_split.Add(term_packets[i]);
                    }

                    for (int j = 0; j < term_packets_split.Count - 1; j++)
                    {
                        long v1 = term_packets_split[j].ExtendedData.getCounter(sens.SensorId - 25);
                        long v2 = term_packets_split[j + 1].ExtendedData.getCounter(sens.SensorId - 25);

                        double val1 = sens.getCalibrValue(term_packets_split[j].ExtendedData.getCounter(sens.SensorId - 25));
                        double val2 = sens.getCalibrValue(term_packets_split[j + 1].ExtendedData.getCounter(sens.SensorId - 25));

                        if (val2 - val1 >= 0)
                            sumCounters += val2 - val1;

                        if (v2 - v1 >= 0)
                            sumCounters2 += v2 - v1;
                    }

                    MainForm.addToLog(String.Format("cnt={0}", sumCounters2));

                    XDate xDate = new XDate(comparedTime);
                    double lastValue = sens.getCalibrValue(term_packets_split[term_packets_split.Count - 1].ExtendedData.getCounter(sens.SensorId-25));
                    double curValue = sens.getCalibrValue(term_packets[i].ExtendedData.getCounter(sens.SensorId-25));

                    double averageVelocity = 0;
                    if (i != term_packets.Count - 1)
                    {
                        TimeSpan ts = new TimeSpan();
                        ts = term_packets[i].Time - term_packets_split[term_packets_split.Count - 1].Time;
                       
                        double dif_v = (curValue - lastValue);
                        if (dif_v < 0)
                            dif_v = curValue;
                        // Rate per hour, so begin_val12 and begin_val below come out in calibrated
                        // units. Example: 30 units over a 0.5 h gap give 60 per hour.
                        averageVelocity = dif_v / ts.TotalHours;

                        comparedTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month, term_packets[i].Time.Day,
                            term_packets[i].Time.Hour, 0, 0);
                        begin_val12 = (comparedTime - term_packets_split[term_packets_split.Count - 1].Time).TotalHours * averageVelocity;
                    }
                    else begin_val12 = 0;
                    sumCounters += begin_val + begin_val12;
                    l_values.Add(xDate, sumCounters);

                    MainForm.addToLog(String.Format("begin_val={0}, end_val={1}, cnt={2}", begin_val, begin_val12, sumCounters));
              
                    term_packets_split.Clear();
                    term_packets_split.Add(term_packets[i]);
                    begin_val = (term_packets[i].Time - comparedTime).TotalHours * averageVelocity;
                }
            }//for

            // A single point draws no line, so a second point one hour later with the same value
            // is added. This happens, for example, when every packet falls within one hour.
            if (l_values.Count == 1)
            {
                PointPair pp=l_values[0];
                XDate xDate = new XDate(pp.X);
                xDate.AddHours(1);
                l_values.Add(xDate, pp.Y);
            }

            return l_values;
        }

        /// <summary>
        /// разбивание по дням
        /// </summary>
        /// <param name="sens"></param>
        /// <returns></returns>
        private PointPairList daysSplit(FM_Library.fmCounterSensorClass sens)
        {
            // Same scheme per calendar day, with the rate in units per day; a single resulting
            // point is padded with a copy one day later.
            PointPairList l_values = new PointPairList();
            if (sens == null) return l_values;

            List<Terminal_Paket> term_packets_split = new List<Terminal_Paket>();

            DateTime comparedTime = new DateTime(term_packets[0].Time.Year, term_packets[0].Time.Month,
                term_packets[0].Time.Day, 0, 0, 0);
           
            
            double begin_val = 0;
            double begin_val12 = 0;
            
            for (int i = 0; i < term_packets.Count; i++)
            {
                DateTime curTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month,
                    term_packets[i].Time.Day, 0, 0, 0);
               
                if (comparedTime == curTime && i != term_packets.Count - 1)
                    term_packets_split.Add(term_packets[i]);
                else
                {
                    double sumCounters = 0;
                    if (i == term_packets.Count - 1)
                    {
                        term_packets_split.Add(term_packets[i]);
                    }
                    
                    for (int j = 0; j < term_packets_split.Count - 1; j++)
                    {
                        double v1 = sens.getCalibrValue(term_packets_split[j].ExtendedData.getCounter(sens.SensorId - 25));
                        double v2 = sens.getCalibrValue(term_packets_split[j + 1].ExtendedData.getCounter(sens.SensorId - 25));
                        if (v2 - v1 >= 0)
                            sumCounters += v2 - v1;
                    }

                    XDate xDate = new XDate(comparedTime);
                    double lastValue = sens.getCalibrValue(term_packets_split[term_packets_split.Count - 1].ExtendedData.getCounter(sens.SensorId-25));
                    double curValue = sens.getCalibrValue(term_packets[i].ExtendedData.getCounter(sens.SensorId-25));

                    double averageVelocity=0;
                    if (i != term_packets.Count - 1)
                    {
                        TimeSpan ts = new TimeSpan();
                        ts = term_packets[i].Time - term_packets_split[term_packets_split.Count - 1].Time;

                        
                        double dif_v = (curValue - lastValue);
                        if (dif_v < 0)
                            dif_v = curValue;
                        // Example: 24 units over a 1-day gap give 24 per day. If the boundary lies
                        // 0.25 day after the last reading, 6 go to the closing day and 18 carry
                        // into the new one.
                        averageVelocity = dif_v / ts.TotalDays;

                        comparedTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month, term_packets[i].Time.Day, 0, 0, 0);
                        
                        begin_val12 = (comparedTime - term_packets_split[term_packets_split.Count - 1].Time).TotalDays * averageVelocity;
                    }
                    else begin_val12 = 0;
                    sumCounters += begin_val + begin_val12;
                    l_values.Add(xDate, sumCounters);

                    MainForm.addToLog(String.Format("begin_val={0}, end_val={1}, cnt={2}", begin_val, begin_val12, sumCounters));
               
                    term_packets_split.Clear();
                    term_packets_split.Add(term_packets[i]);
                    begin_val = (term_packets[i].Time - comparedTime).TotalDays * averageVelocity;                  
                }
            }

            if (l_values.Count == 1)
            {
                PointPair pp = l_values[0];
                XDate xDate = new XDate(pp.X);
                xDate.AddDays(1);
                l_values.Add(xDate, pp.Y);
            }

            return l_values;
        }

        /// <summary>
        /// разбивание по месяцам
        /// </summary>
        /// <param name="sens"></param>
        /// <returns></returns>
        private PointPairList monthSplit(FM_Library.fmCounterSensorClass sens)
        {
            // Groups by calendar month, keyed to the first day of the month. The rate is still
            // measured per day, and both shares of a gap use TotalDays, so they agree in units.
            PointPairList l_values = new PointPairList();
            if (sens == null) return l_values;

            List<Terminal_Paket> term_packets_split = new List<Terminal_Paket>();

            DateTime comparedTime = new DateTime(term_packets[0].Time.Year, term_packets[0].Time.Month,
                1, 0, 0, 0);
           

            double begin_val = 0;
            double begin_val12 = 0;
            
            for (int i = 0; i < term_packets.Count; i++)
            {
                DateTime curTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month,
                    1, 0, 0, 0);               
                
                if (comparedTime == curTime && i != term_packets.Count - 1)                
                    term_packets_split.Add(term_packets[i]);
                else
                {
                    double sumCounters = 0;
                    if (i == term_packets.Count - 1)
                    {
                        term_packets_split.Add(term_packets[i]);
                    }
                
                    for (int j = 0; j < term_packets_split.Count - 1; j++)
                    {
                        double v1 = sens.getCalibrValue(term_packets_split[j].ExtendedData.getCounter(sens.SensorId - 25));
                        double v2 = sens.getCalibrValue(term_packets_split[j + 1].ExtendedData.getCounter(sens.SensorId - 25));
                        // Strictly greater than zero here; for the sum this gives the same result
                        // as the >= used in the other split methods.
                        if (v2 - v1 > 0)
                            sumCounters += v2 - v1;
                    }

                    XDate xDate = new XDate(comparedTime);
                    double lastValue = sens.getCalibrValue(term_packets_split[term_packets_split.Count - 1].ExtendedData.getCounter(sens.SensorId-25));
                    double curValue = sens.getCalibrValue(term_packets[i].ExtendedData.getCounter(sens.SensorId-25));

                    double averageVelocity = 0;
                    if (i != term_packets.Count - 1)
                    {
                        TimeSpan ts = new TimeSpan();
                        ts = term_packets[i].Time - term_packets_split[term_packets_split.Count - 1].Time;              
                        
                        double dif_v = (curValue - lastValue);
                        if (dif_v < 0)
                            dif_v = curValue;
                        averageVelocity = dif_v / ts.TotalDays;

                        comparedTime = new DateTime(term_packets[i].Time.Year, term_packets[i].Time.Month, 1, 0, 0, 0);
                        begin_val12 = (comparedTime - term_packets_split[term_packets_split.Count - 1].Time).TotalDays * averageVelocity;
                    }
                    else begin_val12 = 0;
                    sumCounters += begin_val + begin_val12;
                    l_values.Add(xDate, sumCounters);
                    
                    MainForm.addToLog(String.Format("begin_val={0}, end_val={1}, cnt={2}", begin_val, begin_val12, sumCounters));
                    
                    term_packets_split.Clear();
                    term_packets_split.Add(term_packets[i]);
                    begin_val = (term_packets[i].Time - comparedTime).TotalDays * averageVelocity;                   
                }
            }
            // A lone point is padded with a copy one month later so that a line can be drawn.
            if (l_values.Count == 1)
            {
                PointPair pp = l_values[0];
                XDate xDate = new XDate(pp.X);
                xDate.AddMonths(1);
                l_values.Add(xDate, pp.Y);
            }

            return l_values;
        }

        /// <summary>
        /// обработчик изменения масштаба графика, в данный момент ничего не делает
        /// </summary>
        /// <param name="control"></param>
        /// <param name="oldState"></param>
        /// <param name="newState"></param>
        /// <summary>
        /// Tooltip of the point under the cursor: curve name, value and time (the X axis is a date).
        /// </summary>
        private string MyPointValueHandler(ZedGraphControl control, GraphPane pane, CurveItem curve, int iPt)
        {
            // iPt is the index of the hovered point within the curve.
            PointPair pt = curve[iPt];
            // X holds an XDate number, which is turned back into a DateTime for the text;
            // doubleToStr formats the value.
            return curve.Label.Text + ": " + FM_Library.fmUtils.doubleToStr(pt.Y) + " (" + new XDate(pt.X).DateTime.ToString() + ")";
        }

        private void MyZoomEvent(ZedGraphControl control, ZoomState oldState,
                        ZoomState newState)
        {
        }

        /// <summary>
        /// не используется
        /// </summary>
        /// <param name="sender">графические параметры zedControl</param>
        /// <param name="e">событие мыши</param>
        /// <returns></returns>
        private bool zg1_MouseMoveEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// изменяем размер графика по размеру клиентской области формы
        /// </summary>
        private void SetSize()
        {
            // Example: with the designer's 765 by 490 client area, the chart becomes 745 by 470 at
            // (10, 10).
            zg1.Location = new Point(10, 10);
            // Leave a small margin around the outside of the control
            zg1.Size = new Size(this.ClientRectangle.Width - 20,
                    this.ClientRectangle.Height - 20);
        }

    }
}
