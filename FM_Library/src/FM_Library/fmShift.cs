/*
 * Reads and writes rows of the fm_shift table, where each row is a named shift with begin and end
 * times tied to an object id, and builds a per-shift report from terminal packets. loadShift and
 * load fill this instance from one row. SelectShift returns new instances for every shift of an
 * object. insert, update and delete write the current fields back over a connection the caller has
 * already opened; insert stores the generated key in Uid, which update and delete then use as
 * their where clause. getShiftInfo turns the shift's hour and minute into a time window on the day
 * of the first packet, then sums distance, parking, running, fuel, motor-hour and fueling figures
 * for the packets and fuelings inside that window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;

namespace FM_Library
    {
[Serializable()]
[System.Xml.Serialization.XmlRoot]
public class fmShift
{
    /// <summary>
    /// Primary key of the shift row: loadShift, update and delete select by it, and insert
    /// overwrites it with the key MySQL generates.
    /// </summary>
    public long Uid;
    public string Name;
    public long fmObjectId;
    public DateTime shift_BT;
    public DateTime shift_ET;
    public bool IsInsert;
    public bool IsDelete;
    public bool IsUpdate;
    public bool IsEdit;
    public System.Drawing.Brush brush;

	public fmShift() { }

    /// <summary>
    /// Fetches the row whose uid equals the Uid field and copies its columns into this instance. It
    /// returns null on success and the exception message on a parse or query failure, after passing
    /// the exception to fmServer.OnError.
    /// </summary>
    public string loadShift(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
        string res = null;
        try
            {
            string q = String.Format("select uid, name, fm_objectid, shift_BT, shift_ET  from fm_shift where uid={0}", Uid);
            MySqlDataAdapter ad = new MySqlDataAdapter(q, conn);
            DataTable dt = new DataTable();
            ad.Fill(dt);
            // The early return skips the assignments below, so on a missing row every field keeps
            // its previous value and the caller gets only the not-found message.
            if (dt.Rows.Count == 0) return "Смена не найдена";

            fmObjectId = long.Parse(dt.Rows[0]["fm_objectid"].ToString());
            Name = dt.Rows[0]["name"].ToString();
            // getShiftInfo uses only the hour and minute of these two values, so their date part
            // has no effect on the report window.
            shift_BT = DateTime.Parse(dt.Rows[0]["shift_BT"].ToString());
            shift_ET = DateTime.Parse(dt.Rows[0]["shift_ET"].ToString());
            }
        catch (Exception ex)
            {
            fmServer.OnError(ex);
            res = ex.Message;
            }
        return res;
        }

    public override string ToString()
        {
        return Name;
        }

    /// <summary>
    /// Does the same as loadShift but selects by the uid argument. Uid is left unchanged, so a
    /// later update or delete still targets whatever row Uid already named.
    /// </summary>
    public string load(ref MySql.Data.MySqlClient.MySqlConnection conn, int uid)
        {
        string res = null;
        try
            {
            string q = String.Format("select uid, name, fm_objectid, shift_BT, shift_ET  from fm_shift where uid={0}", uid);
            MySqlDataAdapter ad = new MySqlDataAdapter(q, conn);
            DataTable dt = new DataTable();
            ad.Fill(dt);
            if (dt.Rows.Count == 0) return "Смена не найдена";

            fmObjectId = long.Parse(dt.Rows[0]["fm_objectid"].ToString());
            Name = dt.Rows[0]["name"].ToString();
            shift_BT = DateTime.Parse(dt.Rows[0]["shift_BT"].ToString());
            shift_ET = DateTime.Parse(dt.Rows[0]["shift_ET"].ToString());
            }
        catch (Exception ex)
            {
            fmServer.OnError(ex);
            res = ex.Message;
            }
        return res;
        }

    /// <summary>
    /// Builds a new list with one fresh fmShift per row for the given object and leaves this
    /// instance's fields untouched. There is no try block here, so query and parse exceptions reach
    /// the caller; an object with no shifts gives an empty list.
    /// </summary>
    public List<fmShift> SelectShift(ref MySql.Data.MySqlClient.MySqlConnection conn, long fmObjectId)
        {
        List<fmShift> t = new List<fmShift>();
        string q = String.Format("select uid, name, fm_objectid, shift_BT, shift_ET from fm_shift where fm_objectid={0}", fmObjectId);
        DataTable dt = new DataTable();
        // The adapter is disposed after Fill, but the connection stays with the caller, who keeps
        // responsibility for closing it.
        using (MySqlDataAdapter ad = new MySqlDataAdapter(q, conn))
            {
            ad.Fill(dt);
            }
        foreach (DataRow dr in dt.Rows)
            {
            fmShift Shift = new fmShift();
            Shift.Uid = long.Parse(dr["uid"].ToString());
            Shift.Name = dr["name"].ToString();
            Shift.shift_BT = DateTime.Parse(dr["shift_BT"].ToString());
            Shift.shift_ET = DateTime.Parse(dr["shift_ET"].ToString());
            Shift.fmObjectId = long.Parse(dr["fm_objectid"].ToString());
            t.Add(Shift);
            }
        return t;
        }

    public string insert(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
        string r = null;
        string q = "insert into fm_shift(name, fm_objectid, shift_BT, shift_ET, time_change) values(@name, {1},  '{2}', '{3}', '{4}')";
        string com = String.Format(q, Name, fmObjectId, shift_BT.ToString(fmServer.DateTimeFormat), shift_ET.ToString(fmServer.DateTimeFormat),  DateTime.Now.ToString(fmServer.DateTimeFormat));
        MySqlCommand comm = new MySqlCommand(com, conn);
        comm.Parameters.AddWithValue("@name", Name ?? "");
        comm.ExecuteNonQuery();

        //выбираем последнее добавленное значение ID
        comm.CommandText = "select LAST_INSERT_ID()";
        // LAST_INSERT_ID is scoped to the connection, so it has to run on the same connection
        // straight after the insert for Uid to receive this row's key.
        long res = Convert.ToInt64(comm.ExecuteScalar());
        Uid = res;
        return r;
        }

    public string update(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {

        string res = null;
        try
            {
            string q = "update fm_shift set name = @name, shift_BT = '{1}', shift_ET = '{2}', time_change = '{3}' where uid = {4}";
            string com = String.Format(q, Name, shift_BT.ToString(fmServer.DateTimeFormat), shift_ET.ToString(fmServer.DateTimeFormat), DateTime.Now.ToString(fmServer.DateTimeFormat), Uid);
            MySqlCommand comm = new MySqlCommand(com, conn);
            comm.Parameters.AddWithValue("@name", Name ?? "");
            comm.ExecuteNonQuery();
            }
        catch (Exception ex)
            {
            fmServer.OnError(ex);
            res = ex.Message;
            }
        return res;
        }

    /// <summary>
    /// Removes the row identified by Uid and returns null, or the exception message on failure. The
    /// fields of this instance are left as they are.
    /// </summary>
    public string delete(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
        string res = null;
        try
            {
            string q = "delete from fm_shift where uid = {0}";
            q = String.Format(q, Uid);
            MySqlCommand comm = new MySqlCommand(q, conn);
            comm.ExecuteNonQuery();
            }
        catch (Exception ex)
            {
            fmServer.OnError(ex);
            res = ex.Message;
            }
        return res;
        }


    /// <summary>
    /// Returns a report with only shiftName set when pakets is empty. If an exception is thrown,
    /// the report comes back holding whatever was filled before the failure. sd is a number of
    /// hours added to the shift times after they are converted to local time.
    /// </summary>
    public fmShiftReportInfo getShiftInfo(fmObject obj, List<LanviNo.Terminal_Paket> pakets, ref MySql.Data.MySqlClient.MySqlConnection conn, double sd, fmSensor fuel_sens, fmCounterSensorClass counter2, fmFuelingDayReportClass flng)
        {
        fmShiftReportInfo ri = new fmShiftReportInfo();
        ri.shiftName = this.Name;
        if (pakets.Count == 0) return ri;
        try
            {

            // The window is built on the date of the first packet. The shift's time is treated by
            // ToLocalTime and shifted by sd, then rebuilt on the same date keeping only hour and
            // minute. As a result, an offset that crosses midnight wraps the time instead of
            // moving the date.
            DateTime bt = new DateTime(pakets[0].Time.Year, pakets[0].Time.Month, pakets[0].Time.Day, shift_BT.Hour, shift_BT.Minute, 0);
            DateTime fmShift_BT = bt.ToLocalTime().AddHours(sd);
            fmShift_BT = new DateTime(pakets[0].Time.Year, pakets[0].Time.Month, pakets[0].Time.Day, fmShift_BT.Hour, fmShift_BT.Minute, 0);

            DateTime et_p_n = new DateTime(pakets[0].Time.Year, pakets[0].Time.Month, pakets[0].Time.Day, shift_ET.Hour, shift_ET.Minute, 0);
            DateTime fmShift_ET = et_p_n.ToLocalTime().AddHours(sd);
            fmShift_ET = new DateTime(pakets[0].Time.Year, pakets[0].Time.Month, pakets[0].Time.Day, fmShift_ET.Hour, fmShift_ET.Minute, 0);
            // Handles shifts that pass midnight. For example, a 20:00–08:00 shift gives a begin of
            // 20:00 and an end of 08:00 on the packet's date; because 20 > 8, the begin moves back
            // one day, so the window runs from 20:00 the previous day to 08:00. Only hours are
            // compared, so equal hours with different minutes are not moved.
            if (fmShift_BT.Hour > fmShift_ET.Hour)
            fmShift_BT = fmShift_BT.AddDays(-1);

            List<LanviNo.Terminal_Paket> sp = new List<LanviNo.Terminal_Paket>();

            //выбираем те пакеты , которые приходятся на смену 
            for (int i = 0; i < pakets.Count; i++)
                {
                // Both window bounds are inclusive, and packets keep their input order in sp.
                if (pakets[i].Time >= fmShift_BT && pakets[i].Time <= fmShift_ET)
                    sp.Add(pakets[i]);
                }

            fmReportsClass rr = new fmReportsClass();

            //вычисляем пробег
            DateTime startRunTime, stopRunTime;

            // The distance from getDistance is divided by 1000 before it is stored. getDistance
            // also returns the first and last running times through its out parameters.
            ri.dist = rr.getDistance(sp, out startRunTime, out stopRunTime, obj, true) / 1000d;
            ri.startRunTime = startRunTime;
            ri.stopRunTime = stopRunTime;

            //вычисляем время стоянки
            fmParkingClass pr = new fmParkingClass();
            fmAlarmFilterClass af_cl = new fmAlarmFilterClass();
            FM_Library.FM_Address addr = new FM_Address();
            // getParking returns its parking list through pr, limited to the shift window.
            af_cl.getParking(obj, sp, (double)obj.correctSpeed, out pr, ref conn, false, ref addr, fmShift_BT, fmShift_ET,0);

            TimeSpan parkTime = new TimeSpan();
            // Parking time is the sum of StopTime minus StartTime over all parkings. If pr is null
            // it stays zero.
            if (pr != null)
                {
                for (int i = 0; i < pr.Parking.Count; i++)
                    {
                    parkTime += pr.Parking[i].StopTime - pr.Parking[i].StartTime;
                    }
                }
            ri.park_time = parkTime;

            //вычисляем время в движении
            ri.run_time = rr.getRunTime(sp, obj);

            //вычисляем расход топлива
            double fuel = 0;
            double fuel_start = 0;
            if (fuel_sens != null)
                {
                double raz = 0;
                fmGraphInfoClass gr;
                // Midnight of the window's start date is passed to the fuel routines as their day.
                DateTime dtt = new DateTime(fmShift_BT.Year, fmShift_BT.Month, fmShift_BT.Day);
                // fmServer.useNewFuelCount selects the calculation. Both calls receive the same
                // arguments, and getFuelNew also gets the connection.
                if (!fmServer.useNewFuelCount)
                    fuel = rr.getFuel(obj, fuel_sens, sp, dtt, 50, 200, 5, false, out fuel_start, out raz, counter2, out gr, false);
                else
                    fuel = rr.getFuelNew(obj, fuel_sens, sp, dtt, 50, 200, 5, false, out fuel_start, out raz, counter2, out gr, false, 0, ref conn);
                // A negative starting fuel level is clamped to zero before it is stored.
                if (fuel_start < 0)
                    fuel_start = 0;
                ri.fuel = fuel;
                ri.start_fuel = fuel_start;
                ri.stop_fuel = raz;
                }

            // вычисляем моточасы
            ri.motohours = rr.getMotoHours(obj, sp);

            //вычисляем заправку и слив
            //выводим показания только для заправки и слива
            for (int i = 0; i < flng.Fuelings.Count; i++)
                {
                // Fuelings outside the window are skipped. Inside it, positive values add to zapr
                // and negative values add their magnitude to sliv; for example, values 40, -15 and
                // 0 give zapr 40 and sliv 15.
                if (!(flng.Fuelings[i].Time >= fmShift_BT && flng.Fuelings[i].Time <= fmShift_ET))
                    continue;
                if (flng.Fuelings[i].Value > 0)
                    ri.zapr += flng.Fuelings[i].Value;

                if (flng.Fuelings[i].Value < 0)
                    ri.sliv += Math.Abs(flng.Fuelings[i].Value);
                }

            ri.dopDevice_time = rr.getDopDeviceWorkTime(sp, obj,ref conn);

            }
        catch (Exception ex)
            {
            // The exception is only logged, and the partly filled report is still returned.
            fmServer.OnError(ex);
            }
        return ri;
        }
        
}
    }
