/*
 * Maps raw sensor readings to calibrated values and back through a table of calibration points,
 * and stores that table in MySQL. Lookups build an Akima spline from the table on first use and
 * cache it in a private array. Tables of one or two points go to getClbrValue instead, and the
 * reverse lookup builds a second spline with the axes swapped. saveSensor, loadSensor and
 * updateSensor each call the base sensor method first and stop on its error. They then write or
 * read one fm_canfueltanksensor row keyed by Uid, with the table packed into a text column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable()]
    public class fmCANFuelTankSensor : fmSensor
    {
        /// <summary>
        /// Cached spline for getCalibrValue, built lazily by createSpline; nothing in this class
        /// resets it, so edits to Calibration made after it exists do not change results.
        /// </summary>
        private double[] spline = null;
        /// <summary>
        /// Cached inverse spline for getInvertedCalibrValue, built lazily by createInvertSpline and
        /// likewise never reset in this class.
        /// </summary>
        private double[] invertedSpline = null;
		public string CalibrationUnits;
		public object Smoothing;
		public bool UseAntiAliasing = false;
        /// <summary>
        /// Raw reading as key, calibrated value as value; dictionary keys are unique, so each raw
        /// reading has exactly one point.
        /// </summary>
        public Dictionary<double, double> Calibration = new Dictionary<double, double>();

        public fmCANFuelTankSensor()
        {
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            Smoothing = new Object();
			SensorType = fmSensorTypeEnum.ST_CANFuelTank;
			SensorId = 29;
		}

        public bool createSpline()
        {
            // Fewer than five points builds nothing and leaves spline null, so getCalibrValue
            // returns its input unchanged for tables of 0, 3 or 4 points.
            if (Calibration == null || Calibration.Count < 5) return false;

            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];

            int i = 0;
            // Keys and values are copied in the dictionary's enumeration order, and that order is
            // what buildakimaspline receives.
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                x[i] = kvp.Key;
                y[i] = kvp.Value;
                i++;
            }
            spline3.buildakimaspline(x, y, x.Length, ref spline);
            return true;
        }

        #region Serialization//сериализация
        public override string saveSensor(ref MySqlConnection conn)
        {
            string error = null;

            try
            {
                // Probes the connection with a trivial query; if that throws for any reason a new
                // connection is opened, and because conn is passed by ref the caller's variable
                // now refers to it.
                try
                {
                    MySqlCommand comm0 = new MySqlCommand("select version()", conn);
                    comm0.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                error = base.saveSensor(ref conn);

                if (error != null) return error;

                MySqlCommand comm = new MySqlCommand("", conn);

                // The table is created on demand, so the first save works against a database that
                // does not have it yet.
                comm.CommandText = String.Format("create table if not exists fm_canfueltanksensor(uid bigint, calibration text(500), calibrunit varchar(50), useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                string Calibrations = "";
                int index = 0;

                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    string newCalibration = "";

                    // The en-US culture gives a '.' decimal point and the custom format drops
                    // zeros around it: 0.5 becomes ".5" and 0 becomes an empty string, which the
                    // next line turns into "0".
                    string v1 = kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (v1 == "") v1 = "0";

                    string v2 = kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (v2 == "") v2 = "0";

                    // Entries are written as key_value joined by ';', e.g. {10: 40.25, 20: 80.5}
                    // becomes "10_40.25;20_80.5"; an empty table stores an empty string.
                    if (index == 0)
                        newCalibration = String.Format("{0}_{1}", v1,v2);
                    else
                        newCalibration = String.Format(";{0}_{1}", v1,v2);

                    Calibrations += newCalibration;

                    index += 1;
                }

				int UseAntiAliasing = 0;

				if (this.UseAntiAliasing)
					UseAntiAliasing = 1;

				// Uid, the packed table and the 0/1 flag are formatted into the SQL text, while
				// CalibrationUnits is passed as a parameter.
				comm.CommandText = String.Format("insert into fm_canfueltanksensor(uid,calibration,calibrunit,useantialias) values({0},'{1}',@calibrunit,{2})",
					Uid,
					Calibrations,
					UseAntiAliasing);
				comm.Parameters.AddWithValue("@calibrunit", CalibrationUnits);

                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are reported through fmServer.OnError and returned as message text; a
                // null return means success.
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        public override string loadSensor(ref MySqlConnection conn)
        {
            string error = null;

            try
            {

                error = base.loadSensor(ref conn);

                if (error != null) return error;

                string query = String.Format("select * from fm_canfueltanksensor where uid={0}", Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);

                System.Data.DataTable table = new System.Data.DataTable();
                da.Fill(table);

                // No row for this Uid returns a fixed error message and leaves Calibration,
                // CalibrationUnits and UseAntiAliasing as they were.
                if (table.Rows.Count == 0) return "Ошибка при загрузке датчика";

				string calibr_value = table.Rows[0]["calibration"].ToString();

				if (!String.IsNullOrEmpty(calibr_value))
				{
					// Calibration is not cleared first, so a key already present makes Add throw
					// and the method returns that exception's message. An entry without '_' also
					// throws when calibration[1] is read.
					foreach (String calibrationValue in calibr_value.Split(';'))
					{
						String[] calibration = calibrationValue.Split('_');

						// Empty halves come from zero values written by the '###.########' format,
						// e.g. "_40" reads back as key 0, value 40. Commas are turned into points,
						// so either decimal separator parses.
						if (calibration[0] == "") calibration[0] = "0";
						if (calibration[1] == "") calibration[1] = "0";

						Calibration.Add(double.Parse(calibration[0].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), double.Parse(calibration[1].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
					}
				}

                CalibrationUnits = table.Rows[0]["calibrunit"].ToString();
				// Convert.ToBoolean maps any non-zero stored value to true.
				UseAntiAliasing = Convert.ToBoolean(table.Rows[0]["useantialias"]);
			}
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        public override string updateSensor(ref MySqlConnection conn)
        {
            // The base record is updated first and outside the try block, so a base error is
            // returned without being reported through fmServer.OnError here.
            string error = base.updateSensor(ref conn);

            if (error != null) return error;

            try
            {
                string Calibrations = "";
                int index = 0;

                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    string newCalibration = "";

                    // Unlike saveSensor, zeros stay as empty strings here, e.g. key 0 and value 0
                    // give "_"; loadSensor reads that back as 0 and 0.
                    if (index == 0)
                        newCalibration = String.Format("{0}_{1}", kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    else
                        newCalibration = String.Format(";{0}_{1}", kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));

                    Calibrations += newCalibration;

                    index += 1;
                }

				int UseAntiAliasing = 0;

				if (this.UseAntiAliasing)
					UseAntiAliasing = 1;

				// Only an existing row is changed; if no row has this Uid the statement affects
				// nothing and null is still returned.
				String query = String.Format("update fm_canfueltanksensor set calibration='{1}',calibrunit=@calibrunit,useantialias={2} where uid={0}",
                    Uid,
                    Calibrations,
					UseAntiAliasing);

                MySqlCommand comm = new MySqlCommand(query, conn);
                comm.Parameters.AddWithValue("@calibrunit", CalibrationUnits);
                comm.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }
        #endregion

        public double getCalibrValue(double value)
        {
            double calsecond = value;
            // One or two points are interpolated by getClbrValue; any other count goes through the
            // spline.
            if (Calibration.Count == 1 || Calibration.Count == 2) return getClbrValue(Calibration, value);
			
            try
            {
                // The spline is built on the first call; if the table is too small it stays null,
                // and createSpline is tried again on every later call.
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null) calsecond = spline3.splineinterpolation(ref spline, value);
            }
            catch (Exception ex)
            {
                // On failure the raw input is returned, since calsecond still holds it.
                fmServer.OnError(ex);
            }

            return calsecond;
        }

        public double getInvertedCalibrValue(double value)
        {
            // The input itself is the fallback result, returned when the table is empty and no
            // inverse spline exists, or when an exception occurs.
            double calsecond = value;

            try
            {
                if (invertedSpline == null)
                {
                    createInvertSpline();
                }
                if (invertedSpline != null) calsecond = spline3.splineinterpolation(ref invertedSpline, value);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return calsecond;
        }

        private bool createInvertSpline()
        {
            // With 5 or more points all of them are used with the axes swapped. With fewer, the
            // first point with a non-zero value is scaled ×1..×5 into five points, e.g.
            // (10, 40) gives (10,40),(20,80)…(50,200), and the axes are swapped to build the
            // inverse.
            if (Calibration == null || Calibration.Count < 1) return false;

            if (Calibration.Count >= 5)
            {
                double[] xa = Calibration.Keys.ToArray();
                double[] ya = Calibration.Values.ToArray();
                // ya and xa are passed in swapped order, so the spline maps a calibrated value
                // back to a raw reading; the Keys and Values of one dictionary enumerate in
                // matching order.
                spline3.buildakimaspline(ya, xa, xa.Length, ref invertedSpline);
                return true;
            }

            double[] x = new double[5];
            double[] y = new double[5];

            KeyValuePair<double, double> kvpF = new KeyValuePair<double, double>();

            // If every value is zero no point is taken and kvpF stays at its default (0, 0), so
            // all five generated points are zero.
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                if (kvp.Value == 0) continue;
                kvpF = kvp;
                break;
            }

            x[0] = kvpF.Key;
            y[0] = kvpF.Value;

            for (int i = 2; i <= 5; i++)
            {
                x[i - 1] = x[0] * i;
                y[i - 1] = y[0] * i;
            }

            spline3.buildakimaspline(y, x, x.Length, ref invertedSpline);
            return true;
        }
    }
}
