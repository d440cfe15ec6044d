/*
 * Builds daily counter reports and computes travelled distance and moving time for a tracked
 * object from the terminal packets stored in its own fm_t table. Raw rows are parsed into
 * Terminal_Paket objects and their times are shifted into the caller's time zone. The packets are
 * then either split into calendar days, where positive counter increments are summed and
 * calibrated through the object's counter sensors, or filtered and thinned by smallingRoute before
 * distances are added. The counter report and the windowed getDistance walk the period one zone
 * day at a time, while the CAN report reads the whole period in one query. Errors are mostly
 * passed to fmServer.OnError, and the partial result is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Runtime.Remoting;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        #region Counter day report
        /// <summary>
        /// counter day report
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public List<CounterDayReportClass> getObjectCounterReport2(fmObject obj,
            DateTime first,
            DateTime second,
            double timeZone,
            ref MySqlConnection conn,
            bool needGraph)
        {
            // Builds one CounterDayReportClass per calendar day, in the requested zone, from the
            // counter channels of the object's packets, querying the database one day-window at a
            // time. With needGraph each day also gets graph points with calibrated counter values.
            // An empty list comes back when obj is null or has no counter sensors.
            List<CounterDayReportClass> report = new List<CounterDayReportClass>();
            // serverZone is the server's own offset from UTC, measured on first; when first has
            // UTC or unspecified kind, ToLocalTime adds exactly that offset. Subtracting it means
            // every later ToLocalTime().AddHours(timeZone) lands on UTC plus the requested zone.
            // Example: with the server at +3 and +5 requested, timeZone becomes 2, and 10:00 UTC
            // becomes 13:00 and then 15:00.
            double serverZone = (first.ToLocalTime() - first).TotalHours;
            timeZone = timeZone - serverZone;
            if (obj == null) return report;

            // Only sensors of type ST_Counter are collected, and the cast relies on each of them
            // being an fmCounterSensorClass.
            List<fmCounterSensorClass> sens = new List<fmCounterSensorClass>();
            int i;
            for (i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter)
                {
                    sens.Add((fmCounterSensorClass)obj.Sensors[i]);
                }
            }
            if (sens.Count == 0) return report; // нет счетчиков

            // One parser instance is shared by every row of every window.
            LanviNo.LanviNo scr = new LanviNo.LanviNo();
            DateTime qTimeStart = first;

            // The first window runs from first to 23:59:59 of the same day in the requested zone.
            // That end is built in zone time and then shifted back by the server offset and by
            // timeZone, so it compares with the stored event times. Example at net +5: first at
            // 20:00 UTC is 01:00 of the next day in the zone, so the end is 23:59:59 of that day,
            // which is 18:59:59 UTC.
            DateTime xTime = qTimeStart.ToLocalTime(); xTime = xTime.AddHours(timeZone);
            DateTime qTimeEnd = new DateTime(xTime.Year, xTime.Month, xTime.Day, 23, 59, 59);
            qTimeEnd = qTimeEnd.ToUniversalTime();
            qTimeEnd = qTimeEnd.AddHours(-timeZone); 
            bool NeedLoop = true;
            int loopCounter = 0;
            while (NeedLoop)
            {
                // By the second pass the finally block has already moved qTimeEnd forward a day.
                // The start is then reset to zone midnight of that day rather than first plus one
                // day, so every later window covers a whole zone day and both bounds simply step
                // by one day.
                if (loopCounter == 1)
                {
                    xTime = qTimeEnd.ToLocalTime().AddHours(timeZone).Date;
                    xTime = xTime.ToUniversalTime();
                    qTimeStart = xTime.AddHours(-timeZone);
                }
                // The last window is clipped to second and NeedLoop is cleared, so the loop ends
                // after processing it. A start past the end, or a set needStopReport flag, leaves
                // at once.
                if (qTimeEnd > second)
                {
                    qTimeEnd = second;
                    NeedLoop = false;
                }
                if (qTimeStart > qTimeEnd) break;
                if (needStopReport) break;

                List<LanviNo.Terminal_Paket> glist = new List<LanviNo.Terminal_Paket>();

                try
                {
                    // Each object has its own table named fm_t followed by its IMEI. The bounds
                    // are passed as strings in fmServer.DateTimeFormat. Rows come back in
                    // ascending event time, which the day split below depends on.
                    String sql_cmd = String.Format("select * from fm_t{0} where eventtime >= @timeStart and eventtime <= @timeEnd order by eventtime asc",
                    obj.IMEI);

                    MySqlDataAdapter da = new MySqlDataAdapter(sql_cmd, conn);
                    da.SelectCommand.Parameters.AddWithValue("@timeStart", qTimeStart.ToString(fmServer.DateTimeFormat));
                    da.SelectCommand.Parameters.AddWithValue("@timeEnd", qTimeEnd.ToString(fmServer.DateTimeFormat));
                    DataTable dtb = new DataTable();
                    da.Fill(dtb);
                    // Leaving the try with continue still runs the finally block, which advances
                    // the window; without that step an empty day would be queried again forever.
                    if (dtb.Rows.Count == 0) continue;                    
                    
                    for (i = 0; i < dtb.Rows.Count; i++)
                    {
                        // needStopReport is also checked per row and per pair, so a stop request
                        // ends work inside the current window and days already closed stay in the
                        // returned report.
                        if (needStopReport) break;

                        try
                        {
                            LanviNo.Terminal_Paket tp = new LanviNo.Terminal_Paket();
                            // A row whose packet fails to parse is skipped, and an exception on a
                            // single row is swallowed, so one bad row does not end the window.
                            bool b = parsePaket((byte[])dtb.Rows[i]["paket"], obj, scr, out tp);
                            if (!b) continue;

                            #region enf_tp_newfilter
                            // Coordinates are replaced with the lat and lon columns of the row
                            // rather than the values parsed from the packet bytes.
                            if (tp.GPSData != null)
                            {
                                tp.GPSData.Latitude = (double)dtb.Rows[i]["lat"];
                                tp.GPSData.Longitude = (double)dtb.Rows[i]["lon"];
                            }
                            // Packet time is moved into the requested zone, so the Date
                            // comparisons below split days in that zone, not in UTC.
                            tp.Time = tp.Time.ToLocalTime(); tp.Time = tp.Time.AddHours(timeZone);
                            LanviNo.Terminal_Paket tp_ = tp;
                            // tp_ is what gets kept, so anything editTPExtPowerDepence assigns
                            // through the ref argument ends up in glist. Only packets that then
                            // carry ExtendedData are kept, since the counters are read from it.
                            fmUtils.editTPExtPowerDepence(ref tp_, obj);
                            #endregion

                            if (sens.Count > 0)
                            {
                                if (tp_.ExtendedData != null) glist.Add(tp_);
                            }
                        }
                        catch (Exception exxxx) {}
                    }

                    //=======================================
                    // glist - сформирован список пакетов
                    //=======================================
                    if (glist.Count <= 1) continue;

                    //===================
                    // разбиение по датам
                    //===================
                    List<LanviNo.Terminal_Paket> listOneDay = new List<LanviNo.Terminal_Paket>();
                    // Per-day sums of positive counter increments for channels 1 to 4; they are
                    // cleared each time a day is closed.
                    long cTel_1 = 0;
                    long cTel_2 = 0;
                    long cTel_3 = 0;
                    long cTel_4 = 0;

                    if (glist.Count <= 1) continue;

                    //=============
                    // переменные для рассчета графика
                    //=============
                    fmGraphInfoClass graph = new fmGraphInfoClass();
                    graph.normListPoint = new List<fmGraphPointClass>();
                    long initCounterVAL = 0; // начальное значение счетчика для графика

                    // When summTeltCount is set, counter 1 is turned into a running total. Each
                    // packet's value is added to the previous running value. Example: raw 5, 3, 4
                    // becomes 5, 8, 12.
                    if (obj.summTeltCount)
                    {
                        for (i = 0; i < glist.Count; i++)
                        {
                            if (glist[i].ExtendedData != null)
                            {
                                glist[i].ExtendedData.setCounter(1, initCounterVAL + glist[i].ExtendedData.getCounter(1));
                                initCounterVAL = glist[i].ExtendedData.getCounter(1);
                            }
                        }
                    }

                    // Walks consecutive packet pairs. A pair on the same date adds its counter
                    // differences to the current day, and a change of date, or the last pair,
                    // closes the day.
                    for (i = 0; i < glist.Count - 1; i++)
                    {
                        if (needStopReport) break;

                        try
                        {
                            #region Разбиение по датам
                            if (glist[i].Time.Date == glist[i + 1].Time.Date)    // если одинаковые даты
                            {
                                if (glist[i].ExtendedData != null && glist[i + 1].ExtendedData != null)
                                {
                                    // Only positive steps are summed, so a counter that resets or
                                    // falls back does not reduce the day total. Example: counter 1
                                    // reads 100, 130, 125, 140 on one day; the steps 30, -5 and 15
                                    // give cTel_1 = 45.
                                    long m_tel1 = glist[i + 1].ExtendedData.getCounter(1) - glist[i].ExtendedData.getCounter(1);
                                    if (m_tel1 > 0) cTel_1 += m_tel1;
                                    //=============
                                    // создание маски для графика
                                    //=============
                                    fmGraphPointClass gp = new fmGraphPointClass();
                                    // Each graph point holds the raw counter values of the earlier
                                    // packet of the pair; they are calibrated only when the day is
                                    // closed.
                                    gp.X = glist[i].Time;
                                    gp.Y = glist[i].ExtendedData.getCounter(1);
                                    // Channels 2 to 4 are summed and plotted only when the object
                                    // has more than one counter sensor; with a single counter
                                    // their sums and graph values stay zero.
                                    if (sens.Count > 1)
                                    {
                                        m_tel1 = glist[i + 1].ExtendedData.getCounter(2) - glist[i].ExtendedData.getCounter(2);
                                        if (m_tel1 > 0) cTel_2 += m_tel1;
                                        gp.Y2 = glist[i].ExtendedData.getCounter(2);

                                        m_tel1 = glist[i + 1].ExtendedData.getCounter(3) - glist[i].ExtendedData.getCounter(3);
                                        if (m_tel1 > 0) cTel_3 += m_tel1;
                                        gp.Y3 = glist[i].ExtendedData.getCounter(3);

                                        m_tel1 = glist[i + 1].ExtendedData.getCounter(4) - glist[i].ExtendedData.getCounter(4);
                                        if (m_tel1 > 0) cTel_4 += m_tel1;
                                        gp.Y4 = glist[i].ExtendedData.getCounter(4);
                                    }

                                    // listOneDay collects the earlier packet of each same-day
                                    // pair. Its first entry supplies the day and the start
                                    // readings, and its last entry the end readings.
                                    listOneDay.Add(glist[i]);
                                    graph.normListPoint.Add(gp);
                                }
                            }

                            // A day is closed when the next packet falls on another date, or at
                            // the last pair, so the final day is reported too.
                            if (glist[i].Time.Date != glist[i + 1].Time.Date || i == glist.Count - 2)
                            {
                                CounterDayReportClass cdr = new CounterDayReportClass();
                                // Day is the date part of the first collected packet, already in
                                // the requested zone.
                                cdr.Day = listOneDay[0].Time.Date;

                                int ii;
                                for (ii = 0; ii < sens.Count; ii++)
                                {
                                    // Sensor ids 26, 27, 47 and 48 are tied to counter channels 1,
                                    // 2, 3 and 4 for start, end and total values. A counter sensor
                                    // with any other id adds nothing to the row.
                                    if (sens[ii].SensorId == 26)
                                    {
                                        cdr.StartCounter1Value = sens[ii].getCalibrValue(listOneDay[0].ExtendedData.getCounter(1));
                                        cdr.Counter1Id = sens[ii].SensorId;
                                    }
                                    if (sens[ii].SensorId == 27)
                                    {
                                        cdr.StartCounter2Value = sens[ii].getCalibrValue(listOneDay[0].ExtendedData.getCounter(2));
                                        cdr.Counter2Id = sens[ii].SensorId;
                                    }
                                    if (sens[ii].SensorId == 47)
                                    {
                                        cdr.StartCounter3Value = sens[ii].getCalibrValue(listOneDay[0].ExtendedData.getCounter(3));
                                        cdr.Counter3Id = sens[ii].SensorId;
                                    }
                                    if (sens[ii].SensorId == 48)
                                    {
                                        cdr.StartCounter4Value = sens[ii].getCalibrValue(listOneDay[0].ExtendedData.getCounter(4));
                                        cdr.Counter4Id = sens[ii].SensorId;
                                    }

                                    if (sens[ii].SensorId == 26)
                                    {
                                        cdr.EndCounter1Value = sens[ii].getCalibrValue(listOneDay[listOneDay.Count - 1].ExtendedData.getCounter(1));
                                        cdr.Counter1Id = sens[ii].SensorId;
                                    }
                                    if (sens[ii].SensorId == 27)
                                    {
                                        cdr.EndCounter2Value = sens[ii].getCalibrValue(listOneDay[listOneDay.Count - 1].ExtendedData.getCounter(2));
                                        cdr.Counter2Id = sens[ii].SensorId;
                                    }
                                    if (sens[ii].SensorId == 47)
                                    {
                                        cdr.EndCounter3Value = sens[ii].getCalibrValue(listOneDay[listOneDay.Count - 1].ExtendedData.getCounter(3));
                                        cdr.Counter3Id = sens[ii].SensorId;
                                    }
                                    if (sens[ii].SensorId == 48)
                                    {
                                        cdr.EndCounter4Value = sens[ii].getCalibrValue(listOneDay[listOneDay.Count - 1].ExtendedData.getCounter(4));
                                        cdr.Counter4Id = sens[ii].SensorId;
                                    }


                                    // The day total and, with needGraph, every graph point of the
                                    // sensor's channel go through that sensor's calibration. The
                                    // graph values are overwritten in place.
                                    if (sens[ii].SensorId == 26)
                                    {
                                        cdr.Counter1Value = sens[ii].getCalibrValue(cTel_1);
                                        if (needGraph)
                                        {
                                            for (int gg = 0; gg < graph.normListPoint.Count; gg++)
                                            {
                                                double norm_out = sens[ii].getCalibrValue(graph.normListPoint[gg].Y);
                                                graph.normListPoint[gg].Y = norm_out;
                                            }
                                        }
                                    }
                                    //добавление второго, третьего и четвертого телеметрических каналов
                                    if (sens[ii].SensorId == 27)
                                    {
                                        cdr.Counter2Value = sens[ii].getCalibrValue(cTel_2);
                                        if (needGraph)
                                        {
                                            for (int gg = 0; gg < graph.normListPoint.Count; gg++)
                                            {
                                                double norm_out = sens[ii].getCalibrValue(graph.normListPoint[gg].Y2);
                                                graph.normListPoint[gg].Y2 = norm_out;
                                            }
                                        }
                                    }
                                    if (sens[ii].SensorId == 47)
                                    {
                                        cdr.Counter3Value = sens[ii].getCalibrValue(cTel_3);
                                        if (needGraph)
                                        {
                                            for (int gg = 0; gg < graph.normListPoint.Count; gg++)
                                            {
                                                double norm_out = sens[ii].getCalibrValue(graph.normListPoint[gg].Y3);
                                                graph.normListPoint[gg].Y3 = norm_out;
                                            }
                                        }
                                    }
                                    if (sens[ii].SensorId == 48)
                                    {
                                        cdr.Counter4Value = sens[ii].getCalibrValue(cTel_4);
                                        if (needGraph)
                                        {
                                            for (int gg = 0; gg < graph.normListPoint.Count; gg++)
                                            {
                                                double norm_out = sens[ii].getCalibrValue(graph.normListPoint[gg].Y4);
                                                graph.normListPoint[gg].Y4 = norm_out;
                                            }
                                        }
                                    }
                                }

                                // The graph is attached only when needGraph is set; otherwise
                                // cdr.Graph keeps whatever default the class gives it.
                                if (needGraph) cdr.Graph = graph;

                                report.Add(cdr);

                                //обнуление счетчиков для следующей итерации
                                listOneDay.Clear();
                                // A fresh graph object is started for the next day, so the one
                                // just attached is not changed by later points.
                                graph = new fmGraphInfoClass();
                                cTel_1 = 0; cTel_2 = 0; cTel_3 = 0; cTel_4 = 0;
                            }
                            #endregion Разбиение по датам
                        }
                        catch (Exception e) {fmServer.OnError(e); }
                    }

                    dtb = null;
                    da = null;
                }
                catch (Exception e) { fmServer.OnError(e); }
                finally
                {
                    // The finally block moves both bounds forward one day even after continue or
                    // an error. This keeps the loop moving toward second.
                    qTimeStart = qTimeStart.AddDays(1);
                    qTimeEnd = qTimeEnd.AddDays(1);
                    loopCounter++;
                }
            }

            return report;
        }
        #endregion Counter day report
        #region Counter day report
        /// <summary>
        /// counter day report
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public List<CounterDayReportClass> getObjectCANReport(fmObject obj,
            DateTime first,
            DateTime second,
            double timeZone,
            ref MySqlConnection conn)
        {
            // Works like the counter report, but reads the whole range first to second in one
            // query without day windows and removes GPS fluctuation. It fills only counter slots 1
            // and 2 from the first two counter sensors. first and second reach the query
            // unchanged, while packet times are still shifted into the requested zone.
            List<CounterDayReportClass> report = new List<CounterDayReportClass>();
            double serverZone = (first.ToLocalTime() - first).TotalHours;
            timeZone = timeZone - serverZone;
            if (obj == null) return report;

            List<fmCounterSensorClass> sens = new List<fmCounterSensorClass>();
            int i;
            for (i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter)
                {
                    sens.Add((fmCounterSensorClass)obj.Sensors[i]);
                }
            }

            // When the object has no counter sensors no packet is kept, so glist stays empty and
            // the report comes back empty.
            LanviNo.LanviNo scr = new LanviNo.LanviNo();
                List<LanviNo.Terminal_Paket> glist = new List<LanviNo.Terminal_Paket>();

                try
                {
                    //комманда, которая возаращает все пакеты из диапазона
                    String sql_cmd = String.Format("select * from fm_t{0} where eventtime >= @timeStart and eventtime <= @timeEnd order by eventtime",
                    obj.IMEI);

                    MySqlDataAdapter da = new MySqlDataAdapter(sql_cmd, conn);
                    da.SelectCommand.Parameters.AddWithValue("@timeStart", first.ToString(fmServer.DateTimeFormat));
                    da.SelectCommand.Parameters.AddWithValue("@timeEnd", second.ToString(fmServer.DateTimeFormat));
                    DataTable dtb = new DataTable();
                    da.Fill(dtb);
                    
                    //Анализ пакета начало
                    for (i = 0; i < dtb.Rows.Count; i++)
                    {
                        try
                        {
                            LanviNo.Terminal_Paket tp = new LanviNo.Terminal_Paket();
                            bool b = parsePaket((byte[])dtb.Rows[i]["paket"], obj, scr, out tp);
                            if (!b) continue;

                            if (tp.GPSData != null)
                            {
                                tp.GPSData.Latitude = (double)dtb.Rows[i]["lat"];
                                tp.GPSData.Longitude = (double)dtb.Rows[i]["lon"];
                            }
                            tp.Time = tp.Time.ToLocalTime(); tp.Time = tp.Time.AddHours(timeZone);
                            LanviNo.Terminal_Paket tp_ = tp;
                            fmUtils.editTPExtPowerDepence(ref tp_,obj);

                            // Unlike the counter report, packets are kept whether or not they
                            // carry ExtendedData; pairs without it are passed over in the day
                            // loop.
                            if (sens.Count > 0)
                            {
                                glist.Add(tp_);
                            }
                        }
                        catch (Exception e) { }
                    }

                    // The list returned by ExcludeGPSFluctuation replaces glist. The packet times
                    // it sees are already shifted into the requested zone.
                    glist = obj.ExcludeGPSFluctuation(glist);

                    //Анализ пакета конец

                    List<LanviNo.Terminal_Paket> listOneDay = new List<LanviNo.Terminal_Paket>();
                    long tel1 = 0;
                    long tel2 = 0;
                    long tel3 = 0;
                    // tel3 carries the running value for the same cumulative conversion of counter
                    // 1 that the counter day report does with summTeltCount.
                    if (obj.summTeltCount)
                    {
                        for (i = 0; i < glist.Count; i++)
                        {
                            if (glist[i].ExtendedData != null)
                            {
                                glist[i].ExtendedData.setCounter(1, tel3 + glist[i].ExtendedData.getCounter(1));
                                tel3 = glist[i].ExtendedData.getCounter(1);
                            }
                        }
                    }
                    for (i = 0; i < glist.Count - 1; i++)
                    {
                        try
                        {
                            if (glist[i].Time.Date == glist[i + 1].Time.Date)    // если одинаковые даты
                            {
                                if (glist[i].ExtendedData != null && glist[i + 1].ExtendedData != null)
                                {
                                    // Increments of counters 1 and 2 are summed per day, dropping
                                    // negative steps, whatever the sensor ids of the object are.
                                    long m_tel1 = glist[i + 1].ExtendedData.getCounter(1) - glist[i].ExtendedData.getCounter(1);
                                    if (m_tel1 > 0) tel1 += m_tel1;
                                    long m_tel2 = glist[i + 1].ExtendedData.getCounter(2) - glist[i].ExtendedData.getCounter(2);
                                    if (m_tel2 > 0) tel2 += m_tel2;
                                    listOneDay.Add(glist[i]);
                                }
                            }

                            if (glist[i].Time.Date != glist[i + 1].Time.Date || i == glist.Count - 2)
                            {
                                CounterDayReportClass cdr = new CounterDayReportClass();
                                // Day keeps the full time of the first packet of the day, not just
                                // its date.
                                cdr.Day = listOneDay[0].Time;

                                int ii;
                                for (ii = 0; ii < sens.Count; ii++)
                                {
                                    // Sensors are matched by position: the first counter sensor
                                    // fills slot 1 and the second fills slot 2. The channel read
                                    // for start and end values is SensorId minus 25, so id 26
                                    // reads channel 1 and id 27 reads channel 2. Sensors after the
                                    // second are ignored.
                                    if (listOneDay[0].ExtendedData != null)
                                    {
                                        if (ii==0)
                                        {
                                            cdr.StartCounter1Value = sens[ii].getCalibrValue(listOneDay[0].ExtendedData.getCounter(sens[ii].SensorId-25));
                                            cdr.Counter1Id = sens[ii].SensorId;
                                        }
                                        if (ii == 1)
                                        {
                                            cdr.StartCounter2Value = sens[ii].getCalibrValue(listOneDay[0].ExtendedData.getCounter(sens[ii].SensorId - 25));
                                            cdr.Counter2Id = sens[ii].SensorId;
                                        }
                                    }
                                    if (listOneDay[listOneDay.Count - 1].ExtendedData != null)
                                    {
                                        if (ii==0)
                                        {
                                            cdr.EndCounter1Value = sens[ii].getCalibrValue(listOneDay[listOneDay.Count - 1].ExtendedData.getCounter(sens[ii].SensorId - 25));
                                            cdr.Counter1Id = sens[ii].SensorId;
                                        }
                                        if (ii == 1)
                                        {
                                            cdr.EndCounter2Value = sens[ii].getCalibrValue(listOneDay[listOneDay.Count - 1].ExtendedData.getCounter(sens[ii].SensorId - 25));
                                            cdr.Counter2Id = sens[ii].SensorId;
                                        }
                                    }

                                    // Day totals come from tel1 and tel2, which were taken from
                                    // channels 1 and 2, and each is calibrated with the sensor at
                                    // the same position.
                                    if (ii == 0) cdr.Counter1Value = sens[ii].getCalibrValue(tel1);
                                    if (ii == 1) cdr.Counter2Value = sens[ii].getCalibrValue(tel2);
                                }

                                report.Add(cdr);

                                // The day's packets and totals are cleared so the next day starts
                                // from zero.
                                listOneDay.Clear();
                                tel1 = 0;
                                tel2 = 0;
                            }
                        }
                        catch (Exception e) { fmServer.OnError(e); }
                    }
                    dtb = null;
                    da = null;
                }
                catch (Exception e) { fmServer.OnError(e); }
            return report;
        }
        #endregion Counter day report
        #region calc distance
        /// <summary>
        /// Adds up the distance between first and second in day windows of the requested zone.
        /// startTime is the first movement time found and stopTime the last one. An error is passed
        /// to fmServer.OnError, and the distance summed so far is returned.
        /// </summary>
        public double getDistance(DateTime first, DateTime second, out DateTime startTime, out DateTime stopTime,
            fmObject obj,
            double timeZone,
            ref MySqlConnection conn,
            bool needCorrectGPS)
        {
            double distance = 0;
            startTime = DateTime.MinValue;
            stopTime = DateTime.MinValue;

            try
            {
                // The same server-offset correction as in the counter report, so packet times and
                // window bounds agree on the requested zone.
                double serverZone = (first.ToLocalTime() - first).TotalHours;
                timeZone = timeZone - serverZone;

                DateTime qTimeStart = first;
                DateTime xTime = qTimeStart.ToLocalTime(); xTime = xTime.AddHours(timeZone);
                DateTime qTimeEnd = new DateTime(xTime.Year, xTime.Month, xTime.Day, 23, 59, 59);
                qTimeEnd = qTimeEnd.ToUniversalTime();
                qTimeEnd = qTimeEnd.AddHours(-timeZone); 
                bool NeedLoop = true;
                int loopCounter = 0;
                while (NeedLoop)
                {
                    // The window logic matches the counter report: the first window ends at zone
                    // midnight, later ones are whole zone days, and the last is clipped to second.
                    if (loopCounter == 1)
                    {
                        xTime = qTimeEnd.ToLocalTime().AddHours(timeZone).Date;
                        xTime = xTime.ToUniversalTime();
                        qTimeStart = xTime.AddHours(-timeZone); 
                    }
                    if (qTimeEnd > second)
                    {
                        qTimeEnd = second;
                        NeedLoop = false;
                    }
                    if (qTimeStart > qTimeEnd) break;

                    // getGPSPackets loads each window's packets; with needCorrectGPS they go
                    // through ExcludeGPSFluctuation first.
                    List<LanviNo.Terminal_Paket> glist = getGPSPackets(obj, qTimeStart, qTimeEnd, ref conn);

                    if (needCorrectGPS) glist = obj.ExcludeGPSFluctuation(glist);

                    DateTime st_ = DateTime.MinValue;
                    DateTime sp_ = DateTime.MinValue;
                    // stopTime takes the stop time of the last window that has one. startTime
                    // keeps the first window's start that is not MinValue.
                    distance += getDistance(glist, out st_, out sp_, obj, true);
                    if (startTime == DateTime.MinValue) startTime = st_;
                    if (sp_ != DateTime.MinValue) stopTime = sp_;

                    // There is no finally block here, so an exception in one window ends the whole
                    // loop through the outer catch.
                    qTimeStart = qTimeStart.AddDays(1);
                    qTimeEnd = qTimeEnd.AddDays(1);

                    loopCounter++;
                }
            }
            catch (Exception e) { fmServer.OnError(e); }

            return distance;
        }

        /// <summary>
        /// рассчитывает дистанцию между координатами (метры) + сезкестр вычислений
        /// </summary>
        /// <param name="pakets"></param>
        /// <returns></returns>
        public double getDistance(List<LanviNo.Terminal_Paket> pakets,
            out DateTime startTime, out DateTime stopTime,
            fmObject obj,
            bool countLast)
        {
            // Sums the distance over one packet list using one of three modes chosen by obj flags,
            // and records the times of the first and last packets moving faster than correctSpeed.
            // The result is scaled by distanceQualifier when that is positive.
            double distance = 0.0;

            startTime = DateTime.MinValue;
            stopTime = DateTime.MinValue;

            try
            {
                LanviNo.Terminal_Paket startP = null;
                LanviNo.Terminal_Paket stopP = null;

                double speedFilter = obj.correctSpeed;
                double distanceFilter = obj.correctDist;

                // newPList keeps only packets with valid GPS, so packets without GPS data or with
                // invalid state affect neither the distance nor the start and stop times.
                List<LanviNo.Terminal_Paket> newPList = new List<LanviNo.Terminal_Paket>();
                for (int i = 0; i < pakets.Count; i++)
                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                    {
                        newPList.Add(pakets[i]);

                        // A packet counts as moving when its speed is above correctSpeed. startP
                        // is the first moving packet and stopP the last one. In geometric and
                        // odometer modes, the final packet of the list becomes stopP only when
                        // countLast is true.
                        if (pakets[i].GPSData.Speed > speedFilter)
                        {
                            if (startP == null) startP = pakets[i];
                            if (!obj.useSpeedforDist)
                            {
                                if (i < pakets.Count - 1) stopP = pakets[i];
                                else if (countLast) stopP = pakets[i];
                            }
                            else stopP = pakets[i];
                        }
                    }

                CountDistanceClass cdc = new CountDistanceClass();
                // Geometric mode: the route is thinned by smallingRoute and the distances between
                // consecutive remaining points are added. Altitude enters only with
                // useAltitudeForDist; otherwise both heights are passed as 0.
                if (!obj.useSpeedforDist && !obj.distOnOdo)
                {
                    newPList = smallingRoute(newPList, obj);

                    for (int i = 0; i < newPList.Count - 1; i++)
                    {
                        if (!obj.useAltitudeForDist)
                            distance += cdc.Distance(newPList[i].GPSData.Latitude, newPList[i].GPSData.Longitude,
                                    newPList[i + 1].GPSData.Latitude, newPList[i + 1].GPSData.Longitude, 0.0, 0.0);
                        else
                            distance += cdc.Distance(newPList[i].GPSData.Latitude, newPList[i].GPSData.Longitude,
                                newPList[i + 1].GPSData.Latitude, newPList[i + 1].GPSData.Longitude,
                                newPList[i].GPSData.Altitude, newPList[i + 1].GPSData.Altitude);
                    }
                }
                else
                {
                    // Odometer mode adds each thinned packet's LastDistance. A packet with the
                    // same time and the same LastDistance as the previous counted one is treated
                    // as a repeat: its LastDistance is set to 0 on the packet itself and adds
                    // nothing. Example: two packets at 12:00:00 that both report 150 add 150, not
                    // 300.
                    if (obj.distOnOdo)
                    {
                        newPList = smallingRoute(newPList, obj);
                        DateTime db1 = DateTime.MinValue;
                        double db2 = 0.0;
                        for (int i = 0; i < newPList.Count; i++)
                        {
                            bool good = true;
                            if (newPList[i].GPSData.LastDistance != 0.0)
                            {
                                if (db1 == newPList[i].Time)
                                {
                                    if (db2 == newPList[i].GPSData.LastDistance)
                                    {
                                        newPList[i].GPSData.LastDistance = 0.0;
                                        good = false;
                                    }
                                }
                                if (good) db2 = newPList[i].GPSData.LastDistance;
                                distance += newPList[i].GPSData.LastDistance;
                                db1 = newPList[i].Time;
                            }
                        }
                    }
                    // Speed mode takes the later packet's speed as km/h, turns it into metres per
                    // second, and multiplies it by the gap to the previous packet; gaps over 600 s
                    // are skipped. Example: 36 km/h over 30 s adds 10 × 30 = 300. With distOnOdo
                    // also set, this result replaces the odometer sum. Without distOnOdo it works
                    // on the unthinned list.
                    if (obj.useSpeedforDist)
                    {
                        double averDistSpS = 0.0;
                        for (int i = 0; i < newPList.Count - 1; i++)
                        {
                            if (Math.Abs((newPList[i + 1].Time - newPList[i].Time).TotalSeconds) <= 600.0)
                            {
                                double dst = (newPList[i + 1].GPSData.Speed * 1000 / 3600) *
                                    Math.Abs((newPList[i + 1].Time - newPList[i].Time).TotalSeconds);
                                averDistSpS += dst;
                            }
                        }
                        distance = averDistSpS;
                    }
                }

                if (startP != null) startTime = startP.Time;
                if (stopP != null) stopTime = stopP.Time;

                // A distanceQualifier of zero or less leaves the distance unscaled.
                if (obj.distanceQualifier > 0) distance *= obj.distanceQualifier;
            }
            catch (Exception exx) { fmServer.OnError(exx); }

            return distance;
        }

        /// <summary>
        /// Thins a packet route by dropping stationary points that add no movement. It slides a
        /// window of three valid points (previous, middle, next) and decides whether to keep the
        /// middle one. The first valid point is kept, and the last middle point is appended at the
        /// end.
        /// </summary>
        private List<LanviNo.Terminal_Paket> smallingRoute(List<LanviNo.Terminal_Paket> oldCoords,
            fmObject obj)
        {
            List<LanviNo.Terminal_Paket> newCoords = new List<LanviNo.Terminal_Paket>();
            int kk = 0;
            LanviNo.Terminal_Paket pktN = null;
            LanviNo.Terminal_Paket pktN_1 = null;
            LanviNo.Terminal_Paket pktN_2 = null;

            CountDistanceClass cdc = new CountDistanceClass();
            // The first and second valid points are searched only up to the next-to-last packet,
            // so the last packet can never be one of them. With fewer than two found, the result
            // holds at most the first point.
            for (int i = 0; i < oldCoords.Count - 1; i++)
            {
                if (oldCoords[i].GPSData != null && oldCoords[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                {
                    kk = i;
                    newCoords.Add(oldCoords[kk]);
                    pktN_1 = oldCoords[kk];
                    break;
                }
            }
            if (pktN_1 == null) return newCoords;

            for (int i = kk + 1; i < oldCoords.Count - 1; i++)
            {
                if (oldCoords[i].GPSData != null && oldCoords[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                {
                    kk = i;
                    pktN = oldCoords[kk];
                    break;
                }
            }
            if (pktN == null) return newCoords;

            for (int i = kk + 1; i < oldCoords.Count; i++)
            {
                if (oldCoords[i].GPSData == null)
                {
                    continue;
                }

                // The middle point is kept when it is moving (speed above correctSpeed), or when
                // it is stationary but either neighbour is moving, so the edges of a stop stay on
                // the route, or when it lies more than correctDist from the previous point.
                // Example with correctSpeed 5 and correctDist 20: speeds 0, 0, 0 with points 8 m
                // apart drop the middle point, while speeds 0, 0, 12 keep it.
                if (oldCoords[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                {
                    pktN_2 = oldCoords[i];

                    double speedFilter = obj.correctSpeed;
                    double distanceFilter = obj.correctDist;
                    if (pktN.GPSData != null)
                    {
                        if (pktN.GPSData.Speed <= speedFilter)
                        {
                            if (pktN_1.GPSData.Speed > speedFilter || pktN_2.GPSData.Speed > speedFilter)
                            {
                                newCoords.Add(pktN);
                            }
                            else
                            {
                                // Distance is measured to the previous valid point whether or not
                                // that point was kept, so drift in steps each under correctDist is
                                // dropped even when the steps add up to more.
                                double dst = cdc.Distance(pktN.GPSData.Latitude, pktN.GPSData.Longitude,
                                    pktN_1.GPSData.Latitude, pktN_1.GPSData.Longitude, 0, 0);
                                if (dst > obj.correctDist) newCoords.Add(pktN);
                            }
                        }
                        else newCoords.Add(pktN);
                    }
                    // The window slides one valid point forward; pktN_1 advances even when the
                    // middle point was dropped.
                    pktN_1 = pktN;
                    pktN = pktN_2;
                }
            }
            // After the loop pktN is the last valid point. It is appended unless it is already the
            // last kept one, so the route ends at the final valid position. newCoords has at least
            // the first point here.
            if (newCoords[newCoords.Count-1] != pktN) newCoords.Add(pktN);
            return newCoords;
        }

        /// <summary>
        /// Applies the same thinning to track points. A point whose Reason is BR_InvalidGPS is
        /// skipped, and every other point's Packet is parsed with Razbor to get its speed and
        /// position. Points that fail to parse are skipped as well, and the result holds the track
        /// points, not the parsed packets.
        /// </summary>
        public List<fmTrackPoint> smallingRoute(List<fmTrackPoint> oldCoords,
            fmObject obj)
        {
            int kk = 0;
            LanviNo.Terminal_Paket pktN = null;
            fmTrackPoint pktN_ = null;
            LanviNo.Terminal_Paket pktN_1 = null;
            fmTrackPoint pktN_1_ = null;
            LanviNo.Terminal_Paket pktN_2 = null;
            fmTrackPoint pktN_2_ = null;

            List<fmTrackPoint> newCoords = new List<fmTrackPoint>();
            CountDistanceClass cdc = new CountDistanceClass();

            LanviNo.LanviNo scr = new LanviNo.LanviNo();
            for (int i = 0; i < oldCoords.Count - 1; i++)
            {
                if (oldCoords[i].Reason != fmBindReasonsEnum.BR_InvalidGPS)
                {
                    kk = i;
                    if (scr.Razbor(oldCoords[kk].Packet, out pktN_1) )
                    {
                        newCoords.Add(oldCoords[kk]);
                        pktN_1_ = oldCoords[kk];
                        break;
                    }
                    // Clearing the out value after a failed parse makes the null check after the
                    // loop show whether any point parsed.
                    pktN_1 = null;
                }
            }
            if (pktN_1 == null) return newCoords;

            for (int i = kk + 1; i < oldCoords.Count - 1; i++)
            {
                if (oldCoords[i].Reason != fmBindReasonsEnum.BR_InvalidGPS)
                {
                    kk = i;
                    if (scr.Razbor(oldCoords[kk].Packet, out pktN) )
                    {
                        pktN_ = oldCoords[kk];
                        break;
                    }
                    pktN = null;
                }
            }
            if (pktN == null) return newCoords;

            for (int i = kk + 1; i < oldCoords.Count; i++)
            {
                if (oldCoords[i].Reason == fmBindReasonsEnum.BR_InvalidGPS)
                {
                    continue;
                }

                if (!scr.Razbor(oldCoords[i].Packet, out pktN_2))
                {
                    // A point that fails to parse is skipped, and the window keeps its previous
                    // two points.
                    pktN_2 = null;
                    continue;
                }

                {
                    pktN_2_ = oldCoords[i];

                    double speedFilter = obj.correctSpeed;
                    double distanceFilter = obj.correctDist;
                    if (pktN.GPSData != null)
                    {
                        if (pktN.GPSData.Speed <= speedFilter)
                        {
                            if (pktN_1.GPSData.Speed > speedFilter || pktN_2.GPSData.Speed > speedFilter)
                            {
                                newCoords.Add(pktN_);
                            }
                            else
                            {
                                double dst = cdc.Distance(pktN.GPSData.Latitude, pktN.GPSData.Longitude,
                                    pktN_1.GPSData.Latitude, pktN_1.GPSData.Longitude, 0, 0);
                                // A stationary point kept for its distance has its Lat and Lon
                                // overwritten with the parsed GPS position before it is added.
                                // Points kept for other reasons keep their stored coordinates.
                                if (dst > obj.correctDist) 
                                {
                                    pktN_.Lat = pktN.GPSData.Latitude; pktN_.Lon = pktN.GPSData.Longitude;
                                    newCoords.Add(pktN_);
                                }
                            }
                        }
                        else newCoords.Add(pktN_);
                    }
                    pktN_1 = pktN;
                    pktN = pktN_2;

                    pktN_1_ = pktN_;
                    pktN_ = pktN_2_;
                }
            }
            // The same closing step as in the packet version, comparing track point references.
            if (newCoords[newCoords.Count - 1] != pktN_) newCoords.Add(pktN_);
	        return newCoords;
        }
        #endregion
        #region calc run time
        /// <summary>
        /// Totals moving time in a packet list. A run starts at the first valid packet above
        /// correctSpeed and ends at the next valid packet at or below it, and the time between
        /// those two packets is counted. Packets without GPS data or with invalid GPS neither start
        /// nor end a run. Example: speeds 0 at 10:00, 20 at 10:01, 30 at 10:05 and 0 at 10:07 give
        /// 6 minutes.
        /// </summary>
        public TimeSpan getRunTime(List<LanviNo.Terminal_Paket> pkts, fmObject obj)
        {
            TimeSpan trueTimeOnMove = new TimeSpan(0, 0, 0);

            DateTime timeStart = new DateTime();
            bool startTimer = false;
            int allTime = 0;

            double speedFilter = obj.correctSpeed;

            for (int i = 0; i < pkts.Count; i++)
            {
                if (pkts[i].GPSData == null)
                {
                    continue;
                }

                if (pkts[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                {
                    bool isSpeed = pkts[i].GPSData.Speed > speedFilter;
                    if (isSpeed)
                    {
                        if (!startTimer)
                        {
                            startTimer = true;
                            timeStart = pkts[i].Time;
                        }
                        allTime++;
                    }
                    else
                    {
                        if (startTimer)
                        {
                            trueTimeOnMove += (pkts[i].Time - timeStart);
                            startTimer = false;
                        }
                    }
                }

            }
            try
            {
                //если до конца данных движения не было, то плюсуем
                if (startTimer)
                {
                    // A run still open at the end is closed at the last valid packet, adding its
                    // time from the run start when that is positive. A run that began on the last
                    // valid packet adds nothing.
                    for (int i = pkts.Count - 1; i >= 0; i--)
                    {
                        if (pkts[i].GPSData != null && pkts[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                        {
                            if ((pkts[i].Time - timeStart).TotalMinutes > 0) trueTimeOnMove += (pkts[i].Time - timeStart);
                            break;
                        }
                    }
                }
            }
            catch {}
            return trueTimeOnMove;
        }
        #endregion
    }
}
