/*
 * Converts raw temperature readings through a calibration table and raises sensor alarms from
 * them, keeping both the table and the alarms in MySQL. A reading passes from checkAlarm or
 * getCalibrValue into the cached Akima spline built by createSpline from Calibration, and the
 * converted value is classified by Priority. Current packets drive the in-memory
 * WasSend/LastPriority/LastCoordId state through the base class alarm calls. Stored packets go to
 * checkBlackBoxAlarm, which places the reading among rows already in fm_alarms and
 * fm_a{ObjectIMEI}. The spline is built on first use, so loadSensor (or whatever fills
 * Calibration) must run before the first reading is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MySql.Data.MySqlClient;
using System.Data;
using System.IO.Ports;
using System.Globalization;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Sensor of type ST_1WireTerm whose extra persisted state is the calibration curve and its
    /// unit name, kept in table fm_1wiretermosensor keyed by Uid.
    /// </summary>
    [Serializable]
    public class fm1WireTermoSensor : fmSensor
    {
        /// <summary>
        /// Keys are raw readings and values their calibrated counterparts: createSpline uses keys
        /// as x and values as y, and being a dictionary it holds at most one point per raw reading.
        /// </summary>
        public  Dictionary<double, double> Calibration;                         // Тарировочная кривая
        /// <summary>
        /// Saved to column calibrunit, where null is written as an empty string.
        /// </summary>
        public string CalibrationUnits = null;
        




        public object Smoothing;
        /// <summary>
        /// Coefficient table filled by spline3.buildakimaspline. It stays null until createSpline
        /// succeeds and is then reused for every later conversion.
        /// </summary>
        double[] spline = null;

        /// <summary>
        /// Starts with an empty calibration, so no spline can be built until points are added or
        /// loaded.
        /// </summary>
        public fm1WireTermoSensor()
        {
            Priority = new fmPriority();

            Calibration = new Dictionary<double, double>();

            Smoothing = new object();
            SensorType = fmSensorTypeEnum.ST_1WireTerm;

        }

        /// <summary>
        /// Returns false and leaves spline untouched when there are fewer than five points, the
        /// minimum the Akima construction needs; otherwise rebuilds spline from the current points.
        /// </summary>
        public bool createSpline()
        {

            if (Calibration == null || Calibration.Count < 5)
                return false;
            else
            {

                // Keys and values are copied in the same pass, so x[i] and y[i] always come from
                // the same pair.
                double[] x = new double[Calibration.Count];
                double[] y = new double[Calibration.Count];
                int i = 0;

                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    x[i] = kvp.Key;
                    y[i] = kvp.Value;

                    i++;
                }

                // The coefficient table is returned through ref into the cached field.
                spline3.buildakimaspline(x, y, x.Length, ref spline);
                return true;
            }

        }



        /// <summary>
        /// Sets the alarm state from one reading. Online packets use the in-memory
        /// WasSend/LastPriority state; stored packets go through checkBlackBoxAlarm and leave
        /// WasSend and LastPriority untouched. While external power is required and off, the
        /// reading is ignored and the previous priority is returned.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, Int64 CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {
            // Starting from the previous priority means an exception before getPriority still
            // returns the last known state.
            fmPriorityEnum pr = LastPriority;

            // With ExtPwrDepend set and power off, the reading changes nothing: no alarm rows, no
            // message, no state update.
            if (ExtPwrDepend)
            {
                if (!power_on)
                {
                    return LastPriority;
                }

            }
            message = TextOnAlarm;
            try
            {

                // Without a spline (fewer than five points) the raw value is classified unchanged;
                // the one- and two-point proportion in getCalibrValue is not applied here.
                double val = Value;







                // Built lazily on the first reading; if construction fails it is retried on every
                // later call.
                if (spline == null)
                {
                    createSpline();
                }

                if (spline != null)
                    val = spline3.splineinterpolation(ref spline, Value);

                // The calibrated value is what gets classified and what goes into every alarm call
                // below.
                pr = Priority.getPriority(val, out message);


                // Falls back to the sensor's own alarm text when the priority rule supplies none.
                if (string.IsNullOrEmpty(message))
                    message = TextOnAlarm;

               
                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Stored packets are placed among existing alarms by their event time and do
                    // not touch the live WasSend/LastPriority state; the early return also skips
                    // the LastPriority update below.
                    if (pak_type != PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, val, CoordId, EvTime, pr);
                        return pr;
                    }
                    else
                    {
                         // First abnormal reading since the alarm was closed opens a new alarm.
                         if (WasSend != true)
                            {
                                base.beginAlarm(ref conn, val, CoordId, EvTime, pr);
                                LastPriority = pr;
                            }
                            else
                            {
                                // Same priority extends the open alarm; a change, e.g. from one
                                // abnormal level to another, closes it and opens a new one at this
                                // reading.
                                if (LastPriority == pr)
                                {
                                    base.continueAlarm(ref conn, val, CoordId, EvTime, pr);
                                }
                                else
                                {
                                    base.closeAlarm(ref conn, val, CoordId, EvTime, pr);
                                    base.beginAlarm(ref conn, val, CoordId, EvTime, pr);
                                }
                            }

                            // Marks that an alarm is open, so the next current reading continues,
                            // switches or closes it.
                            WasSend = true;
                            LastCoordId = CoordId;

                    }
                }
                else
                {
                    // A return to normal closes the open alarm only for live packets; stored
                    // normal readings write nothing.
                    if (WasSend == true && pak_type == PaketType.PT_current)
                        base.closeAlarm(ref conn, val, CoordId, EvTime, pr);

                }
                // Recorded for every current packet, including normal ones, so the next comparison
                // at the priority-check above uses this reading's level.
                if (pak_type == PaketType.PT_current)
                    LastPriority = pr;



            }
            catch (Exception e)
            {

                // Errors are reported and swallowed; the caller still gets pr, which may already
                // hold the new priority.
                fmServer.OnError(e);
            }

            return pr;



        }
        /// <summary>
        /// With 1 or 2 points the proportion helper is used. With 0, 3 or 4 points createSpline
        /// fails, spline stays null and the raw value is returned. Example: three calibration
        /// points and input 21.4 give 21.4. With five or more points the spline result is returned.
        /// </summary>
        public double getCalibrValue(double value)
        {
            double val = value;
            
            // Если имеет одну или две точки сравнения, то мы применяем формулу для вычисления значения через пропорцию
            if (Calibration.Count == 1 || Calibration.Count == 2) return getClbrValue(Calibration, value);

            try
            {
                // Shares the cached spline with checkAlarm, so whichever call comes first builds
                // it.
                if (spline == null)
                {
                    createSpline();
                }

                if (spline != null)
                    val = spline3.splineinterpolation(ref spline, value);

            }
            catch (Exception e)
            {

                // On error the raw input is returned.
                fmServer.OnError(e);
            }

            return val;

        }







        public override string saveSensor(ref MySqlConnection conn)
        {
            string ret_stat = null;
            try
            {


                MySqlCommand command;
                // A trivial query tests whether the connection is usable. If it throws, a fresh
                // connection is opened and handed back to the caller through ref.
                try
                {
                    command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }



                // The common sensor record is saved first; a non-null result is an error text and
                // stops the save.
                ret_stat = base.saveSensor(ref conn);


                if (ret_stat != null) return ret_stat;

                MySqlCommand cmdc = new MySqlCommand("", conn);
                // Creates the table on first use, so saving works on a database that has never
                // held such a sensor.
                cmdc.CommandText = string.Format("create table if not exists fm_1wiretermosensor(uid bigint, calibration text(500), calibrunit varchar(50), index uid_idx(uid)) CHARACTER SET=utf8");
                cmdc.ExecuteNonQuery();



                // Serialised as key_value pairs joined by ';'. Example: {0→0, 25.5→24.9} gives
                // "0_0;25.5_24.9".
                string strCalibr = "";
                int i = 0;

                foreach (KeyValuePair<double, double> kvp in Calibration)
                {

                    string subst = "";
                    // The "###.########" format keeps up to eight decimals with a dot and has no
                    // mandatory digits, so 0.5 becomes ".5" and 0 becomes an empty string, hence
                    // the "0" substitution.
                    string key_str = kvp.Key.ToString("###.########", new CultureInfo("en-US"));

                    if (key_str == "") key_str = "0";
                    string value_str = kvp.Value.ToString("###.########", new CultureInfo("en-US"));

                    if (value_str == "") value_str = "0";
                    if (i == 0)
                        subst = string.Format("{0}_{1}", key_str, value_str);
                    else
                        subst = string.Format(";{0}_{1}", key_str, value_str);


                    strCalibr += subst;

                    i++;

                }


                // Uid is placed into the text while the calibration string and unit are bound as
                // parameters.
                cmdc.CommandText = string.Format("insert into fm_1wiretermosensor(uid,calibration,calibrunit) values({0},@calibration,@calibrunit)",
                    Uid);
                cmdc.Parameters.AddWithValue("@calibration", strCalibr);
                cmdc.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                cmdc.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret_stat = e.Message;
            }

            return ret_stat;
        }
        public override string loadSensor(ref MySqlConnection conn)
        {
            string ret_stat = null;
            try
            {


                // Base data is loaded first; a non-null result is returned as the error.
                ret_stat = base.loadSensor(ref conn);


                if (ret_stat != null) return ret_stat;

                string command_text = string.Format("select * from fm_1wiretermosensor where uid={0}", this.Uid);

                MySqlDataAdapter da = new MySqlDataAdapter(command_text, conn);
                DataTable mydt1 = new DataTable();

                da.Fill(mydt1);

                // A missing row is reported as an error text rather than an exception.
                if (mydt1.Rows.Count == 0) return "Ошибка при загрузке датчика температуры";
                // Only the first matching row is read.
                string calibr_str = mydt1.Rows[0]["calibration"].ToString();
                if (!string.IsNullOrEmpty(calibr_str))
                {

                    // Reverses the save format: pairs are split on ';', then key and value on '_',
                    // and an empty half is read as 0.
                    string[] calibr_pair = calibr_str.Split(';');

                    foreach (string calibr_pair_str in calibr_pair)
                    {



                        string[] par = calibr_pair_str.Split('_');
                        if (par[0] == "") par[0] = "0";
                        if (par[1] == "") par[1] = "0";
                        // Dots written by the save methods are turned into commas and parsed with
                        // the thread's current culture, so this expects a comma decimal separator.
                        // Points are added to whatever Calibration already holds, and Add throws
                        // on a key already present; the catch then returns the exception message.
                        this.Calibration.Add(Double.Parse(par[0].Replace('.', ',')), Double.Parse(par[1].Replace('.', ',')));

                    }


                }

                CalibrationUnits = mydt1.Rows[0]["calibrunit"].ToString();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret_stat = e.Message;
            }

            return ret_stat;
        }

        public override string updateSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            // The base update runs outside the try, so its exceptions reach the caller instead of
            // being reported here.
            string ret_stat = base.updateSensor(ref conn);


            if (ret_stat != null) return ret_stat;
            try
            {

                // Same format as saveSensor but without the "0" substitution, so a zero key or
                // value is written as an empty half. Example: 0→21 becomes "_21", which loadSensor
                // reads back as 0.
                string strCalibr = "";
                int i = 0;
                string subst = "";
                foreach (KeyValuePair<double, double> kvp in this.Calibration)
                {


                    subst = "";
                    if (i == 0)
                        subst = string.Format("{0}_{1}", kvp.Key.ToString("###.########", new CultureInfo("en-US")), kvp.Value.ToString("###.########", new CultureInfo("en-US")));
                    else
                        subst = string.Format(";{0}_{1}", kvp.Key.ToString("###.########", new CultureInfo("en-US")), kvp.Value.ToString("###.########", new CultureInfo("en-US")));


                    strCalibr += subst;

                    i++;

                }

               

                // Only the existing row is updated, so a sensor never saved through saveSensor
                // keeps no calibration here.
                string query = string.Format(@"update fm_1wiretermosensor set calibration=@calibration,calibrunit=@calibrunit where uid={0}", Uid);



                MySql.Data.MySqlClient.MySqlCommand command = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
                command.Parameters.AddWithValue("@calibration", strCalibr);
                command.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret_stat = e.Message;
            }
            return ret_stat;
        }

        /// <summary>
        /// Fits a stored reading into alarms already written for other times. Both neighbours
        /// found: continue or split the shared alarm, or link to either side. One neighbour: extend
        /// it. Neither: write a one-point alarm. Every failure is reported through fmServer.OnError.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            MySqlCommand command = new MySqlCommand("", conn);
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);
            try
            {


                // end is the nearest stored point of this sensor strictly after the reading, with
                // no time limit.
                da.SelectCommand.CommandText = string.Format(@"select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                                    this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable end = new DataTable();
                da.Fill(end);

                // start is the latest point at or before the reading, searched only within the
                // previous 14 days.
                da.SelectCommand.CommandText = string.Format(@"select * from fm_a{0} where eventtime<='{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId,EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable start = new DataTable();
                da.Fill(start);
                // The four branches below cover exclusive cases, so exactly one runs.
                if (end.Rows.Count > 0 && start.Rows.Count > 0)
                {
                    // если и начало и конец нароились
                    long uSID = long.Parse(start.Rows[0]["alarmid"].ToString());
                    // Equal ids mean the reading falls inside a single existing alarm.
                    long uEID = long.Parse(end.Rows[0]["alarmid"].ToString());
                    if (uSID == uEID)
                    { // если они одинаковые
                        // если оба парные то открываем сверху и закрываем снизу
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", uSID);
                        DataTable check_dt = new DataTable();
                        da.Fill(check_dt);
                        // Priorities are compared as integers against the stored column.
                        if ((int)pr == int.Parse(check_dt.Rows[0]["priority"].ToString()))
                        { // если приоритет не изменился - открываем сверху
                            // Same level: the reading is just linked into the surrounding alarm.
                            continueAlarm(ref conn, CoordId, EvTime, pr, uSID);
                        }
                        else // иначе - закрываем прежнее ТС и открываем новое
                        {
                            // Priority changed inside an existing alarm: the old alarm is cut at
                            // the preceding point, a one-point alarm is written for this reading,
                            // and the remainder is copied into a new alarm that takes over the
                            // rows of the old one after this reading.
                            closeAlarm(ref conn, long.Parse(start.Rows[0]["coordid"].ToString()), uSID);
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            // The copy starts at the next point's coordinate and keeps the old end
                            // coordinate, priority and text, so an open original yields an open
                            // copy.
                            reopenAlarm(ref conn, Speed, long.Parse(end.Rows[0]["coordid"].ToString()), check_dt.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(check_dt.Rows[0]["priority"].ToString()), check_dt.Rows[0]["alarmtext"].ToString(), uEID);
                        }
                    }
                    else
                    { // если разные - путаница!
                        // The neighbours belong to different alarms, so the reading may join the
                        // earlier one, the later one, both, or neither.
                        bool was_continue = false;
                        bool was_close = false;

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", uSID);
                        DataTable s_dt = new DataTable();

                        da.Fill(s_dt);

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", uEID);
                        DataTable e_dt = new DataTable();
                        da.Fill(e_dt);
                        if ((int)pr == int.Parse(s_dt.Rows[0]["priority"].ToString()))
                        {
                            // если приоритет продолжился
                            // проверяем, были ли закрытия периодов на часть времени для верхнего ТС
                            command.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                                DateTime.Parse(start.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            // Any fm_t row between the earlier point and this reading prevents
                            // joining the earlier alarm.
                            object res = command.ExecuteScalar();
                            if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                                was_continue = false; // если были, то выводим обработку в общий блок
                            else
                            {
                                // если не были - продолжаем обычную обработку
                                continueAlarm(ref conn, CoordId, EvTime, pr, uSID); // просто продолжаем прежний алгоритм
                                // An earlier alarm already closed (nonzero zend) has its end moved
                                // to this reading; an open one stays open. A null zend reads as an
                                // empty string and fails the parse.
                                long zc = 0;
                                if (s_dt.Rows[0]["zend"] != null && long.TryParse(s_dt.Rows[0]["zend"].ToString(), out zc))
                                {
                                    if (zc != 0)
                                        closeAlarm(ref conn, CoordId, uSID);
                                }
                                was_continue = true;
                            }
                        }
                        // Checked independently of the earlier alarm, so with matching priorities
                        // on both sides and no fm_t rows in either gap the reading is linked to
                        // both alarms.
                        if ((int)pr == int.Parse(e_dt.Rows[0]["priority"].ToString()))
                        {
                            // если приоритет продолжился
                            // проверяем, были ли закрытия периодов на часть времени для нижнего ТС
                            command.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                                EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(end.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            // Same fm_t test, here over the gap between this reading and the later
                            // point.
                            object res = command.ExecuteScalar();
                            if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                                was_close = false; // если были, то выводим обработку в общий блок
                            else
                            {
                                // если не были - продолжаем обычную обработку
                                continueAlarm(ref conn, CoordId, EvTime, pr, uEID); // просто продолжаем прежний алгоритм
                                // The later alarm's start is moved back to this reading.
                                updateBeginAlarm(ref conn, CoordId, uEID);
                                was_close = true;
                            }
                        }
                        // If neither side joined, the reading becomes a one-point alarm of its
                        // own.
                        if (!was_continue && !was_close)
                        {
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }

                    }
                }

                // Only an earlier neighbour exists: the same joining rules as for the earlier
                // alarm above.
                if (end.Rows.Count == 0 && start.Rows.Count > 0)
                {
                    // если есть начало, нет конца
                    // открыть сверху
                    bool was_continue = false;
                    long uSID = long.Parse(start.Rows[0]["alarmid"].ToString());

                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", uSID);
                    DataTable s_dt = new DataTable();

                    da.Fill(s_dt);
                    if ((int)pr == int.Parse(s_dt.Rows[0]["priority"].ToString()))
                    {
                        // проверяем, не были ли закрытия периодов на часть времени для верхнего ТС
                        command.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                            DateTime.Parse(start.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        object res = command.ExecuteScalar();
                        if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                            was_continue = false;
                        else
                        {
                            // если не были - продолжаем обычную обработку
                            continueAlarm(ref conn, CoordId, EvTime, pr, uSID); // просто продолжаем прежний алгоритм
                            long zc = 0;
                            if (s_dt.Rows[0]["zend"] != null && long.TryParse(s_dt.Rows[0]["zend"].ToString(), out zc))
                            {
                                if (zc != 0)
                                    closeAlarm(ref conn, CoordId, uSID);
                            }
                            was_continue = true;
                        }
                    }
                    // A different priority or fm_t rows in the gap leave a standalone one-point
                    // alarm.
                    if (!was_continue)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);

                }



                // Only a later neighbour exists: the later alarm is extended backwards under the
                // same tests.
                if (start.Rows.Count == 0 && end.Rows.Count > 0)
                {
                    // если есть конец, нет начала
                    // открыть снизу
                    bool was_close = false;
                    long uEID = long.Parse(end.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", uEID);
                    DataTable e_dt = new DataTable();

                    da.Fill(e_dt);
                    if ((int)pr == int.Parse(e_dt.Rows[0]["priority"].ToString()))
                    {
                        // проверяем, не были ли закрытия периодов на часть времени для нижнего ТС
                        command.CommandText = string.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI,
                            EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(end.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object res = command.ExecuteScalar();
                        if (res != null && !string.IsNullOrEmpty(res.ToString()) && int.Parse(res.ToString()) != 0)
                            was_close = false;
                        else
                        {
                            // если не были - продолжаем обычную обработку
                            continueAlarm(ref conn, CoordId, EvTime, pr, uEID); // просто продолжаем прежний алгоритм
                            updateBeginAlarm(ref conn, CoordId, uEID);
                            was_close = true;
                        }
                    }
                    // Otherwise a standalone one-point alarm is written.
                    if (!was_close)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);

                }



                // With no neighbours the reading becomes a one-point alarm.
                if (start.Rows.Count == 0 && end.Rows.Count == 0)
                {
                    // если нет ни начала ни конца
                    // открыть обе
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);


                }






            }
            catch (Exception ex)
            {
                // Statements run one by one without a transaction, so writes made before a failure
                // remain.
                fmServer.OnError(ex);

            }
            finally
            {

                command = null;
                da = null;
            }



        }

        /// <summary>
        /// Links one point to an alarm by inserting its coordinate, time and sensor into the
        /// per-object table fm_a{ObjectIMEI}.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {




            string setstr = @"insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";



            string query = string.Format(setstr, this.ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            MySqlCommand command = new MySqlCommand(query, conn);
            // Reopens the shared connection if it has been closed.
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            command.ExecuteNonQuery();



        }

        /// <summary>
        /// Sets the alarm's end coordinate (zend) to the given point.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {

            string query = string.Format(@"update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand command = new MySqlCommand(query, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            command.ExecuteNonQuery();

        }

        /// <summary>
        /// Writes an alarm that starts and ends at the same coordinate, using the text currently
        /// held in message, then links the point to it.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {




            string setstr = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";

            string query = string.Format(setstr, this.fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);

            MySqlCommand command = new MySqlCommand(query, conn);
            command.Parameters.AddWithValue("@alarmtext", message ?? "");
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            command.ExecuteNonQuery();



            command.CommandText = "select LAST_INSERT_ID()";

            // LAST_INSERT_ID is tracked per connection, so it must run on the same command and
            // connection as the insert to get the new alarm's uid.
            long ui = Convert.ToInt64(command.ExecuteScalar());



            const string sets = @"insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";


            query = string.Format(sets, this.ObjectIMEI, ui, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            command.CommandText = query;
            command.ExecuteNonQuery();

        }

        /// <summary>
        /// Copies an alarm under a new uid starting at ACoordId and moves the fm_a rows of old_uid
        /// after EvTime onto it. With a null ZCoordId the new alarm is left open.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            string query = "";
            // A null or DBNull end omits zend from the insert, leaving the new alarm open.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                string setstr = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                query = string.Format(setstr, this.fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                string setstr = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";
                query = string.Format(setstr, this.fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }



            MySqlCommand command = new MySqlCommand(query, conn);
            command.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            command.ExecuteNonQuery();


            command.CommandText = "select LAST_INSERT_ID()";

            long ui = Convert.ToInt64(command.ExecuteScalar());





            long new_uid = ui;


            // Only rows strictly later than EvTime move to the new alarm; earlier rows stay with
            // old_uid.
            command.CommandText = string.Format(@"update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", this.ObjectIMEI, new_uid, old_uid);
            command.Parameters.AddWithValue("@evtime", EvTime);
            command.ExecuteNonQuery();



        }

        /// <summary>
        /// Moves the alarm's start coordinate (aend) to the given point, extending the alarm
        /// backwards.
        /// </summary>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {

            string query = string.Format(@"update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand command = new MySqlCommand(query, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            command.ExecuteNonQuery();


        }
    }
}
