/*
 * Reads a tracker's stored points for a time window and returns them as track points, each marked
 * with the most severe priority of the alarms linked to it. It can also clean GPS jitter and thin
 * slow stretches of the track. The same code lists, creates, updates and deletes alarm zones,
 * composite zones and checkpoints, each gated by the user's AlarmsObject permissions.
 * getObjectInfo reads rows from fm_t<IMEI>, decodes each packet with LanviNo and looks up alarms
 * in fm_a<IMEI> and fm_alarms, then passes the list to the object's ExcludeGPSFluctuation and to
 * smallingRoute. The create, update and delete methods leave storage to the feature object itself,
 * collect the IMEIs of bound objects through AllGroups, raise the matching notification event and
 * record the action in ActionLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace FM_Library
{
    /// <summary>
    /// информация о клиенте
    /// </summary>
    public partial class fmClient
    {
        //экранирование имени таблицы
        private static string quoteTableName(string name)
        {
            // Wraps the name in backticks and doubles any backtick inside it, so a`b becomes
            // `a``b` and stays a single MySQL identifier; it is used for the per-device table
            // names built from "fm_t" or "fm_a" plus the IMEI.
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// получение данных об объекте
        /// </summary>
        /// <param name="IMEI">IMEI объекта</param>
        /// <param name="FirstTime">время, с</param>
        /// <param name="SecondTime">время, по</param>
        /// <param name="NeedMinimize">выполнять ли минимизацию</param>
        /// <returns>возвращает список точек</returns>
        public List<fmTrackPoint> getObjectInfo(string IMEI, DateTime FirstTime, DateTime SecondTime, bool NeedMinimize)
        {
            // The flag is cleared while the read runs and is set again in the finally block, which
            // also runs on the early return for an empty window.
            CanDisconnect = false;

            DateTime t = DateTime.Now;
            string addToString = string.Format("Запрос информации об объекте {2}. Since {0} to {1}", FirstTime, SecondTime, IMEI);
            DateTime tL1 = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0} ", addToString));

            // This method opens its own connection for the whole read, including the per-point
            // alarm lookups, and closes it in the finally block.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            conn.Open();

            List<fmTrackPoint> result = new List<fmTrackPoint>();

            string objectIMEI = IMEI;

            //загружаем объект, чтобы получить список подключенных сенсоров
            fmObject tmpObj = null;
            string tS1 = "";

            // The object is loaded only for its sensor settings and its correctSpeed and
            // correctDist thresholds; any failure here is swallowed.
            try
            {
                tmpObj = new fmObject();
                tmpObj = tmpObj.loadObject(IMEI, ref conn);
            }
            catch { }

            //грузим треки
            try
            {
                // With minimization, only rows whose three-character coordtype starts with '1' are
                // read. Otherwise every row is read. Both bounds are inclusive and use
                // fmServer.DateTimeFormat. Rows come in ascending eventtime order, which the
                // pairwise comparison below relies on.
                if (NeedMinimize) //если надо минимизировать
                {
                    tS1 = string.Format("select * from {0} where eventtime>='{1}' and eventtime <='{2}' and coordtype like '1__' order by eventtime asc", quoteTableName("fm_t" + IMEI), FirstTime.ToString(fmServer.DateTimeFormat), SecondTime.ToString(fmServer.DateTimeFormat));
                }
                else tS1 = string.Format("select  * from {0} where eventtime>='{1}' and eventtime <='{2}' order by eventtime asc", quoteTableName("fm_t" + IMEI), FirstTime.ToString(fmServer.DateTimeFormat), SecondTime.ToString(fmServer.DateTimeFormat));

                
                DateTime tL3 = DateTime.Now;

                DataTable dtbl = new DataTable();
                MySqlDataAdapter da = new MySqlDataAdapter("", conn);
                da.SelectCommand.CommandText = tS1;
                da.Fill(dtbl);

                // An empty window returns the empty list; the finally block still closes the
                // connection and logs the elapsed time.
                if (dtbl == null || dtbl.Rows.Count == 0) { return result; }

                TimeSpan tss11 = new TimeSpan();

                // Minimization state carried across rows: LastPacket is the reference packet the
                // next row is compared against, LastValidIOPaket is the latest packet that carried
                // IO data, and NeedCorrect records whether the base sensor was active in it.
                LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();
                LanviNo.Terminal_Paket LastPacket = null;
                LanviNo.Terminal_Paket LastValidIOPaket = null;
                bool NeedCorrect = false;
                MySqlCommand cmd = new MySqlCommand("", conn);

                // Each row becomes one track point. With minimization its packet may first be
                // corrected in place in the DataTable, so the lat, lon and paket values read below
                // already carry the correction.
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    fmTrackPoint cu = new fmTrackPoint();

                    if (NeedMinimize)
                    {
                        // From the second row on, the current packet is compared with the
                        // reference packet. If no reference is held yet, the previous row's packet
                        // is parsed to supply one.
                        if (i >= 1)
                        {
                            LanviNo.Terminal_Paket ppNow = null;
                            LanviNo.Terminal_Paket lpNow = null;

                            bool resT = false;

                            if (LastPacket != null) resT = true;
                            else resT = scrutiny.Razbor(((byte[])dtbl.Rows[i - 1]["paket"]), out LastPacket);

                            if (LastPacket != null)
                            {
                                ppNow = LastPacket;
                                bool frr = false;

                                // Cleaning only runs when both the reference packet and the
                                // current packet parse.
                                if (scrutiny.Razbor(((byte[])dtbl.Rows[i]["paket"]), out lpNow) && resT)   //если получилось распарсить ОЧЕРЕДНОЙ и ТЕКУЩИЙ пакет
                                {
                                    //чистка
                                    try
                                    {
                                        // The point is frozen at the reference position when
                                        // ExcludeGPSFluctuation flags it as jitter. It is also
                                        // frozen when motion-sensor correction is on, the packet
                                        // has no IO data and the base sensor was not seen active.
                                        // Freezing rewrites the row's lat and lon, zeroes the
                                        // speed and re-encodes the packet, so the stored bytes
                                        // match the corrected position.
                                        if (tmpObj.ExcludeGPSFluctuation(ppNow, ref lpNow) || (tmpObj.useCorrectMotoSens && lpNow.IOData == null && !NeedCorrect))
                                        {
                                            dtbl.Rows[i]["lat"] = ppNow.GPSData.Latitude;
                                            dtbl.Rows[i]["lon"] = ppNow.GPSData.Longitude;

                                            //если условия выполнены, то заменяем скорость в пакете и корректируем его тоже
                                            lpNow.GPSData.Speed = 0;
                                            lpNow.GPSData.Latitude = ppNow.GPSData.Latitude;
                                            lpNow.GPSData.Longitude = ppNow.GPSData.Longitude;

                                            byte[] bt;
                                            if (scrutiny.TranZcoding(lpNow, out bt)) dtbl.Rows[i]["paket"] = bt;

                                            frr = true;
                                        }
                                        // Speeds below the object's threshold count as standing
                                        // still: with correctSpeed 5, a speed of 3 becomes 0 while
                                        // 7 is kept.
                                        if (lpNow.GPSData.Speed < tmpObj.correctSpeed) lpNow.GPSData.Speed = 0;
                                        cu.speed = lpNow.GPSData.Speed;
                                    }
                                    catch { }
                                }

                                // A frozen point keeps the old reference, so a run of jittery
                                // points is always measured against the last accepted position
                                // rather than drifting with each one.
                                if (!frr) LastPacket = lpNow; else LastPacket = ppNow;

                                // The base-sensor flag is computed from the IO packet recorded so
                                // far, before this row's packet is stored as the latest IO packet
                                // on the next step.
                                if (LastValidIOPaket != null)
                                    if (LastValidIOPaket.IOData != null)
                                        NeedCorrect = tmpObj.isBaseSensorActive(LastValidIOPaket);
                            }

                            if (lpNow != null && lpNow.IOData != null) LastValidIOPaket = lpNow;
                            
                        }
                        else //первая выборка всегда должна быть минимизированной по скорости
                        {
                            // The first row seeds the state: its speed is taken as parsed, it
                            // becomes the reference packet and, if it has IO data, it also sets
                            // the base-sensor flag.
                            if (NeedMinimize)
                            {
                                LanviNo.Terminal_Paket paketNow = null;

                                if (scrutiny.Razbor(((byte[])dtbl.Rows[i]["paket"]), out paketNow))
                                {
                                    cu.speed = paketNow.GPSData.Speed;
                                    LastPacket = paketNow;
                                    if (paketNow.IOData != null)
                                    {
                                        NeedCorrect = tmpObj.isBaseSensorActive(paketNow);
                                        LastValidIOPaket = paketNow;
                                    }

                                }
                            }
                        }
                    }
                    

                    // TryParse leaves 0 in the coordinate when the cell does not parse.
                    double.TryParse(dtbl.Rows[i]["lat"].ToString(), out cu.Lat);
                    double.TryParse(dtbl.Rows[i]["lon"].ToString(), out cu.Lon);

                    //заполняем точку
                    cu.Uid = Convert.ToInt64(dtbl.Rows[i]["uid"]);
                    cu.Packet = (byte[])dtbl.Rows[i]["paket"];
                    cu.time = Convert.ToDateTime(dtbl.Rows[i]["eventtime"]);

                    string Reas = dtbl.Rows[i]["coordtype"].ToString();
                    // The third character of coordtype is read as the reason digit: "105" gives
                    // reason value 5. A shorter or non-digit value throws, which ends the loop
                    // through the outer catch.
                    cu.Reason = (fmBindReasonsEnum)int.Parse(Reas[2].ToString());

                    DateTime gt1 = DateTime.Now;

                    //ищем тревоги по точке
                    cu.Status = fmPriorityEnum.P_Normal;
                    // One alarm-link query runs per point, reusing the same adapter with new
                    // command text, plus one priority query per linked alarm.
                    DataTable dtbl2 = new DataTable();
                    da.SelectCommand.CommandText = string.Format("select alarmid from {0} where coordid={1}", quoteTableName("fm_a" + IMEI), cu.Uid);
                    da.Fill(dtbl2);


                    if ((dtbl2 != null) && (dtbl2.Rows.Count > 0))
                    {
                        cu.Status = fmPriorityEnum.P_Normal;
                        for (int j = 0; j < dtbl2.Rows.Count; j++)
                        {
                            try
                            {
                                cmd.CommandText = string.Format("select priority from fm_alarms where uid={0}", dtbl2.Rows[j]["alarmid"]);
                                object ress = cmd.ExecuteScalar();
                                // The smaller of the current status value and each alarm's
                                // priority is kept, so a lower number wins; the loop stops once
                                // P_Critical is reached.
                                if (ress != null) cu.Status = (fmPriorityEnum)Math.Min(int.Parse(ress.ToString()), (int)cu.Status);
                                if ((cu.Status == fmPriorityEnum.P_Critical))
                                {
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one alarm is logged with its query, and the
                                // remaining alarms for the point are still checked.
                                fmServer.AddToLog("select priority from fm_alarms where uid=" + dtbl2.Rows[j]["alarmid"]);
                                fmServer.OnError(ex);
                            }
                        }

                    }
                    else cu.Status = fmPriorityEnum.P_Normal;

                    result.Add(cu);
                }

                //минимизация
                if (NeedMinimize && tmpObj != null)
                {
                    // The list-level jitter filter runs first, then smallingRoute thins the
                    // result; both need the loaded object.
                    result = tmpObj.ExcludeGPSFluctuation(result);  //если выбран флаг - чистить выборку от ГПС завихрений
                    result = smallingRoute(result, tmpObj);
                }

                //----Cerber - выкидываем все точки, не входящие в охранную зону
                if (fmServer.isCerber && operatorZone != null)
                {
                    // In Cerber mode with an operator zone set, only points for which the zone's
                    // pointIntoFeature returns true are kept.
                    List<fmTrackPoint> pups = new List<fmTrackPoint>();
                    for (int i = 0; i < result.Count; i++)
                    {
                        if (operatorZone.pointIntoFeature(result[i].Lat, result[i].Lon)) pups.Add(result[i]);
                    }
                    result = pups;
                }
            }
            catch (Exception ex)
            {
                // The track query text is logged with the error. The list is not cleared, so the
                // caller gets the points added before the failure, unminimized and unfiltered.
                fmServer.AddToLog(tS1);
                fmServer.OnError(ex);
            }
            finally
            {
                // The finally block closes the connection, reports the action, logs the time since
                // tL1 and restores CanDisconnect on every path, including the early return.
                try { conn.Close(); }
                catch { }
                conn = null;
                onAction(string.Format("Запрос информации об объекте {0}", objectIMEI));

                DateTime tL2 = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", addToString, tL2 - tL1));

                CanDisconnect = true;
            }

            DateTime tt = DateTime.Now;

            return result;
        }

        /// <summary>
        /// Counts the rows of the device table in the inclusive window whose coordtype starts with
        /// '1', the same filter as the minimized read in getObjectInfo. It returns -1 when the
        /// query fails.
        /// </summary>
        public long getObjectInfoPointCount(string IMEI, DateTime FirstTime, DateTime SecondTime)
        {
            CanDisconnect = false;

            long returnRes = -1;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                string S = string.Format("select count(uid) from {0} where eventtime>='{1}' and eventtime <='{2}' and coordtype like '1__' order by eventtime asc", quoteTableName("fm_t" + IMEI), FirstTime.ToString(fmServer.DateTimeFormat), SecondTime.ToString(fmServer.DateTimeFormat));
                conn.Open();
                using (MySqlCommand cmd = new MySqlCommand(S, conn))
                {
                    object res = cmd.ExecuteScalar();
                    // A null scalar leaves the result at -1; otherwise the boxed count is unboxed
                    // as long.
                    if (res != null) returnRes = (long)res;
                }
            }
            catch(Exception ex)
            {
                fmServer.OnError(ex);
                returnRes = -1; 
            }
            finally
            {
                // The connection is closed and the action reported even after an error;
                // CanDisconnect is restored after this block, because the catch above consumes the
                // exception.
                conn.Close();
                conn = null;
                onAction(string.Format("Запрос числа точек объекта {0}", IMEI));
            }

            CanDisconnect = true;

            return returnRes;
        }

        /// <summary>
        /// Thins a track by dropping slow points that barely moved. A sliding window of three valid
        /// packets is used: previous, candidate and next. Points marked BR_InvalidGPS or whose
        /// packet does not parse are skipped and never returned. The first usable point is always
        /// kept, and so is the last.
        /// </summary>
        private System.Collections.Generic.List<fmTrackPoint> smallingRoute(System.Collections.Generic.List<fmTrackPoint> oldCoords, fmObject obj)
        {
            DateTime tt = DateTime.Now;

            int validPointCounter = 0;
            LanviNo.Terminal_Paket LastPacket = null;
            fmTrackPoint fTrackPoint = null;
            LanviNo.Terminal_Paket lastavailablepaket = null;
            fmTrackPoint fTrackPointOld = null;
            LanviNo.Terminal_Paket nextPacket = null;
            fmTrackPoint fNextTrackPoint = null;

            System.Collections.Generic.List<fmTrackPoint> newCoords = new System.Collections.Generic.List<fmTrackPoint>();
            CountDistanceClass dc = new CountDistanceClass();
            LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();

            // Finds the first point that is not BR_InvalidGPS and whose packet parses; it is kept
            // unconditionally and becomes the previous packet of the window. The search stops
            // before the final element.
            for (int vPoint = 0; vPoint < oldCoords.Count - 1; vPoint++)
            {
                if (oldCoords[vPoint].Reason != fmBindReasonsEnum.BR_InvalidGPS)
                {
                    validPointCounter = vPoint;
                    if (scrutiny.Razbor(oldCoords[validPointCounter].Packet, out lastavailablepaket))
                    {
                        newCoords.Add(oldCoords[validPointCounter]);
                        fTrackPointOld = oldCoords[validPointCounter];
                        break;
                    }
                    // Reset after a failed parse, so a half-filled out value cannot count as a
                    // found point.
                    lastavailablepaket = null;
                }
            }

            //нет точек, не обладающих признаком BR_InvalidGPS
            if (lastavailablepaket == null) return oldCoords;

            // Finds the next usable point after the first; it becomes the first candidate. If none
            // exists, only the first point is returned.
            for (int vPoint = (validPointCounter + 1); vPoint < oldCoords.Count - 1; vPoint++)
            {
                if (oldCoords[vPoint].Reason != fmBindReasonsEnum.BR_InvalidGPS)
                {
                    validPointCounter = vPoint;
                    if (scrutiny.Razbor(oldCoords[validPointCounter].Packet, out LastPacket))
                    {
                        fTrackPoint = oldCoords[validPointCounter];
                        break;
                    }
                    LastPacket = null;
                }
            }

            //нет такой точки
            if (LastPacket == null) return newCoords;

            // This loop runs through the last element, so the final point can act as the next
            // packet of the window.
            for (int point = (validPointCounter + 1); point < oldCoords.Count; point++)
            {
                if (oldCoords[point].Reason == fmBindReasonsEnum.BR_InvalidGPS) continue;

                if (!scrutiny.Razbor(oldCoords[point].Packet, out nextPacket))
                {
                    nextPacket = null;
                    continue;
                }

                // The object's thresholds: correctSpeed for "standing" and correctDist for a real
                // move.
                double maxSpeed = obj.correctSpeed;
                double mD = obj.correctDist;

                // A candidate whose packet has no GPS data is never added, but the window still
                // slides past it.
                if (LastPacket.GPSData != null)
                {
                    if (LastPacket.GPSData.Speed <= maxSpeed)
                    {
                        // A slow candidate is kept when either neighbour is fast. With
                        // correctSpeed 5, speeds 0, 2, 8 keep the middle point, while 0, 2, 1
                        // leave it to the distance test.
                        if (lastavailablepaket.GPSData.Speed > maxSpeed || nextPacket.GPSData.Speed > maxSpeed)   //если не выполняется условие затертости пакета
                        {
                            newCoords.Add(fTrackPoint);
                        }
                        else
                        {
                            // The distance is measured from the candidate to the previous valid
                            // point with CountDistanceClass.Distance. If it exceeds correctDist,
                            // the candidate is kept with its coordinates reset from its own
                            // packet; otherwise it is dropped.
                            double Dist = dc.Distance(LastPacket.GPSData.Latitude, LastPacket.GPSData.Longitude, lastavailablepaket.GPSData.Latitude, lastavailablepaket.GPSData.Longitude, 0, 0);
                            if (Dist > obj.correctDist)
                            {
                                fTrackPoint.Lat = LastPacket.GPSData.Latitude;
                                fTrackPoint.Lon = LastPacket.GPSData.Longitude;
                                newCoords.Add(fTrackPoint);
                            }
                        }
                    }
                    else newCoords.Add(fTrackPoint);
                }

                // The window slides whether or not the candidate was kept, so the previous packet
                // is the previous valid point, not the previous kept one.
                lastavailablepaket = LastPacket;
                LastPacket = nextPacket;
                fTrackPointOld = fTrackPoint;
                fTrackPoint = oldCoords[point];
            }

            // After the loop the candidate is the last usable point; it is appended unless the
            // loop already added it, so the track end is kept.
            if (newCoords[newCoords.Count - 1] != fTrackPoint) newCoords.Add(fTrackPoint);

            DateTime ttt = DateTime.Now;

            return newCoords;
        }

        /// <summary>
        /// получение списка оханных объектов
        /// </summary>
        /// <returns></returns>
        public List<fmAlarmFeature> getAllAlarmFeatures(fmAlarmFeatureEnum FeatureType)
        {
            // CanDisconnect is restored on the permission return and in the finally block.
            CanDisconnect = false;

            List<fmAlarmFeature> result = new List<fmAlarmFeature>();
            addExtendLog(string.Format("start getAllAlarmFeatures. Type={2} Thread={0} ({1})", Thread.CurrentThread.ManagedThreadId, AppDomain.GetCurrentThreadId(), FeatureType));

            string addToString = "Получение списка охранных объектов " + FeatureType.ToString();
            DateTime tL1 = DateTime.Now;

            // Without view permission the result is an empty list, not an error.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanView)
            {
                CanDisconnect = true;
                return result;
            }

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Selects the uids of every feature of the requested type; visibility is decided
                // per feature below.
                string query = string.Format("select uid from fm_alarmfeature where feat_type={0}", (int)FeatureType, CurrentUser.ParentGroup.Uid);

                addExtendLog(string.Format("getAllAlarmFeatures. start open connection"));
                conn.Open();
                addExtendLog(string.Format("getAllAlarmFeatures. open connection ok"));

                DataTable tmptbl = new DataTable();

                addExtendLog(string.Format("getAllAlarmFeatures. start fil da"));
                using (MySqlDataAdapter da = new MySqlDataAdapter(query, conn))
                {
                    da.Fill(tmptbl);
                }
                addExtendLog(string.Format("getAllAlarmFeatures. fil da ok"));

                // The visibility set holds the uids of objects in the groups listed by the user's
                // parent group; group ids that AllGroups cannot resolve are skipped.
                List<long> allIds = new List<long>();
                foreach (long l in CurrentUser.ParentGroup.GroupsId)
                {
                    fmObjectGroup gr = AllGroups.getGroup(l);
                    if (gr != null)
                    {
                        foreach (fmObject obj in gr.fmObjects) allIds.Add(obj.Uid);
                    }
                }

                addExtendLog(string.Format("getAllAlarmFeatures. start load features"));

                //загружаем определение очередного объекта
                if (tmptbl != null)
                {
                    for (int i = 0; i < tmptbl.Rows.Count; i++)
                    {
                        fmAlarmFeature af = new fmAlarmFeature();
                        af.Uid = long.Parse(tmptbl.Rows[i]["uid"].ToString());
                        // loadFeature returns null on success; features that fail to load are
                        // skipped without logging.
                        if (af.loadFeature(ref conn) == null)
                        {
                            bool needAdd = false;
                            // A feature is visible if it is bound to at least one of the user's
                            // objects, or to no objects at all.
                            foreach (long jj in af.ObjectsId)
                            {
                                if (allIds.Contains(jj))
                                {
                                    needAdd = true;
                                    break;
                                }
                            }

                            if (af.ObjectsId.Count == 0) needAdd = true;

                            if (needAdd) result.Add(af);
                        }
                    }
                }
                addExtendLog(string.Format("getAllAlarmFeatures. load features ok"));
            }
            catch (Exception ex)
            {
                // An error is reported and the features loaded before it are still returned.
                fmServer.OnError(ex);
            }
            finally
            {
                conn.Close();
                conn = null;
                CanDisconnect = true;
            }

            // The action report and timing log run after the connection is closed, on every path
            // past the permission check.
            onAction("Получение списка охранных объектов");

            DateTime tL2 = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", addToString, tL2 - tL1));

            addExtendLog(string.Format("getAllAlarmFeatures ok"));

            return result;
        }

        /// <summary>
        /// получение списка составных оханных объектов
        /// </summary>
        /// <returns></returns>
        public List<fmMultipleZone> getAllMultFeatures()
        {
            CanDisconnect = false;

            List<fmMultipleZone> result = new List<fmMultipleZone>();
            string addToString = "Получение списка составных охранных объектов";

            DateTime tL1 = DateTime.Now;

            // Without view permission an empty list is returned and CanDisconnect is restored.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanView)
            {
                CanDisconnect = true;
                return result;
            }

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                string query = string.Format("select uid from fm_multalarmfeat");

                DataTable tmptbl = new DataTable();
                conn.Open();
                using (MySqlDataAdapter da = new MySqlDataAdapter(query, conn))
                {
                    da.Fill(tmptbl);
                }

                // Unlike the alarm and checkpoint lists, the visibility set here is built from the
                // objects of every group in AllGroups, not only the user's groups.
                List<long> allIds = new List<long>();
                for (int j = 0; j < AllGroups.Groups.Count; j++)
                    for (int k = 0; k < AllGroups.Groups[j].fmObjects.Count; k++) allIds.Add(AllGroups.Groups[j].fmObjects[k].Uid);

                //загружаем определение очередного объекта
                for (int i = 0; i < tmptbl.Rows.Count; i++)
                {
                    fmMultipleZone af = new fmMultipleZone();
                    af.Uid = long.Parse(tmptbl.Rows[i]["uid"].ToString());
                    // A non-null string from loadFeature is an error text; it is logged and that
                    // zone is skipped.
                    string r = af.loadFeature(ref conn);
                    if (r == null)
                    {
                        bool needAdd = false;
                        foreach (long jj in af.objectsUids)
                        {
                            if (allIds.Contains(jj))
                            {
                                needAdd = true;
                                break;
                            }
                        }

                        // Zones bound to no objects are always included.
                        if (af.objectsUids.Count == 0) needAdd = true;

                        if (needAdd) result.Add(af);

                    }
                    else fmServer.AddToLog(r);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                conn.Close();
                conn = null;
                CanDisconnect = true;
            }

            onAction(addToString);

            DateTime tL2 = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", addToString, tL2 - tL1));

            return result;
        }

        /// <summary>
        /// получение списка контрольных точек
        /// </summary>
        /// <returns></returns>
        public List<fmCheckPointFeature> getAllCheckPointFeatures()
        {
            CanDisconnect = false;

            List<fmCheckPointFeature> result = new List<fmCheckPointFeature>();
            string addToString = "Получение списка чекпойнтов";

            DateTime tL1 = DateTime.Now;

            // Without view permission an empty list is returned and CanDisconnect is restored.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanView)
            {
                CanDisconnect = true;
                return result;
            }

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Every checkpoint uid is read; there is no type filter as there is for alarm
                // features.
                string query = string.Format("select uid from fm_checkpointfeature");

                conn.Open();
                DataTable tmptbl = new DataTable();
                using (MySqlDataAdapter da = new MySqlDataAdapter(query, conn))
                {
                    da.Fill(tmptbl);
                }

                List<long> allIds = new List<long>();
                // The visibility set comes from the user's group ids, as in getAllAlarmFeatures;
                // unresolved groups are skipped.
                foreach (long l in CurrentUser.ParentGroup.GroupsId)
                {
                    fmObjectGroup gr = AllGroups.getGroup(l);
                    if (gr != null)
                    {
                        foreach (fmObject obj in gr.fmObjects) allIds.Add(obj.Uid);
                    }
                }

                //загружаем определение очередного объекта
                for (int i = 0; i < tmptbl.Rows.Count; i++)
                {
                    fmCheckPointFeature af = new fmCheckPointFeature();
                    af.Uid = long.Parse(tmptbl.Rows[i]["uid"].ToString());
                    // Checkpoints that fail to load are skipped silently; the rest are kept when
                    // bound to one of the user's objects or to none.
                    if (af.loadFeature(ref conn) == null)
                    {
                        bool needAdd = false;
                        foreach (long jj in af.ObjectsId)
                        {
                            if (allIds.Contains(jj))
                            {
                                needAdd = true;
                                break;
                            }
                        }

                        if (af.ObjectsId.Count == 0) needAdd = true;

                        if (needAdd) result.Add(af);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error is reported and the checkpoints gathered so far are returned.
                fmServer.OnError(ex);
            }
            finally
            {
                conn.Close();
                conn = null;
                CanDisconnect = true;
            }

            onAction("Получение списка контрольных точек");

            DateTime tL2 = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", addToString, tL2 - tL1));

            return result;
        }

        /// <summary>
        /// удаление охранного объекта
        /// </summary>
        /// <param name="Feature"></param>
        public string deleteAlarmFeature(fmAlarmFeature Feature)
        {
            // Null means success; any other value is a message for the caller. Unlike the list
            // methods, this method does not touch CanDisconnect.
            string result = null;

            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete)
            {
                return "Отсутствуют права для удаления охранного объекта";
            }

            addToLogAction(string.Format("Удаление охранного объекта"));

            try
            {
                // The event and the action log below run whatever deleteFeature returns; only an
                // exception skips them.
                result = Feature.deleteFeature();

                // Bound object uids are turned into IMEIs for subscribers; uids unknown to
                // AllGroups are left out.
                List<string> tmpIMEIs = new List<string>();
                for (int objCounter = 0; objCounter < Feature.ObjectsId.Count; objCounter++)
                {
                    fmObject obj = AllGroups.getObject(Feature.ObjectsId[objCounter]);
                    if (obj != null) tmpIMEIs.Add(obj.IMEI);
                }

                onAction("Удаление охранного объекта " + Feature.Name);
                // The update event is raised with no second IMEI list and true as its last
                // argument; updateAlarmFeature raises the same event with false.
                if (OnNeedUpdateFeatureEvent != null) OnNeedUpdateFeatureEvent(Feature.Uid, tmpIMEIs, null, true);
                // The action is recorded through the shared Connection field.
                ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_AlarmFeature, fmUserActionTypeEnum.UA_Delete, "Удаление охранного объекта " + Feature.Name, ref Connection);
                
                //----Cerber delete
                if (result == null && pollAlarmFeatures != null)
                {
                    for (int i = 0; i < pollAlarmFeatures.Count; i++)
                        if (pollAlarmFeatures[i].Uid == Feature.Uid)
                        {
                            pollAlarmFeatures.Remove(pollAlarmFeatures[i]);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes the return value.
                fmServer.OnError(ex);
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// удаление охранного объекта
        /// </summary>
        /// <param name="Feature"></param>
        public string deleteMultAlarmFeature(fmMultipleZone Feature)
        {
            // Null means success; any other value is a message for the caller.
            string result = null;

            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete)
            {
                return "Отсутствуют права для удаления охранного объекта";
            }

            addToLogAction(string.Format("Удаление охранного объекта"));

            try
            {
                // Same order as deleteAlarmFeature, but it uses objectsUids and name and does not
                // touch the Cerber poll list.
                result = Feature.deleteFeature();

                List<string> tmpIMEIs = new List<string>();
                for (int objCounter = 0; objCounter < Feature.objectsUids.Count; objCounter++)
                {
                    fmObject obj = AllGroups.getObject(Feature.objectsUids[objCounter]);
                    if (obj != null) tmpIMEIs.Add(obj.IMEI);
                }

                onAction("Удаление охранного объекта " + Feature.name);
                // Subscribers get the zone uid, the IMEIs of its bound objects, no second list and
                // true.
                if (OnNeedUpdateMultFeatureEvent != null) OnNeedUpdateMultFeatureEvent(Feature.Uid, tmpIMEIs, null, true);
                ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_AlarmFeature, fmUserActionTypeEnum.UA_Delete, "Удаление охранного объекта " + Feature.name, ref Connection);
                
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// удаление охранного объекта
        /// </summary>
        /// <param name="Feature"></param>
        public string deleteCheckPointFeature(fmCheckPointFeature Feature)
        {
            // Null means success; any other value is a message for the caller.
            string result = null;
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete)
            {
                return "Отсутствуют права для удаления контрольных точек";
            }

            addToLogAction(string.Format("Удаление контрольной точки"));

            // Only the delete itself is guarded. The IMEI collection, event and action log below
            // run even when it throws, with its message as the result.
            try
            {
                result = Feature.deleteFeature();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }

            List<string> tmpIMEIs = new List<string>();

            for (int objCounter = 0; objCounter < Feature.ObjectsId.Count; objCounter++)
            {
                fmObject obj = AllGroups.getObject(Feature.ObjectsId[objCounter]);
                if (obj != null) tmpIMEIs.Add(obj.IMEI);
            }

            onAction("Удаление контрольной точки " + Feature.Name);
            // The checkpoint event is raised with the same argument layout as the alarm-feature
            // delete.
            if (OnNeedUpdateCheckPointEvent != null) OnNeedUpdateCheckPointEvent(Feature.Uid, tmpIMEIs, null, true);
            ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_CheckPoint, fmUserActionTypeEnum.UA_Delete, "Удаление контрольной точки " + Feature.Name, ref Connection);

            return result;
        }

        /// <summary>
        /// создание охранного объекта
        /// </summary>
        /// <param name="Feature"></param>
        /// <returns></returns>
        public string createAlarmFeature(ref fmAlarmFeature Feature)
        {
            // Null means success; any other value is a message from saveFeature or from an
            // exception.
            string result = null;
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate)
            {
                return "Отсутствуют права для создания охранного объекта";
            }

            addToLogAction(string.Format("Создание охранного объекта"));

            try
            {
                // The add event and action log below run even when saving fails, using Feature.Uid
                // as it stands after the save attempt.
                result = Feature.saveFeature();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }

            onAction("Создание охранного объекта " + Feature.Name);

            List<string> tmpIMEIs = new List<string>();

            for (int objCounter = 0; objCounter < Feature.ObjectsId.Count; objCounter++)
            {
                fmObject obj = AllGroups.getObject(Feature.ObjectsId[objCounter]);
                if (obj != null) tmpIMEIs.Add(obj.IMEI);
            }

            // Subscribers receive the IMEIs of the bound objects and the caller's feature instance
            // itself.
            if (OnNeedAddFeatureEvent != null) OnNeedAddFeatureEvent(tmpIMEIs, Feature);
            ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_AlarmFeature, fmUserActionTypeEnum.UA_Create,
                               "Создание охранного объекта", ref Connection);
            return result;
        }


        /// <summary>
        /// Creates a composite zone. Its owning group is set from CurrentUser.GroupId before
        /// saving, and the add event and action log follow as in createAlarmFeature.
        /// </summary>
        public string createMultiAlarmFeature(ref fmMultipleZone Feature)
        {
            string result = null;
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate)
            {
                return "Отсутствуют права для создания охранного объекта";
            }

            addToLogAction(string.Format("Создание охранного объекта"));

            try
            {
                // The composite zone takes CurrentUser.GroupId, while a checkpoint below takes
                // CurrentUser.ParentGroup.Uid.
                Feature.UserGroupId = CurrentUser.GroupId;

                result = Feature.save();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }

            onAction("Создание охранного объекта " + Feature.name);

            List<string> tmpIMEIs = new List<string>();

            for (int objCounter = 0; objCounter < Feature.objectsUids.Count; objCounter++)
            {
                fmObject obj = AllGroups.getObject(Feature.objectsUids[objCounter]);
                if (obj != null) tmpIMEIs.Add(obj.IMEI);
            }


            if (OnNeedAddMultFeatureEvent != null) OnNeedAddMultFeatureEvent(tmpIMEIs, Feature);
            ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_AlarmFeature, fmUserActionTypeEnum.UA_Create,
                               "Создание охранного объекта", ref Connection);
            return result;
        }

        /// <summary>
        /// создание охранного объекта
        /// </summary>
        /// <param name="Feature"></param>
        /// <returns></returns>
        public string createCheckPointFeature(ref fmCheckPointFeature Feature)
        {
            // Null means success; any other value is a message for the caller.
            string result = null;
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate)
            {
                return "Отсутствуют права для создания контроольных точек";
            }

            addToLogAction(string.Format("Создание контрольной точки"));

            try
            {
                Feature.UserGroupId = CurrentUser.ParentGroup.Uid;

                result = Feature.saveFeature();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }

            onAction("Создание контрольной точки " + Feature.Name);

            // The shared Connection is checked before it is used below to reload the checkpoint
            // and write the action log.
            checkConnect();

            List<string> tmpIMEIs = new List<string>();

            for (int objCounter = 0; objCounter < Feature.ObjectsId.Count; objCounter++)
            {
                fmObject obj = AllGroups.getObject(Feature.ObjectsId[objCounter]);
                if (obj != null) tmpIMEIs.Add(obj.IMEI);
            }

            // A fresh copy is loaded by uid through the shared Connection and passed to
            // subscribers in place of the caller's instance, so they get the stored form; a load
            // error is not checked.
            fmCheckPointFeature tmp = new fmCheckPointFeature();
            tmp.Uid = Feature.Uid;
            tmp.loadFeature(ref Connection);

            if (OnNeedAddCheckPointEvent != null) OnNeedAddCheckPointEvent(tmpIMEIs, tmp);
            ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_CheckPoint, fmUserActionTypeEnum.UA_Create,
                               "Создание контрольной точки", ref Connection);
            return result;
        }

        /// <summary>
        /// обновление данных о охранном объекте
        /// </summary>
        /// <param name="Feature"></param>
        public string updateAlarmFeature(fmAlarmFeature Feature)
        {
            // Null means success; any other value is a message for the caller.
            string result = null;
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для редактирования охранного объекта";
            }

            addToLogAction(string.Format("Обновление охранного объекта"));

            // The stored definition is loaded before the update, so the objects that are about to
            // be unbound can be worked out.
            fmAlarmFeature oldFeature = new fmAlarmFeature();

            checkConnect();

            oldFeature.Uid = Feature.Uid;
            // A separate connection is used for the old definition and the action log, and is
            // closed in the finally block.
            MySqlConnection cConn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                //загружаем определение охранного объекта
                cConn.Open();
                oldFeature.loadFeature(ref cConn);

                List<string> tmpIMEIs = new List<string>();

                // Collects the IMEIs of objects bound before but not after the change; e.g. old
                // {1,2,3} and new {2,3,4} give only the IMEI of object 1.
                for (int objCounter = 0; objCounter < oldFeature.ObjectsId.Count; objCounter++)
                {
                    if (!Feature.ObjectsId.Contains(oldFeature.ObjectsId[objCounter]))
                    {
                        fmObject tmpObj = AllGroups.getObject(oldFeature.ObjectsId[objCounter]);
                        if (tmpObj != null) tmpIMEIs.Add(tmpObj.IMEI);
                    }
                }

                try
                {
                    // An update failure is caught here so that the event and action log still run,
                    // with the error text as the result.
                    result = Feature.updateFeature();
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                    result = ex.Message;
                }

                List<string> tmpIMEIs2 = new List<string>();

                for (int objCounter = 0; objCounter < Feature.ObjectsId.Count; objCounter++)
                {
                    fmObject tmpObj = AllGroups.getObject(Feature.ObjectsId[objCounter]);
                    if (tmpObj != null) tmpIMEIs2.Add(tmpObj.IMEI);
                }

                onAction("Редактирование охранного объекта " + Feature.Name);
                // Subscribers get the current IMEIs, the removed IMEIs and false, unlike the
                // delete call, which passes true.
                if (OnNeedUpdateFeatureEvent != null) OnNeedUpdateFeatureEvent(Feature.Uid, tmpIMEIs2, tmpIMEIs, false);
                ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_AlarmFeature, fmUserActionTypeEnum.UA_Edit,
                                   "Редактирование охранного объекта", ref cConn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally { cConn.Close(); }

            //----Cerber
            //замена в локальном массиве, если есть
            try
            {
                // On success the Cerber poll entry with the same uid is replaced by the caller's
                // instance; errors in this step are ignored.
                if (result == null && pollAlarmFeatures != null)
                {
                    for (int i = 0; i < pollAlarmFeatures.Count; i++)
                        if (pollAlarmFeatures[i].Uid == Feature.Uid)
                        {
                            pollAlarmFeatures[i] = Feature;
                            break;
                        }
                }
            }
            catch { }

            return result;
        }
    }
}
