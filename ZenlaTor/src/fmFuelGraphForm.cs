/*
 * Plots fuel-related sensor readings of one tracked object over the period chosen in the main
 * form, drawn with ZedGraph. The Show button fetches track points and a fueling report from the
 * server, but only when the period has changed. It then decodes the packets into term_packets with
 * parsePakets, builds one graphInfo per selected sensor in fillSensorGraphInfo, and turns them
 * into curves in CreateUnitGraphic. term_packets, reps and graphs are shared by these steps, so
 * sensors must be filled after the fetch and curves created after every sensor has been filled.
 * While fetching, the main form's ping timer, refresh timer and refresh thread are paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using zed21=ZedGraph;
using LanviNo;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace ZenlaTor
{
    public partial class fmFuelGraphForm : Form
    {
        /// <summary>
        /// Main form: it supplies the period bounds, the connection state, and the timers and
        /// refresh thread that ShowButton_Click stops and restarts around the fetch.
        /// </summary>
        private MainForm frm;
        /// <summary>
        /// Server proxy used to fetch both the track points and the fueling report for the object.
        /// </summary>
        private FM_Library.fmServer client;

        /// <summary>
        /// Only stores the object to plot, the main form and the server client; no data is
        /// requested until Show is pressed.
        /// </summary>
        public fmFuelGraphForm(FM_Library.fmObject _obj, MainForm main, ref FM_Library.fmServer Client)
        {
            InitializeComponent();
            obj = _obj;
            frm = main;
            client = Client;
        }

        /// <summary>
        /// Must be non-null by the time Show is pressed, because the handler reads its IMEI, Uid
        /// and Sensors without checking.
        /// </summary>
        FM_Library.fmObject obj = null;
        /// <summary>
        /// Decoded packets of the last fetched period; a repeated Show with unchanged bounds reuses
        /// them instead of asking the server again.
        /// </summary>
        List<Terminal_Paket> term_packets = new List<Terminal_Paket>();
        /// <summary>
        /// Fueling report for obj over the last fetched period; its positive fuelings raise counter
        /// curves. It starts empty, so drawing works even when no report arrives.
        /// </summary>
        FM_Library.fmFuelingDayReportClass reps = new FM_Library.fmFuelingDayReportClass();

        /// <summary>
        /// One curve to draw: points hold XDate values as X and readings as Y. A graph with none of
        /// the three flags set is a level curve, and the first such curve becomes the base that
        /// counter curves are aligned to in CreateUnitGraphic.
        /// </summary>
        class graphInfo
        {
            public zed21.PointPairList points= new zed21.PointPairList();
            public string name = "";
            public bool isCounter = false;
            public bool isSpeed = false;
            public bool isMgnov = false;
        }

        /// <summary>
        /// Cleared and refilled on every Show click; its index order also picks each curve's
        /// colour.
        /// </summary>
        List<graphInfo> graphs = new List<graphInfo>();
        /// <summary>
        /// Bounds of the last fetch. The default DateTime values never equal a real period, so the
        /// first click always fetches.
        /// </summary>
        DateTime PrevSinceDate = new DateTime();
        DateTime PrevToDate = new DateTime();

        private void fmFuelGraphForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;

            // Appends the object name to the caption only when an object was given.
            if (this.obj != null)
                this.Text = this.Text + ". Объект: " + this.obj.Name;
            
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ShowButton_Click(object sender, EventArgs e)
        {
            // Stays null when the fetch is skipped; the null and empty checks below run only on
            // the fetch path.
            List<FM_Library.fmTrackPoint> info = null;
            try
            {
                DateTime SinceDateTime = frm.getSinceTime();
                DateTime ToDateTime = frm.getToTime();
                WaitForm wf = new WaitForm();

                // Refetch only when either bound differs; otherwise the packets and report from
                // before are reused, so toggling the checkboxes just redraws.
                if (PrevSinceDate != SinceDateTime || PrevToDate != ToDateTime)
                {
                    try
                    {
                        wf.Show(this);

                        // While connected, the main form's ping and refresh timers are switched
                        // off and its refresh thread is aborted and awaited for up to 3 seconds;
                        // any exception while stopping them is swallowed so the fetch still runs.
                        if (frm.IsConnected)
                        {
                            frm.PingTimer.Enabled = false;
                            frm.RefreshInfoTimer.Enabled = false;

                            try
                            {
                                if (frm.r_Timer != null) frm.r_Timer.Stop();
                                if (frm.r_thread != null)
                                {
                                    frm.r_thread.Abort();
                                    frm.r_thread.Join(3000);
                                    frm.r_thread = null;
                                }
                            }
                            catch { }
                        }
                        // Both bounds are converted to UTC before being sent to the server.
                        info = client.getObjectInfo(MainForm.Login, this.obj.IMEI, SinceDateTime.ToUniversalTime(), ToDateTime.ToUniversalTime(), false);

                        //заправки:
                        List<FM_Library.fmObject> objs = new List<FM_Library.fmObject>();
                        objs.Add(this.obj);
                        // Local offset from UTC passed to the report in hours; for example, a +3
                        // hour zone gives 3.0.
                        TimeSpan TS = SinceDateTime - SinceDateTime.ToUniversalTime();
                        Hashtable repss;
                        client.getFuelingReport(MainForm.Login, objs, SinceDateTime.ToUniversalTime(), ToDateTime.ToUniversalTime(),out repss,
                            TS.TotalHours, 50, 200, 5);
                        // The report table is keyed by object Uid; a missing entry yields null,
                        // which is replaced by an empty report so later loops over Fuelings still
                        // work.
                        reps = (FM_Library.fmFuelingDayReportClass)repss[this.obj.Uid];
                        if (reps == null) this.reps = new FM_Library.fmFuelingDayReportClass();

                    }
                    finally
                    {
                        // Runs even when the fetch throws: if still connected, the ping timer is
                        // re-enabled and a new background thread is started on StartRefreshInfo,
                        // then the wait window is closed.
                        if (frm.IsConnected)
                        {
                            frm.PingTimer.Enabled = true;
                            ThreadStart th_RefreshInfo = new ThreadStart(frm.StartRefreshInfo);
                            frm.r_thread = new Thread(th_RefreshInfo);
                            frm.r_thread.IsBackground = true;
                            frm.r_thread.Start();
                        }

                        wf.Close();
                    }
                    // Bounds are saved before the data is checked, so after an empty result the
                    // same period is not fetched again and the next click draws from the cleared
                    // packet list.
                    PrevSinceDate = SinceDateTime;
                    PrevToDate = ToDateTime;

                    if (info == null || info.Count==0)
                    {
                        term_packets.Clear();
                        MessageBox.Show("Информация отсутствует");
                        return;
                    }
                    // Packets that cannot be decoded are dropped, so a non-empty answer can still
                    // yield no packets.
                    term_packets = parsePakets(info);
                    if (term_packets == null || term_packets.Count == 0)
                    {
                        MessageBox.Show("Информация отсутствует");
                        return;
                    }
                }
                // Each redraw starts from a clean pane: zoom history, curves and extra objects are
                // cleared.
                zed21.GraphPane pane = this.zg1.GraphPane;
                pane.Title.IsVisible = false;
                pane.XAxis.Title.Text = "Дата приема";
                pane.XAxis.Type = zed21.AxisType.Date;
                pane.XAxis.Scale.Format="dd.MM.yyyy HH:mm:ss";
                pane.ZoomStack.Clear();
                pane.CurveList.Clear();
                pane.GraphObjList.Clear();
                // The secondary axis for the per-hour rate curves is rebuilt only when that option
                // is checked.
                if (mgnFuelcheckBox.Checked)
                {
                    pane.Y2AxisList.Clear();
                    pane.AddY2Axis("литр/час");
                }
                this.graphs.Clear();

                // Flags that remember what has already been plotted during this pass, so that
                // paired counters and summed sensors each give a single curve.
                bool useSub=false;
                bool useAnalog=false;
                bool useLLS=false;
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    // Only level sensors, counters and speed are graphed; every other sensor type
                    // is skipped.
                    if (obj.Sensors[i].SensorType != FM_Library.fmSensorTypeEnum.ST_Fuel &&
                        obj.Sensors[i].SensorType != FM_Library.fmSensorTypeEnum.ST_CANFuelTank &&
                        obj.Sensors[i].SensorType != FM_Library.fmSensorTypeEnum.ST_StrelaD232 &&
                         obj.Sensors[i].SensorType != FM_Library.fmSensorTypeEnum.ST_LLS &&
                        obj.Sensors[i].SensorType != FM_Library.fmSensorTypeEnum.ST_Counter &&
                        obj.Sensors[i].SensorType != FM_Library.fmSensorTypeEnum.ST_Velocity) continue;
                    // Speed is plotted only when its checkbox is on.
                    if (!this.showSpeedcheckBox.Checked && this.obj.Sensors[i].SensorType == FM_Library.fmSensorTypeEnum.ST_Velocity) continue;
                    FM_Library.fmSensor sens = this.obj.Sensors[i];
                    FM_Library.fmCounterSensorClass counter2 = null;
                    if (this.obj.Sensors[i].SensorType == FM_Library.fmSensorTypeEnum.ST_Counter)
                    {
                        // Counters whose realSensorType is still ST_Counter are skipped; only
                        // counters reinterpreted as another kind are plotted.
                        if (((FM_Library.fmCounterSensorClass)this.obj.Sensors[i]).realSensorType == FM_Library.fmSensorTypeEnum.ST_Counter) continue;
                        // Once the 26/27 pair has been combined into one curve, the remaining
                        // member of the pair is skipped.
                        if (useSub && (sens.SensorId == 26 || sens.SensorId == 27)) continue;
                        // With useSub, sensors with ids 26 and 27 are paired whichever comes
                        // first: sens always ends as the id 26 sensor and counter2 as the id 27
                        // sensor. If no partner is found, counter2 stays null and the counter is
                        // drawn on its own.
                        if (((FM_Library.fmCounterSensorClass)this.obj.Sensors[i]).useSub)
                        {
                            if (sens.SensorId == 26)
                            {
                               for (int j = 0; j < this.obj.Sensors.Count; j++)
                                {
                                    if (this.obj.Sensors[j].SensorId == 27)
                                    {
                                        counter2 = (FM_Library.fmCounterSensorClass)this.obj.Sensors[j];
                                        useSub = true;
                                        break;
                                    }
                                }                    
                            }
                            if (sens.SensorId == 27)
                            {
                                for (int j = 0; j < this.obj.Sensors.Count; j++)
                                {
                                    if (this.obj.Sensors[j].SensorId == 26)
                                    {
                                        counter2 = (FM_Library.fmCounterSensorClass)sens;
                                        sens = this.obj.Sensors[j];
                                        useSub = true;
                                        break;
                                    }
                                }                                
                            }
                        
                        }
                    }
                    // With summing enabled, the first analog fuel sensor's curve already contains
                    // the sum of all of them, so later analog sensors are skipped; LLS sensors
                    // follow the same rule.
                    if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Fuel && useAnalog && obj.summAnalogFuel) continue;
                    if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_LLS && useLLS && obj.summLLS) continue;
                    this.fillSensorGraphInfo(sens,counter2);
                    if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Fuel) useAnalog = true;
                    if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_LLS) useLLS = true;

                }
                // Adds the curves to the pane; the string it returns becomes the Y axis title.
                string unitGraphic = this.CreateUnitGraphic(ref pane);
                pane.YAxis.Title.Text = unitGraphic;
                pane.XAxis.MajorGrid.IsVisible = true;
                pane.YAxis.MajorGrid.IsZeroLine = false;
                pane.YAxis.Scale.Align = zed21.AlignP.Inside;
                if (mgnFuelcheckBox.Checked)
                {
                    pane.Y2Axis.Title.Text = "литр/час";
                    pane.Y2Axis.MajorGrid.IsZeroLine = false;
                    pane.Y2Axis.IsVisible = true;
                    // Recomputes the secondary axis scale data from the pane after the rate curves
                    // have been attached to it.
                    pane.Y2Axis.Scale.SetupScaleData(pane, pane.Y2Axis);
                    
                }
                else pane.Y2Axis.IsVisible = false;
                pane.Chart.Fill = new ZedGraph.Fill(Color.White,
                Color.LightGray, 45.0f);
                zg1.IsShowHScrollBar = true;
                zg1.IsShowVScrollBar = true;
                zg1.IsAutoScrollRange = true;
                zg1.IsShowPointValues = true;
                // Tooltip text for the point under the cursor comes from MyPointValueHandler.
                zg1.PointValueEvent+=new ZedGraph.ZedGraphControl.PointValueHandler(this.MyPointValueHandler);
                zg1.ZoomEvent+=new ZedGraph.ZedGraphControl.ZoomEventHandler(this.MyZoomEvent);
                // Sizing, scroll range and zoom-out happen in this order so that the scroll range
                // covers the data just added and the whole period is shown.
                SetSize();
                zg1.SetScrollRangeFromData();
                zg1.ZoomOutAll(pane);
                // Scales are set back to automatic so that AxisChange fits them to the new data.
                pane.XAxis.Scale.MinAuto = true;
                pane.XAxis.Scale.MaxAuto = true;
                pane.YAxis.Scale.MinAuto = true;
                pane.YAxis.Scale.MaxAuto = true;
                if (mgnFuelcheckBox.Checked)
                {
                    pane.Y2Axis.Scale.MinAuto = true;
                    pane.Y2Axis.Scale.MaxAuto = true;
                }
                zg1.AxisChange();
                zg1.Invalidate();
            }
            catch (Exception ex)
            {
                // Any failure in fetching or drawing is passed to the main form's error handler
                // instead of escaping the click.
                MainForm.OnError(ex,false);
            }

        }


        /// <summary>
        /// Decodes every raw packet with LanviNo.Razbor and silently drops the ones that fail.
        /// Times are converted to local time, and editTPExtPowerDepence adjusts each packet for the
        /// object. When summTeltCount is set, counter 1 becomes a running total: raw readings 10,
        /// 5, 7 turn into 10, 15, 22. Packets without ExtendedData leave the total unchanged.
        /// </summary>
        private List<Terminal_Paket> parsePakets(List<FM_Library.fmTrackPoint> info)
        {

            List<Terminal_Paket> ret = new List<Terminal_Paket>();
            // A null input yields an empty list rather than null.
            if (info == null) return ret;
            Terminal_Paket tp = null;
            LanviNo.LanviNo scr = new LanviNo.LanviNo();
            long extCountInitVal = 0;
            for (int i = 0; i < info.Count; i++)
            {
                if (scr.Razbor(info[i].Packet, out tp))
                {

                    tp.Time = tp.Time.ToLocalTime();

                    FM_Library.fmUtils.editTPExtPowerDepence(ref tp, this.obj);
                    if (obj.summTeltCount) //суммируем показания тельтоника. Здесь сделаем так-же,
                    //как при показе в режиме треккинга, в ZenlaTor.TreckingForm.ShowTrackOnMap
                    {
                        if (tp.ExtendedData != null)
                        {
                            extCountInitVal += tp.ExtendedData.getCounter(1);
                            tp.ExtendedData.setCounter(1, extCountInitVal);
                        }
                    }
                    ret.Add(tp);

                }
            }

            return ret;
        }

        //функция проверки счетчика на "переход" от FE до 0. Этот метод вызывается когда у объекта
        //включена опция суммирования показаний тельтоника. В этом случае, одно из показаний
        //тельтоника может "обнулиться", что сбивает весь график.

        //в методе есть переменная startIdx - индекс элемента списка пакетов, с которого можно начинать
        //проверку. Чтобы не пробелжаться по элеменам списка дважды.
        private void checkCounterFall(int counterNum, ref List<Terminal_Paket> ret)
        {
            bool rescan = true;
            int startIdx = 0;
            while (rescan)
            {
                rescan = false;
                bool bad = false;
                int badIdx = ret.Count - 1;
                long newVal=0;
                for (int i = startIdx; i < ret.Count - 1; i++)
                {
                    if (ret[i].ExtendedData!=null)
                    {
                    
                        long curVal = ret[i].ExtendedData.getCounter(counterNum);
                        long nextVal = getNextCountValue(counterNum, i + 1, ret);
                        if (nextVal == -1)
                        {
                            bad = false;
                            break;
                        }
                        if (nextVal < curVal)
                        {
                            if (nextVal < 5000) //нижний "порог" обнаружения проблем со счетчиком.
                            //Сделано для того, что-бы разрывы графика не происходили в следствии простого
                            //и довольно распространенного "проваливания" иногда значения счетчика под 0.
                            //Проблема в том, что когда счетчик переходит от FE до 0, и от 0 до него-же, это тоже
                            //не проблема и нужно этому "перескоку" организовать разрыв на графике. Во-всяком случае
                            //в данный момент нельзя придумать, как определить разницу между этими двумя ситуациями
                            {
                                bad = true;
                                badIdx = i;
                                newVal = curVal;
                                startIdx = i + 1;

                                break;
                            }
                        }
                        else bad = false;
                    }
                    
                }

                if (bad)
                {
                    rescan = true;
                    for (int i = badIdx + 1; i < ret.Count; i++)
                    {
                        if (ret[i].ExtendedData != null)
                        {
                            ret[i].ExtendedData.setCounter(counterNum, ret[i].ExtendedData.getCounter(counterNum) + newVal);
                        }
                    }
 
                }
            }
        }

        //функция "просмотра вперед" - заглядывания на i+1 элемент как раз на случай когда у БЛОКа
        //включена опция "суммирования показания тельтоника"
        private long getNextCountValue(int countNum, int startIdx, List<Terminal_Paket> ret)
        {
            long val=-1;
            for (int i = startIdx; i < ret.Count; i++)
            {
                if (ret[i].ExtendedData != null)
                {
                    val = ret[i].ExtendedData.getCounter(countNum);


                    break;
                }
            }
            return val;
        }

        private void fillSensorGraphInfo(FM_Library.fmSensor sens, FM_Library.fmCounterSensorClass counter2)
        {

            List<DateTime> dt = new List<DateTime>();
            List<double> vals = new List<double>();
            // Analog fuel summing applies only when hasFuelSensor returns more than 1; LLS summing
            // applies only when more than one LLS sensor is counted below.
            int CountNum = obj.hasFuelSensor();
            int numLLS = 0;
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == FM_Library.fmSensorTypeEnum.ST_LLS) numLLS++;
            }

            // Builds parallel lists of times and values. A packet adds a point only if it has the
            // data that the sensor's type needs, so different sensors can end up with different
            // point counts.
            for (int i = 0; i < term_packets.Count; i++)
            {
                // Packets for which checkSensorOnPower fails give no point for this sensor.
                if (!FM_Library.fmUtils.checkSensorOnPower(this.obj, sens.SensorId, term_packets[i])) continue;
                if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Fuel)
                {
                    if (term_packets[i].IOData == null) continue;
                    double BaseVAl = ((FM_Library.fmFuelSensor)sens).getCalibrValue(term_packets[i].IOData.getAnalogInputValue(sens.SensorId));
                    // Summing adds the calibrated readings of every other analog fuel sensor in
                    // the same packet: readings of 40 and 35 after calibration give one point at
                    // 75.
                    if (CountNum > 1 && this.obj.summAnalogFuel)
                    {
                        for (int ii = 0; ii < this.obj.Sensors.Count; ii++)
                        {
                            if (this.obj.Sensors[ii].SensorId != sens.SensorId && this.obj.Sensors[ii].SensorType == FM_Library.fmSensorTypeEnum.ST_Fuel)
                            {
                                BaseVAl += ((FM_Library.fmFuelSensor)this.obj.Sensors[ii]).getCalibrValue(term_packets[i].IOData.getAnalogInputValue(this.obj.Sensors[ii].SensorId));
                            }
                        }
                    }
                    dt.Add(term_packets[i].Time);
                    vals.Add(BaseVAl);
                }
                if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_LLS)
                {
                    if (term_packets[i].ExtendedData == null) continue;

                    string resString = "";
                    // getSensorValue is used only as a validity check here; the string it returns
                    // is not used.
                    if (!sens.getSensorValue(term_packets[i], out resString, obj, false)) continue;

                    double BaseVAl = ((FM_Library.fmLLSSensor)sens).getCalibrValue(term_packets[i].ExtendedData.getDUTstrelaD232(((FM_Library.fmLLSSensor)sens).lls_number));
                    if (numLLS > 1 && this.obj.summLLS)
                    {
                        for (int ii = 0; ii < this.obj.Sensors.Count; ii++)
                        {
                            if (this.obj.Sensors[ii].SensorId != sens.SensorId && this.obj.Sensors[ii].SensorType == FM_Library.fmSensorTypeEnum.ST_LLS)
                            {
                                BaseVAl += ((FM_Library.fmLLSSensor)this.obj.Sensors[ii]).getCalibrValue(term_packets[i].ExtendedData.getDUTstrelaD232(((FM_Library.fmLLSSensor)this.obj.Sensors[ii]).lls_number));
                            }
                        }
                    }
                    dt.Add(term_packets[i].Time);
                    vals.Add(BaseVAl);
                }
                if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_CANFuelTank)
                {
                    if (term_packets[i].ExtendedData == null) continue;

                    // CAN fuel is read from index 1; packets without CAN data, or where it returns
                    // -1, give no point.
                    LanviNo.Extends_CAN can = term_packets[i].ExtendedData.getCAN();
                    if (can == null) continue;
                    double baseVal=-1;
                    baseVal = can.getCANfuel(1);
                    if (baseVal == -1) continue;
                    dt.Add(term_packets[i].Time);
                    vals.Add(((FM_Library.fmCANFuelTankSensor)sens).getCalibrValue(baseVal));
                }
                if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_StrelaD232)
                {
                    if (term_packets[i].ExtendedData == null) continue;
                    dt.Add(term_packets[i].Time);
                    vals.Add(((FM_Library.fmRS232Sensor)sens).getCalibrValue(term_packets[i].ExtendedData.getDUTstrelaD232()));
                }
                // The time is added before the value, and both are always added together, so dt
                // and vals stay the same length.
                if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Counter)
                {
                    if (term_packets[i].ExtendedData == null) continue;
                    dt.Add(term_packets[i].Time);
                    double baseVal = ((FM_Library.fmCounterSensorClass)sens).getCalibrValue(term_packets[i].ExtendedData.getCounter(sens.getCounterNum()));
                    double resVal = baseVal;
                    // For a paired counter, subCounter 1 gives this counter minus the partner and
                    // 2 gives the partner minus this counter; any other value keeps the raw
                    // reading. For example, with subCounter 1, readings of 500 and 120 give 380.
                    if (((FM_Library.fmCounterSensorClass)sens).useSub && counter2!=null)
                    {
                        double val2 = counter2.getCalibrValue(term_packets[i].ExtendedData.getCounter(counter2.getCounterNum()));
                        if (((FM_Library.fmCounterSensorClass)sens).subCounter == 1)
                        {
                            resVal = baseVal - val2;
                        }
                        if (((FM_Library.fmCounterSensorClass)sens).subCounter == 2)
                        {
                            resVal = val2 - baseVal;
                        }
                    }
                    vals.Add(resVal);
                }
                // Speed points come only from packets whose GPS state is valid.
                if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Velocity)
                {
                    if (term_packets[i].GPSData == null) continue;
                    if (term_packets[i].GPSData.State!=GPSstate.GPS_valid) continue;
                    dt.Add(term_packets[i].Time);
                    vals.Add(term_packets[i].GPSData.Speed);
                }

            }
            // With no points, no graph is added at all, so graphs can hold fewer entries than
            // there are selected sensors.
            if (vals.Count == 0) return;
            // Level sensors with UseAntiAliasing enabled are smoothed over their AliasWindow. vals
            // is replaced by the smoothed list while dt is kept as it was.
            if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Fuel && ((FM_Library.fmFuelSensor)sens).UseAntiAliasing)
            {
                FM_Library.fmAntiAliasingClass sm = new FM_Library.fmAntiAliasingClass();
                sm.getSimpleMovingAverageValueWithSpeed(vals, dt, out vals, sens.AliasWindow, 200, 5, false);
            }
            if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_CANFuelTank && ((FM_Library.fmCANFuelTankSensor)sens).UseAntiAliasing)
            {
                FM_Library.fmAntiAliasingClass sm = new FM_Library.fmAntiAliasingClass();
                sm.getSimpleMovingAverageValueWithSpeed(vals, dt, out vals, sens.AliasWindow, 200, 5, false);
            }
            if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_StrelaD232 && ((FM_Library.fmRS232Sensor)sens).UseAntiAliasing)
            {
                FM_Library.fmAntiAliasingClass sm = new FM_Library.fmAntiAliasingClass();
                sm.getSimpleMovingAverageValueWithSpeed(vals, dt, out vals, sens.AliasWindow, 200, 5, false);
            }
            if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_LLS && ((FM_Library.fmLLSSensor)sens).UseAntiAliasing)
            {
                FM_Library.fmAntiAliasingClass sm = new FM_Library.fmAntiAliasingClass();
                sm.getSimpleMovingAverageValueWithSpeed(vals, dt, out vals, sens.AliasWindow, 200, 5, false);
            }

            graphInfo gi = new graphInfo();
            gi.isCounter = sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Counter;
            gi.isSpeed = sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Velocity;
            gi.name = sens.Name;
            
            if (sens.SensorType == FM_Library.fmSensorTypeEnum.ST_Counter)
            {
                List<DateTime> ToSubtract = new List<DateTime>();
                List<double> ToSummVal=new List<double>();
                for (int i = 0; i < vals.Count - 1; i++)
                {
                    // A drop to 10 or less by more than 5 counts as a counter reset. The value
                    // before the drop is added to every later point: after readings 950 then 3,
                    // the 3 becomes 953 and the curve keeps rising.
                    if (vals[i] > vals[i + 1] && vals[i + 1] <= 10 && vals[i]-vals[i+1]>5)
                    {
                        ToSubtract.Add(dt[i]);
                        ToSummVal.Add(vals[i]);
                    }
                }
                if (ToSubtract.Count > 0)
                {
                    for (int ii = 0; ii < ToSubtract.Count; ii++)
                    {
                        for (int i = 0; i < vals.Count; i++)
                        {
                            if (dt[i] > ToSubtract[ii])
                            {
                                vals[i] = vals[i] + ToSummVal[ii];
                            }
                        }
                    }
                }

                // Consumed amounts are turned into what remains, relative to the end of the
                // period: readings 100, 130, 160 become 60, 30, 0.
                double lastVal = vals[vals.Count - 1];
                for (int i = 0; i < vals.Count; i++)
                {
                    vals[i] = (lastVal - vals[i]);
                }
                // Each positive fueling adds its Value to every point at or after its StopTime, so
                // the curve rises the way a refilled tank would.
                for (int i = 0; i < this.reps.Fuelings.Count; i++)
                {
                    if (reps.Fuelings[i].Value <= 0) continue;
                    for (int ii = 0; ii < vals.Count; ii++)
                    {
                        if (dt[ii] >= reps.Fuelings[i].StopTime) vals[ii] = vals[ii] +reps.Fuelings[i].Value;
                    }
                }
            }

            // X values are stored as XDate doubles, which is what the date axis and the tooltip
            // decode.
            for (int i = 0; i < vals.Count; i++) gi.points.Add((double)new zed21.XDate(dt[i]), vals[i]);
            graphs.Add(gi);
            //нарисуем еще мгновенный расход
            if (this.mgnFuelcheckBox.Checked) // показывать мгновенный расход
            {
                // Rate curves are built only for counter graphs, from the already converted
                // values, and are marked isMgnov so they go on the secondary axis.
                if (gi.isCounter)
                {
                    graphInfo mgn = new graphInfo();
                    mgn.isCounter = false;
                    mgn.isSpeed = false;
                    mgn.name = sens.Name + " (Мгновенный расход)";
                    mgn.isMgnov = true;
                    for (int i = 1; i < vals.Count; i++)
                    {
                        // Points sharing a timestamp are skipped to avoid dividing by zero.
                        if ((dt[i] - dt[i - 1]).TotalSeconds == 0)continue;
                        // The change per second is scaled to per hour. For example, going from 60
                        // to 55 over 600 seconds gives -5 / 600 × 3600 = -30, which is plotted as
                        // 30.
                        double mgnVal = (vals[i] - vals[i - 1]) / (dt[i] - dt[i - 1]).TotalSeconds * 60*60;

                        // Zero changes give no point, and rises such as refuels are plotted as 0,
                        // so the curve shows consumption only.
                        if (mgnVal == 0) continue;
                        if (mgnVal > 0) mgnVal = 0;
                        mgn.points.Add((double)new zed21.XDate(dt[i]), Math.Abs( mgnVal));
                        
                    }
                    graphs.Add(mgn);
                }
            }
        }

        /// <summary>
        /// Aligns counter curves with the first level curve, shifts them after each fueling, and
        /// then adds every graph to the pane. Rate curves go on the secondary axis, and colours
        /// follow the graph index. Any exception is reported, and the curves added before it remain
        /// on the pane.
        /// </summary>
        private string CreateUnitGraphic(ref zed21.GraphPane myPane)
        {
            string ret = "";
            Color[] colors = {Color.Red, Color.Green, Color.Blue,
                                          Color.Aquamarine,Color.LightGreen,Color.Orange,
                                          Color.Black,Color.Gray,Color.Chocolate,Color.Coral,Color.DeepPink};
            try
            {
                double basicVal = 0;
                graphInfo gibasic = null;
                for (int i = 0; i < this.graphs.Count; i++)
                {
                    // The base is the first graph that is neither a counter, a speed curve nor a
                    // rate curve, meaning a level curve.
                    if (graphs[i].isCounter == false && graphs[i].isSpeed == false && graphs[i].isMgnov== false)
                    {
                        basicVal = graphs[i].points[0].Y;
                        gibasic = graphs[i];
                        break;
                    }
                }
                // A base value of 0, or the absence of any level curve, leaves the counters
                // unshifted.
                if (basicVal != 0)
                {

                    //сдвинем все счетчики на базовый уровень
                    for (int i = 0; i < this.graphs.Count; i++)
                    {
                        if (graphs[i].isCounter)
                        {
                            // Each counter curve is moved so that its first point equals the base
                            // level: with a base of 80 and a counter starting at 60, every point
                            // goes up by 20.
                            double d = basicVal - graphs[i].points[0].Y;
                            for (int ii = 0; ii < graphs[i].points.Count; ii++) graphs[i].points[ii].Y += d;
                        }
                    }

                }
                //сдвинем все графики по которым прошли заправки
                 {                    
                    // Fueling shifts happen only when a base curve exists.
                    if (gibasic != null)
                    {
                        for (int i = 0; i < this.reps.Fuelings.Count; i++)
                        {
                            if (reps.Fuelings[i].Value <= 0) continue;
                            double firstVal = -1000;
                            for (int ii = 0; ii < gibasic.points.Count; ii++)
                                if ((new zed21.XDate(gibasic.points[ii].X)).DateTime >= reps.Fuelings[i].StopTime)
                                {
                                    firstVal = gibasic.points[ii].Y;
                                    break;
                                }

                            // The level after the fueling, taken from the report, is the target
                            // for the shift.
                            firstVal = reps.Fuelings[i].afterFuel;
                            double d=0;
                            bool use=false;
                            //вычисляем смещение
                            for (int ii = 0; ii < this.graphs.Count; ii++)
                            {
                                if (this.graphs[ii].isCounter && this.graphs[ii].isMgnov==false)
                                {
                                    for (int iii = 0; iii < graphs[ii].points.Count; iii++)
                                    {
                                        if ((new zed21.XDate(graphs[ii].points[iii].X)).DateTime >= reps.Fuelings[i].StopTime)
                                        {
                                            if (!use)
                                            {
                                                if (firstVal != -1000)
                                                {
                                                    d = firstVal - graphs[ii].points[iii].Y;
                                                    use = true;
                                                }
                                            }
                                            graphs[ii].points[iii].Y += d;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Rate curves are bound to the secondary axis; every other curve stays on the
                // primary Y axis.
                for (int i = 0; i < this.graphs.Count; i++)
                {
                    if (this.graphs[i].isMgnov == false)
                    {
                        zed21.LineItem myCurve =
                        myPane.AddCurve(this.graphs[i].name,
                        this.graphs[i].points, colors[i], zed21.SymbolType.None);
                    }
                    else
                    {
                        zed21.LineItem myCurve =
                        myPane.AddCurve(this.graphs[i].name,
                        this.graphs[i].points, colors[i], zed21.SymbolType.None);
                        myCurve.IsY2Axis = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are reported with true, unlike the click handler's false.
                MainForm.OnError(ex, true);
            }
            // The same unit label is returned in every case and is used as the Y axis title.
            return "Л";
        }

        /// <summary>
        /// Tooltip of the point under the cursor: curve name, value and time (the X axis is a date).
        /// </summary>
        string MyPointValueHandler(ZedGraph.ZedGraphControl control, ZedGraph.GraphPane pane, ZedGraph.CurveItem curve, int iPt)
        {
            ZedGraph.PointPair pt = curve[iPt];
            return curve.Label.Text + ": " + FM_Library.fmUtils.doubleToStr(pt.Y) + " (" + new ZedGraph.XDate(pt.X).DateTime.ToString() + ")";
        }

        void MyZoomEvent(ZedGraph.ZedGraphControl control, ZedGraph.ZoomState oldState, ZedGraph.ZoomState newState)
        {

        }

        private bool zg1_MouseMoveEvent(ZedGraph.ZedGraphControl sender, MouseEventArgs e)
        {
            return false;
        }


        /// <summary>
        /// Places the graph control 10 pixels inside the form's client area on each side.
        /// </summary>
        private void SetSize()
        {
            zg1.Location = new Point(10, 10);
            zg1.Size = new Size(ClientRectangle.Width - 20, ClientRectangle.Height - 20);

        }
        private bool checkSensorOnPower(int SensorId, Terminal_Paket tp, int num_analogs)
        {
            return FM_Library.fmUtils.checkSensorOnPower(this.obj, SensorId, tp);

        }

   
    }
}
