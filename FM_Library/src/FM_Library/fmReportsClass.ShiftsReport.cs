/*
 * Builds fleet reports from stored terminal packets: per-shift summaries for one vehicle, rows of
 * RFID report data saved to the benzo_data table, and an Excel sheet of mileage, fuel rates and
 * geofence trips that is mailed out. The shift report walks the object's shifts one after another.
 * It pulls each shift's packets and hands them to the distance, parking, run-time, fuel and
 * motohour helpers, then matches fuelings computed once for the whole period. generateBenzoData
 * and getKzReport each open their own connection, load all object groups and filter objects before
 * doing per-object work. Errors in all three methods are passed to fmServer.OnError and are not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Net.Mail;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Data;
using System.Drawing.Imaging;
using LanviNo;
using FM_Library;
namespace FM_Library
{
    public partial class fmReportsClass
    {
         //Для отчета по сменам по выбранному ТС
           public List<fmShiftDaysReportInfo> getShiftsReport3(fmObject obj, DateTime firstTime, DateTime secondTime, ref MySqlConnection conn, double timeZone, List<fmAlarmFeature> feats, long userGroupId)
        { 
        
                // The result list is returned empty at once when the object has no shifts, and is
                // replaced by null if any later step throws, so callers must handle both an empty
                // list and null.
                List<fmShiftDaysReportInfo> reportInfo = new List<fmShiftDaysReportInfo>(); 
                 if (obj.Shifts.Count == 0) { return reportInfo; }
            try
            {
                double hT;
                // hTary is the host machine's UTC offset in hours, given that firstTime is UTC or
                // unspecified. hT is the extra shift added after ToLocalTime to reach the report's
                // zone: with the host at +3 and timeZone 5, hT is 2, so 10:00 UTC becomes 13:00
                // local and then 15:00.
                double hTary = (firstTime.ToLocalTime() - firstTime).TotalHours;
                hT = timeZone - hTary;

                fmSensor sensor = null;
                fmCounterSensorClass counterSensor = null;
                DateTime firstEnd = DateTime.MinValue;

                string sName;
                // ss is the start of the first shift found from firstTime, firstEnd is that
                // shift's end and sName is its name. The same call at the bottom of the loop
                // advances to the next shift, and ee caps the whole walk.
                DateTime ss = obj.getEditStartShiftTime(firstTime, out firstEnd, out sName);
                DateTime ee = obj.getEditStopShiftTime(secondTime);
                bool isCan = false;
                // These flags steer the sensor choice below. A fuel counter excludes Strela, LLS
                // and CAN fuel sensors, CAN fuel excludes Strela and LLS, and any of the four
                // flags excludes plain analog fuel sensors.
                bool useFuelCounter = obj.hasFuelCounter() > 0;
                bool useFuelRS232 = obj.hasFuelRS232() > 0;
                bool useFuelCan = obj.hasFuelCAN() > 0;
                bool useFuelTankCan = obj.hasFuelTankCAN() > 0;

                bool isAnalogFuel = false; bool isLLS = false;
                // Picks one fuel sensor. Mostly the first eligible sensor wins through the sensor
                // == null guards, but with summAnalogFuel or summLLS set, the first analog or LLS
                // sensor overwrites whatever was chosen before it, once.
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        if (!useFuelCounter && !useFuelRS232 && !useFuelCan && !useFuelTankCan)
                        {
                            if (obj.summAnalogFuel)
                            {
                                if (!isAnalogFuel)
                                {
                                    sensor = obj.Sensors[i];
                                    isAnalogFuel = true;
                                }
                            }
                            else
                            {
                                if (sensor == null) sensor = obj.Sensors[i];
                            }
                        }
                    }

                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        if (!useFuelCounter && !useFuelCan) if (sensor == null) sensor = obj.Sensors[i];
                    }
                  
                    // The cast is reached only for ST_LLS sensors, and the sensor counts only when
                    // its realSensorType is also ST_LLS.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        if (!useFuelCounter && !useFuelCan)
                        {
                            if (obj.summLLS)
                            {
                                if (!isLLS)
                                {
                                    sensor = obj.Sensors[i];
                                    isLLS = true;
                                }
                            }
                            else
                            {
                                if (sensor == null) sensor = obj.Sensors[i];
                            }
                        }
                    }
                  
                    // Fuel counter sensors with ids 26, 27, 47 and 48 are taken only if nothing is
                    // chosen yet, and they are not gated by the useFuel flags. Id 27 is also kept
                    // as counterSensor for the fuel calculation, and it becomes the main sensor
                    // only when useSub is false.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        if (obj.Sensors[i].SensorId == 26) if (sensor == null) sensor = obj.Sensors[i];
                        if (obj.Sensors[i].SensorId == 27)
                        {
                            counterSensor = (fmCounterSensorClass)obj.Sensors[i];
                            if (!((fmCounterSensorClass)obj.Sensors[i]).useSub) if (sensor == null) sensor = obj.Sensors[i];
                        }
                        if (obj.Sensors[i].SensorId == 47) if (sensor == null) sensor = obj.Sensors[i];
                        if (obj.Sensors[i].SensorId == 48) if (sensor == null) sensor = obj.Sensors[i];
                    }

                    // A CAN fuel sensor is skipped when a fuel counter exists. isCan is set even
                    // when another sensor was already chosen, and that blocks the fuel-tank
                    // fallback below.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {
                        if (!useFuelCounter)
                        {
                            {
                                if (sensor == null) sensor = obj.Sensors[i];
                                isCan = true;
                            }
                        }
                    }
                }

                // Fallback used only with no CAN fuel sensor and nothing chosen. The loop has no
                // null guard, so the last ST_CANFuelTank sensor in the list wins.
                if (!isCan && sensor == null)
                {
                    for (int i = 0; i < obj.Sensors.Count; i++)
                        if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank) sensor = obj.Sensors[i];
                }

                bool loop=true;

                // Fuelings are computed once for the whole span ss..ee and then split between
                // shifts by time inside the loop.
                fmFuelingDayReportClass fe = getFuelingReport(obj, ref conn, ss, ee, timeZone, 200, 50, 5, 0);

                int counter = 0; 
                // One pass per shift. The exits below stop on a missing shift end, a shift past
                // ee, a start before firstTime, or a zero-length shift. The last also ends the
                // loop if the next-shift call fails to move forward.
                while (loop)
                {
                    if (needStopReport) { break; }
                    counter++;
                    // Hard cap of 2000 passes: the loop is logged and stops, and the shifts
                    // collected so far are still returned.
                    if (counter > 2000)
                    {
                        fmServer.AddToLog("Зацикливание отчета по сменам!!!");
                        break;
                    }

                    if (firstEnd == DateTime.MinValue) { break; }
                   
                    if (firstEnd > ee) break;
                    if (ss > ee) break;
                    if (ss < firstTime) break;
                    if (ss == firstEnd) break;

                    //ищем исходные данные пакетов
                    List<Terminal_Paket> pkts = getAllPackets(obj, ss, firstEnd, ref conn);

                    long val = 0;
                    // With summTeltCount set, counter 1 is turned into a running total over the
                    // shift's packets, each value adding the previous sum. The last packet is
                    // included: for raw values 3, 4, 5 they become 3, 7 and 12.
                    if (obj.summTeltCount)
                    {
                      for (int i = 0; i < pkts.Count; i++)
                        {
                            // Packets without ExtendedData are skipped and leave the running sum
                            // unchanged.
                            if (pkts[i].ExtendedData != null)
                            {
                                pkts[i].ExtendedData.setCounter(1, val + pkts[i].ExtendedData.getCounter(1));
                                val = pkts[i].ExtendedData.getCounter(1);
                            }
                        }
                    }
                        DateTime firstRunTime, lastRunTime;
                        // firstRunTime and lastRunTime come back as the first and last moving times in the shift.
                        // The distance is in metres, so it is divided by 1000 below to give km.
                        double dist = getDistance(ss, firstEnd, out firstRunTime, out lastRunTime, obj, timeZone, ref conn, true);
                        fmShiftDaysReportInfo shiftReportInfo = new fmShiftDaysReportInfo();
                        //для ссылок 
                        shiftReportInfo.day = ss.ToLocalTime().AddHours(hT);
                        shiftReportInfo.objUid = obj.Uid;
                        shiftReportInfo.shiftName = sName;
                        shiftReportInfo.startRunTime = firstRunTime.ToLocalTime().AddHours(hT);
                        shiftReportInfo.stopRunTime = lastRunTime.ToLocalTime().AddHours(hT);
                        shiftReportInfo.dist = dist / 1000;
                       

                        double speedCorrect = obj.correctSpeed;
                        double distCorrect = obj.correctDist;
                        fmParkingClass parking = new fmParkingClass();
                        fmAlarmFilterClass alarmFilter = new fmAlarmFilterClass();
                        FM_Library.FM_Address address = new FM_Library.FM_Address();
                        // A stop request here breaks before the costly parking search, and the
                        // entry built so far is dropped.
                        if (needStopReport) { break; }
                        // getParking returns the shift's parkings through its out argument.
                        // address is passed by ref and shared with the call.
                        alarmFilter.getParking(obj, pkts, speedCorrect, out parking, ref conn, true, ref address, ss, firstEnd, userGroupId, false);           
                     
                        TimeSpan ofkfl = new TimeSpan();
                        if (parking != null)
                        {
                            for (int j = 0; j < parking.Parking.Count; j++)
                            {
                                if (Math.Abs((parking.Parking[j].StopTime - parking.Parking[j].StartTime).TotalMinutes) > 1) ofkfl += parking.Parking[j].StopTime - parking.Parking[j].StartTime;
                            }
                        }
                        
                        shiftReportInfo.Parking = parking.Parking;

                        // Parking time is the rest of the shift after run time: an 8 h shift with
                        // 5.5 h of run time gives 2.5 h parked.
                        shiftReportInfo.run_time = getRunTime(pkts, obj);
                        shiftReportInfo.park_time = firstEnd - ss - shiftReportInfo.run_time;
                        double Qq = 0;
                        double start_fuel = 0;
                        double stop_fuel = 0;

                        // Fuel figures are filled only when a sensor was picked and the shift has
                        // packets. Otherwise fuel, start_fuel and stop_fuel are not set here.
                        if (sensor != null)
                        {
                            if (pkts.Count > 0)
                            {
                                fmGraphInfoClass li = new fmGraphInfoClass();
                                // T is the calendar date, at midnight, of the first packet after
                                // converting it to UTC and subtracting hT.
                                DateTime T = new DateTime(pkts[0].Time.ToUniversalTime().AddHours(-hT).Year, pkts[0].Time.ToUniversalTime().AddHours(-hT).Month, pkts[0].Time.ToUniversalTime().AddHours(-hT).Day);
                                // fmServer.useNewFuelCount chooses between the two fuel
                                // calculations. They take the same arguments, and the new one also
                                // gets the connection.
                                if (!fmServer.useNewFuelCount)
                                    Qq = getFuel(obj, sensor, pkts, T, 50, 200, 5, false, out start_fuel, out stop_fuel, counterSensor, out li, false);
                                else
                                    Qq = getFuelNew(obj, sensor, pkts, T, 50, 200, 5, false, out start_fuel, out stop_fuel, counterSensor, out li, false, 0, ref conn);

                                // A negative starting level is raised to 0. stop_fuel is not
                                // clamped.
                                if (start_fuel < 0) { start_fuel = 0; }
                                shiftReportInfo.fuel = Qq;
                                shiftReportInfo.start_fuel = start_fuel;
                                shiftReportInfo.stop_fuel = stop_fuel;
                                
                            }
                        }
                        shiftReportInfo.motohours = getMotoHours(obj, pkts);
                       
                        if (needStopReport) { break; }

                        // Fueling times are compared with shift bounds moved into the report zone.
                        // Both ends are inclusive, so a fueling exactly at a boundary counts in
                        // both adjacent shifts. Positive values add to zapr and negative values
                        // add their size to sliv, while zero is ignored: +40 and -15 give zapr 40
                        // and sliv 15.
                        for (int i = 0; i < fe.Fuelings.Count; i++)
                        {
                            bool ba = fe.Fuelings[i].Time >= ss.ToLocalTime().AddHours(hT) && 
                                fe.Fuelings[i].Time <= firstEnd.ToLocalTime().AddHours(hT);
                            if (ba)
                            {
                                if (fe.Fuelings[i].Value > 0)
                                    shiftReportInfo.zapr += fe.Fuelings[i].Value;
                                if (fe.Fuelings[i].Value < 0)
                                    shiftReportInfo.sliv += Math.Abs(fe.Fuelings[i].Value);
                            }
                        }
                        
                        //для сообщений
                        shiftReportInfo.dopDevice_time = getDopDeviceWorkTime(pkts, obj, ref conn, feats);
                        reportInfo.Add(shiftReportInfo);

                        // Looks up the shift that starts at the current end, overwriting firstEnd
                        // and sName for the next pass.
                        ss = obj.getEditStartShiftTime(firstEnd, out firstEnd, out sName);
                    }

                }
                catch (Exception r)
                {
                    // On any exception the partly built list is dropped and null is returned.
                    fmServer.OnError(r);
                    reportInfo = null;
                }
                return reportInfo;
           
        }

           public void generateBenzoData(DateTime start, DateTime stop)
           {
               // This method uses its own connection, and finally closes it on every path,
               // including the early return when no objects qualify.
               MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
               try
               {
                   conn.Open();
                   // Makes sure benzo_data exists. The same command object is later reused for
                   // every insert.
                   MySqlCommand cmd = new MySqlCommand(string.Format("create table if not exists benzo_data(uid bigint AUTO_INCREMENT,imei varchar(15),gosnum varchar(10),start_time datetime,stop_time datetime, drt_fuel double default 0, start_dut double default 0, stop_dut double default 0,dut_fuel double default 0,rfid varchar(30), rfid_name varchar(255), last_fuel double default 0, PRIMARY KEY (uid)) CHARACTER SET=utf8", ""), conn);
                   cmd.ExecuteNonQuery();

                   // Gathers objects from all groups that report a fuel tank RFID.
                   fmObjectGroupsGroup gr = new fmObjectGroupsGroup();
                   gr.loadAllGroups(ref conn);
                   List<fmObject> objs = new List<fmObject>();
                   for (int i = 0; i < gr.Groups.Count; i++)
                   {
                       for (int j = 0; j < gr.Groups[i].fmObjects.Count; j++)
                           if (gr.Groups[i].fmObjects[j].hasFuelTankRFID() > 0)
                               objs.Add(gr.Groups[i].fmObjects[j]);
                   }

                   if (objs.Count == 0) return;
                   
                   // Loads every driver uid. A driver is added to drs only when its load call
                   // returns null.
                   string s = string.Format("select uid from fm_drivers", "");
                   DataTable dt = new DataTable();
                   MySqlDataAdapter dadap = new MySqlDataAdapter(s, conn);
                   dadap.Fill(dt);
                   List<fmDriver> drs = new List<fmDriver>();
                   for (int i = 0; i < dt.Rows.Count; i++)
                   {
                       fmDriver d = new fmDriver();
                       d.uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                       if (d.load(ref conn) == null)
                           drs.Add(d);
                   }
                   foreach (fmObject obj in objs)
                   {
                       // Builds the RFID report for the object over start..stop. A null or empty
                       // result skips the object.
                       var data = getObjectRFIDReport(obj, start, stop, 0, ref conn, drs, 0);
                       if (data == null) continue;
                       if (data.Count == 0) continue;
                       for (int i = 0; i < data.Count; i++)
                       {
                           // rfid_name is looked up as a state number to find the vehicle on the
                           // other side of the record.
                           fmObject givenObj = gr.getObjectByGosNUm(data[i].rfid_name);
                           double start_dut = 0; double stop_dut = 0;
                           double last_value = 0.0;
                           if (givenObj != null)
                           {
                               // For such vehicles with a fuel counter, last_fuel is the fuel from
                               // the overview report between the stop_time of the latest
                               // benzo_data row with the same rfid_name and this record's start.
                               // With no earlier row it stays 0. This query runs on its own
                               // connection built from the connection string.
                               if (givenObj.hasFuelCounter() > 0)
                               {
                                   MySqlDataAdapter a = new MySqlDataAdapter("select * from benzo_data where rfid_name=@rfid_name order by start_time desc limit 1", fmServer.getConnectionString());
                                   a.SelectCommand.Parameters.AddWithValue("@rfid_name", data[i].rfid_name);
                                   DataTable tab = new DataTable();
                                   a.Fill(tab);
                                   if (tab.Rows.Count > 0)
                                   {
                                       // stop_time was written as a UTC string, so it is read back
                                       // as UTC and passed as the start of the overview period.
                                       DateTime dtf = Convert.ToDateTime(tab.Rows[0]["stop_time"]);
                                       var rr = getOverviewObjectReport(givenObj, dtf, data[i].start_time.ToUniversalTime(), 0, 50, 200, 5, ref conn, 0);
                                       last_value = rr.Fuel;
                                   }
                               }
                           }
                           string sql = "insert into benzo_data(imei,gosnum,start_time,stop_time, drt_fuel, start_dut, stop_dut,dut_fuel,rfid, rfid_name,last_fuel)";
                           string sql1 = "values(@imei,@gosnum,@start_time,@stop_time,@drt_fuel,@start_dut,@stop_dut,@dut_fuel,@rfid,@rfid_name,@last_fuel)";
                           string dddd = sql + sql1;
                           // Text and parameters are reset each row because one command object is
                           // reused for all inserts. Times are stored in UTC using
                           // fmServer.DateTimeFormat.
                           cmd.CommandText = dddd;
                           cmd.Parameters.Clear();
                           cmd.Parameters.AddWithValue("@imei", obj.IMEI);
                           cmd.Parameters.AddWithValue("@gosnum", obj.StateNumber);
                           cmd.Parameters.AddWithValue("@start_time", data[i].start_time.ToUniversalTime().ToString(fmServer.DateTimeFormat));
                           cmd.Parameters.AddWithValue("@stop_time", data[i].stop_time.ToUniversalTime().ToString(fmServer.DateTimeFormat));
                           cmd.Parameters.AddWithValue("@drt_fuel", data[i].value);
                           cmd.Parameters.AddWithValue("@start_dut", start_dut);
                           cmd.Parameters.AddWithValue("@stop_dut", stop_dut);
                           cmd.Parameters.AddWithValue("@dut_fuel", Math.Abs(stop_dut - start_dut));
                           cmd.Parameters.AddWithValue("@rfid", data[i].rfid);
                           cmd.Parameters.AddWithValue("@rfid_name", data[i].rfid_name);
                           cmd.Parameters.AddWithValue("@last_fuel", last_value);
                           cmd.ExecuteNonQuery();
                       }
                   }
               }
               catch (Exception er)
               {
                   fmServer.OnError(er);
               }
               finally
               {
                   // A failure while closing is swallowed so it cannot escape the finally block.
                   try
                   {
                       conn.Close();
                   }
                   catch { }
               }
           }

        /// <summary>
        /// Fills template.xls through late-bound Excel COM, writing one row per object with
        /// kz_rateGsm &gt; 0. It saves a timestamped copy under Reports and mails it to every
        /// address in emails. Excel must be installed. The Excel application is told to Quit and
        /// released in finally.
        /// </summary>
        public void getKzReport(DateTime start, DateTime stop, List<string> emails)
           {
               // Excel's xlShiftDown constant, passed to the row Insert and Delete calls below.
               const int xlShiftDown = -4121;
               string excelSrvid = "Excel.Application";
               // Excel is created before the try. If it is not registered, the type is null and
               // CreateInstance throws to the caller, so no connection is made and no cleanup
               // runs.
               Type excelType = Type.GetTypeFromProgID(excelSrvid);
               object excelObj = Activator.CreateInstance(excelType);
               MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
               try
               {
                   // All Excel access goes through reflection (InvokeMember), since no interop
                   // types are referenced.
                   object miWorkbooks = excelObj.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, excelObj,null);
                   object[] parametr = new object[1];//Передаем параметры
                   string fileName = string.Format(Application.StartupPath + "\\template.xls", "");
                   parametr[0] = fileName;
                   // Workbooks.Add with a file path opens a new workbook based on template.xls, so
                   // the template file itself is not changed.
                   object workbook = miWorkbooks.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, miWorkbooks, parametr);
                   object miWorksheets = workbook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, workbook, null);
                   parametr[0] = 1;
                   // Item 1 is the first worksheet, and every cell below is written there.
                   object t = miWorksheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, miWorksheets, parametr);
                   conn.Open();
                   fmObjectGroupsGroup gr = new fmObjectGroupsGroup();
                   gr.loadAllGroups(ref conn);
                   List<fmObject> objs = new List<fmObject>();
                   for (int i = 0; i < gr.Groups.Count; i++)
                   {
                       for (int j = 0; j < gr.Groups[i].fmObjects.Count; j++)
                           if (gr.Groups[i].fmObjects[j].kz_rateGsm > 0)
                               objs.Add(gr.Groups[i].fmObjects[j]);
                   }
                   // загружаем полигоны 
                   List<fmAlarmFeature> feats = new List<fmAlarmFeature>();
                   DataTable dt = new DataTable();
                   // Loads the uids of geofences whose name equals the fixed literal, then loads
                   // each feature in full.
                   using (MySqlDataAdapter adap = new MySqlDataAdapter("select uid from fm_alarmfeature where name = 'Полигон' ", conn))
                   {
                       adap.Fill(dt);
                   }
                   for (int i = 0; i < dt.Rows.Count; i++)
                   { 
                       fmAlarmFeature feat = new fmAlarmFeature();
                       // The direct cast needs the uid column to come back as a 64-bit integer.
                       feat.Uid = (long)dt.Rows[i][0];
                       feat.loadFeature(ref conn);
                       feats.Add(feat);
                   }
                   // One kz instance is reused for all objects. Every field written to the sheet
                   // is reassigned on each pass.
                   fmKzClass kz = new fmKzClass();

                   // Helper that sets Range(cell).Value on the first worksheet.
                   Action<string, object> setCell = (cell, value) =>
                   {
                       object range = t.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, t, new object[] { cell });
                       range.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, range, new object[] { value });
                   };

                   // Data rows start at row 2 and advance by one per object.
                   int startPos = 2;
                   DateTime ss, ee;
                   ss = new DateTime();
                   ee = new DateTime();
                   foreach (fmObject obj in objs)
                   {
                       kz.model = obj.Model;
                       kz.stateNumber = obj.StateNumber;
                       List<Terminal_Paket> pkts = getGPSPackets(obj, start, stop, ref conn);
                       // The distance is divided by 1000 to give km. It is computed from the
                       // object's GPS packets over the whole start..stop span.
                       kz.mileage = getDistance(pkts, out ss, out ee, obj, true) / 1000;
                       // Formulas are written as text so Excel computes them. For row 2, D2 =
                       // C2*H2/100+G2*I2, that is mileage times rate per 100 km plus load times
                       // flights, and K2 = D2-E2.
                       kz.rateDebitGsm = string.Format("=C{0}*H{0}/100+G{0}*I{0}", startPos);
                       kz.issuedGsm = 0;
                       kz.debit = obj.kz_debit;
                       kz.loadGsm = obj.kz_loadGsm;
                       kz.rateGsm = obj.kz_rateGsm;
                       bool qqq = true;
                       // The base rate applies only when the month lies from BeginSummer to
                       // EndSummer inclusive. Otherwise the rate is raised by WinterFuelCost percent:
                       // rate 30 with 10 gives 33.
                       if (start.Month >= obj.BeginSummer && start.Month <= obj.EndSummer)
                       {
                           qqq = true;
                       }
                       else
                       {
                           qqq = false;
                       }
                       if (!qqq)
                       {
                           kz.rateGsm = kz.rateGsm + kz.rateGsm * obj.WinterFuelCost * 0.01;

                       }
                       // isInNow is reset for each geofence, and flights is not. A trip counts each
                       // time the track leaves a geofence it was inside, and a track that ends
                       // inside one is not counted.
                       bool isInNow = false;
                       int flights = 0;

                       for (int y = 0; y < feats.Count; y++)
                       {
                           isInNow = false;
                           for (int x = 0; x < pkts.Count; x++)
                           {
                               // Each packet's latitude and longitude are tested against the
                               // current geofence.
                               if (!feats[y].pointIntoFeature(pkts[x].GPSData.Latitude, pkts[x].GPSData.Longitude))
                               {
                                   if (isInNow)
                                       flights++;

                                   isInNow = false;
                               }
                               else
                                   isInNow = true;
                           }
                       }
                       kz.numberFlights = flights;
                       kz.volumeSmug = 0;
                       kz.saveingOverruns = string.Format("=D{0}-E{0}", startPos);

                       // Before filling a row, a blank row is inserted below it, pushing the
                       // template rows beneath it down. With N objects, the last spare blank row
                       // ends up at 2+N.
                       object rows = t.GetType().InvokeMember("Rows", System.Reflection.BindingFlags.GetProperty, null, t, new object[] { (startPos + 1).ToString() + ":" + (startPos + 1).ToString() });
                       rows.GetType().InvokeMember("Insert", System.Reflection.BindingFlags.InvokeMethod, null, rows, new object[] { xlShiftDown });

                       setCell("A" + startPos.ToString(), kz.model);
                       setCell("B" + startPos.ToString(), kz.stateNumber);
                       setCell("C" + startPos.ToString(), kz.mileage);
                       setCell("D" + startPos.ToString(), kz.rateDebitGsm);
                       setCell("E" + startPos.ToString(), kz.issuedGsm);
                       setCell("F" + startPos.ToString(), kz.debit);
                       setCell("G" + startPos.ToString(), kz.loadGsm);
                       setCell("H" + startPos.ToString(), kz.rateGsm);
                       setCell("I" + startPos.ToString(), kz.numberFlights);
                       setCell("J" + startPos.ToString(), kz.volumeSmug);
                       setCell("K" + startPos.ToString(), kz.saveingOverruns);

                       ++startPos;
                   }

                   // Autofits every column of the sheet after all rows are written.
                   object t1 = t.GetType().InvokeMember("Cells", System.Reflection.BindingFlags.GetProperty, null, t, new object[0]);
                   object t2 = t1.GetType().InvokeMember("Columns", System.Reflection.BindingFlags.GetProperty, null, t1, new object[]{});
                   t2.GetType().InvokeMember("AutoFit", System.Reflection.BindingFlags.InvokeMethod, null, t2, new object[]{});

                 // Deletes the two rows right after the data: the spare blank row from the last
                 // insert and the row below it. With no objects, these are template rows 2 and 3.
                 t1 = t.GetType().InvokeMember("Rows", System.Reflection.BindingFlags.GetProperty, null, t, new object[] {startPos.ToString() + ":" + (startPos + 1).ToString() });
                 t1.GetType().InvokeMember("Delete", System.Reflection.BindingFlags.InvokeMethod, null, t1, new object[] { xlShiftDown });
                   // The copy is named by the local time to the second. SaveAs needs the Reports
                   // folder to exist.
                   fileName = string.Format(Application.StartupPath + "\\Reports\\{0}.xls", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
                   parametr[0] = fileName;
                   workbook.GetType().InvokeMember("SaveAs", System.Reflection.BindingFlags.InvokeMethod, null, workbook, parametr);
                   
                   // Close(true) closes the workbook with SaveChanges set.
                   parametr[0] = true;
                   workbook.GetType().InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, workbook, parametr);
                   fmMailSender mailer = new fmMailSender();
                   List<string> files = new List<string>();
                   files.Add(fileName);
                   string err ="";
                   // Every address gets the same file, with a subject built from local start and
                   // stop dates. err is overwritten on each send, so the log line after the loop
                   // sees only the final call's result.
                   for (int i = 0; i < emails.Count; i++)
                       err = mailer.sendMail(emails[i], "Отчет по транспорту за период с " + start.ToLocalTime().ToString("dd.MM.yyyy") + " до " + stop.ToLocalTime().ToString("dd.MM.yyyy"), "", files);
                   if (!string.IsNullOrEmpty(err)) fmServer.AddToLog(err);
               }
               catch (Exception er)
               {
                   fmServer.OnError(er);
               }
               finally
               {
                   conn.Close();
                   try
                   {
                       // Alerts are turned off so Quit cannot stop on a save prompt. Errors from
                       // either call are swallowed so the COM release still runs.
                       excelObj.GetType().InvokeMember("DisplayAlerts", System.Reflection.BindingFlags.SetProperty, null, excelObj, new object[] { false });
                       excelObj.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, excelObj, null);
                   }
                   catch { }
                   System.Runtime.InteropServices.Marshal.ReleaseComObject(excelObj);
                   // GetTotalMemory(true) forces a garbage collection, so the released COM
                   // wrappers are collected and the Excel process can exit.
                   GC.GetTotalMemory(true);
               }
           }
    }
}
