/*
 * Resolves card type names and map coordinates for KUSP addresses. getAllTypes and getCardType
 * look names up in the MySQL table fm_kuspcard_types and fall back to SLVPP7.DBF when MySQL has no
 * answer. getCoordByAddress first checks the fm_kuspcoords cache; on a miss it asks GetLatLon to
 * match the address against the ar_gc table. A non-zero result is stored with saveCoords;
 * otherwise the default point from kusp.cfg is used. GetLatLon normalizes address parts with
 * TrimAbr and compares house numbers through the digits GetDigitalString extracts.
 */
using System;
using System.Collections;
using MySql.Data.MySqlClient;
using iTextSharp.text.pdf;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

namespace FM_Library
{
    /// <summary>
    /// Only GetLatLon, TrimAbr and checkNode need an instance, which is why getCoordByAddress
    /// creates one; every other member is static.
    /// </summary>
    public class fmKUSPtype
    {
        /// <summary>
        /// Returns a map from type id to name. If fm_kuspcard_types has any rows, they are returned
        /// as they are. Only an empty table triggers reading SLVPP7.DBF, whose P2/P1 pairs fill the
        /// map and are copied into MySQL one insert at a time.
        /// </summary>
        public static Hashtable getAllTypes(ref MySqlConnection sql_conn, string path)
        {
            Hashtable types = new Hashtable();
            bool empty = false;
            try
            {
                string SQL = String.Format("select * from fm_kuspcard_types");
                MySqlDataAdapter adp = new MySqlDataAdapter(SQL, sql_conn);
                DataTable typesTable = new DataTable();
                adp.Fill(typesTable);

                foreach (DataRow r in typesTable.Rows)
                {
                    types[Convert.ToInt32(r["crd_id"])] = r["crd_type"].ToString();
                }

                // empty is set when rows were found, and a true value returns the MySQL result
                // without reading the file.
                if (types.Count > 0) empty = true;                
            }
            catch (Exception ex)
            {
                // A MySQL error returns the map as filled so far, without trying the file.
                fmServer.OnError(ex);
                return types;
            }

            if (empty) return types;

            types = new Hashtable();
            string filePath = path + "\\SLVPP7.DBF";
            var oleConn = new OleDbConnection("PROVIDER=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=dbase IV;");

            DataTable dbTable = null;

            try
            {
                oleConn.Open();

                dbTable = new DataTable();

                OleDbCommand c = oleConn.CreateCommand();
                c.CommandText = "SELECT * FROM " + filePath;
                dbTable.Load(c.ExecuteReader());
                oleConn.Close();

                foreach (DataRow r in dbTable.Rows)
                {
                    // The map keeps the name as read, while the stored copy has its apostrophes
                    // removed. Any insert failure is ignored and the loop goes on.
                    types[Convert.ToInt32(r["P2"])] = r["P1"].ToString();
                    try
                    {
                        MySqlCommand com = new MySqlCommand("insert into fm_kuspcard_types(crd_id,crd_type) values(@crd_id,@crd_type)", sql_conn);
                        com.Parameters.AddWithValue("@crd_id", Convert.ToInt32(r["P2"]));
                        com.Parameters.AddWithValue("@crd_type", r["P1"].ToString().Replace("'", ""));
                        com.ExecuteNonQuery();
                    }
                    catch
                    { 
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                fmKUSPClass.addErrorToLog("Ошибка чтения файла " + filePath, ex);
                return types;
            }

            return types;
        }

        /// <summary>
        /// Looks up one type name by id, first in MySQL, where the last matching row wins, then in
        /// SLVPP7.DBF, using the first row whose p2 equals the id. A name found only in the file is
        /// not written back. Returns "" when neither source has the id.
        /// </summary>
        public static string getCardType(ref MySqlConnection sql_conn, string path, int typeNum)
        {
            string retstr = "";
            try
            {
                string SQL = String.Format("select * from fm_kuspcard_types where crd_id={0}", typeNum);
                MySqlDataAdapter adp = new MySqlDataAdapter(SQL, sql_conn);
                DataTable typesTable = new DataTable();
                adp.Fill(typesTable);

                foreach (DataRow r in typesTable.Rows)
                {
                    retstr = r["crd_type"].ToString();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                return retstr;
            }


            if (!String.IsNullOrEmpty(retstr)) return retstr;

            string filePath = path + "\\SLVPP7.DBF";
            var oleConn = new OleDbConnection("PROVIDER=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=dbase IV;");

            DataTable dbTable = null;

            try
            {
                oleConn.Open();

                dbTable = new DataTable();

                OleDbCommand c = oleConn.CreateCommand();
                c.CommandText = "SELECT * FROM " + filePath + " where p2=@crd_tp";

                c.Parameters.Add(new OleDbParameter("crd_tp", typeNum));

                dbTable.Load(c.ExecuteReader());

                oleConn.Close();

                if (dbTable.Rows.Count > 0)
                    retstr = dbTable.Rows[0]["P1"].ToString();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                fmKUSPClass.addErrorToLog("Ошибка чтения файла " + filePath, ex);
                return (retstr);
            }

            return (retstr);
        }

        /// <summary>
        /// Returns null on success or the exception message on failure; lat and lon start at 0 and
        /// keep that value if an error hits before they are assigned. Null address parts are
        /// matched as empty strings. A cached row for the exact five parts wins; otherwise the
        /// geocoded point is cached. A (0, 0) result is instead replaced by def_lat/def_lon from
        /// kusp.cfg in the startup folder and is not cached, so the same address is geocoded again
        /// next time.
        /// </summary>
        public static string getCoordByAddress(ref MySqlConnection conn, string rayon, string city, string street, string house, string korpus, out double lat, out double lon)
        {
            lat = 0;
            lon = 0;
            string err = null;
            try
            {
                string SQL = "select lat,lon from fm_kuspcoords where rayon=@rayon and city=@city and street=@street and house=@house and korpus=@korpus";
                MySqlDataAdapter adp = new MySqlDataAdapter(SQL, conn);
                adp.SelectCommand.Parameters.AddWithValue("@rayon", rayon ?? "");
                adp.SelectCommand.Parameters.AddWithValue("@city", city ?? "");
                adp.SelectCommand.Parameters.AddWithValue("@street", street ?? "");
                adp.SelectCommand.Parameters.AddWithValue("@house", house ?? "");
                adp.SelectCommand.Parameters.AddWithValue("@korpus", korpus ?? "");
                DataTable tbl = new DataTable();
                adp.Fill(tbl);

                if (tbl.Rows.Count == 0)
                {
                    // GetLatLon is an instance method, so a throwaway instance is created. Its
                    // empty first argument leaves the oblast filter off unless GetLatLon's rayon
                    // rule sets one.
                    fmKUSPtype typeGeocode = new fmKUSPtype();
                    GeoPoint p = typeGeocode.GetLatLon(ref conn, "", rayon, city, street, house, korpus);
                    lat = p.lat;
                    lon = p.lon;
                    if (lat == 0 && lon == 0)
                    {
                        fmKUSPConfig cfg = new fmKUSPConfig();
                        cfg.loadConfig(Application.StartupPath + "\\kusp.cfg");
                        lat = cfg.def_lat;
                        lon = cfg.def_lon;
                    }
                    else
                    {
                        saveCoords(ref conn, rayon, city, street, house, korpus, lat, lon);
                    }
                }
                else
                {
                    // With several cached rows for the same address, the first row returned is
                    // used.
                    lat = Convert.ToDouble(tbl.Rows[0]["lat"]);
                    lon = Convert.ToDouble(tbl.Rows[0]["lon"]);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                fmKUSPClass.addErrorToLog("Ошибка определения координат по адресу " + rayon + "," + city + "," + street + "," + house + "," + korpus, ex);
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// Inserts a cache row. The text parts are parameters, while lat and lon are written into
        /// the SQL text with en-US formatting, so the decimal separator is always a dot and at most
        /// six decimals remain: 59.2205127 becomes 59.220513. Errors are logged, not thrown.
        /// </summary>
        public static void saveCoords(ref MySqlConnection conn, string rayon, string city, string street, string house, string korpus, double lat, double lon)
        {
            try
            {
                string SQL = "insert into fm_kuspcoords (rayon,city,street,house,korpus,lat,lon) values(@rayon,@city,@street,@house,@korpus,{0},{1})";
                string sql = String.Format(SQL, lat.ToString("0.######", new System.Globalization.CultureInfo("en-US")), lon.ToString("0.######", new System.Globalization.CultureInfo("en-US")));
                
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@rayon", rayon ?? "");
                cmd.Parameters.AddWithValue("@city", city ?? "");
                cmd.Parameters.AddWithValue("@street", street ?? "");
                cmd.Parameters.AddWithValue("@house", house ?? "");
                cmd.Parameters.AddWithValue("@korpus", korpus ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                fmKUSPClass.addErrorToLog("Ошибка сохранения координат для адреса " + rayon + "," + city + "," + street + "," + house + "," + korpus, ex);                
            }
        }

        /// <summary>
        /// Uses the same number formatting as saveCoords, but overwrites lat and lon in every row
        /// whose five address parts match; no row is added when none matches.
        /// </summary>
        public static void updateCoords(ref MySqlConnection conn, string rayon, string city, string street, string house, string korpus, double lat, double lon)
        {
            try
            {
                string SQL = "update fm_kuspcoords set lat={0},lon={1} where rayon=@rayon and city=@city and street=@street and house=@house and korpus=@korpus";
                string sql = String.Format(SQL, lat.ToString("0.######", new System.Globalization.CultureInfo("en-US")), lon.ToString("0.######", new System.Globalization.CultureInfo("en-US")));
                
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@rayon", rayon ?? "");
                cmd.Parameters.AddWithValue("@city", city ?? "");
                cmd.Parameters.AddWithValue("@street", street ?? "");
                cmd.Parameters.AddWithValue("@house", house ?? "");
                cmd.Parameters.AddWithValue("@korpus", korpus ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                fmKUSPClass.addErrorToLog("Ошибка обновления координат для адреса " + rayon + "," + city + "," + street + "," + house + "," + korpus, ex);
            }
        }

        /// <summary>
        /// Matches an address against ar_gc and returns (0, 0) when nothing fits; without a city,
        /// nothing is queried. With no street, or no row for the city and street, only the
        /// city-level row (empty street) is tried. Otherwise the street's rows are searched: exact
        /// house and korpus first, then the nearest house number of the same parity, then a second
        /// pass. Any exception is swallowed, and the point comes back with whatever fields were
        /// already set.
        /// </summary>
        public GeoPoint GetLatLon(ref MySqlConnection sqlconn, string Oblast, string Rayon, string city, string street, string house, string korpus)
        {
            GeoPoint gp = new GeoPoint();

            string oblname = TrimAbr(Oblast);
            string rayname = TrimAbr(Rayon);
            string city_name = TrimAbr(city);
            string streetname = TrimAbr(street);
            string housename = TrimAbr(house);
            string korp_name = TrimAbr(korpus);

            // A korpus with no digits is treated as a house letter: house "12" with korpus "а"
            // gives "12а".
            if (!String.IsNullOrEmpty(korp_name) && GetDigitalString(korp_name).Length == 0)
                housename += korp_name;

            // This one rayon name is turned into an oblast filter, and the rayon filter is
            // dropped.
            if (rayname == "вологодский")
            {
                rayname = "";
                oblname = "вологодская";
            }

            try
            {
                if (!String.IsNullOrEmpty(city_name))
                {                   
                        string strSQL = "SELECT * FROM ar_gc WHERE city=@city and street=@street";
                        MySqlDataAdapter MyDA = new MySqlDataAdapter(strSQL, sqlconn);
                        MyDA.SelectCommand.Parameters.AddWithValue("@city", city_name);
                        MyDA.SelectCommand.Parameters.AddWithValue("@street", streetname ?? "");

                        DataTable dt = new DataTable();
                        MyDA.Fill(dt);

                        if (dt.Rows.Count == 0 || String.IsNullOrEmpty(streetname))
                        {
                            strSQL = "SELECT * FROM ar_gc WHERE city=@city and street=''";
                            MyDA = new MySqlDataAdapter(strSQL, sqlconn);
                            MyDA.SelectCommand.Parameters.AddWithValue("@city", city_name);
                            dt = new DataTable();
                            MyDA.Fill(dt);
                            // Several city-level rows count as no match, and (0, 0) is returned.
                            if (dt.Rows.Count == 1)
                            {
                                string dtregion = "";
                                if (dt.Rows[0]["region"] != null) dtregion = dt.Rows[0]["region"].ToString().ToLower();
                                string dtray = "";
                                if (dt.Rows[0]["rayon"] != null) dtray = dt.Rows[0]["rayon"].ToString().ToLower();
                                

                                // Stored region and rayon are lowercased before comparing, while
                                // the input parts are only trimmed; an empty input part matches
                                // any stored value.
                                if (oblname != "" && oblname != dtregion) return gp;
                                if (rayname != "" && rayname != dtray) return gp;
                                // Coordinates are parsed with the current culture after every '.'
                                // is turned into ','.
                                gp.lat = double.Parse(dt.Rows[0]["lat"].ToString().Replace('.', ','));
                                gp.lon = double.Parse(dt.Rows[0]["lon"].ToString().Replace('.', ','));
                            }
                                return gp;
                        }

                        //ищем ближайший номер дома

                        int house_dist = 0;
                        int house_num = 0;
                        string house_num_str = "";

                        // Only the digits of the house name count as its number, so "12а" gives
                        // 12; a name with no digits gives 0.
                        house_num_str = GetDigitalString(housename);
                        Int32.TryParse(house_num_str, out house_num);
                        
                        int house_num_min = Int32.MaxValue;
                        int house_num_max = Int32.MinValue;

                        bool even_string = false;
                        // Parity limits the nearest-house search to numbers with the same
                        // remainder mod 2; a requested number of 0 counts as odd here.
                        if (house_num > 0 && house_num % 2 == 0) even_string = true;


                        string dist_house_name = housename;
                        bool house_name_founded = false;
                        foreach (DataRow row in dt.Rows)
                        {
                            string dtregion = "";
                            if (row["region"] != null) dtregion = row["region"].ToString().ToLower();
                            string dtray = "";
                            if (row["rayon"] != null) dtray = row["rayon"].ToString().ToLower();

                            string dthouse = "";
                            if (row["house"] != null) dthouse = row["house"].ToString().ToLower();
                            string dtkorpus = "";
                            if (row["korpus"] != null) dtkorpus = row["korpus"].ToString().ToLower();

                            if (oblname != "" && oblname != dtregion) continue;
                            if (rayname != "" && rayname != dtray) continue;

                            // Notes that the exact house name exists on the street; this full name
                            // later feeds house_num_digit.
                            if (dthouse == housename) house_num_str = housename;
                            // An exact match on both house and korpus returns at once.
                            if (dthouse == housename && dtkorpus == korp_name)
                            {
                                if (oblname != "" && oblname != dtregion) continue;
                                if (rayname != "" && rayname != dtray) continue;
                                gp.lat = double.Parse(row["lat"].ToString().Replace('.', ','));
                                gp.lon = double.Parse(row["lon"].ToString().Replace('.', ','));
                                return gp;
                            }

                            int dthouse_num = 0;
                            Int32.TryParse(dthouse, out dthouse_num);
                            // A stored house such as "14б" falls back to its digits, 14.
                            if(dthouse != "" && dthouse_num == 0) Int32.TryParse(GetDigitalString(dthouse), out dthouse_num);

                            if (dthouse_num > 0)
                            {
                                if (dthouse_num > house_num_max) house_num_max = dthouse_num;
                                if (dthouse_num < house_num_min) house_num_min = dthouse_num;
                            }

                            // Marks that a stored house is exactly the plain number, which later
                            // stops the nearest-name substitution.
                            if (house_num > 0 && house_num == dthouse_num && dthouse == dthouse_num.ToString())
                                house_name_founded = true;

                            bool even_string_is = false;
                            if (dthouse_num > 0 && dthouse_num % 2 == 0) even_string_is = true;

                            // Keeps the same-parity number closest to the requested one;
                            // house_dist starts at 0, and ties keep the earlier row. For request
                            // 12 over rows 10, 14, 11: 10 is taken (|12-0| > |12-10|), 14 doesn't
                            // beat it (2 is not greater than 2), and 11 has the other parity.
                            if (dthouse_num > 0 && even_string == even_string_is && Math.Abs(house_num - house_dist) > Math.Abs(house_num - dthouse_num))
                            {
                                dist_house_name = dthouse;
                                house_dist = dthouse_num;
                            }
                           
                        }
                        string hname = housename;
                        
                        bool directHouseName = false;

                        // The nearest name replaces the requested one only when no row is exactly
                        // the plain number.
                        if (dist_house_name != housename && !house_name_founded)
                        {                            
                            hname = dist_house_name;
                        }
                            
                        if (String.IsNullOrEmpty(housename))
                        {
                            directHouseName = true;
                        }

                        // Exactly one row with that house name wins outright; when several rows
                        // share the name, they go to the second pass as they are.
                        DataRow[] rows = dt.Select("house='" + hname + "'");
                        if (rows.Length == 1)
                        {
                            gp.lat = double.Parse(rows[0]["lat"].ToString().Replace('.', ','));
                            gp.lon = double.Parse(rows[0]["lon"].ToString().Replace('.', ','));
                            return gp;
                        }


                        // With no row of that name, the second pass scans the whole result and
                        // also picks the house nearest the middle number.
                        if (rows.Length == 0)
                        {
                            directHouseName = true;
                            rows = new DataRow[dt.Rows.Count];
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                rows[i] = dt.Rows[i];
                            }
                        }



                        house_dist = 0;
                        // The target becomes the midpoint of the numbered houses seen, so min 2
                        // and max 40 give 21. With no numbered houses, MaxValue + MinValue is -1,
                        // and the integer division gives 0.
                        house_num = (house_num_min + house_num_max) / 2;
                        int house_num_digit = 0;
                        // If the first pass replaced house_num_str with a full name such as "12а",
                        // this parse yields 0, and the plain-number test below can't match.
                        Int32.TryParse(house_num_str, out house_num_digit);

                        int shortHouse = -1;
                        for (int i = 0; i < rows.Length; i++)
                        {
                            string dthouse = "";
                            if (rows[i]["house"] != null) dthouse = rows[i]["house"].ToString().ToLower();
                            int dthouse_num = 0;
                            if (directHouseName)
                            {
                                Int32.TryParse(dthouse, out dthouse_num);
                                if (dthouse != "" && dthouse_num == 0) Int32.TryParse(GetDigitalString(dthouse), out dthouse_num);

                                // Applies the first pass's nearest-number rule, without the parity
                                // check, aimed at the midpoint; shortHouse remembers the row.
                                if (dthouse_num > 0 && Math.Abs(house_num - house_dist) > Math.Abs(house_num - dthouse_num))
                                {
                                    dist_house_name = dthouse;
                                    house_dist = dthouse_num;
                                    shortHouse = i;
                                }
                            }

                            // Returns on an exact house name, or when a plain-number house was
                            // seen and this row is that number written without extra characters.
                            if (dthouse == housename || (house_name_founded && house_num_digit>0 && house_num_digit==dthouse_num && dthouse == dthouse_num.ToString() ))
                            {
                                gp.lat = double.Parse(rows[i]["lat"].ToString().Replace('.', ','));
                                gp.lon = double.Parse(rows[i]["lon"].ToString().Replace('.', ','));
                                return gp;
                            }

                            // A row whose digits equal the requested digits overrides the midpoint
                            // choice, and later such rows win.
                            if(house_num_str != "" && house_num_str == GetDigitalString(dthouse))
                            {
                                shortHouse = i;
                            }
                        }

                        // A value of -1 means that no row was picked.
                        if (shortHouse >= 0)
                        {
                            gp.lat = double.Parse(rows[shortHouse]["lat"].ToString().Replace('.', ','));
                            gp.lon = double.Parse(rows[shortHouse]["lon"].ToString().Replace('.', ','));
                            return gp;
                        }

                    }

                return gp;
            }
            catch { }
            return gp;
        }

        /// <summary>
        /// Removes each listed abbreviation wherever it appears in the string, not only as a
        /// prefix, then trims, so "ул. Мира" becomes "Мира". Matching is case-sensitive. A null
        /// input comes back as null because the exception from Replace is caught.
        /// </summary>
        private string TrimAbr(string str)
        {
            string res = str;
            try
            {
                res = res.Replace("обл.", "");
                res = res.Replace("р-н", "");
                res = res.Replace("г.", "");
                res = res.Replace("д.", "");
                res = res.Replace("с.", "");
                res = res.Replace("п.", "");
                res = res.Replace("ул.", "");
                res = res.Replace("ш.", "");
                res = res.Replace("пер.", "");
                res = res.Replace("мкр.", "");
                res = res.Replace("пр-кт", "");
                res = res.Replace("наб.", "");
                res = res.Replace("проезд", "");
                res = res.Replace("тер.", "");
                res = res.Replace("пл.", "");
                res = res.Trim();
            }
            catch { }

            return res;
        }

        /// <summary>
        /// Keeps only the characters char.IsNumber accepts, so "12а/3" gives "123"; null or empty
        /// input gives "".
        /// </summary>
        private static string GetDigitalString(string house)
        {
            string result = "";

            try
            {
                for (int i = 0; i < house.Length; i++)
                {
                    if (char.IsNumber(house, i))
                        result += house[i];
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Returns true when the centre of the inner box lies inside the outer box, edges included.
        /// For example, an inner box spanning x 0..4 and y 0..2 has its centre at (2, 1).
        /// </summary>
        private bool checkNode(A_node n_inner, A_node n_outter)
        {
            double x_inner = (n_inner.x1 + n_inner.x2) / 2;
            double y_inner = (n_inner.y1 + n_inner.y2) / 2;

            if (x_inner >= n_outter.x1 && x_inner <= n_outter.x2 && y_inner >= n_outter.y1 && y_inner <= n_outter.y2)
                return true;
            else
                return false;
        }
    }
}
