/*
 * Camera record mapped onto the fm_cams table. load fills every field from the row with a given
 * uid, and save inserts the fields as a new row and takes its generated uid. update rewrites all
 * columns of the row matching uid, and delete removes that row. Each database method runs on the
 * caller's connection without calling Open, and returns null or the exception message after
 * passing the exception to fmServer.OnError.
 */
using System;
using MySql.Data.MySqlClient;
using System.Globalization;
using System.Data;


namespace FM_Library
{
    [Serializable()]
    public class fmCam
    {
        /// <summary>
        /// These initial values last only until load, which overwrites every field, uid included.
        /// </summary>
        public long uid = 0;
        public long groupId = 0;
        public string name = "";
        public string url = "";
        public string login = "";
        public string pass = "";
        public int dir_angle = -1;
        public int view_angle = 90;
        public int fps = 0;
        public double lat = 0;
        public double lon = 0;
        public bool showOnMap = true;
        public string host = "127.0.0.1:3107";
        public string moniker = "";
        public int height = 600;
        public int width = 800;
        public string location = "";
        public fmCamType camTp = fmCamType.D;
        public int diameter = 40;

        public fmCam()
        {
        }

        public string load(long camUid, ref MySqlConnection conn)
        {
            string outerr = null;
            try
            {
                // uid is set before the query, so it keeps the requested value even when no row is
                // found or a conversion fails.
                uid = camUid;
                MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_cams where uid={0}", camUid), conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // With no matching row, a not-found message carrying the uid is returned without
                // calling fmServer.OnError, and the other fields are left unchanged.
                if (dt.Rows.Count == 0)
                    return "Камера не найдена (" + uid.ToString() + ")";
                // Columns are converted in turn. A NULL or unconvertible value throws, and fields
                // assigned before that point keep their new values while the rest keep their old
                // ones.
                showOnMap = Convert.ToBoolean(dt.Rows[0]["showonmap"]);
                groupId = Convert.ToInt64(dt.Rows[0]["groupid"]);
                name = dt.Rows[0]["name"].ToString();
                url = dt.Rows[0]["url"].ToString();
                login = dt.Rows[0]["login"].ToString();
                pass = dt.Rows[0]["pass"].ToString();
                dir_angle = Convert.ToInt32(dt.Rows[0]["dir_angle"]);
                view_angle = Convert.ToInt32(dt.Rows[0]["view_angle"]);
                lat = Convert.ToDouble(dt.Rows[0]["lat"]);
                lon = Convert.ToDouble(dt.Rows[0]["lon"]);
                fps = Convert.ToInt32(dt.Rows[0]["fps"]);
                host = dt.Rows[0]["host"].ToString();
                moniker = dt.Rows[0]["moniker"].ToString();
                height = Convert.ToInt32(dt.Rows[0]["height"]);
                width = Convert.ToInt32(dt.Rows[0]["width"]);
                // The stored integer is cast directly to fmCamType, so an integer with no named
                // member still yields an enum value without error.
                camTp = (fmCamType)Convert.ToInt32(dt.Rows[0]["cam_tp"]);
                diameter = Convert.ToInt32(dt.Rows[0]["diameter"]);
                location = dt.Rows[0]["location"].ToString();
            }
            catch (Exception ex)
            {
                outerr = ex.Message;
                fmServer.OnError(ex);
            }
            return outerr;
        }

        public string save(ref MySqlConnection conn)
        {
            string outerr = null;
            try
            {
                // Format indices 2–5, 11, 12 and 17 are not referenced, because those text columns
                // are bound as @ parameters. Numbers are formatted into the SQL, and showOnMap is
                // written as 1 or 0.
                string cmdText = "insert into fm_cams(showonmap,groupid,name,url,login,pass,dir_angle,view_angle,lat,lon,fps,host,moniker,width,height,cam_tp,diameter,location) "
                    + "values({0},{1},@name,@url,@login,@pass,{6},{7},{8},{9},{10},@host,@moniker,{13},{14},{15},{16},@location)";
                // Coordinates use en-US formatting, so the separator is a point whatever the
                // thread culture. They are rounded to at most six decimals: 55.7558261 becomes
                // 55.755826.
                cmdText = string.Format(cmdText,
                    showOnMap ? 1 : 0,
                    groupId,
                    name,
                    url,
                    login,
                    pass,
                    dir_angle,
                    view_angle,
                    lat.ToString("0.######", new CultureInfo("en-US")),
                    lon.ToString("0.######", new CultureInfo("en-US")),
                    fps,
                    host,
                    moniker,
                    width,
                    height,
                    (int)camTp,
                    diameter,
                    location
                );
                MySqlCommand cmd = new MySqlCommand(cmdText, conn);
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@url", url);
                cmd.Parameters.AddWithValue("@login", login);
                cmd.Parameters.AddWithValue("@pass", pass);
                cmd.Parameters.AddWithValue("@host", host);
                cmd.Parameters.AddWithValue("@moniker", moniker);
                cmd.Parameters.AddWithValue("@location", location);
                cmd.ExecuteNonQuery();
                // The parameters are cleared before the command is reused. LAST_INSERT_ID on the
                // same connection returns the id generated by this insert, which becomes uid.
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                long res = Convert.ToInt64(cmd.ExecuteScalar());
                this.uid = res;
            }
            catch (Exception ex)
            {
                outerr = ex.Message;
                fmServer.OnError(ex);
            }
            return outerr;
        }

        public string update(ref MySqlConnection conn)
        {
            string outerr = null;
            try
            {
                // The indices shift against save because uid sits at {11}: width is {14}, height
                // {15}, cam_tp {16} and diameter {17}.
                string cmdText = "update fm_cams set showonmap={0},groupid={1},name=@name,url=@url,login=@login,pass=@pass,dir_angle={6},view_angle={7},lat={8},lon={9},fps={10}, host=@host, moniker=@moniker,width={14},height={15},cam_tp={16},diameter={17},location=@location where uid={11}";
                cmdText = string.Format(cmdText,
                    showOnMap ? 1 : 0,
                    groupId,
                    name,
                    url,
                    login,
                    pass,
                    dir_angle,
                    view_angle,
                    lat.ToString("0.######", new CultureInfo("en-US")),
                    lon.ToString("0.######", new CultureInfo("en-US")),
                    fps,
                    uid,
                    host,
                    moniker,
                    width,
                    height,
                    (int)camTp,
                    diameter,
                    location
                );
                MySqlCommand cmd = new MySqlCommand(cmdText, conn);
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@url", url);
                cmd.Parameters.AddWithValue("@login", login);
                cmd.Parameters.AddWithValue("@pass", pass);
                cmd.Parameters.AddWithValue("@host", host);
                cmd.Parameters.AddWithValue("@moniker", moniker);
                cmd.Parameters.AddWithValue("@location", location);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                outerr = ex.Message;
                fmServer.OnError(ex);
            }
            return outerr;
        }

        public string delete(ref MySqlConnection conn)
        {
            string outerr = null;
            try
            {
                // Matches on the current uid field, which load or save sets; on a fresh instance
                // it is 0.
                string cmdText = string.Format("delete from fm_cams where uid={0}", uid);
                MySqlCommand cmd = new MySqlCommand(cmdText, conn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                outerr = ex.Message;
                fmServer.OnError(ex);
            }
            return outerr;
        }

        public string getCamUrl(string proxy)
        {
            string outStr = null;
            int delimiter = moniker.IndexOf('~');
            if (delimiter != -1)
            {
                outStr = moniker.Substring(0, delimiter) + "host{http://" + host + "}";
                if (!string.IsNullOrEmpty(proxy))
                    outStr += " proxy{" + proxy + "}";
                outStr += moniker.Substring(delimiter);
            }
            return outStr;
        }

        public override string ToString()
        {
            // The display text is name alone; an empty name gives an empty string.
            return name;
        }
    }
}
