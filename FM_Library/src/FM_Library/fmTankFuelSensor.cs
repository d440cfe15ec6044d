/*
 * Fuel-tank level sensor that turns a raw analog reading into a volume through a table of
 * reading-to-volume pairs, and stores that table in fm_tankfuelsensor next to the common sensor
 * data handled by fmSensor. getCalibrValue hands tables of one or two points to getClbrValue and
 * otherwise uses an Akima spline, built on first use and cached in a private field. checkAlarm
 * passes the converted volume to checkValueAlarm. Save, load and update call the base method first
 * and touch the extra table only when the base returned null. Load and update drop the cached
 * spline so it is rebuilt from the current table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Датчик уровня топлива в баке (аналоговый вход, тарировка сплайном), таблица fm_tankfuelsensor
    /// </summary>
    [Serializable]
    public class fmTankFuelSensor : fmSensor
    {
        /// <summary>
        /// Тарировочная таблица: показание датчика -> объем
        /// </summary>
        public Dictionary<double, double> Calibration;
        /// <summary>
        /// Единицы измерения тарировки
        /// </summary>
        public String CalibrationUnits;
        /// <summary>
        /// True, если сглаживать показания графика
        /// </summary>
        public bool UseAntiAliasing = true;

        /// <summary>
        /// Cached spline coefficients from createSpline, where null means not built yet. Only
        /// loadSensor and updateSensor clear it; it is not cleared when Calibration is changed
        /// directly in memory.
        /// </summary>
        private double[] spline = null;

        /// <summary>
        /// Priority and Calibration are created empty here, so getCalibrValue and
        /// calibrationToString can use Calibration on a new object without a null check.
        /// </summary>
        public fmTankFuelSensor()
        {
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            SensorType = fmSensorTypeEnum.ST_TankFuel;
        }

        /// <summary>
        /// Строит сплайн Акимы по тарировке (нужно не меньше 5 точек)
        /// </summary>
        public bool createSpline()
        {
            // With fewer than five points this returns false and leaves spline as it was. So with
            // three or four points getCalibrValue finds spline still null and returns the raw
            // reading.
            if (Calibration == null || Calibration.Count < 5) return false;
            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];
            int k = 0;
            // Copies the pairs, in the dictionary's enumeration order, into parallel arrays. x[k]
            // and y[k] always come from the same pair.
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                x[k] = kvp.Key;
                y[k] = kvp.Value;
                k++;
            }
            // spline is passed by ref and filled by buildakimaspline. createSpline does not reset
            // it before building.
            spline3.buildakimaspline(x, y, x.Length, ref spline);
            return true;
        }

        /// <summary>
        /// Объем топлива по показанию датчика
        /// </summary>
        public double getCalibrValue(double value)
        {
            double retVal = value;
            // One or two points are handled by getClbrValue. With zero points, or with three or
            // four, no spline can be built and retVal stays equal to the input value.
            if (Calibration.Count == 1 || Calibration.Count == 2)
                return getClbrValue(Calibration, value);
            try
            {
                // The spline is built on first use and reused until loadSensor or updateSensor
                // sets it back to null.
                if (spline == null)
                    createSpline();
                if (spline != null)
                    retVal = spline3.splineinterpolation(ref spline, value);
            }
            catch (Exception e)
            {
                // On an interpolation error the raw input value is returned after logging.
                fmServer.OnError(e);
            }
            return retVal;
        }

        /// <summary>
        /// Проверка уровня топлива по приоритетам (сравнивается объем после тарировки)
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {
            // Alarm thresholds are compared against the calibrated volume, not the raw reading.
            // For example, a reading of 100 that the table maps to 50.5 is checked as 50.5.
            return checkValueAlarm(ref conn, getCalibrValue(Value), CoordId, EvTime, power_on);
        }

        /// <summary>
        /// Serializes Calibration as key_value pairs joined by ';' using invariant culture. For
        /// example {0: 0, 100: 50.5} gives "0_0;100_50.5". An empty table gives an empty string,
        /// which loadSensor reads back as an empty table.
        /// </summary>
        private string calibrationToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<double, double> kvp in Calibration)
                parts.Add(kvp.Key.ToString(CultureInfo.InvariantCulture) + "_" + kvp.Value.ToString(CultureInfo.InvariantCulture));
            return string.Join(";", parts.ToArray());
        }

        public override string saveSensor(ref MySqlConnection conn)
        {
            // A non-null result from base.saveSensor is an error text, and it is returned without
            // writing the calibration row.
            string ret = base.saveSensor(ref conn);
            if (ret != null) return ret;
            try
            {
                // The table is created on demand with the same definition as in
                // fmServer.updateDataBase, so saving works on a schema that lacks it.
                MySqlCommand cmd = new MySqlCommand("create table if not exists fm_tankfuelsensor(uid bigint, calibration text, calibrunit varchar(50), useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8", conn);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "insert into fm_tankfuelsensor (uid,calibration,calibrunit,useantialias) values (@uid,@calibration,@calibrunit,@useantialias)";
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.Parameters.AddWithValue("@calibration", calibrationToString());
                cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                cmd.Parameters.AddWithValue("@useantialias", UseAntiAliasing ? 1 : 0);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        public override string loadSensor(ref MySqlConnection conn)
        {
            string ret = base.loadSensor(ref conn);
            if (ret != null) return ret;
            try
            {
                // Only the first matching row is used. A missing row is reported as an error text,
                // while the data loaded by the base stays in place.
                MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_tankfuelsensor where uid=@uid", conn);
                da.SelectCommand.Parameters.AddWithValue("@uid", Uid);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 0) return "Ошибка при загрузке датчика топлива в баке";
                // Calibration is replaced and the cached spline dropped before parsing, so a later
                // getCalibrValue builds the spline from the loaded table.
                Calibration = new Dictionary<double, double>();
                spline = null;
                string calibrStr = dt.Rows[0]["calibration"].ToString();
                if (calibrStr != "")
                {
                    foreach (string part in calibrStr.Split(';'))
                    {
                        string[] kv = part.Split('_');
                        // Commas are turned into dots before parsing with invariant culture, so
                        // values written with a comma decimal separator are read too. A repeated
                        // key keeps its last value. A part without '_' makes kv[1] throw, and the
                        // catch turns that into the returned error text, leaving Calibration
                        // partly filled.
                        Calibration[double.Parse(kv[0].Replace(',', '.'), CultureInfo.InvariantCulture)] = double.Parse(kv[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                    }
                }
                CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();
                UseAntiAliasing = toBool(dt.Rows[0]["useantialias"]);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        public override string updateSensor(ref MySqlConnection conn)
        {
            string ret = base.updateSensor(ref conn);
            if (ret != null) return ret;
            try
            {
                MySqlCommand cmd = new MySqlCommand("update fm_tankfuelsensor set calibration=@calibration,calibrunit=@calibrunit,useantialias=@useantialias where uid=@uid", conn);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.Parameters.AddWithValue("@calibration", calibrationToString());
                cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                cmd.Parameters.AddWithValue("@useantialias", UseAntiAliasing ? 1 : 0);
                cmd.ExecuteNonQuery();
                // Cleared only after the update has run, so the next getCalibrValue rebuilds the
                // spline from the Calibration just saved.
                spline = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }
    }
}
