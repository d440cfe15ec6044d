/*
 * Keeps a CAN temperature sensor's calibration table of raw-to-calibrated point pairs and its
 * unit. The table and unit are stored in the fm_cantermosensor table, after the base sensor row is
 * handled. The table is saved as a text string like "20_1.25;40_2.5": each pair is key_value,
 * pairs are joined by ";", and numbers use en-US formatting. loadSensor splits that string back
 * into the dictionary. getCalibrValue maps a reading through the table, using a helper for one or
 * two points and otherwise an Akima spline that is built from the dictionary on first use and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    //термодатчик от CAN
    [Serializable]
    public class fmCANTermoSensor : fmSensor
    {
        /// <summary>
        /// Keys are raw readings and values are calibrated results. Nothing in this class clears
        /// the cached spline, so edits made here after the first spline interpolation are not
        /// picked up.
        /// </summary>
        public Dictionary<double, double> Calibration;
        public string CalibrationUnits;

        public object Smoothing;

        //сплайн для вычисления значения
        double[] spline = null;
        ///////////////////////////
        public fmCANTermoSensor()
            : base()
        {
            Priority = new fmPriority();           

            Calibration = new Dictionary<double, double>();

            Smoothing = new object();

            SensorType = fmSensorTypeEnum.ST_CANTermo;

            SensorId = (int)CommonSensorEnum.S_CAN_TERMO;
        }
        ///////////////////////////
        public bool createSpline()
        {
            // A spline needs at least 5 calibration points; with fewer points it is not built and
            // spline stays null.
            if (Calibration == null || Calibration.Count < 5)
                return false;

            // Points are taken in dictionary order, not sorted by key, so the calibration should
            // be stored in ascending key order.
            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];
            int x_i = 0;
            foreach (var kvp in Calibration)
            {
                x[x_i] = kvp.Key;
                y[x_i] = kvp.Value;

                x_i++;
            }

            // buildakimaspline fills the spline field through ref, and getCalibrValue later passes
            // that same array to splineinterpolation.
            spline3.buildakimaspline(x, y, x.Length, ref spline);

            return true;
        }
        ///////////////////////////
        #region методы загрузки/сохранения/обновления объекта в бд
        public override string saveSensor(ref MySqlConnection conn)
        {
            string sRet = null;
            try
            {
                // check connection
                try
                {
                    // The probe query throws when the connection is closed or broken. A fresh
                    // connection is then opened and handed back to the caller through ref, and
                    // every later command in this method uses it.
                    MySqlCommand t = new MySqlCommand("select version()", conn);
                    t.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // The base sensor row is written first. Any message it returns is passed straight
                // back, and no calibration row is written.
                sRet = base.saveSensor(ref conn);
                if (sRet != null)
                    return sRet;

                //тут на тот случай, если таблица ещё не создана можно её создать уже сейчас (поскольку вызовы создания
                //всё равно как правило используют конструкцию типа if(!tableExists) createTable;,то можно оставить этот кусок)

                MySqlCommand myCommand = new MySqlCommand("", conn);
                // The table is created on demand, so the insert below also works on a database
                // where this sensor type was never saved.
                myCommand.CommandText = string.Format("create table if not exists fm_cantermosensor(uid bigint, calibration text(500), calibrunit varchar(50), index uid_idx(uid)) CHARACTER SET=utf8");
                myCommand.ExecuteNonQuery();

                // инсерт в таблицу термодатчиков

                string calibrStr = "";
                int clbr_i = 0;
                foreach (var kvp in Calibration)
                {
                    string calibrstring_part = "";
                    // The "###.########" format keeps up to eight decimals with a dot separator
                    // and drops leading zeros. For example, 0.5 becomes ".5" and 0 becomes an
                    // empty string, which is why the empty string is replaced with "0".
                    string key = kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (key == "") key = "0";
                    string value = kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (value == "") value = "0";
                    if (clbr_i == 0)
                        calibrstring_part = string.Format("{0}_{1}", key, value);
                    else
                        calibrstring_part = string.Format(";{0}_{1}", key, value);

                    calibrStr += calibrstring_part;
                    clbr_i++;
                }
                // The calibration string is placed directly inside the SQL literal, while the unit
                // is sent as a parameter.
                myCommand.CommandText = string.Format("insert into fm_cantermosensor(uid,calibration,calibrunit) values({0},'{1}',@calibrunit)",
                    Uid, calibrStr);
                myCommand.Parameters.AddWithValue("@calibrunit", CalibrationUnits);
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                sRet = e.Message;
            }

            return sRet;
        }
        //---------------------------
        public override string loadSensor(ref MySqlConnection conn)
        {
            string sRet = null;
            try
            {
                sRet = base.loadSensor(ref conn);
                if (sRet != null) return sRet;

                string strSQL = string.Format("select * from fm_cantermosensor where uid={0}", Uid);
                MySqlDataAdapter myAdapter = new MySqlDataAdapter(strSQL, conn);
                DataTable t = new DataTable();
                myAdapter.Fill(t);
                // With no calibration row for this Uid, an error message is returned and
                // Calibration and CalibrationUnits keep their previous values.
                if (t.Rows.Count == 0) return "Ошибка при загрузке датчика";

                string calibr_str = t.Rows[0]["calibration"].ToString();
                if (!string.IsNullOrEmpty(calibr_str))
                {
                    // For example, "20_1.25;40_2.5" gives the points 20→1.25 and 40→2.5. These are
                    // added to whatever Calibration already holds, because the dictionary is not
                    // cleared first.
                    string[] calibre_points = calibr_str.Split(';');
                    for (int i = 0; i < calibre_points.Length; i++)
                    {
                        string[] xy = calibre_points[i].Split('_');
                        // Empty parts are read as 0 to match how zero values are saved.
                        if (xy[0] == "") xy[0] = "0";
                        if (xy[1] == "") xy[1] = "0";

                        // Stored dots are replaced by commas before parsing with the current
                        // culture, so loading depends on the server culture using a comma as the
                        // decimal separator. A duplicate key makes Add throw and stops the load.
                        Calibration.Add(double.Parse(xy[0].Replace('.', ',')), double.Parse(xy[1].Replace('.', ',')));
                    }
                }            

                // A NULL unit column converts to an empty string here.
                CalibrationUnits = t.Rows[0]["calibrunit"].ToString();

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                sRet = e.Message;
            }

            return sRet;
        }
        //---------------------------
        public override string updateSensor(ref MySqlConnection conn)
        {
            // The base update runs outside the try, so an exception thrown there reaches the
            // caller instead of becoming a returned message.
            string sRet = base.updateSensor(ref conn);
            if (sRet != null) return sRet;
            try
            {
                string calibrStr = "";
                int clbr_i = 0;
                foreach (var kvp in Calibration)
                {
                    // Unlike saveSensor, empty parts are not replaced by "0" here, so a zero is
                    // saved as "_y" and is read back as 0 on load.
                    string calibrstring_part = "";
                    if (clbr_i == 0)
                        calibrstring_part = string.Format("{0}_{1}",
                            kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")),
                            kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    else
                        calibrstring_part = string.Format(";{0}_{1}",
                            kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")),
                            kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));

                    calibrStr += calibrstring_part;
                    clbr_i++;
                }

                // An UPDATE changes nothing when no row with this Uid exists, so the calibration
                // is kept only if saveSensor inserted it earlier.
                string strSQL = string.Format("update fm_cantermosensor set calibration='{1}',calibrunit=@calibrunit where uid={0}",
                    Uid, calibrStr);
                MySqlCommand myCommand = new MySqlCommand(strSQL, conn);
                myCommand.Parameters.AddWithValue("@calibrunit", CalibrationUnits);
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                sRet = e.Message;
            }

            return sRet;
        }
        #endregion

        //получение откалиброванного значения в зависимости от количества ключевых точек
        public double getCalibrValue(double value)
        {
            // The raw value is the default result. It is returned unchanged when the spline cannot
            // be built (zero, three or four points) or when interpolation throws.
            double result = value;
            // One or two points go to getClbrValue, because createSpline refuses to build a spline
            // with fewer than five.
            if (Calibration.Count == 1 || Calibration.Count == 2)
                return getClbrValue(Calibration, value);
            else
            {
                try 
                {
                    if (spline == null)
                    {
                        // The spline is built lazily on the first call that needs it. If
                        // createSpline returns false, spline stays null and the next call tries
                        // again.
                        createSpline();
                    }
                    if (spline != null)
                        result = spline3.splineinterpolation(ref spline, value);
                }
                catch (Exception e)
                { 
                    fmServer.OnError(e); 
                }

                return result;
            }
        }
    }
}
