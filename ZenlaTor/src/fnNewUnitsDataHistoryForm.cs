/*
 * Lets the user tick sensors of one fmObject, loads their readings for the main form's chosen
 * period through a local storage object, shows them in a grid and plots them in a ZedGraph chart
 * against time, distance or engine hours. ShowButton_Click pauses the main form's ping and refresh
 * work, calls fillDataGrid, restarts that work, then calls PaintGraph. fillDataGrid fetches the
 * table, replaces grouped sensor columns with sums, smooths values and has checkAxisType add the
 * distance or engine-hour column before binding. PaintGraph builds one set of curves per sensor
 * through CreateUnitGraphic, which reads back from the bound grid, so the grid is the state shared
 * between loading and plotting and must be filled first. xAxisType, set from the combo box, steers
 * every stage, and double-clicks link chart points to grid rows and grid rows to the map.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using System.Threading;
using FM_Library;
using gisOverlay;
using GMO;

namespace ZenlaTor
{
    public partial class fnNewUnitsDataHistoryForm : Form
    {
        /// <summary>
        /// Main form that supplies the period, the ping and refresh timers, the refresh thread, the
        /// current map and error reporting.
        /// </summary>
        private MainForm frm;
        /// <summary>
        /// Server connection handed to the local storage and, by reference, to the full fuel report
        /// form.
        /// </summary>
        private fmServer client = null;
        /// <summary>
        /// Last point shown in a tooltip by MyPointValueHandler; zg1_DoubleClickEvent uses it and
        /// does nothing while it is still null.
        /// </summary>
        private PointPair CurrentPt;
        private fmObject obj;
        /// <summary>
        /// Local storage created in the constructor for the current login and this connection;
        /// every data read (getData, getFuelingData) and the cache clear go through it.
        /// </summary>
        private FM2LocalStorage.FM2LocalStorage ls = null;
        /// <summary>
        /// Period of the last successful load, kept in local time; set only after fillDataGrid
        /// returns and read by PaintGraph for titles and by CreateUnitGraphic for the fueling
        /// query. Both hold the default DateTime until the first Show.
        /// </summary>
        private System.DateTime PrevSinceDate = new System.DateTime();
        private System.DateTime PrevToDate = new System.DateTime();
        /// <summary>
        /// The member order must match the combo box item order (0 time, 1 distance, 2 engine
        /// hours), because the selected index is cast to this enum and the enum is cast back to set
        /// the index on load.
        /// </summary>
        private enum xAxisTypeEnum { Time, Dist, Moto };
        /// <summary>
        /// Name of the time column in the tables returned by getData; it is dropped from the
        /// summing tables so that only sensor value columns take part in the sums.
        /// </summary>
        private string timeColumn = "time2";
        private xAxisTypeEnum xAxisType = xAxisTypeEnum.Time;

        /// <summary>
        /// Builds the controls and keeps the connection, object and main form; the local storage
        /// exists from here on, so the cache button works before any data is shown.
        /// </summary>
        public fnNewUnitsDataHistoryForm(fmServer Client, fmObject Obj, MainForm form)
        {
            InitializeComponent();
            client = Client;
            frm = form;
            obj = Obj;
            ls = new FM2LocalStorage.FM2LocalStorage(MainForm.Login, client);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ShowButton_Click(object sender, EventArgs e)
        {
            // Without at least one ticked sensor there is nothing to fetch or plot.
            if (this.UnitsListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show("Выберите хотя бы один датчик");
                return;
            }

            List<fmSensor> sens = new List<fmSensor>();
            List<long> sens_uids = new List<long>();

            // Engine-hour mode needs a moto-hours sensor on the object; checking it here avoids
            // pausing the main form for a load that would fail.
            if (this.xAxisType == xAxisTypeEnum.Moto)
            {
                if (!this.obj.hasMotoHoursSensor())
                {
                    MessageBox.Show("У объекта отсутствует датчик моточасов.");
                    return;
                }
            }


            // The list holds fmSensor objects, as fillSensors adds them directly, so each checked
            // item is cast back; sens and sens_uids stay parallel, one entry per ticked sensor in
            // list order.
            for (int i=0; i<this.UnitsListBox.CheckedItems.Count; i++)
            {
                sens.Add((fmSensor)this.UnitsListBox.CheckedItems[i]);
                sens_uids.Add(((fmSensor)this.UnitsListBox.CheckedItems[i]).Uid);
            }


            
            // Created before the try so the outer finally closes it on every path;
            // CreateUnitGraphic writes its title and range.
            ProgressForm progr = new ProgressForm();
            try
            {
                // The period is read in local time; it goes to storage in UTC and is kept in local
                // time for the later paint.
                DateTime SinceDate = frm.getSinceTime();
                DateTime ToDate = frm.getToTime();
                // The wait form is shown only for the load and closed in the inner finally, before
                // painting starts.
                WaitForm wform = new WaitForm();
                try
                {
                    wform.Show(this);
                    // While connected, the ping timer, the refresh timer and the refresh thread
                    // are stopped for the duration of the load; the inner finally restarts ping
                    // and starts a fresh refresh thread.
                    if (frm.IsConnected)
                    {
                        frm.PingTimer.Enabled = false;
                        frm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            // The thread gets up to 3000 ms to finish after Abort, and its
                            // reference is cleared so that the finally block creates a new one;
                            // any exception while stopping is swallowed so the load still
                            // proceeds.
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
                    // fillDataGrid may append the engine-hour sensor to both lists and removes it
                    // again before returning, so sens holds only the ticked sensors when
                    // PaintGraph receives it.
                    fillDataGrid(SinceDate.ToUniversalTime(), ToDate.ToUniversalTime(), sens_uids, sens);
                }
                finally
                {
                    // Runs whether or not fillDataGrid threw; the new thread runs StartRefreshInfo
                    // and is a background thread, so it does not keep the process alive on exit.
                    if (frm.IsConnected)
                    {
                        frm.PingTimer.Enabled = true;
                        ThreadStart r_thread_start = new ThreadStart(frm.StartRefreshInfo);
                        frm.r_thread = new Thread(r_thread_start);
                        frm.r_thread.IsBackground = true;
                        frm.r_thread.Start();
                    }
                    wform.Close();
                }

                // Saved only after a load that did not throw, and before painting, because
                // PaintGraph and CreateUnitGraphic read these fields.
                PrevSinceDate = SinceDate;
                PrevToDate = ToDate;
                // Painting reads the values from the grid just bound, not from the table, so it
                // relies on fillDataGrid having set the DataSource.
                PaintGraph(progr, sens);
            }
            catch (Exception ex)
            {
                // Errors from loading or painting are reported through the main form; the progress
                // form is still closed by the finally below.
                MainForm.OnError(ex, true);
            }
            finally
            {
                progr.Close();
            }
        }

        /// <summary>
        /// Fetches the raw table, applies group sums, running totals and smoothing in that order,
        /// adds the x-axis column, then binds the table to the grid and titles its columns. Times
        /// are in UTC here, and sens and sens_uids come back as they went in.
        /// </summary>
        private void fillDataGrid(System.DateTime since, System.DateTime to,
                                            List<long> sens_uids, List<fmSensor> sens)
        {
            System.Data.DataTable dt = null;

            fmSensor motoSens = null;
            bool is_add_moto_sens = false;
            // In engine-hour mode the first ST_MotorWatch sensor of the object is located; if the
            // user did not tick it, it is appended to both lists so getData returns its column,
            // and the flag marks it for removal afterwards. Example: ticked [fuel] with the moto
            // sensor unticked gives [fuel, moto] and is_add_moto_sens true.
            if (this.xAxisType == xAxisTypeEnum.Moto)
            {
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_MotorWatch)
                    {
                        motoSens = obj.Sensors[i];
                        if (!sens_uids.Contains(obj.Sensors[i].Uid))
                        {
                            sens_uids.Add(obj.Sensors[i].Uid);
                            sens.Add(motoSens);
                            is_add_moto_sens = true;
                        }
                        // Only the first moto sensor found is used.
                        break;
                    }
                }
                // With no moto sensor the method returns before binding, so the grid keeps
                // whatever it showed before.
                if (motoSens == null)
                {
                    MessageBox.Show("Не найден датчик моточасов.");
                    return;
                }

            }


            // The table holds the time column, lat and lon and one column per sensor named by its
            // Uid; columns named Uid plus "_" are titled as a second channel further down.
            dt = this.ls.getData(this.obj, since, to, sens, true);
            try
            {
                // When the object sums its analog fuel sensors, the first ticked fuel sensor's
                // column is overwritten with the per-row sum of every fuel sensor on the object.
                // fillSensors lists only the first sensor of such a group, so that one stands for
                // the whole group. With a single fuel sensor on the object nothing changes.
                if (obj.summAnalogFuel)
                {
                    for (int i = 0; i < sens.Count; i++)
                    {
                        if (sens[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                        {
                            List<fmSensor> summ_sens = new List<fmSensor>();
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_Fuel) summ_sens.Add(obj.Sensors[j]);
                            }
                            if (summ_sens.Count > 1)
                            {
                                // Fetched without the extra flag and with the time column removed,
                                // leaving value columns only; rows of this table are paired with
                                // rows of dt by index, so both are expected to hold the same rows
                                // in the same order.
                                System.Data.DataTable data = this.ls.getData(this.obj, since, to, summ_sens);
                                data.Columns.Remove(this.timeColumn);

                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    double sum = 0;
                                    bool ok = true;
                                    for (int l = 0; l < data.Columns.Count; l++)
                                    {
                                        // A row with any empty member value gets an empty cell,
                                        // as in the weight, tank and LLS blocks.
                                        if (string.IsNullOrEmpty(data.Rows[j][data.Columns[l]].ToString()))
                                        {
                                            ok = false;
                                            break;
                                        }

                                        // Columns whose name contains "_" still make the row empty
                                        // when blank, but are not added to the sum. Example:
                                        // values 20 and 35 give "55"; 20 and an empty cell give
                                        // "".
                                        if (data.Columns[l].ColumnName.Contains("_")) continue;
                                        // Parsed with the current culture, so the stored text must
                                        // use that culture's decimal separator.
                                        sum += Convert.ToDouble(data.Rows[j][data.Columns[l]].ToString());
                                    }
                                    if(ok) dt.Rows[j][sens[i].Uid.ToString()] = sum.ToString(); else dt.Rows[j][sens[i].Uid.ToString()] = "";
                                }
                            }
                            // Stops after the first ticked fuel sensor, so only one column
                            // receives the sum.
                            break;
                        }
                    }
                }

                // Same summing as the fuel block, applied to weight sensors when the object sums
                // analog weight.
                if (obj.summAnalogWeight)
                {
                    for (int i = 0; i < sens.Count; i++)
                    {
                        if (sens[i].SensorType == fmSensorTypeEnum.ST_Weight)
                        {
                            List<fmSensor> summ_sens = new List<fmSensor>();
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_Weight) summ_sens.Add(obj.Sensors[j]);
                            }
                            if (summ_sens.Count > 1)
                            {
                                System.Data.DataTable data = this.ls.getData(this.obj, since, to, summ_sens);
                                data.Columns.Remove(this.timeColumn);

                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    double sum = 0;
                                    bool ok = true;
                                    for (int l = 0; l < data.Columns.Count; l++)
                                    {
                                        if (string.IsNullOrEmpty(data.Rows[j][data.Columns[l]].ToString()))
                                        {
                                            ok = false;
                                            break;
                                        }

                                        if (data.Columns[l].ColumnName.Contains("_")) continue;
                                        sum += Convert.ToDouble(data.Rows[j][data.Columns[l]].ToString());
                                    }
                                    if (ok) dt.Rows[j][sens[i].Uid.ToString()] = sum.ToString(); else dt.Rows[j][sens[i].Uid.ToString()] = "";
                                }
                            }
                            break;
                        }
                    }
                }

                // Same summing for ST_TankFuel sensors only, when the object sums tank fuel.
                if (obj.summTankFuel)
                {
                    for (int i = 0; i < sens.Count; i++)
                    {
                        if (sens[i].SensorType == fmSensorTypeEnum.ST_TankFuel)
                        {
                            List<fmSensor> summ_sens = new List<fmSensor>();
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_TankFuel) summ_sens.Add(obj.Sensors[j]);
                            }
                            if (summ_sens.Count > 1)
                            {
                                System.Data.DataTable data = this.ls.getData(this.obj, since, to, summ_sens);
                                data.Columns.Remove(this.timeColumn);
                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    double sum = 0;
                                    bool ok = true;
                                    for (int l = 0; l < data.Columns.Count; l++)
                                    {
                                        if (string.IsNullOrEmpty(data.Rows[j][data.Columns[l]].ToString()))
                                        {
                                            ok = false;
                                            break;
                                        }

                                        if (data.Columns[l].ColumnName.Contains("_")) continue;
                                        sum += Convert.ToDouble(data.Rows[j][data.Columns[l]].ToString());
                                    }
                                    if (ok) dt.Rows[j][sens[i].Uid.ToString()] = sum.ToString(); else dt.Rows[j][sens[i].Uid.ToString()] = "";
                                }
                            }
                            break;
                        }
                    }
                }

                // Same summing for LLS sensors whose realSensorType is also LLS; LLS sensors
                // standing in for another type are left out of this group.
                if (obj.summLLS)
                {
                    for (int i = 0; i < sens.Count; i++)
                    {
                        if (sens[i].SensorType == fmSensorTypeEnum.ST_LLS && (sens[i] as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_LLS)
                        {
                            List<fmSensor> summ_sens = new List<fmSensor>();
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS && (obj.Sensors[j] as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_LLS) summ_sens.Add(obj.Sensors[j]);
                            }
                            if (summ_sens.Count > 1)
                            {
                                System.Data.DataTable data = this.ls.getData(this.obj, since, to, summ_sens);
                                data.Columns.Remove(this.timeColumn);

                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    double sum = 0;
                                    bool ok = true;
                                    for (int l = 0; l < data.Columns.Count; l++)
                                    {
                                        if (string.IsNullOrEmpty(data.Rows[j][data.Columns[l]].ToString()))
                                        {
                                            ok = false;
                                            break;
                                        }

                                        if (data.Columns[l].ColumnName.Contains("_")) continue;
                                        sum += Convert.ToDouble(data.Rows[j][data.Columns[l]].ToString());
                                    }
                                    if (ok) dt.Rows[j][sens[i].Uid.ToString()] = sum.ToString(); else dt.Rows[j][sens[i].Uid.ToString()] = "";
                                }
                            }
                            break;
                        }
                    }
                }

                // Also runs when summTankFuel is set; its group takes LLS sensors whose
                // realSensorType is tank fuel as well, the same grouping fillSensors uses, and its
                // sum is written to the first ticked sensor of that wider group.
                if (obj.summTankFuel)
                {
                    for (int i = 0; i < sens.Count; i++)
                    {
                        if (sens[i].SensorType == fmSensorTypeEnum.ST_TankFuel || (sens[i].SensorType == fmSensorTypeEnum.ST_LLS && (sens[i] as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_TankFuel))
                        {
                            List<fmSensor> summ_sens = new List<fmSensor>();
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_TankFuel|| (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS && (obj.Sensors[j] as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_TankFuel)) summ_sens.Add(obj.Sensors[j]);
                            }
                            if (summ_sens.Count > 1)
                            {
                                System.Data.DataTable data = this.ls.getData(this.obj, since, to, summ_sens);
                                data.Columns.Remove(this.timeColumn);

                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    double sum = 0;
                                    bool ok = true;
                                    for (int l = 0; l < data.Columns.Count; l++)
                                    {
                                        if (string.IsNullOrEmpty(data.Rows[j][data.Columns[l]].ToString()))
                                        {
                                            ok = false;
                                            break;
                                        }

                                        if (data.Columns[l].ColumnName.Contains("_")) continue;
                                        sum += Convert.ToDouble(data.Rows[j][data.Columns[l]].ToString());
                                    }
                                    if (ok) dt.Rows[j][sens[i].Uid.ToString()] = sum.ToString(); else dt.Rows[j][sens[i].Uid.ToString()] = "";
                                }
                            }
                            break;
                        }
                    }
                }

                // Turns the ticked counter's column into a running total of its non-empty values;
                // if several counters are ticked the last one in the list is used. Example: 3,
                // empty, 2, 5 becomes 3, empty, 5, 10.
                if (this.obj.summTeltCount)
                {
                    Int64 teltUid = 0;
                    for (int i = 0; i < sens.Count; i++)
                    {
                        if (sens[i].SensorType == fmSensorTypeEnum.ST_Counter) teltUid = sens[i].Uid;
                    }

                    // With no counter ticked teltUid stays 0 and no such column is found, so
                    // nothing is changed.
                    if (dt.Columns.Contains(teltUid.ToString()))
                    {
                        double lastVal = 0;
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (string.IsNullOrEmpty(dt.Rows[i][teltUid.ToString()].ToString())) continue;
                            
                            lastVal += Convert.ToDouble(dt.Rows[i][teltUid.ToString()]);
                            dt.Rows[i][teltUid.ToString()] = lastVal.ToString();
                        }
                    }
                }
            }
            catch { }


            // Any failure in the summing steps above was swallowed, so smoothing works on dt in
            // whatever state those steps left it.
            try
            {
                // For each sensor that asks for anti-aliasing, its non-empty values and their
                // times are collected in row order, replaced by a simple moving average over
                // AliasWindow, and written back to the same non-empty rows.
                fmAntiAliasingClass aa = new fmAntiAliasingClass();
                for (int i = 0; i < sens.Count; i++)
                {
                    if (sens[i].needAntiAlias())
                    {
                        List<System.DateTime> time = new List<System.DateTime>();
                        List<double> vals = new List<double>();
                        double prevVal = 0;
                        Hashtable rowsIndexes = new Hashtable();
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            if (string.IsNullOrEmpty(dt.Rows[j][sens[i].Uid.ToString()].ToString())) continue;

                            time.Add(Convert.ToDateTime(dt.Rows[j][this.timeColumn].ToString()));
                            double val = Convert.ToDouble(dt.Rows[j][sens[i].Uid.ToString()].ToString());
                            vals.Add(val);
                            prevVal = val;
                            rowsIndexes[Convert.ToDateTime(dt.Rows[j][this.timeColumn].ToString())] = j;
                        }
                        int wind = sens[i].AliasWindow;
                        aa.getSimpleMovingAverageValue(vals, time, out vals, wind, true);
                        // cc walks the averaged list with the same skip-empty rule used when
                        // collecting, so vals[cc] lines up with the row it came from as long as
                        // the average returns one value per input.
                        int cc = 0;
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            if (string.IsNullOrEmpty(dt.Rows[j][sens[i].Uid.ToString()].ToString())) continue;
                            dt.Rows[j][sens[i].Uid.ToString()] = vals[cc].ToString();
                            cc++;
                        }
                    }
                }
            }
            catch { }
            // The table is changed in place: the distance or engine-hour column is added to dt
            // itself, so the return value is not needed here.
            this.checkAxisType(dt, motoSens, is_add_moto_sens);
            // The temporarily added moto sensor is dropped from the lists so no header or curve is
            // made for it; checkAxisType has already removed its column.
            if (is_add_moto_sens)
            {
                sens_uids.Remove(motoSens.Uid);
                sens.Remove(motoSens);
            }

            // lat and lon stay in the table but are hidden, as the map double-click still reads
            // them.
            dataGridView1.DataSource = dt;
            dataGridView1.Columns["lat"].Visible = false;
            dataGridView1.Columns["lon"].Visible = false;
            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                if (dataGridView1.Columns[i].Name == this.timeColumn)
                {
                    dataGridView1.Columns[i].HeaderText = "Время";
                }
                else if (dataGridView1.Columns[i].Name == "dist")
                {
                    dataGridView1.Columns[i].HeaderText = "Пробег (км)";
                }
                else if (dataGridView1.Columns[i].Name == "moto")
                {
                    dataGridView1.Columns[i].HeaderText = "Моточасы";
                }
                else
                {
                    // A sensor's own column gets its name, and its Uid plus "_" column gets the
                    // name with " (B)".
                    for (int j = 0; j < sens.Count; j++)
                    {
                        if (dataGridView1.Columns[i].Name == sens[j].Uid.ToString()) dataGridView1.Columns[i].HeaderText = sens[j].Name;
                        if (dataGridView1.Columns[i].Name == sens[j].Uid.ToString() + "_") dataGridView1.Columns[i].HeaderText = sens[j].Name + " (B)";
                    }
                }
            }
        }

        /// <summary>
        /// Adds the x-axis column for distance or engine-hour mode and returns the same table;
        /// null, empty tables and time mode come back unchanged.
        /// </summary>
        private DataTable checkAxisType(DataTable dt, fmSensor motoSens, bool needDelMotoColumn)
        {
            if (dt == null) return dt;
            if (dt.Rows.Count == 0) return dt;


            if (this.xAxisType == xAxisTypeEnum.Time) return dt;
            try
            {
                // Distance mode first fills rows whose lat reads "0" with the last known position,
                // and leading such rows with the first non-zero one. Example: lat 0, 55.1, 0, 55.2
                // becomes 55.1, 55.1, 55.1, 55.2.
                if(this.xAxisType == xAxisTypeEnum.Dist)
                {
                    double lat = 0;
                    double lon = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if(dt.Rows[i]["lat"].ToString() != "0")
                        {
                            lat = Convert.ToDouble(dt.Rows[i]["lat"]);
                            lon = Convert.ToDouble(dt.Rows[i]["lon"]);
                            break;
                        }
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["lat"].ToString() == "0")
                        {
                            dt.Rows[i]["lat"] = lat;
                            dt.Rows[i]["lon"] = lon;
                        }
                        else
                        {
                            lat = Convert.ToDouble(dt.Rows[i]["lat"]);
                            lon = Convert.ToDouble(dt.Rows[i]["lon"]);
                        }
                    }

                    double prevVal = 0;
                    dt.Columns.Add("dist");
                    dt.Rows[0]["dist"] = 0;

                    FM_Library.CountDistanceClass cdc = new FM_Library.CountDistanceClass();
                    // Each row adds the distance from the previous row's position, divided by 1000
                    // to match the km header. Example: steps of 1200 and 800 give 0, 1.2, 2.
                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        double dist = cdc.Distance(Convert.ToDouble(dt.Rows[i]["lat"]),
                                        Convert.ToDouble(dt.Rows[i]["lon"]),
                                        Convert.ToDouble(dt.Rows[i - 1]["lat"]),
                                        Convert.ToDouble(dt.Rows[i - 1]["lon"]),
                                        0, 0) / 1000;
                        prevVal += dist;
                        dt.Rows[i]["dist"] = prevVal;
                    }

                }

                // Engine-hour mode fills empty moto values forward from the last seen one; rows
                // before the first value take that first value, or "0" if the column is empty
                // throughout. DBNull cells convert to an empty string, so they count as missing.
                if(this.xAxisType == xAxisTypeEnum.Moto)
                {
                    string firstVal = "0";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i][motoSens.Uid.ToString()] != null)
                        {
                            if (dt.Rows[i][motoSens.Uid.ToString()].ToString() != "")
                            {
                                firstVal = dt.Rows[i][motoSens.Uid.ToString()].ToString();
                                break;
                            }
                        }
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i][motoSens.Uid.ToString()] == null)
                        {
                            dt.Rows[i][motoSens.Uid.ToString()] = firstVal;
                        }
                        else if (dt.Rows[i][motoSens.Uid.ToString()].ToString() == "")
                        {
                            dt.Rows[i][motoSens.Uid.ToString()] = firstVal;
                        }
                        else firstVal = dt.Rows[i][motoSens.Uid.ToString()].ToString();
                    }

                    TimeSpan ts = new TimeSpan();

                    // Time is accumulated only across intervals whose both ends read "1". Example:
                    // 10:00 "1", 10:30 "1", 11:00 "0", 11:15 "1" gives 0, 0.5, 0.5, 0.5 hours.
                    dt.Columns.Add("moto");
                    dt.Rows[0]["moto"] = 0;
                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i][motoSens.Uid.ToString()].ToString() == "1" && dt.Rows[i-1][motoSens.Uid.ToString()].ToString() == "1")
                        {
                            ts = ts + (Convert.ToDateTime(dt.Rows[i][this.timeColumn]) - Convert.ToDateTime(dt.Rows[i-1][this.timeColumn]));
                        }
                        dt.Rows[i]["moto"] = ts.TotalHours;
                    }
                    // Only the column fillDataGrid added on its own is removed, so a moto sensor
                    // the user ticked keeps its column.
                    if(needDelMotoColumn) dt.Columns.Remove(motoSens.Uid.ToString());
                }

            }
            catch (Exception e)
            {
                // Errors are reported and the table is returned as far as it was built.
                MainForm.OnError(e, true);
            }
            return dt;
        }

        /// <summary>
        /// Setting the index raises SelectedIndexChanged, which stores the same value back in
        /// xAxisType; the sensor list is filled here, so it reflects the object's sensors at load
        /// time.
        /// </summary>
        private void UnitsDataHistoryForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            this.xAxiscomboBox.SelectedIndex = (int)this.xAxisType;

            zg1.GraphPane.Title.IsVisible = false;

            fillSensors();

            GraphPane myPane = zg1.GraphPane;
            // Заголовок графика. Пусть будет пустой
            myPane.Title.IsVisible = false;

            // Заголовок по оси абцисс
            myPane.XAxis.Title.Text = "Дата приема";


            // Заголовок по оси ордиант
            myPane.YAxis.Title.Text = "Напряжение, В";
        }

        /// <summary>
        /// Lists the object's sensors except GPS; where the object sums a group (analog fuel,
        /// weight, tank fuel, pure LLS), only the first sensor of that group is listed. Example:
        /// two fuel sensors with summAnalogFuel true show one entry, with it false both.
        /// </summary>
        private void fillSensors()
        {
            this.UnitsListBox.Items.Clear();
            bool haveAnalogFuel = false;
            bool haveTankFuel = false;
            bool haveWeightAnalog = false;
            bool haveLLS = false;
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_GPS)
                {
                    continue;
                }

                // The have flags are set even when summing is off, so they only hide sensors when
                // the matching sum flag is on.
                bool isAddSens = true;
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (haveAnalogFuel && obj.summAnalogFuel) isAddSens = false;
                    haveAnalogFuel = true;
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Weight)
                {
                    if (haveWeightAnalog && obj.summAnalogWeight) isAddSens = false;
                    haveWeightAnalog = true;
                }
                // The tank group includes LLS sensors whose realSensorType is tank fuel, as the
                // second tank summing block in fillDataGrid does.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_TankFuel || (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && (obj.Sensors[i] as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_TankFuel))
                {
                    if (haveTankFuel && obj.summTankFuel) isAddSens = false;
                    haveTankFuel = true;
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && (obj.Sensors[i] as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_LLS)
                {
                    if (haveLLS && obj.summLLS) isAddSens = false;
                    haveLLS = true;
                }

                if (isAddSens) UnitsListBox.Items.Add(obj.Sensors[i]);
            }
        }

        /// <summary>
        /// Rebuilds the chart from scratch: zoom history, curves, graph objects and right axes are
        /// cleared and one empty right axis is added. The x axis is set for the mode, then each
        /// sensor's curves are added with a color from a cycle of six, and axis titles collect the
        /// unit strings.
        /// </summary>
        private void PaintGraph(ProgressForm progr, List<fmSensor> sens)
        {
            try
            {
                GraphPane myPane = zg1.GraphPane;

                myPane.ZoomStack.Clear();
                myPane.CurveList.Clear();
                myPane.GraphObjList.Clear();
                myPane.Y2AxisList.Clear();
                myPane.AddY2Axis("");
                // Заголовок графика. Пусть будет пустой
                myPane.Title.IsVisible = false;
                // Заголовок по оси абцисс
                myPane.XAxis.Title.Text = string.Format("Дата приема \r\n(Объект: {0}, с {1} по {2})", obj.Name, PrevSinceDate, PrevToDate);
                // Заголовок по оси ордиант
                myPane.YAxis.Title.Text = "Напряжение, В";
                // Time mode uses a date axis; grid times were turned into XDate values in
                // CreateUnitGraphic, so the axis format shows them as dates.
                if (this.xAxisType == xAxisTypeEnum.Time)
                {
                    myPane.XAxis.Type = AxisType.Date;
                    myPane.XAxis.Scale.Format = "dd.MM.yyyy HH:mm:ss";
                }
                if (this.xAxisType == xAxisTypeEnum.Dist || this.xAxisType == xAxisTypeEnum.Moto)
                {
                    myPane.XAxis.Type = AxisType.Linear;
                    if (this.xAxisType == xAxisTypeEnum.Dist) myPane.XAxis.Title.Text = string.Format("Пробег, км \r\n(Объект: {0}, с {1} по {2})", obj.Name, PrevSinceDate, PrevToDate);
                    if (this.xAxisType == xAxisTypeEnum.Moto) myPane.XAxis.Title.Text = string.Format("Моточасы, ч \r\n(Объект: {0}, с {1} по {2})", obj.Name, PrevSinceDate, PrevToDate);
                    myPane.XAxis.Scale.Format = "";
                }
                // Colors and symbols share one index that wraps after six, so the seventh sensor
                // reuses the first pair.
                Color[] curveColors = new Color[]{Color.DarkBlue, Color.DodgerBlue,
                                                  Color.Green,    Color.Black,
                                                  Color.Brown,    Color.Fuchsia };

                SymbolType[] symbolType = new SymbolType[]{SymbolType.None,     SymbolType.Circle,
                                                           SymbolType.Diamond,  SymbolType.Triangle,
                                                           SymbolType.None,     SymbolType.None };

                string yAxisTitleText = "";
                int curvecolorNumber = 0;
                string y2AxisTitleText = "";
                bool isNeedEnableY2Axis = false;
                for (int i = 0; i < sens.Count; i++)
                {
                    double yAquarAxisMax = 100;
                    string yAxisTitle = this.CreateUnitGraphic(sens[i], ref myPane, curveColors[curvecolorNumber], symbolType[curvecolorNumber], progr, out yAquarAxisMax);
                    // A sensor whose largest value is at most 5 is put on the right axis, using
                    // the same threshold CreateUnitGraphic applies to its curves; a sensor with no
                    // numeric values returns double.MinValue and lands there too.
                    if (yAquarAxisMax <= 5)
                    {
                        if (y2AxisTitleText == "") y2AxisTitleText = yAxisTitle; else y2AxisTitleText = y2AxisTitleText + ", " + yAxisTitle;
                        isNeedEnableY2Axis = true;
                    }
                    else
                    {
                        if (yAxisTitleText == "") yAxisTitleText = yAxisTitle; else yAxisTitleText = yAxisTitleText + ", " + yAxisTitle;
                    }

                    curvecolorNumber++;
                    if (curvecolorNumber >= 6) curvecolorNumber = curvecolorNumber - 6;
                }

                // The Y2 settings are applied whenever there is at least one curve. Fueling and
                // drain curves count toward this.
                if (myPane.CurveList.Count > 0)
                {
                    // Fueling and drain curves count toward this check; the right axis top is
                    // fixed at 5 to fit those small-range curves.
                    myPane.Y2Axis.IsVisible = isNeedEnableY2Axis;
                    myPane.Y2Axis.Title.Text = y2AxisTitleText;
                    myPane.Y2Axis.Scale.Max = 5;
                    myPane.Y2Axis.Scale.SetupScaleData(myPane, myPane.Y2Axis);
                }

                myPane.YAxis.Title.Text = yAxisTitleText;

                // Включим сетку по оси OX, соответствующую основным меткам шкал
                myPane.YAxis.MajorGrid.IsVisible = true;
                myPane.YAxis.MajorGrid.IsZeroLine = false;
                myPane.YAxis.Scale.Align = AlignP.Inside;

                // Включим сетку по оси OY, соответствующую основным меткам шкал
                myPane.XAxis.MajorGrid.IsVisible = true;

                // Сделаем градиентную заливку графика
                myPane.Chart.Fill = new Fill(Color.White,
                    Color.LightGray, 45f);
                // Вставим текстовую метку с инструкцией по масштабированию
                TextObj text = new TextObj("Увеличение/уменьшение масштаба - колесико мыши." +
                    "\nПеремещение по графику - левая кнопка мыши.", 0.05f, 0.95f,
                    CoordType.ChartFraction, AlignH.Left, AlignV.Bottom);
                // Выравнивание по левому краю
                text.FontSpec.StringAlignment = StringAlignment.Near;

                // Scroll bars follow the data range, which SetScrollRangeFromData computes below.
                zg1.IsShowHScrollBar = true;
                zg1.IsShowVScrollBar = true;
                zg1.IsAutoScrollRange = true;

                zg1.IsShowPointValues = true;
                // Обработка события, возникающего при отображении значения точки на графике
                zg1.PointValueEvent += new ZedGraphControl.PointValueHandler(MyPointValueHandler);

                // Обработка события, которое возникает при изменении масштаба
                zg1.ZoomEvent += new ZedGraphControl.ZoomEventHandler(MyZoomEvent);

                // Настраиваем размер/положение
                SetSize();

                // Set before and after SetScrollRangeFromData, as that call recomputes scroll
                // ranges from the data; the second assignment keeps the right-axis scroll top at
                // 5.
                zg1.ScrollMaxY2 = 5;
                zg1.SetScrollRangeFromData();
                zg1.ScrollMaxY2 = 5;

                // Drops any zoom so the new curves are seen whole; the axes are then set back to
                // automatic, recomputed and repainted.
                zg1.ZoomOutAll(myPane);

                myPane.XAxis.Scale.MinAuto = true;
                myPane.XAxis.Scale.MaxAuto = true;

                myPane.YAxis.Scale.MinAuto = true;
                myPane.YAxis.Scale.MaxAuto = true;

                zg1.AxisChange();
                zg1.Invalidate();


            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }
        }

        /// <summary>
        /// Picks the unit string for the sensor, then builds up to three curves on myPane from the
        /// bound grid: fueling segments, drain segments and the sensor series. max_val returns the
        /// largest plotted value, which PaintGraph uses to choose an axis; the unit string is
        /// returned even when an error stops the build.
        /// </summary>
        private string CreateUnitGraphic(fmSensor sens, ref GraphPane myPane, Color color, SymbolType symbolType, ProgressForm progr, out double max_val)
        {
            string formUnit = "В";
            // Starting at MinValue means a sensor with no parsable value reports MinValue, which
            // both this method and PaintGraph treat as a small-range sensor.
            max_val = double.MinValue;
            double min_val = double.MaxValue;
            try
            {

                fmAntiAliasingClass aa = new fmAntiAliasingClass();
                bool needSpline = false;
                string units = "В";
                switch (sens.SensorType)
                {
                    case fmSensorTypeEnum.ST_Analog: units = (sens as fmAnalogSensor).CalibrationUnits; if (units == "") units = "B"; needSpline = (sens as fmAnalogSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_Term: units = (sens as fmTermoSensor).CalibrationUnits; if (units == "") units = "°C"; needSpline = (sens as fmTermoSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_Frequency: units = (sens as fmFrequencySensor).CalibrationUnits; needSpline = (sens as fmFrequencySensor).createSpline(); if (units == "") units = " "; break;
                    case fmSensorTypeEnum.ST_Counter: units = (sens as fmCounterSensorClass).CalibrationUnits; if (units == "") units = " "; needSpline = (sens as fmCounterSensorClass).createSpline(); break;
                    case fmSensorTypeEnum.ST_Fuel: units = (sens as fmFuelSensor).CalibrationUnits; needSpline = (sens as fmFuelSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_TankFuel: units = (sens as fmTankFuelSensor).CalibrationUnits; needSpline = (sens as fmTankFuelSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_StrelaD232: units = (sens as fmRS232Sensor).CalibrationUnits; needSpline = (sens as fmRS232Sensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_LLS: units = (sens as fmLLSSensor).CalibrationUnits; needSpline = (sens as fmLLSSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_1WireTerm: units = (sens as fm1WireTermoSensor).CalibrationUnits; needSpline = (sens as fm1WireTermoSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_Velocity: units = "Км/ч"; break;
                    case fmSensorTypeEnum.ST_ExtPower: units = " "; break;
                    case fmSensorTypeEnum.ST_Digital: units = " "; break;
                    case fmSensorTypeEnum.ST_GSM: units = "%"; break;
                    case fmSensorTypeEnum.ST_CANAnalog:
                        // "%" was for pipeline and immobilizer object classes, which fmObjectClassEnum
                        // does not define; CAN analog inputs keep the default units.
                        break;
                    case fmSensorTypeEnum.ST_CANFuel: units = "Л"; break;
                    case fmSensorTypeEnum.ST_CANFuelTank: units = (sens as fmCANFuelTankSensor).CalibrationUnits; if (string.IsNullOrEmpty(units)) units = "%"; needSpline = (sens as fmCANFuelTankSensor).createSpline(); break;
                    case fmSensorTypeEnum.ST_CANRPM: units = "Об/мин"; break;
                    case fmSensorTypeEnum.ST_CANTermo: units = "С"; break;
                    case fmSensorTypeEnum.ST_CANWeight: units = "кг"; break;
                    default: units = "В"; break;
                }
                // Types whose calibration units are empty, such as a fuel sensor with none set,
                // fall back here.
                if (string.IsNullOrEmpty(units)) units = "В";
                formUnit = units;

                PointPairList sensorPoints = new PointPairList();
                PointPairList fuelingPoints = new PointPairList();
                PointPairList drainPoints = new PointPairList();

                // The bar's range is the grid row count.
                progr.ProgressBar.Value = 0;
                progr.Text = "Построение графика (Точек: " + this.dataGridView1.Rows.Count.ToString() + ")";
                progr.ProgressBar.Maximum = dataGridView1.Rows.Count;

                #region stop
                // For fuel-like sensors, fueling and drain events for the saved period are fetched
                // in UTC and their begin and end converted to local time, matching the grid's time
                // column. Grid rows inside an event go to the fueling list when the event's fuel
                // is above 0 and to the drain list otherwise.
                if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank || sens.SensorType == fmSensorTypeEnum.ST_Fuel || (sens.SensorType == fmSensorTypeEnum.ST_LLS && (sens as fmLLSSensor).realSensorType == fmSensorTypeEnum.ST_LLS) || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                {
                    System.Data.DataTable dtt = this.ls.getFuelingData(this.obj, this.PrevSinceDate.ToUniversalTime(), this.PrevToDate.ToUniversalTime(), sens);

                    for (int i = 0; i < dtt.Rows.Count; i++)
                    {
                        DateTime bFueling = Convert.ToDateTime(dtt.Rows[i]["begin"].ToString()).ToLocalTime();
                        DateTime eFueling = Convert.ToDateTime(dtt.Rows[i]["end"].ToString()).ToLocalTime();
                        double f = double.Parse(dtt.Rows[i]["fuel"].ToString());
                        for (int j = 0; j < dataGridView1.Rows.Count; j++)
                        {
                            DateTime x = DateTime.Parse(dataGridView1.Rows[j].Cells[this.timeColumn].Value.ToString());
                            // The scan stops at the first row past the event end, which relies on
                            // grid rows being in ascending time. Example: an event from 10:00 to
                            // 10:20 takes the rows at 10:00, 10:10 and 10:20 and stops at 10:30.
                            if (x > eFueling)
                            {
                                break;
                            }

                            if (x < bFueling) continue;

                            // Rows with no value, or a value that does not parse, such as an empty
                            // string, are left out of the event curve.
                            if (dataGridView1.Rows[j].Cells[sens.Uid.ToString()].Value == null) continue;

                            double y = 0;
                            bool r = double.TryParse(dataGridView1.Rows[j].Cells[sens.Uid.ToString()].Value.ToString(), out y);
                            if (!r)
                            {
                                continue;
                            }

                            if (f > 0)
                            {
                                if (this.xAxisType == xAxisTypeEnum.Time)
                                {
                                    XDate curT = new XDate(x);
                                    fuelingPoints.Add((double)curT, y);
                                }
                                if (this.xAxisType == xAxisTypeEnum.Dist)
                                {
                                    fuelingPoints.Add(Convert.ToDouble(this.dataGridView1.Rows[j].Cells["dist"].Value), y);
                                }
                                if (this.xAxisType == xAxisTypeEnum.Moto)
                                {
                                    fuelingPoints.Add(Convert.ToDouble(this.dataGridView1.Rows[j].Cells["moto"].Value), y);
                                }
                            }
                            else
                            {
                                if (this.xAxisType == xAxisTypeEnum.Time)
                                {
                                    XDate curT = new XDate(x);
                                    drainPoints.Add((double)curT, y);
                                }
                                if (this.xAxisType == xAxisTypeEnum.Dist)
                                {
                                    drainPoints.Add(Convert.ToDouble(this.dataGridView1.Rows[j].Cells["dist"].Value), y);
                                }
                                if (this.xAxisType == xAxisTypeEnum.Moto)
                                {
                                    drainPoints.Add(Convert.ToDouble(this.dataGridView1.Rows[j].Cells["moto"].Value), y);
                                }
                            }
                        }
                        // double.MaxValue is ZedGraph's missing-value marker, so the line breaks
                        // after each event instead of joining it to the next one.
                        if(f > 0) fuelingPoints.Add(double.MaxValue, double.MaxValue);
                        else drainPoints.Add(double.MaxValue, double.MaxValue);
                    }
                }
                #endregion
                #region line chart
                // Every grid row with a parsable value becomes one point; x comes from the time,
                // dist or moto cell depending on the mode, and the maximum is tracked for the axis
                // choice.
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    if (dataGridView1.Rows[i].Cells[sens.Uid.ToString()].Value == null) continue;

                    double y = 0;
                    bool r = double.TryParse(dataGridView1.Rows[i].Cells[sens.Uid.ToString()].Value.ToString(), out y);
                    if (!r)
                    {
                        continue;
                    }

                    max_val = Math.Max(max_val, y);
                    min_val = Math.Min(min_val, y);

                    if (this.xAxisType == xAxisTypeEnum.Time)
                    {
                        XDate curT = new XDate(DateTime.Parse(dataGridView1.Rows[i].Cells[this.timeColumn].Value.ToString()));
                        sensorPoints.Add((double)curT, y);
                    }
                    if (this.xAxisType == xAxisTypeEnum.Dist)
                    {
                        sensorPoints.Add(Convert.ToDouble(this.dataGridView1.Rows[i].Cells["dist"].Value), y);
                    }
                    if (this.xAxisType == xAxisTypeEnum.Moto)
                    {
                        sensorPoints.Add(Convert.ToDouble(this.dataGridView1.Rows[i].Cells["moto"].Value), y);
                    }
                }
                #endregion

                // The same at-most-5 threshold as PaintGraph, so a sensor's curves and its title
                // end up on the same axis.
                bool isCreateLineSecondAxis = max_val <= 5;


                // Event curves go on the same axis as the sensor curve so they overlay its values;
                // a fuel rise is green and anything else red.
                if (fuelingPoints.Count > 0)
                {
                    LineItem fuelingCurve = myPane.AddCurve("Заправки", fuelingPoints, Color.Green, SymbolType.None);
                    
                    fuelingCurve.Line.Width = 3;
                    fuelingCurve.IsY2Axis = isCreateLineSecondAxis;
                    fuelingCurve.Symbol.Fill = new Fill(Color.Green);
                }

                if (drainPoints.Count > 0)
                {
                    LineItem drainCurve = myPane.AddCurve("Сливы", drainPoints, Color.Red, SymbolType.None);
                    drainCurve.IsY2Axis = isCreateLineSecondAxis;
                    drainCurve.Symbol.Fill = new Fill(Color.Red);
                    drainCurve.Line.Width = 3;
                }


                // The curve label is the sensor name; MyPointValueHandler matches labels to sensor
                // names to find units for the tooltip.
                LineItem myCurve = myPane.AddCurve(sens.Name, sensorPoints, color, SymbolType.None);
                myCurve.IsY2Axis = isCreateLineSecondAxis;
                myCurve.Symbol.Fill = new Fill(color);
            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }
            return formUnit;
        }

        #region ZedGraphMethods
        /// <summary>
        /// Places the chart 10 pixels inside the form's client area on every side; width and height
        /// are the client size minus 20.
        /// </summary>
        private void SetSize()
        {
            // Для удобства расчета размеров графика введем промежуточные переменные
            // расстояния от границ формы до границ панели (control)
            float left = 10;
            float right = 10;
            float top = 10;
            float bottom = 10;

            // Собственно расчет местоположения панели
            zg1.Location = new Point((int)left, (int)top);

            // Рассчитываем новый размер панели
            zg1.Size = new Size(this.ClientRectangle.Width - (int)(left + right),
                    this.ClientRectangle.Height - (int)(top + bottom));


        }

        // Этот обработчик будет вызываться каждый раз при наведении к
        // курсора на любую точку графика. Все, что мы должны сделать,
        // это сформировать строку для отображения в всплывающей подсказке
        string MyPointValueHandler(ZedGraphControl control, GraphPane pane,
                CurveItem curve, int iPt)
        {
            // Получим точку, над которой находится курсор
            PointPair pt = curve[iPt];

            // Stored so a double-click on the chart can find the matching grid row.
            this.CurrentPt = pt;

            // Units come from the sensor whose name equals the curve label; with duplicate names
            // the last match wins, since the loop does not stop.
            string curveUnits = "";

            // Сформируем строку

            for (int i = 0; i < this.obj.Sensors.Count; i++)
            {
                if(this.obj.Sensors[i].Name == curve.Label.Text)
                {
                    switch (this.obj.Sensors[i].SensorType)
                    {
                        case fmSensorTypeEnum.ST_Analog: curveUnits = (this.obj.Sensors[i] as fmAnalogSensor).CalibrationUnits; if (curveUnits == "") curveUnits = "B"; break;
                        case fmSensorTypeEnum.ST_Term: curveUnits = (this.obj.Sensors[i] as fmTermoSensor).CalibrationUnits; if (curveUnits == "") curveUnits = "°C"; break;
                        case fmSensorTypeEnum.ST_Frequency: curveUnits = (this.obj.Sensors[i] as fmFrequencySensor).CalibrationUnits; if (curveUnits == "") curveUnits = " "; break;
                        case fmSensorTypeEnum.ST_Counter: curveUnits = (this.obj.Sensors[i] as fmCounterSensorClass).CalibrationUnits; if (curveUnits == "") curveUnits = " "; break;
                        case fmSensorTypeEnum.ST_Fuel: curveUnits = (this.obj.Sensors[i] as fmFuelSensor).CalibrationUnits; break;
                        case fmSensorTypeEnum.ST_TankFuel: curveUnits = (this.obj.Sensors[i] as fmTankFuelSensor).CalibrationUnits; break;
                        case fmSensorTypeEnum.ST_StrelaD232: curveUnits = (this.obj.Sensors[i] as fmRS232Sensor).CalibrationUnits; break;
                        case fmSensorTypeEnum.ST_LLS: curveUnits = (this.obj.Sensors[i] as fmLLSSensor).CalibrationUnits; break;
                        case fmSensorTypeEnum.ST_1WireTerm: curveUnits = (this.obj.Sensors[i] as fm1WireTermoSensor).CalibrationUnits; break;
                        case fmSensorTypeEnum.ST_Velocity: curveUnits = "Км/ч"; break;
                        case fmSensorTypeEnum.ST_ExtPower: curveUnits = " "; break;
                        case fmSensorTypeEnum.ST_Digital: curveUnits = " "; break;
                        case fmSensorTypeEnum.ST_GSM: curveUnits = "%"; break;
                        case fmSensorTypeEnum.ST_CANFuel: curveUnits = "Л"; break;
                        case fmSensorTypeEnum.ST_CANFuelTank: curveUnits = (this.obj.Sensors[i] as fmCANFuelTankSensor).CalibrationUnits; if (curveUnits == "") curveUnits = " "; break;
                        case fmSensorTypeEnum.ST_CANRPM: curveUnits = "Об/мин"; break;
                        case fmSensorTypeEnum.ST_CANTermo: curveUnits = "С"; break;
                        case fmSensorTypeEnum.ST_CANAnalog: break; // "%" only for a pipeline class, which fmObjectClassEnum does not define
                        default: curveUnits = "В"; break;
                    }
                }
            }
            // Curves whose label matches no sensor, such as the fueling and drain curves, take
            // their y-axis title as the unit.
            if (curveUnits == "") curveUnits = curve.GetYAxis(pane).Title.Text;
            // In time mode x is turned back from an XDate into a date and time; in the other modes
            // x is shown as a number with two decimals.
            if (this.xAxisType == xAxisTypeEnum.Time)
            {
                return curve.Label.Text + ": " +
                    FM_Library.fmUtils.doubleToStr(pt.Y)
                    + " " + curveUnits
                    + " (" + new XDate(pt.X).DateTime.ToString() + ")";
            }
            else
            {
                return curve.Label.Text + ": " +
                    FM_Library.fmUtils.doubleToStr(pt.Y)
                    + " " + curveUnits
                    + " (" + FM_Library.fmUtils.doubleToStr(pt.X, 2) + ")";
            }
        }

        void MyZoomEvent(ZedGraphControl control, ZoomState oldState, ZoomState newState)
        {
        }

        #endregion

        #region zedgraph usability
        /// <summary>
        /// Returning false lets ZedGraph go on with its default mouse handling.
        /// </summary>
        private bool zg1_MouseMoveEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Двойной клик по графику
        /// </summary>
        private bool zg1_DoubleClickEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            //Курсор установлен в точку
            if (CurrentPt == null) return false;

            // The hovered point's x is passed as a date in time mode and as a number in distance
            // and engine-hour modes.
            if (this.xAxisType == xAxisTypeEnum.Time)
            {
                DateTime dt = (new XDate(CurrentPt.X)).DateTime;
                this.showPointOnMap(dt, 0);
            }

            if (this.xAxisType == xAxisTypeEnum.Dist || this.xAxisType == xAxisTypeEnum.Moto)
            {
                double notTime = CurrentPt.X;

                this.showPointOnMap(new DateTime(), notTime);
            }

            return false;
        }

        /// <summary>
        /// Selects the first grid row whose time, distance or engine-hour value equals the given
        /// one by setting the current cell to its first column; no match leaves the selection
        /// unchanged. In distance and engine-hour modes the chart point was parsed from the same
        /// cell text, so exact equality matches the row the point came from.
        /// </summary>
        private void showPointOnMap(DateTime dt, double notTime)
        {

            try
            {
                for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
                {
                    if (this.xAxisType == xAxisTypeEnum.Time)
                        if (Convert.ToDateTime(this.dataGridView1.Rows[i].Cells[this.timeColumn].Value.ToString()) == dt)
                        {
                            this.dataGridView1.CurrentCell = this.dataGridView1.Rows[i].Cells[0];
                            break;
                        }
                    if (this.xAxisType == xAxisTypeEnum.Dist)
                        if (Convert.ToDouble(this.dataGridView1.Rows[i].Cells["dist"].Value.ToString()) == notTime)
                        {
                            this.dataGridView1.CurrentCell = this.dataGridView1.Rows[i].Cells[0];
                            break;
                        }
                    if (this.xAxisType == xAxisTypeEnum.Moto)
                        if (Convert.ToDouble(this.dataGridView1.Rows[i].Cells["moto"].Value.ToString()) == notTime)
                        {
                            this.dataGridView1.CurrentCell = this.dataGridView1.Rows[i].Cells[0];
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }

        }
        #endregion

        /// <summary>
        /// Double-clicking a data row marks its position on the current map and centers the map
        /// there; header clicks (RowIndex -1) and rows with a zero lat or lon are ignored.
        /// </summary>
        private void dataGridView1_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if(e.RowIndex >= 0)
            {
                if (this.dataGridView1.Rows[e.RowIndex].Cells["lat"].Value == null) return;
                if (this.dataGridView1.Rows[e.RowIndex].Cells["lon"].Value == null) return;

                double lat = Convert.ToDouble(this.dataGridView1.Rows[e.RowIndex].Cells["lat"].Value);
                double lon = Convert.ToDouble(this.dataGridView1.Rows[e.RowIndex].Cells["lon"].Value);
                if (lat == 0 || lon == 0) return;
                Form f = frm.getCurrentMap();
                MapsPattern.ShowUserPoint(f, "Точка графика", ovUserPointType.UP_Unknown, false, lat, lon);
                MapsPattern.SetMapCenter(f, lat, lon);
                f.Activate();
            }
        }

        /// <summary>
        /// Formats with the en-US culture, a dot separator, no grouping and up to four decimals.
        /// Example: 1234.56789 gives "1234.5679".
        /// </summary>
        private string doubleToStr(double val)
        {
            return val.ToString("###0.####", new System.Globalization.CultureInfo("en-US"));
        }

        /// <summary>
        /// Writes the grid to an .xls file in the application's startup folder, named from the
        /// current local time in the dd-MM-yyyy_HH-mm-ss format.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ReportExport.exportToExcel(this.dataGridView1, Application.StartupPath + "\\" + string.Format("{0}.xls", DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss")));
        }

        private void xAxiscomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the mode is stored; the grid and chart are rebuilt with it on the next Show.
            this.xAxisType = (xAxisTypeEnum)this.xAxiscomboBox.SelectedIndex;

        }

        /// <summary>
        /// Wraps this object in a one-group, one-object group set, opens the full fuel report as an
        /// MDI child of the main form without filling its tree, then runs it for this object alone.
        /// </summary>
        private void fullFuelReportbutton_Click(object sender, EventArgs e)
        {
            fmObjectGroupsGroup ogGroup = new fmObjectGroupsGroup();
            ogGroup.Groups = new System.Collections.Generic.List<fmObjectGroup>();

            fmObjectGroup ogrp = new fmObjectGroup("1", "");
            ogrp.fmObjects.Add(this.obj);
            ogGroup.Groups.Add(ogrp);

            fmNewFullFuelReportForm2 fullFuelReport = new fmNewFullFuelReportForm2(ogGroup, ref client, frm);
            fullFuelReport.MdiParent = frm;
            fullFuelReport.needFillTree = false;
            fullFuelReport.Show();
            fullFuelReport.executeReport(new System.Collections.Generic.List<fmObject>() { this.obj });
        }

        private void clearCacheButton_Click(object sender, EventArgs e)
        {
            // Clears what the local storage holds for this object; the grid and chart keep what
            // they show until the next Show.
            this.ls.ClearData(this.obj);
        }

    }
}
