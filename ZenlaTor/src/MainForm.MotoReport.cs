/*
 * Handles the main form's menu and toolbar actions and builds a per-day report of distance, run
 * time and engine hours for one tracked object. Most click handlers first check the server
 * connection, and some also check admin rights, then open a child form with the shared client and
 * group data. getObjectMotoReport loads the object's raw packets for a period, parses them with
 * LanviNo and shifts their times into the requested time zone. It then pads the list with packets
 * at the period bounds and splits it into calendar days. Each day goes to fmReportsClass for
 * distance and run time, and to getMotoHours, which sums the intervals where the engine-hours
 * input is on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using FM_Library;
using System.Data;
using LanviNo;
using System.IO;
using System.Collections.Generic;

namespace ZenlaTor
{
    public partial class MainForm : Form
    {
        #region Actions
        #region TelriNix panel

        /// <summary>
        /// Loads every card type for this login and opens a non-modal search form 120 pixels above
        /// the cursor. Server or form errors are passed to OnError rather than thrown on.
        /// </summary>
        private void telriNixSearchEventButton_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            try
            {
                Hashtable toolObjects = client.getAllKUSPCardTypes(Login);
                fmSearchKUSPCardForm searchKUSPCardForm = new fmSearchKUSPCardForm(this, toolObjects);
                searchKUSPCardForm.SetDesktopLocation(Cursor.Position.X,
                    Cursor.Position.Y - 120);
                searchKUSPCardForm.Show(this);
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        /// <summary>
        /// Fetches the same card-type table as the search button and hands it to a non-modal report
        /// form.
        /// </summary>
        private void telriNixStatisttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            System.Collections.Hashtable toolObjects = client.getAllKUSPCardTypes(Login);
            fmKUSPReportForm reportForm = new fmKUSPReportForm(toolObjects, this);
            reportForm.Show();
        }

        /// <summary>
        /// Shown modally, so the main form is blocked until the options dialog closes. No server
        /// check is made first.
        /// </summary>
        private void telriNixConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmTelriNixOptionsForm options = new fmTelriNixOptionsForm(this);
            options.ShowDialog(this);
        }

        private void telriNixMenuButton_MouseHover(object sender, EventArgs e)
        {
        }

        private void telriNixMenuButton_MouseLeave(object sender, EventArgs e)
        {
        }

        private void telriNixMenuButton_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the pressed image while the mouse button is held down; the MouseUp handler puts
        /// the normal image back.
        /// </summary>
        private void telriNixExceBatButton_MouseDown(object sender, MouseEventArgs e)
        {
            telriNixExceBatButton.Image = global::ZenlaTor.Properties.Resources.monitor_press;
        }

        private void telriNixExceBatButton_MouseUp(object sender, MouseEventArgs e)
        {
            telriNixExceBatButton.Image = global::ZenlaTor.Properties.Resources.monitor_normal;
        }

        /// <summary>
        /// Pressed image for the last-event button; its MouseUp handler restores the normal one.
        /// </summary>
        private void telriNixLastEventButton_MouseDown(object sender, MouseEventArgs e)
        {
            telriNixLastEventButton.Image = global::ZenlaTor.Properties.Resources.event_new_press;
        }

        private void telriNixLastEventButton_MouseUp(object sender, MouseEventArgs e)
        {
            telriNixLastEventButton.Image = global::ZenlaTor.Properties.Resources.event_new_normal;
        }
        #endregion

        /// <summary>
        /// Keeps panel6 as wide as the panel that contains it each time that panel is resized.
        /// </summary>
        private void telriNixPanel_Resize(object sender, EventArgs e)
        {
            panel6.Width = telriNixPanel.Width;
        }

        private void toolStrip3_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void toolStrip2_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        /// <summary>
        /// The client is passed by ref, so the query form works with this form's own client field.
        /// </summary>
        private void дляРазработчиковToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmCustomQueryForm queryForm = new fmCustomQueryForm(ref client);
            queryForm.Show();
        }

        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            
        }

        /// <summary>
        /// Only admins of the current user's parent group get the firmware form. It opens as an MDI
        /// child of this form.
        /// </summary>
        private void fmFirmwareUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CurrentUser.ParentGroup.isAdmin) return;
            if (!CheckServerConnection()) return;
            fmFirmwareUpdateForm updateForm = new fmFirmwareUpdateForm(AllGroups,
                ref client, this);
            updateForm.MdiParent = this;
            updateForm.Show();
        }

        /// <summary>
        /// Opens as an MDI child with all groups and the shared client. This handler makes no
        /// connection or rights check.
        /// </summary>
        private void avtoNavZonesReporttoolStripMenu_Click(object sender, EventArgs e)
        {
            fmAvtoNavZonesReportForm navForm = new fmAvtoNavZonesReportForm(AllGroups,
                ref client, this);
            navForm.MdiParent = this;
            navForm.Show();
        }

        /// <summary>
        /// Only level-1 tree nodes are handled, because their Tag holds an fmObject. The object is
        /// fetched from AllGroups by Uid so the dialog edits the stored instance. On OK the group
        /// data is updated and the tree is rebuilt.
        /// </summary>
        private void changeIMEIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CheckServerConnection()) return;
            if (!CurrentUser.ParentGroup.isAdmin) return;
            if (ObjectsTreeView.SelectedNode == null) return;
            if (ObjectsTreeView.SelectedNode.Level != 1) return;
            try
            {
                fmObject obj = AllGroups.getObject(((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
                if (obj == null) return;
                fmChangeIMEIForm imeiForm = new fmChangeIMEIForm(client);
                imeiForm.obj = obj;
                if (imeiForm.ShowDialog() == DialogResult.OK)
                {
                    obj = imeiForm.obj;
                    AllGroups.updateObject(obj);
                    FillObjectsTree(false);
                }
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        /// <summary>
        /// Same pattern as the zones report: an MDI child with all groups and the client, and no
        /// checks beforehand.
        /// </summary>
        private void altsProblemReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fmAltProblemsReportForm navForm = new fmAltProblemsReportForm(AllGroups,
                ref client, this);
            navForm.MdiParent = this;
            navForm.Show();
        }
        #endregion

        /// <summary>
        /// Copies the inner text of every "ign_duration" line from a file in the startup folder
        /// into another file there, then runs the engine-hours report for the selected object. File
        /// errors are swallowed, so the report still runs.
        /// </summary>
        private void testMotoReport()
        {
            try
            {
                foreach (string str in System.IO.File.ReadAllLines(Application.StartupPath + "\\1692_ign_motohours.xml"))
                {
                    if (str.Contains("ign_duration"))
                        System.IO.File.AppendAllText(Application.StartupPath + "\\fm3.txt", str.Replace("<ign_duration>", "").Replace("</ign_duration>", "").Trim() + "\r\n");
                }
            }
            catch (Exception ex) { string error = ex.ToString(); }
            if (ObjectsTreeView.SelectedNode == null) return;
            if (ObjectsTreeView.SelectedNode.Level != 1) return;
            // Offset of local time from UTC at the chosen start, in hours. For a local zone of
            // UTC+3 this gives 3, and it is passed as timeZone.
            TimeSpan t = getSinceTime() - getSinceTime().ToUniversalTime();
            fmObject obj = AllGroups.getObject(((fmObject)ObjectsTreeView.SelectedNode.Tag).Uid);
            // The group id passed is 0. getObjectMotoReport never reads that parameter.
            List<DistanceDayReportClass> res = getObjectMotoReport(
                obj,
                getSinceTime().ToUniversalTime(),
                getToTime().ToUniversalTime(),
                t.TotalHours, 0);
            int count = res.Count;
        }

        /// <summary>
        /// Makes a shallow copy of any reference object by calling the protected
        /// object.MemberwiseClone through reflection. Nested references stay shared with the
        /// source. A null source returns null.
        /// </summary>
        private static T shallowCopy<T>(T source) where T : class
        {
            if (source == null) return null;
            return (T)typeof(object).GetMethod("MemberwiseClone",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(source, null);
        }

        /// <summary>
        /// Wraps the parser so that any exception counts as a failed parse (false) instead of
        /// escaping. obj is not used.
        /// </summary>
        private bool parsePaket(Byte[] bytes, fmObject obj, LanviNo.LanviNo pars, out Terminal_Paket paket)
        {
            bool isSuccess = false;
            paket = new Terminal_Paket();

            try
            {
                isSuccess = pars.Razbor(bytes, out paket);
            }
            catch (Exception) { isSuccess = false; }
            return isSuccess;
        }

        /// <summary>
        /// Берём отчёт по моточасам объекта за указанный период, по дням
        /// </summary>
        /// <param name="obj">объект, для которого формируется отчёт</param>
        /// <param name="first">время начала периода</param>
        /// <param name="second">время окончания периода</param>
        /// <param name="timeZone">часовой пояс</param>
        /// <param name="userGroupID">id группы, в которую входит пользователь</param>
        /// <returns></returns>
        public List<DistanceDayReportClass> getObjectMotoReport(fmObject obj,
            DateTime first,
            DateTime second, double timeZone, long userGroupID)
        {
            // Returned as is, and empty, for a null object. A null result comes only from the
            // outer catch.
            var res = new List<DistanceDayReportClass>();

            // Local UTC offset at first, with first treated as UTC. dif moves times from local
            // into the requested zone. Example: timeZone 5 and local offset 3 give dif 2.
            double correctTime = (first.ToLocalTime() - first).TotalHours;
            double dif = timeZone - correctTime;
            if (obj == null)
            {
                return res;
            }

            LanviNo.LanviNo pars = new LanviNo.LanviNo();
            List<Terminal_Paket> pakets = new List<Terminal_Paket>();
            FM_Address address = new FM_Address();
            //ищем все пакеты за указанный период
            try
            {
                // Reads the per-device table named after the IMEI, with both bounds included. Rows
                // come in ascending event time, which later steps rely on when reading first and
                // last as earliest and latest.
                string select = string.Format(
                    "select * from fm_t{0} where eventtime >= '{1}' and eventtime <= '{2}'" +
                    " order by eventtime asc", obj.IMEI,
                    first.ToString(fmServer.DateTimeFormat),
                    second.ToString(fmServer.DateTimeFormat));
                DataTable dt = client.executeSelectQuery(Login, select);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        Terminal_Paket paket = new Terminal_Paket();
                        // Rows whose bytes fail to parse, or that throw anywhere in this block,
                        // are skipped. The row's lat/lon columns replace the parsed coordinates.
                        bool parseIsSuccess = parsePaket((byte[])dt.Rows[i]["paket"], obj, pars, out paket);
                        if (!parseIsSuccess) continue;
                        if (paket.GPSData != null)
                        {
                            paket.GPSData.Latitude = (double)dt.Rows[i]["lat"];
                            paket.GPSData.Longitude = (double)dt.Rows[i]["lon"];
                        }
                        // Example: a packet at 10:00 UTC with local offset 3 and dif 2 becomes
                        // 15:00.
                        paket.Time = paket.Time.ToLocalTime().AddHours(dif);
                        Terminal_Paket newpaket = paket;
                        // The helper takes the packet by ref, so whatever it leaves in newpaket is
                        // what gets stored.
                        fmUtils.editTPExtPowerDepence(ref newpaket, obj);
                        pakets.Add(newpaket);
                    }
                    catch (Exception err)
                    {
                    }

                }
                // The object filters GPS fluctuation before any counting. Fewer than two packets
                // afterwards means no rows.
                pakets = obj.ExcludeGPSFluctuation(pakets);

                CountDistanceClass accountant = new CountDistanceClass();
                if (pakets.Count < 2) return res;
                Double countedDist = 0;
                double avSpeed = 0;
                double item = 0;
                List<Terminal_Paket> crossedPakets = new List<Terminal_Paket>();

                Terminal_Paket firstS = null;
                Terminal_Paket lastS = null;

                //дополняем пакетами на начало и конец периода
                for (int i = 0; i < pakets.Count; i++)
                {
                    // The first packet with a valid fix is copied into a packet at the period
                    // start, with no IO data, so the first day is measured from the start. If that
                    // fix moved faster than correctSpeed, a zero-speed packet one second before it
                    // is also inserted.
                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                    {
                        firstS = new Terminal_Paket();
                        firstS.Time = first.ToLocalTime().AddHours(dif);
                        // A copy is needed because the speed is zeroed below. notMovePacket shares
                        // this copy, so zeroing it also zeroes firstS, but the real packet keeps
                        // its speed.
                        firstS.GPSData = shallowCopy(pakets[i].GPSData);
                        firstS.PakType = pakets[i].PakType;
                        firstS.IOData = null;

                        if (firstS.GPSData.Speed > obj.correctSpeed)
                        {
                            Terminal_Paket notMovePacket = new Terminal_Paket();
                            notMovePacket.GPSData = firstS.GPSData;
                            notMovePacket.PakType = firstS.PakType;
                            notMovePacket.Time = pakets[i].Time.AddSeconds(-1);
                            notMovePacket.GPSData.Speed = 0;
                            firstS.GPSData.Speed = 0;
                            notMovePacket.IOData = null;
                            pakets.Insert(0, notMovePacket);
                        }
                        break;
                    }
                }

                // Inserted in front of the optional zero-speed packet. The list then starts with
                // the period start, then the stop one second before the first fix, then the real
                // packets.
                if (firstS != null) pakets.Insert(0, firstS);
                for (int i = pakets.Count - 1; i >= 0; i--)
                {
                    // Mirrors the start padding from the last valid fix. The zero-speed packet one
                    // second later goes before the period-end packet.
                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                    {
                        lastS = new Terminal_Paket();
                        lastS.Time = second.ToLocalTime().AddHours(dif);
                        lastS.GPSData = shallowCopy(pakets[i].GPSData);
                        lastS.PakType = pakets[i].PakType;
                        lastS.IOData = null;

                        if (lastS.GPSData.Speed > obj.correctSpeed)
                        {
                            Terminal_Paket notMovePacket = new Terminal_Paket();
                            notMovePacket.GPSData = lastS.GPSData;
                            notMovePacket.PakType = lastS.PakType;
                            notMovePacket.Time = pakets[i].Time.AddSeconds(1);
                            notMovePacket.GPSData.Speed = 0;
                            lastS.GPSData.Speed = 0;
                            notMovePacket.IOData = null;
                            pakets.Add(notMovePacket);
                        }
                        break;
                    }
                }
                if (lastS != null) pakets.Add(lastS);

                // Checked again because both padding steps may add nothing.
                if (pakets.Count < 2) return res;
                fmReportsClass reports = new fmReportsClass();
                // Walks consecutive pairs. A packet whose successor has the same date is
                // collected, and its valid-fix speed is summed. The last packet before a date
                // change is not collected in this step.
                for (int i = 0; i < pakets.Count - 1; i++)
                {
                    try
                    {
                        if (pakets[i].Time.Date == pakets[i + 1].Time.Date)
                        {
                            if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                avSpeed += pakets[i].GPSData.Speed;
                            }
                            crossedPakets.Add(pakets[i]);
                            item++;
                        }

                        // Closes the day on a date change, or on the final pair, so the last day
                        // is closed as well.
                        if (pakets[i].Time.Date != pakets[i + 1].Time.Date || i == pakets.Count - 2)
                        {
                            DateTime startRunTime = DateTime.MinValue;
                            DateTime stopRunTime = DateTime.MinValue;
                            bool isadd = false;
                            // When distance isn't taken from speed, the next day's first packet is
                            // appended for a moment so getDistance covers the hop across midnight.
                            // It is removed again just below. It is never appended on the final
                            // pair.
                            if (i < pakets.Count - 2 && !obj.useSpeedforDist)
                            {
                                crossedPakets.Add(pakets[i + 1]);
                                isadd = true;
                            }
                            // With one packet or none, countedDist stays at the 0 set at the
                            // previous close.
                            if (crossedPakets.Count > 1)
                                countedDist = reports.getDistance(crossedPakets, out startRunTime, out stopRunTime, obj, true);

                            #region проверка прошедших пакетов на корректность
                            try
                            {
                                if (isadd) crossedPakets.RemoveAt(crossedPakets.Count - 1);
                            }
                            catch { }
                            #endregion

                            // The row date is the date of the packet at i. If nothing was
                            // collected, item is 0 and the average speed is NaN.
                            DistanceDayReportClass row = new DistanceDayReportClass(
                                pakets[i].Time.Date, countedDist, avSpeed / item);
                            row.StartRunTime = startRunTime;
                            row.StopRunTime = stopRunTime;

                            double correctSpeed = obj.correctSpeed;
                            double correctDist = obj.correctDist;


                            // A row is added only for days with at least two collected packets.
                            // Parking time is zeroed, and run time and engine hours are computed
                            // from the same packets.
                            if (crossedPakets.Count > 1)
                            {

                                fmParkingClass parking = new fmParkingClass();
                                fmAlarmFilterClass alarmFilter =
                                    new fmAlarmFilterClass();

                                //если период по ту сторону полуночи, то ограничиваем его
                                DateTime startPeriod = new DateTime(crossedPakets[0].Time.Year,
                                    crossedPakets[0].Time.Month,
                                    crossedPakets[0].Time.Day, 0, 0, 0);
                                // Clips the start to the shifted period start.
                                if (startPeriod < first.ToLocalTime().AddHours(dif))
                                    startPeriod = first.ToLocalTime().AddHours(dif);


                                DateTime endPeriod = new DateTime(crossedPakets[crossedPakets.Count - 1].Time.Year,
                                    crossedPakets[crossedPakets.Count - 1].Time.Month,
                                    crossedPakets[crossedPakets.Count - 1].Time.Day, 23, 59, 59);

                                // Clips the end to the shifted period end.
                                if (endPeriod > second.ToLocalTime().AddHours(dif))
                                    endPeriod = second.ToLocalTime().AddHours(dif);

                                TimeSpan motoTime = new TimeSpan();

                                //обнуляем время парковок
                                row.ParkingTime = motoTime;
                                row.RunTime = reports.getRunTime(crossedPakets, obj);
                                row.MotoHours = getMotoHours(obj, crossedPakets);
                                // Replaces the constructor's average with Distance/1000 per run
                                // hour. Example: 45000 and 1.5 h give 30. With zero run time the
                                // per-packet average is kept.
                                if (row.RunTime.TotalHours != 0)
                                    row.AvgSpeed = (row.Distance / 1000.0) / row.RunTime.TotalHours;
                                res.Add(row);
                            }

                            // Reset for the next day, so totals never carry across days.
                            countedDist = 0;
                            avSpeed = 0;
                            item = 0;
                            crossedPakets.Clear();
                        }
                    }
                    catch (Exception err1) { }
                }

            }
            catch (Exception err) { res = null; }

            // Returns the rows built so far, or null if the outer try threw.
            return res;
        }

        /// <summary>
        /// Узнать моточасы объекта по списку пакетов
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="pakets"></param>
        /// <returns></returns>
        public TimeSpan getMotoHours(fmObject obj, List<Terminal_Paket> pakets)
        {
            // Returns zero when the object has no ST_MotorWatch sensor, when the list is empty, or
            // when anything throws.
            TimeSpan mototime = new TimeSpan();

            try
            {
                //ищем датчик моточасов
                fmMotoSensorClass moto = null;

                // The sensor id is shifted down by delta to get the input index. If the shift
                // would make it negative, the raw SensorId is used.
                int delta = obj.getDelta;

                // The first sensor of the engine-hours type is used; any others are ignored.
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_MotorWatch)
                    {
                        moto = (fmMotoSensorClass)obj.Sensors[i];
                        break;
                    }
                }
                if (moto == null)
                {
                    return mototime; //датчик не найден
                }

                //нашли
                if (pakets.Count == 0) return mototime;
                DateTime startTime = new DateTime();
                bool isStart = false;
                int onPaketCount = 0;

                bool valueInput = false;
                for (int i = 0; i < pakets.Count; i++)
                {
                    bool eq = false; //флаг - включено?

                    // Packets without IO data are skipped, so they neither start nor end an
                    // interval.
                    if (pakets[i].IOData == null) continue;
                    if ((moto.SensorId - delta) >= 0)
                        eq = pakets[i].IOData.getDigitInputValue(moto.SensorId - delta);
                    else eq = pakets[i].IOData.getDigitInputValue(moto.SensorId);
                    // An interval opens at the first packet with the input on and closes at the
                    // next packet with it off.
                    if (eq)
                    {
                        //включенное состояние
                        if (!isStart)//если ещё не фиксировали начало счёта
                        {
                            isStart = true;
                            startTime = pakets[i].Time;

                            // Interval boundaries are appended to text logs in the startup folder.
                            System.IO.File.AppendAllText(Application.StartupPath + "\\moto.txt", "start time: " + startTime.ToString() + "\r\n");

                        }
                        onPaketCount++;
                    }
                    else //выключенное состояние
                    {
                        if (isStart)//если фиксировали начало счёта
                        {
                            // The interval ends at the time of the previous packet, not at the off
                            // packet, but the log uses the off packet. Example: on at 10:00 and
                            // 10:05, off at 10:10: 5 minutes are added and 600 s is logged.
                            mototime += (pakets[i - 1].Time - startTime);
                            System.IO.File.AppendAllText(Application.StartupPath + "\\moto.txt", "stop time: " +
                                pakets[i].Time.ToString() +
                                ". duration: " + (pakets[i].Time - startTime).TotalSeconds + "\r\n");

                            System.IO.File.AppendAllText(Application.StartupPath + "\\moto1.txt",
                                (pakets[i].Time - startTime).TotalSeconds + "\r\n");
                            isStart = false;
                        }
                    }
                }
                // If the input is still on at the end, time is counted up to the last packet with
                // IO data, provided it is later than the start.
                try
                {
                    //если включенное состояние
                    if (isStart)
                    {
                        //ищем последний пакет с данными входов
                        for (int i = pakets.Count - 1; i >= 0; i--)
                        {
                            if (pakets[i].IOData != null)
                            {
                                if ((pakets[i].Time - startTime).TotalMinutes > 0)
                                {
                                    mototime += (pakets[i].Time - startTime);
                                    System.IO.File.AppendAllText(Application.StartupPath + "\\moto.txt", "end. stop time: " +
                                        pakets[i].Time.ToString() + ". duration: " + (pakets[i].Time - startTime).TotalSeconds + "\r\n");

                                    System.IO.File.AppendAllText(Application.StartupPath + "\\moto1.txt",
                                        (pakets[i].Time - startTime).TotalSeconds + "\r\n");
                                }
                                break;
                            }
                        }
                    }
                }
                catch { }
                System.IO.File.AppendAllText(Application.StartupPath + "\\moto.txt", "total duration: " + mototime + "\r\n");
            }
            catch (Exception e)
            {
                // Any failure yields zero, which is still scaled below.
                mototime = new TimeSpan();
            }


            // A positive qualifier scales the total, truncated to whole seconds. Example: 7201 s ×
            // 0.5 = 3600.5, giving 3600 s. A zero or negative qualifier leaves the total
            // unchanged.
            if (obj.motoHoursQualifier > 0)
                mototime = TimeSpan.FromSeconds((int)(mototime.TotalSeconds * obj.motoHoursQualifier));
            return mototime;
        }

        /// <summary>
        /// Disposes the designer components only when disposing, then lets the base form dispose
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
