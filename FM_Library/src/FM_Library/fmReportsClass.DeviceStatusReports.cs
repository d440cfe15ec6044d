/*
 * Builds two per-device reports from stored telemetry: the newest event time read from the
 * device's own table, and a list of connection and GPS-fix gaps within a date range. Both methods
 * work on a caller-supplied MySqlConnection passed by ref. The status report queries that
 * connection directly, while the break report reads packets through getAllPackets and scans them
 * in order.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Windows.Forms;

namespace FM_Library
{
    public partial class fmReportsClass
    {

        /// <summary>
        ///  Возвращает отчет о статусе и приписке объекта
        /// </summary>
        public fmDeviceStatusReportInfo getDeviceStatusReport(fmObject obj, ref MySqlConnection conn)
        {
            fmDeviceStatusReportInfo inf = new fmDeviceStatusReportInfo();
            try
            {
                // The table name is built from the IMEI with backticks doubled so the quoted
                // identifier stays intact. Descending order with limit 1 returns only the newest
                // eventtime.
                MySqlCommand c = new MySqlCommand(String.Format("select eventtime from `fm_t{0}` order by eventtime desc limit 1", String.Format("{0}", obj.IMEI).Replace("`", "``")), conn);

                inf.objId = obj.Uid;

                inf.objName = obj.Name;

                inf.imei = obj.IMEI;

                

                object res = c.ExecuteScalar();
                // A null result (no rows) leaves lastPaket at its default value.
                if (res != null)
                {
                    inf.lastPaket = Convert.ToDateTime(res);
                }
            }

            catch (Exception ex)
            {
                // Errors are passed to fmServer.OnError, and inf is returned with whatever fields
                // were set before the failure.
                fmServer.OnError(ex);
            }
            return inf;

        }

        /// <summary>
        /// Возвращает отчет об остановках
        /// </summary>
        public List<fmDeviceBreaksInfo> getDeviceBreakReport(fmObject  obj,DateTime first,DateTime second,ref MySqlConnection conn,double numConnHours,double numGpsHours)
        {
            List<fmDeviceBreaksInfo> res = new List<fmDeviceBreaksInfo>();
            List<Terminal_Paket> all  = getAllPackets(obj, first, second, ref conn);
            // With two or fewer packets the result is an empty list.
            if (all.Count <= 2) return  res;
            
            DateTime gpsStart = DateTime.MinValue;
            // Each packet is compared with the one before it, and the GPS state is read from that
            // earlier packet.
            for (int i = 1; i < all.Count; i++) // первый пакет не считаем
            {
               
                // The gap must be strictly longer than numConnHours: with a limit of 2, packets at
                // 10:00 and 13:00 give a break from 10:00 to 13:00.
                if ((all[i].Time - all[i - 1].Time).TotalHours > numConnHours)
                {
                    // Пропадание связи
                    fmDeviceBreaksInfo inf = new fmDeviceBreaksInfo();
                    inf.breakReason = "Пропадание связи";
                    inf.objName = obj.Name;
                    inf.objUid = obj.Uid;
                    inf.start = all[i - 1].Time;
                    inf.stop = all[i].Time;
                    res.Add(inf);
                }
               

                // DateTime.MinValue means no GPS outage is open. An outage starts at the first
                // packet whose GPS data is missing or not valid.
                if (all[i - 1].GPSData == null || all[i - 1].GPSData.State != GPSstate.GPS_valid)
                {
                    if (gpsStart == DateTime.MinValue)
                        gpsStart = all[i - 1].Time;
                    // Пропадание gps
                }
                else
                {
                    if (gpsStart != DateTime.MinValue)
                    {
                        // The outage closes at the next valid packet: with numGpsHours 1, invalid
                        // data from 08:00 and valid data at 09:30 give 1.5 h, which is recorded.
                        if ((all[i - 1].Time - gpsStart).TotalHours > numGpsHours)
                        {
                            fmDeviceBreaksInfo inf = new fmDeviceBreaksInfo();
                            inf.breakReason = "Пропадание сигнала GPS";
                            inf.objName = obj.Name;
                            inf.objUid = obj.Uid;
                            inf.start = gpsStart;
                            inf.stop = all[i - 1].Time;
                            res.Add(inf);
                        }
                    }

                    gpsStart = DateTime.MinValue;
                }
                // On the last pass, an outage that is still open ends at the final packet's time.
                // That packet's own GPS state is not examined.
                if (i == all.Count - 1)
                    if (gpsStart != DateTime.MinValue)
                    {
                        if ((all[i].Time - gpsStart).TotalHours > numGpsHours)
                        {
                            fmDeviceBreaksInfo inf = new fmDeviceBreaksInfo();
                            inf.breakReason = "Пропадание сигнала GPS";
                            inf.objName = obj.Name;
                            inf.objUid = obj.Uid;
                            inf.start = gpsStart;
                            inf.stop = all[i].Time;
                            res.Add(inf);
                        }
                    }


            }
            return res;
        }
    }
}
