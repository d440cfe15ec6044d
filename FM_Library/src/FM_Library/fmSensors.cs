/*
 * Two CAN sensor classes that differ only in sensor type, id and database table. Each keeps a
 * calibration table mapping raw values to calibrated values. It stores the table in its own MySQL
 * table as one text of "key_value" pairs joined by ';' and parses it back into the dictionary on
 * load. saveSensor, loadSensor and updateSensor each run the fmSensor base step first and return
 * its message if that is not null, so null means success. getCalibrValue maps a raw value through
 * getClbrValue for one or two points, or through an Akima spline built on first use from five or
 * more points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.Xml.Serialization;

using MySql.Data.MySqlClient;

using System.Globalization;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

using System.Windows;

namespace FM_Library
{
    #region CAN

    /// <summary>
    /// Класс датчика частоты вращения двигтеля CAN интерфейса
    /// </summary>
    [System.SerializableAttribute]
    public class fmCANRPMSensor : fmSensor
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        public fmCANRPMSensor()
        {
            // Calibration starts empty, so getCalibrValue returns its input unchanged until points
            // are added or loaded.
            Priority = new fmPriority();

            // параметры градуировочной характеристики
            Calibration = new Dictionary<double, double>();
            // параметры сглаживания
            Smoothing = new object();

            // Type ST_CANRPM and id 30 set this class apart from the fuel class, which uses
            // ST_CANFuel and 28.
            SensorType = fmSensorTypeEnum.ST_CANRPM;
            SensorId = 30;
        }

        /// <summary>
        /// Построить сплайн
        /// </summary>
        /// <returns>
        /// true - построен
        /// False - не существует. откат к линии
        /// </returns>
        public Boolean createSpline()
        {
            // Fewer than five points gives false and leaves spline untouched; the points are
            // passed in the dictionary's enumeration order, and no sorting is done here.
            if (Calibration == null || Calibration.Count < 5)
                return false;

            double[] arrX = new double[Calibration.Count];
            double[] arrY = new double[Calibration.Count];

            Int32 i = 0;
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                arrX[i] = kvp.Key;
                arrY[i] = kvp.Value;
                i++;
            }

            // The result goes into the spline field that getCalibrValue reads, and it is replaced
            // only when createSpline is called again.
            spline3.buildakimaspline(arrX, arrY, arrX.Length, ref spline);
            return true;
        }

        #region имитовставка


        /// <summary>
        /// Сохранить датчик в базу данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public override string saveSensor(ref MySqlConnection conn)
        {
            string sRet = null;
            try
            {
                //Проверяем соединение с базой данных
                MySqlCommand cmd;
                // select version() probes the connection; if it throws, a new connection is
                // opened, and because conn is passed by ref the caller then holds that new
                // connection.
                try
                {
                    cmd = new MySqlCommand("select version()", conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    //Переустанавливаем соединение
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // The base sensor data is saved first, and a non-null message from it stops the
                // save before this class's table is touched.
                sRet = base.saveSensor(ref conn);
                if (sRet != null)
                    return sRet;

                cmd = new MySqlCommand("", conn);
                // The table is created on the first save of this sensor type, with an index on
                // uid.
                cmd.CommandText = String.Format("create table if not exists fm_canrpmsensor(uid bigint, calibration text(500), calibrunit varchar(50), index uid_idx(uid)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();

                String sCalibration = "";
                int i = 0;
                foreach (KeyValuePair<Double, Double> kvp in this.Calibration)
                {
                    String sTmp = "";
                    // The "###.########" format with en-US culture writes a dot separator, up to
                    // eight fraction digits and no leading zero. It turns zero into an empty
                    // string, hence the "0" fallback, so {0: 0, 0.5: 12} becomes "0_0;.5_12".
                    String sKey = kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (sKey == "") sKey = "0";
                    String sVal = kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (sVal == "") sVal = "0";
                    if (i == 0)
                        sTmp = String.Format("{0}_{1}", sKey, sVal);
                    else
                        sTmp = String.Format(";{0}_{1}", sKey, sVal);
                    sCalibration += sTmp;
                    i++;
                }

                // Each save inserts a new row; the calibration text goes into the statement
                // itself, while the units are a parameter, with null stored as an empty string.
                cmd.CommandText = String.Format("insert into fm_canrpmsensor(uid,calibration,calibrunit) values({0},'{1}',@calibrunit)", this.Uid, sCalibration);
                cmd.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                sRet = ex.Message;
            }

            return sRet;
        }
        /// <summary>
        /// Загрузить датчик из базы данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public override string loadSensor(ref MySqlConnection conn)
        {
            string sRet = null;
            try
            {
                sRet = base.loadSensor(ref conn);
                if (sRet != null)
                    return sRet;

                String sSql = string.Format("select * from fm_canrpmsensor where uid={0}", this.Uid);
                MySqlDataAdapter adptSnsr = new MySqlDataAdapter(sSql, conn);
                DataTable dttSnsr = new DataTable();
                adptSnsr.Fill(dttSnsr);
                // A sensor with no row in fm_canrpmsensor fails the load with this message even
                // though the base part loaded.
                if (dttSnsr.Rows.Count == 0)
                    //в этой таблице можем не найти записи
                    return "Ошибка при загрузке датчика";

                //загрузка градуировочной таблицы датчика
                #region загрузка градуировочной таблицы датчика
                String sCalibration = dttSnsr.Rows[0]["calibration"].ToString();
                // Each pair is split on '_', empty sides read as 0, and commas become dots before
                // invariant parsing, so ".5_12" gives 0.5 → 12. A pair without '_' or a key
                // already in the dictionary throws, and the load returns that exception message.
                if (!string.IsNullOrEmpty(sCalibration))
                {
                    String[] sPollings = sCalibration.Split(';');
                    foreach (String sPolling in sPollings)
                    {
                        string[] sKeyVal = sPolling.Split('_');
                        if (sKeyVal[0] == "") sKeyVal[0] = "0";
                        if (sKeyVal[1] == "") sKeyVal[1] = "0";
                        Calibration.Add(Double.Parse(sKeyVal[0].Replace(',', '.'), CultureInfo.InvariantCulture), Double.Parse(sKeyVal[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }
                // A NULL unit column is read as an empty string.
                this.CalibrationUnits = dttSnsr.Rows[0]["calibrunit"].ToString();
                #endregion
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                sRet = ex.Message;
            }

            return sRet;
        }
        /// <summary>
        /// Обновить датчик в базе данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public override string updateSensor(ref MySqlConnection conn)
        {
            // The base update runs first, and conn is then used as given, without the reconnect
            // probe that saveSensor performs.
            string sRet = base.updateSensor(ref conn);
            if (sRet != null)
                return sRet;

            try
            {
                //сохранение градуировочной таблицы датчика в строку
                #region сохранение градуировочной таблицы датчика в строку
                String sCalibration = "";
                int i = 0;
                foreach (KeyValuePair<Double, Double> kvp in this.Calibration)
                {
                    String sTmp = "";
                    // Same "key_value;..." layout as saveSensor, but zero is not replaced here and
                    // is written as an empty side, which loadSensor reads back as 0.
                    if (i == 0)
                        sTmp = String.Format("{0}_{1}", kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    else
                        sTmp = String.Format(";{0}_{1}", kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    sCalibration += sTmp;
                    i++;
                }
                #endregion
                // Only the row with this uid changes; if no such row exists, nothing is updated
                // and no message results.
                String sSnsr = String.Format("update fm_canrpmsensor set calibration='{1}',calibrunit=@calibrunit where uid={0}", this.Uid, sCalibration);
                MySqlCommand cmdSnsr = new MySqlCommand(sSnsr, conn);
                cmdSnsr.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
                cmdSnsr.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                sRet = ex.Message;
            }

            return sRet;
        }
        /// <summary>
        /// One or two points are handed to getClbrValue. With none, three or four points,
        /// createSpline fails, spline stays null and the raw value is returned. Five or more use
        /// the Akima spline, which is built on the first call and reused after that.
        /// </summary>
        public double getCalibrValue(double value)
        {
            double outVal = value;

            if (this.Calibration.Count == 1 || this.Calibration.Count == 2)
                return getClbrValue(this.Calibration, value);

            try
            {
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    outVal = spline3.splineinterpolation(ref spline, value);
            }
            catch (Exception ex)
            {
                // An error while building or evaluating the spline is reported, and the raw value
                // is returned.
                fmServer.OnError(ex);
            }
            return outVal;
        }
        /// <summary>
        /// Результат вычисления сплайна Акима
        /// </summary>
        private Double[] spline = null;



        /// <summary>
        /// Градуировочная таблица
        /// </summary>
        public Dictionary<double, double> Calibration;
        /// <summary>
        /// Единицы измерения
        /// </summary>
        public string CalibrationUnits;
        /// <summary>
        /// Параметры сглаженных измерений
        /// </summary>
        public object Smoothing;

        #endregion

    }

    /// <summary>
    /// Класс датчика уровня топлива в баке CAN интерфейса
    /// </summary>
    [System.SerializableAttribute]
    public class fmCANFuelSensor : fmSensor
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        public fmCANFuelSensor()
        {
            // Same setup as fmCANRPMSensor; the dictionary assigned here replaces the one from the
            // field initializer.
            Priority = new fmPriority();

            // параметры градуировочной характеристики
            Calibration = new Dictionary<double, double>();
            // параметры сглаживания
            Smoothing = new object();

            // Type ST_CANFuel and id 28 set this class apart; the rest mirrors fmCANRPMSensor,
            // with table fm_canfuelsensor.
            SensorType = fmSensorTypeEnum.ST_CANFuel;
            SensorId = 28;
        }

        /// <summary>
        /// Построить сплайн
        /// </summary>
        /// <returns>
        /// true - построен
        /// False - не существует. откат к линии
        /// </returns>
        public Boolean createSpline()
        {
            // As in fmCANRPMSensor, five or more points are needed, and they are taken in
            // enumeration order.
            if (Calibration == null || Calibration.Count < 5)
                return false;

            double[] arrX = new double[Calibration.Count];
            double[] arrY = new double[Calibration.Count];

            Int32 i = 0;
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                arrX[i] = kvp.Key;
                arrY[i] = kvp.Value;
                i++;
            }

            spline3.buildakimaspline(arrX, arrY, arrX.Length, ref spline);
            return true;
        }

        #region имитовставка


        /// <summary>
        /// Сохранить датчик в базу данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public override string saveSensor(ref MySqlConnection conn)
        {
            string sRet = null;
            try
            {
                //Проверяем соединение с базой данных
                MySqlCommand cmd;
                // Same connection probe as in fmCANRPMSensor: on failure, a new connection
                // replaces the caller's through the ref parameter.
                try
                {
                    cmd = new MySqlCommand("select version()", conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    //Переустанавливаем соединение
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                sRet = base.saveSensor(ref conn);
                if (sRet != null)
                    return sRet;

                cmd = new MySqlCommand("", conn);
                // fm_canfuelsensor is created on first use with the same columns as
                // fm_canrpmsensor.
                cmd.CommandText = String.Format("create table if not exists fm_canfuelsensor(uid bigint, calibration text(500), calibrunit varchar(50), index uid_idx(uid)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();

                String sCalibration = "";
                int i = 0;
                foreach (KeyValuePair<Double, Double> kvp in this.Calibration)
                {
                    String sTmp = "";
                    // This pattern formats zero as an empty string, so zero is written as "0";
                    // other values use a dot and at most eight fraction digits.
                    String sKey = kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (sKey == "") sKey = "0";
                    String sVal = kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (sVal == "") sVal = "0";
                    if (i == 0)
                        sTmp = String.Format("{0}_{1}", sKey, sVal);
                    else
                        sTmp = String.Format(";{0}_{1}", sKey, sVal);
                    sCalibration += sTmp;
                    i++;
                }

                // Each save adds a new row for this uid, and the units go in as a parameter.
                cmd.CommandText = String.Format("insert into fm_canfuelsensor(uid,calibration,calibrunit) values({0},'{1}',@calibrunit)", this.Uid, sCalibration);
                cmd.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                sRet = ex.Message;
            }

            return sRet;
        }
        /// <summary>
        /// Загрузить датчик из базы данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public override string loadSensor(ref MySqlConnection conn)
        {
            string sRet = null;
            try
            {
                sRet = base.loadSensor(ref conn);
                if (sRet != null)
                    return sRet;

                String sSql = string.Format("select * from fm_canfuelsensor where uid={0}", this.Uid);
                MySqlDataAdapter adptSnsr = new MySqlDataAdapter(sSql, conn);
                DataTable dttSnsr = new DataTable();
                adptSnsr.Fill(dttSnsr);
                // A missing row in fm_canfuelsensor makes the load fail even after the base part
                // succeeded.
                if (dttSnsr.Rows.Count == 0)
                    //в этой таблице можем не найти записи
                    return "Ошибка при загрузке датчика";

                //загрузка градуировочной таблицы датчика
                #region загрузка градуировочной таблицы датчика
                String sCalibration = dttSnsr.Rows[0]["calibration"].ToString();
                if (!string.IsNullOrEmpty(sCalibration))
                {
                    String[] sPollings = sCalibration.Split(';');
                    foreach (String sPolling in sPollings)
                    {
                        // Parsing mirrors fmCANRPMSensor: '_' splits key from value and empty
                        // sides are 0, while a missing '_' or a repeated key throws and returns
                        // the exception message.
                        string[] sKeyVal = sPolling.Split('_');
                        if (sKeyVal[0] == "") sKeyVal[0] = "0";
                        if (sKeyVal[1] == "") sKeyVal[1] = "0";
                        Calibration.Add(Double.Parse(sKeyVal[0].Replace(',', '.'), CultureInfo.InvariantCulture), Double.Parse(sKeyVal[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }
                this.CalibrationUnits = dttSnsr.Rows[0]["calibrunit"].ToString();
                #endregion
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                sRet = ex.Message;
            }

            return sRet;
        }
        /// <summary>
        /// Обновить датчик в базе данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public override string updateSensor(ref MySqlConnection conn)
        {
            string sRet = base.updateSensor(ref conn);
            if (sRet != null)
                return sRet;

            try
            {
                //сохранение градуировочной таблицы датчика в строку
                #region сохранение градуировочной таблицы датчика в строку
                String sCalibration = "";
                int i = 0;
                foreach (KeyValuePair<Double, Double> kvp in this.Calibration)
                {
                    String sTmp = "";
                    // Here zero is written as an empty side, which loadSensor reads back as 0.
                    if (i == 0)
                        sTmp = String.Format("{0}_{1}", kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    else
                        sTmp = String.Format(";{0}_{1}", kvp.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    sCalibration += sTmp;
                    i++;
                }
                #endregion
                // Rewrites the calibration and units of the row with this uid only.
                String sSnsr = String.Format("update fm_canfuelsensor set calibration='{1}',calibrunit=@calibrunit where uid={0}", this.Uid, sCalibration);
                MySqlCommand cmdSnsr = new MySqlCommand(sSnsr, conn);
                cmdSnsr.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
                cmdSnsr.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                sRet = ex.Message;
            }

            return sRet;
        }
        public double getCalibrValue(double value)
        {
            double outVal = value;

            // Three or four points, like none, leave spline null and return the raw value; five or
            // more use the cached Akima spline.
            if (this.Calibration.Count == 1 || this.Calibration.Count == 2)
                return getClbrValue(this.Calibration, value);

            try
            {
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    outVal = spline3.splineinterpolation(ref spline, value);
            }
            catch (Exception ex)
            {
                // Errors are reported, and the raw value is returned.
                fmServer.OnError(ex);
            }
            return outVal;
        }
        /// <summary>
        /// Результат вычисления сплайна Акима
        /// </summary>
        private Double[] spline = null;



        /// <summary>
        /// The constructor assigns its own new dictionary and replaces this one.
        /// </summary>
        public Dictionary<double, double> Calibration = new Dictionary<double, double>();
        /// <summary>
        /// Единицы измерения
        /// </summary>
        public string CalibrationUnits;
        /// <summary>
        /// Параметры сглаженных измерений
        /// </summary>
        public object Smoothing;


        #endregion

    }

    #endregion
}
