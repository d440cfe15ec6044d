/*
 * CAN weight sensor that keeps a calibration table mapping raw readings to calibrated values. The
 * table is stored as text in fm_canweightsensor next to the base fmSensor data. Save and update
 * write it as "key_value" pairs joined by ';' after the base call succeeds, and load parses that
 * text back. getCalibrValue turns readings into calibrated values; with five or more points it
 * uses an Akima spline that is built once and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows.Forms;
using System.Globalization;


namespace FM_Library
{
  [Serializable]
  public class fmCANWeightSensor : fmSensor
  {
     #region Variables

    //градуировка
    public Dictionary<double, double> Calibration = new Dictionary<double, double>();

    public string CalibrationUnits;

    public double lastWeight = 0;

    /// <summary>
    /// Cached spline coefficients; built lazily by getCalibrValue and not rebuilt here when
    /// Calibration changes.
    /// </summary>
    private double[] spline = null;

    #endregion
     #region Constructors
    public fmCANWeightSensor()
    {
      Priority = new fmPriority();
      SensorType = fmSensorTypeEnum.ST_CANWeight;
      SensorId = 32;
    } 
    #endregion

    /// <summary>
    /// Needs at least five points, otherwise it returns false and leaves spline unchanged. Points
    /// are passed in the dictionary's enumeration order and are not sorted here.
    /// </summary>
    public bool createSpline()
    {
      if (Calibration == null || Calibration.Count < 5) return false;
      double[] keys = new double[Calibration.Count];
      double[] values = new double[Calibration.Count];
      int i = 0;
      foreach (KeyValuePair<double, double> hh in Calibration)
      {
        keys[i] = hh.Key;
        values[i] = hh.Value;
        i++;
      }
      spline3.buildakimaspline(keys, values, keys.Length, ref spline);
      return true; 
    }

    #region Save Load Update
    public override string saveSensor(ref MySqlConnection conn)
    {
      string ret = null;
      try
      {
        try
        {
          // A failing probe replaces the caller's connection with a newly opened one, so the
          // caller gets it back through ref.
          MySqlCommand comm = new MySqlCommand("select version()", conn);
          comm.ExecuteNonQuery();
        }
        catch { conn = new MySqlConnection(fmServer.getConnectionString()); conn.Open(); }
        ret = base.saveSensor(ref conn);
        if (ret != null) return ret;
        MySqlCommand comm1 = new MySqlCommand("", conn);
        comm1.CommandText = String.Format("create table if not exists fm_canweightsensor(uid bigint, calibration text(500), calibrunit varchar(50), index uid_idx(uid)) CHARACTER SET=utf8");
        comm1.ExecuteNonQuery();

        string calibration = "";
        int i = 0;
        // Builds text such as "0_0;10.5_100" from the points. The en-US culture makes '.' the
        // decimal separator, and "##0.########" keeps up to eight decimals, so 0.123456789 is
        // written as "0.12345679".
        foreach (KeyValuePair<double, double> h in Calibration)
        {
          string calibrationPoint_new = "";
          string keys = h.Key.ToString("##0.########", new CultureInfo("en-US"));
          if (keys == "") keys = "0";
          string values = h.Value.ToString("##0.########", new CultureInfo("en-US"));
          if (values == "") values = "0";
          if (i == 0) calibrationPoint_new = String.Format("{0}_{1}", keys, values); else calibrationPoint_new = String.Format(";{0}_{1}", keys, values);
          calibration += calibrationPoint_new;
          i++;
        }
        comm1.CommandText = String.Format("insert into fm_canweightsensor(uid,calibration,calibrunit) values({0},'{1}',@calibrunit)", Uid, calibration);
        comm1.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
        comm1.ExecuteNonQuery();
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
      string ret = null;
      try
      {
        ret = base.loadSensor(ref conn);
        if (ret != null) return ret;
        string com = String.Format("select * from fm_canweightsensor where uid={0}", Uid);
        MySqlDataAdapter conn_da = new MySqlDataAdapter(com, conn);
        DataTable dt = new DataTable();
        conn_da.Fill(dt);
        // A sensor without a calibration row fails to load with a fixed error message.
        if (dt.Rows.Count == 0) return "Ошибка при загрузке датчика";
        string calibration = dt.Rows[0]["calibration"].ToString();
        if (!String.IsNullOrEmpty(calibration))
        {
          string[] cal_points = calibration.Split(';');
          for (int i = 0; i < cal_points.Length; i++)
          {
            string st = cal_points[i];
            string[] cal = st.Split('_');
            // Empty halves read as 0. A segment without '_' makes cal[1] throw, and the exception
            // comes back as the returned error text.
            if (cal[0] == "") cal[0] = "0";
            if (cal[1] == "") cal[1] = "0";
            // The saved '.' is turned into ',' before Double.Parse, which uses the current
            // culture. Points are added to any already held, so a duplicate key throws and loading
            // stops with an error.
            Calibration.Add(Double.Parse(cal[0].Replace('.', ',')), Double.Parse(cal[1].Replace('.', ',')));
          }
        }
        CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();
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
        string calibration = "";
        int i = 0;
        foreach (KeyValuePair<double, double> h in Calibration)
        {
          string calibrationPoint_new = "";
          if (i == 0) calibrationPoint_new = String.Format("{0}_{1}", h.Key.ToString("##0.########", new CultureInfo("en-US")), h.Value.ToString("##0.########", new CultureInfo("en-US"))); else calibrationPoint_new = String.Format(";{0}_{1}", h.Key.ToString("##0.########", new CultureInfo("en-US")), h.Value.ToString("##0.########", new CultureInfo("en-US")));
          calibration += calibrationPoint_new;
          i++;
        }
        // Updates only an existing row; if none exists, nothing is written and no error is
        // returned.
        string com = String.Format("update fm_canweightsensor set calibration='{1}',calibrunit=@calibrunit where uid={0}",
          Uid,
          calibration);
        MySqlCommand comm = new MySqlCommand(com, conn);
        comm.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
        comm.ExecuteNonQuery();
      }
      catch (Exception e)
      {
        fmServer.OnError(e);
        ret = e.Message;
      }
      return ret;
    }
    #endregion

    /// <summary>
    /// With one or two points the result comes from getClbrValue. With none, three or four, no
    /// spline can be built and the raw value is returned unchanged. Spline errors are logged and
    /// also give back the raw value.
    /// </summary>
    public double getCalibrValue(double value)
    {
      double ret = value;
      if (Calibration.Count == 1 || Calibration.Count == 2) return getClbrValue(Calibration, value);
      try
      {
        if (spline == null) { createSpline(); }
        if (spline != null)
          ret = spline3.splineinterpolation(ref spline, value);
      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
      }
      return ret;
    }
  }

}
