/*
 * Keeps one user-defined map object (a place with a radius, icon, address and a list of numbered
 * coordinate points) and moves it between memory and the fm_userobjects and fm_userobjectspoints
 * tables, where point rows are linked to the object row by uid. save inserts the object row, takes
 * the new uid from LAST_INSERT_ID and then writes the points; update and updateCoords delete every
 * stored point for the uid and write the current list again through savePoints. load and
 * parseObjects fill objects from rows, and getVisitInPoint uses pointInUserObject to turn a packet
 * track into visits. Each database method returns null on success or the exception message, after
 * reporting the exception through fmServer.OnError.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using System.Drawing;
using System.IO;

using System.Resources;

using LanviNo;
using System.Globalization;

namespace FM_Library
{
    [Serializable]
    public class UserObjectClass
    {
        public string Name;
        public int Radius;
        /// <summary>
        /// Key of the fm_userobjects row and of its point rows; save sets it from LAST_INSERT_ID,
        /// while load, update, updateCoords and delete read it and must have it set beforehand.
        /// </summary>
        public long Uid;
        public string Address;
        public string Addr1C;
        public long GroupId;
        public bool ShowOnMap = false;
        /// <summary>
        /// The constructor replaces UO_Unknown with UO_Point, so a new object is a point unless the
        /// caller or a load changes it.
        /// </summary>
        public UserObjectType Type = UserObjectType.UO_Unknown;
        /// <summary>
        /// pointInUserObject uses only Points[0] as the centre; load and parseObjects append to
        /// this list without clearing it.
        /// </summary>
        public List<UserObjectPointClass> Points = new List<UserObjectPointClass>();
        public bool VisibleToAll = false;
        public long userObjectGroupId = 0;
        /// <summary>
        /// Raw image bytes as stored in the icon column; the Icon property converts to and from
        /// them.
        /// </summary>
        protected Byte[] IconBytes = null;
        /// <summary>
        /// A value of 0 or more makes load (with clearIcons) and parseObjects drop IconBytes; the
        /// default -1 keeps them.
        /// </summary>
        public int iconNum=-1;
        private CountDistanceClass countDist=new CountDistanceClass();
        public string groupName = "";
        /// <summary>
        /// Written to the database with an en-US format, so the decimal separator is always a
        /// point, e.g. 12.5 is stored as 12.5, not 12,5.
        /// </summary>
        public double load_percent = 0;
        public UserObjectClass()
        {
            Type = UserObjectType.UO_Point;
        }
        /// <summary>
        /// Each get builds a new Icon from IconBytes, giving null when there are none or they
        /// cannot be converted; set stores the icon's bytes and disposes the Icon passed in, so the
        /// caller must not use it afterwards, and setting null clears IconBytes.
        /// </summary>
        public System.Drawing.Icon Icon
        {
            get
            {
                return BytesToImg(IconBytes);
            }
            set
            {
                IconBytes = BmpToBytes_MemStream(value);
            }
        }

        /// <summary>
        /// Сохранение объекта в базу данных
        /// </summary>
        /// <param name="conn">Соединение с базой</param>
        public string save(ref MySqlConnection conn)
        {
            String errorMsg = null;
            MySqlCommand comm;
            try
            {
                // Probes the connection with a cheap query; if that fails, a fresh connection is
                // opened and assigned to conn, which is why conn is passed by ref and the caller's
                // variable ends up pointing at the new connection.
                comm = new MySqlCommand("select version()", conn);
                comm.ExecuteScalar();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
            try
            {
                string showOnMapInt = "0";
                if (ShowOnMap) showOnMapInt = "1";
                string visibleToAll = "0";
                if (VisibleToAll) visibleToAll = "1";

                comm = new MySqlCommand("", conn);
                MySqlParameter param = new MySqlParameter("?ico",MySqlDbType.VarBinary);

                FM_Address adr = new FM_Address();
                // A null address is stored as empty; an address set by the caller is kept.
                if (this.Address == null) this.Address ="";

                param.Value = IconBytes;
                //настроим параметры и выполним

                comm.CommandText = String.Format("insert into fm_userobjects(name,type,radius,icon,showonmap,groupid,visibletoall,address,addr1c,objgroupid,iconnum,load_prc) values(@name,{1},{2},@ico,{4},{5},{6},@address,@addr1c,{9},{10},{11})", this.Name,(int)this.Type, this.Radius, this.Icon,showOnMapInt,this.GroupId,visibleToAll, this.Address, this.Addr1C, this.userObjectGroupId, this.iconNum,this.load_percent.ToString("##0.######",new CultureInfo("en-US")));
                // Numeric values are formatted into the text by argument index ({1} type, {2}
                // radius, {4} showonmap, {5} groupid, {6} visibletoall, {9} objgroupid, {10}
                // iconnum, {11} load_prc), while name, address, addr1c and the icon go in as
                // parameters, with null strings sent as empty strings.
                comm.Parameters.Add(param);
                comm.Parameters.AddWithValue("@name", this.Name ?? "");
                comm.Parameters.AddWithValue("@address", this.Address ?? "");
                comm.Parameters.AddWithValue("@addr1c", this.Addr1C ?? "");
                comm.Prepare();
                comm.ExecuteNonQuery();

                // LAST_INSERT_ID is tracked per connection, so it must run on the same conn right
                // after the insert; Uid has to be set before savePoints because every point row is
                // written with it.
                comm.CommandText = "select LAST_INSERT_ID()";
                Int64 idLast = Convert.ToInt64(comm.ExecuteScalar());
                this.Uid = idLast;
                // If writing the points fails, the object row stays inserted and the message from
                // savePoints is returned.
                errorMsg = this.savePoints(ref conn);
                
                
            }
            catch (Exception ee)
            {
                errorMsg = ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
        }
        /// <summary>
        /// Saves the icon into a MemoryStream and returns that stream's buffer; the Icon is
        /// disposed here, so the caller hands over ownership.
        /// </summary>
        private byte[] BmpToBytes_MemStream(Icon bmp)
        {
            if (bmp == null)
                return null;

            MemoryStream ms = new MemoryStream();
            
            bmp.Save(ms);
            byte[] filecontent = ms.GetBuffer();
            bmp.Dispose();
            ms.Close();
            return filecontent;
        }
        /// <summary>
        /// Any conversion error is swallowed and yields null, so an unreadable blob shows up as no
        /// icon rather than as an exception.
        /// </summary>
        private Icon BytesToImg(byte[] bmpBytes)
        {
            if (bmpBytes == null) return null;
            Icon img = null;
            try
            {
                System.Drawing.IconConverter ic = new System.Drawing.IconConverter();
                img = (Icon)ic.ConvertFrom(bmpBytes);

                

                ic = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();

            }
            catch
            {
            }
            return img;
        }

        /// <summary>
        /// загрузка данных по id из базы
        /// </summary>
        /// <param name="conn">соединение с базой</param>
        /// <param name="clearIcons">true - очищать картинки</param>
        /// <returns></returns>
        public string load(ref MySqlConnection conn)
        {
            // Delegates with clearIcons true, so a numbered icon (iconNum >= 0) takes precedence
            // over stored image bytes.
            return this.load(ref conn,true);
        }
        public string load(ref MySqlConnection conn,bool clearIcons)
        {
            String errorMsg = null;
            try
            {
                DataTable dt = new DataTable();
                // Uid is formatted straight into the query text, so it must be set before calling.
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(String.Format("select * from fm_userobjects where uid={0}", this.Uid), conn);
                using (dataAdapter)
                {
                    dataAdapter.Fill(dt);
                }
                // A missing row is reported only through the returned message, not through
                // OnError, and leaves every field unchanged because nothing has been assigned yet.
                if (dt == null || dt.Rows.Count == 0) return "Пользовательский объект не найден (" + this.Uid.ToString()+")";
                this.ShowOnMap = Convert.ToBoolean(dt.Rows[0]["showonmap"]);
                // The direct cast needs the radius column to come back as a 32-bit integer; any
                // other type throws and lands in the outer catch.
                this.Radius = (int)dt.Rows[0]["radius"];
                // icon is NULL for places with a numbered icon (saved after a load cleared it).
                this.IconBytes = dt.Rows[0]["icon"] as Byte[];
                this.Type = (UserObjectType)int.Parse(dt.Rows[0]["type"].ToString());
                this.Uid = (Int64)dt.Rows[0]["uid"];
                this.Name =dt.Rows[0]["name"].ToString();
                this.GroupId = (Int64)dt.Rows[0]["groupid"];
                this.VisibleToAll = Convert.ToBoolean(dt.Rows[0]["visibletoall"]);
                this.Address = dt.Rows[0]["address"].ToString();
                this.Addr1C = dt.Rows[0]["addr1c"].ToString();
                this.userObjectGroupId = Convert.ToInt64(dt.Rows[0]["objgroupid"]);
                // A load_prc value that cannot be converted, such as DBNull, leaves load_percent
                // at its current value instead of failing the whole load.
                try
                {
                    this.load_percent = Convert.ToDouble(dt.Rows[0]["load_prc"]);
                }
                catch
                {

                }
                this.iconNum = Convert.ToInt32(dt.Rows[0]["iconnum"]);
                // With clearIcons false, stored image bytes are kept even when a numbered icon is
                // set.
                if (clearIcons)
                {
                    if (this.iconNum >= 0) this.IconBytes = null;
                }
                    
               dt.Rows.Clear();
               dataAdapter = new MySqlDataAdapter("", conn);
               using (dataAdapter)
               {
                   dataAdapter.SelectCommand.CommandText=String.Format("select * from fm_userobjectspoints where uid={0}", this.Uid);
                   dataAdapter.Fill(dt);
               }
               // Points are appended in the order the rows come back and the list is not cleared
               // first, so loading an object that already holds points adds them again.
               for (int i = 0; i < dt.Rows.Count; i++)
               {
                   this.Points.Add(new UserObjectPointClass(double.Parse(dt.Rows[i]["lat"].ToString()), double.Parse(dt.Rows[i]["lon"].ToString()),int.Parse(dt.Rows[i]["num"].ToString())));
               }
               dt = null;
            }
            catch (Exception ee)
            {
                errorMsg = ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
        }

        /// <summary>
        /// Обновление ПО в БД
        /// </summary>
        /// <param name="conn">соединение с БД</param>
        public string update(ref MySqlConnection conn)
        {
            String errorMsg = null;
            try
            {
                string showOnMapInt = "0";
                if (ShowOnMap) showOnMapInt = "1";
                string visibleToAll = "0";
                if (VisibleToAll) visibleToAll = "1";
                MySqlCommand comm=new MySqlCommand("", conn);
                

                MySqlParameter param = new MySqlParameter("?ic",MySqlDbType.VarBinary);
                param.Value = IconBytes;

                FM_Address adr = new FM_Address();
                if (this.Address == null) this.Address = "";


                comm.CommandText = String.Format("update fm_userobjects set name=@name,type={1},radius={2},icon=@ic,showonmap={4},groupid={6}, visibletoall={7},address=@address,addr1c=@addr1c,objgroupid={10},iconnum={11},load_prc={12} where uid={5}", Name, (int)Type, Radius,0, showOnMapInt, Uid,this.GroupId,visibleToAll, this.Address, this.Addr1C, this.userObjectGroupId, this.iconNum,this.load_percent.ToString("##0.######",new CultureInfo("en-US")));
                
               // Placeholders go by argument index, so {5} is Uid in the where clause, {6}
               // GroupId, {7} visibletoall, {10} objgroupid, {11} iconnum and {12} load_prc;
               // arguments 0, 3, 8 and 9 are passed but not used in the text. Adding or removing
               // an argument shifts every later column.
               comm.Parameters.Add(param);
               comm.Parameters.AddWithValue("@name", Name ?? "");
               comm.Parameters.AddWithValue("@address", this.Address ?? "");
               comm.Parameters.AddWithValue("@addr1c", this.Addr1C ?? "");
                comm.Prepare();
                comm.ExecuteNonQuery();

                // All stored points for the uid are deleted and rewritten from Points, so the list
                // in memory becomes the full stored set; an empty list leaves the object with no
                // points.
                comm.CommandText = String.Format("delete from fm_userobjectspoints where uid={0}", Uid);
                comm.ExecuteNonQuery();
                errorMsg=this.savePoints(ref conn);
            }
            catch (Exception ee)
            {
                errorMsg = ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
        }
        /// <summary>
        /// Обновление ТОЛЬКО координат точек
        /// </summary>
        /// <param name="conn">соединение с базой данных</param>
        /// <returns></returns>
        public string updateCoords(ref MySqlConnection conn)
        {
            String errorMsg = null;
            try
            {
                MySqlCommand comm;
                comm = new MySqlCommand("", conn);
                
                // Only the point rows are replaced; the object row keeps its stored values.
                comm.CommandText = String.Format("delete from fm_userobjectspoints where uid={0}", Uid);
                comm.ExecuteNonQuery();
                errorMsg = this.savePoints(ref conn);
            }
            catch (Exception ee)
            {
                errorMsg = ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
        }
        /// <summary>
        /// Вставка точек в БД
        /// </summary>
        /// <param name="conn">соединение с базой данных</param>
        /// <returns></returns>
        private string savePoints(ref MySqlConnection conn)
        {
            String errorMsg = null;
            try
            {
                MySqlCommand comm;
                comm = new MySqlCommand("", conn);
                // Each point is its own insert; a failure stops the loop, leaves the points
                // already written in the table and returns the message.
                for (int i = 0; i < Points.Count; i++)
                {
                    string lat = "0";
                    // The custom format writes nothing at all for zero, so zero is sent as a
                    // literal 0 to keep the SQL valid; other values keep up to six decimals with a
                    // point separator, e.g. 55.12345678 becomes 55.123457 and 0.5 becomes .5.
                    if (Points[i].Lat != 0) lat = Points[i].Lat.ToString("###.######", new CultureInfo("en-US"));
                    string lon = "0";
                    if (Points[i].Lon != 0) lon = Points[i].Lon.ToString("###.######", new CultureInfo("en-US"));
                    comm.CommandText = String.Format("insert into fm_userobjectspoints(uid,lat,lon,num) values({0},{1},{2},{3})", Uid, lat, lon, Points[i].Num);
                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception ee)
            {
                errorMsg=ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
           
        }
        /// <summary>
        /// Удаление данных о ПО из БД
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        public string delete(ref MySqlConnection conn)
        {
            String errorMsg = null;
            try
            {
                MySqlCommand comm;
                comm = new MySqlCommand("", conn);
                
                // The object row is deleted before its points, so if the first delete throws, the
                // point rows stay.
                comm.CommandText = String.Format("delete from fm_userobjects where uid={0}", Uid);
                comm.ExecuteNonQuery();
                comm.CommandText = String.Format("delete from fm_userobjectspoints where uid={0}", Uid);
                comm.ExecuteNonQuery();
            }
            catch (Exception ee)
            {
                errorMsg = ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
        }
        /// <summary>
        /// Парсинг списка пользовательских объектов из таблицы
        /// </summary>
        /// <param name="data">таблица с данными</param>
        /// <param name="ObjList">Список ПО</param>
        /// <param name="conn">Соединение с БД</param>
        /// <returns></returns>
        public String parseObjects(DataTable data, out List<UserObjectClass> ObjList, System.Data.DataTable coord_point, ref MySqlConnection conn)
        {
           // ObjList is assigned before the try, so the caller always gets a list holding the
           // objects parsed before any failure.
           ObjList = new List<UserObjectClass>();
            

            String errorMsg = null;
            int numPoints = 0;
            int numPointsNot = 0;
            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    UserObjectClass obj = new UserObjectClass();

                    obj.ShowOnMap = Convert.ToBoolean(data.Rows[i]["showonmap"]);
                    obj.Radius = (int)data.Rows[i]["radius"];
                    obj.IconBytes = data.Rows[i]["icon"] as Byte[];
                    obj.Type = (UserObjectType)int.Parse(data.Rows[i]["type"].ToString());
                    obj.Uid = (Int64)data.Rows[i]["uid"];
                    obj.Name = data.Rows[i]["name"].ToString();
                    obj.GroupId = (Int64)data.Rows[i]["groupid"];
                    obj.VisibleToAll = Convert.ToBoolean(data.Rows[i]["visibletoall"]);
                    obj.Address = data.Rows[i]["address"].ToString();
                    obj.Addr1C = data.Rows[i]["addr1c"].ToString();
                    obj.userObjectGroupId = Convert.ToInt64(data.Rows[i]["objgroupid"]);
                    obj.iconNum = Convert.ToInt32(data.Rows[i]["iconnum"]);
                    // Setting Icon to null clears IconBytes, matching what load does with
                    // clearIcons.
                    if (obj.iconNum >= 0) obj.Icon = null;
                    try
                    {
                        obj.load_percent = Convert.ToDouble(data.Rows[i]["load_prc"]);
                    }
                    catch
                    {

                    }

                    UserObjectPointClass uopoint;

                    // A row with usable lat, lon and num columns gives the object just that one
                    // point; if they are missing or null the parse throws, and the points are then
                    // read from fm_userobjectspoints for this uid.
                    try
                    {
                        uopoint = new UserObjectPointClass(double.Parse(data.Rows[i]["lat"].ToString()),
                        double.Parse(data.Rows[i]["lon"].ToString()),
                        int.Parse(data.Rows[i]["num"].ToString()));
                        obj.Points.Add(uopoint);
                        numPoints++;
                    }
                    catch
                    {
                        MySqlDataAdapter adapter = new MySqlDataAdapter(String.Format("select * from fm_userobjectspoints where uid={0}", obj.Uid), conn);
                        DataTable coord_point_temp = new DataTable(); 
                        adapter.Fill(coord_point_temp);
                        for (int j = 0; j < coord_point_temp.Rows.Count; j++)
                        {
                            uopoint = new UserObjectPointClass(double.Parse(coord_point_temp.Rows[j]["lat"].ToString()),
                            double.Parse(coord_point_temp.Rows[j]["lon"].ToString()),
                            int.Parse(coord_point_temp.Rows[j]["num"].ToString()));
                            obj.Points.Add(uopoint);
                        }
                        numPointsNot++;
                    }
                    ObjList.Add(obj);
                }
            }
            catch (Exception ee)
            {
                errorMsg = ee.Message;
                fmServer.OnError(ee);
            }
            return errorMsg;
        }

        /// <summary>
        /// Splits a packet list into visits of the tracked object to this place. A visit opens at
        /// the first valid GPS packet inside the radius and closes at the next valid packet outside
        /// it, whose time becomes outTime. Packets without GPS data or with a non-valid state are
        /// skipped and neither open nor close a visit. For example, packets at 10:00 and 10:05
        /// inside and 10:10 outside give one visit from 10:00 to 10:10 built from those three
        /// packets. A visit still open at the end is closed at the time of the last packet in the
        /// list.
        /// </summary>
        public List<fmUserObjectReportInfo> getVisitInPoint(List<Terminal_Paket> pakets, fmObject obj,ref MySqlConnection conn)
        {
            List<fmUserObjectReportInfo> res = new List<fmUserObjectReportInfo>();
            // DateTime.MinValue marks that no visit is open.
            DateTime dt = DateTime.MinValue;
            fmReportsClass repClass = new fmReportsClass();
            
            try
            {
                List<Terminal_Paket> pakets_sel = new List<Terminal_Paket>();
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (pakets[i].GPSData == null) continue;
                    if (pakets[i].GPSData.State != GPSstate.GPS_valid) continue;

                    //нужно определить были ли координаты в области действия ПО
                    if(pointInUserObject(pakets[i].GPSData.Latitude, pakets[i].GPSData.Longitude))
                    {
                        if (dt == DateTime.MinValue) dt = pakets[i].Time;
                        pakets_sel.Add(pakets[i]);
                    }
                    else
                    {
                        if (dt != DateTime.MinValue)
                        {
                            fmUserObjectReportInfo inf = new fmUserObjectReportInfo();
                            inf.inTime = dt;
                            inf.objName = obj.Name;
                            inf.objUid = obj.Uid;
                            inf.outTime = pakets[i].Time;
                            inf.pointName = this.Name;
                            inf.pointUid = this.Uid;
                            // The closing packet is added to the inside packets before the sensor
                            // actions for this visit are counted.
                            pakets_sel.Add(pakets[i]);
                            //добавим количество срабатываний доп датчиков на данной стоянке
                            inf.numSensorAction = repClass.getDopDeviceCountAction(pakets_sel, obj, ref conn);
                            res.Add(inf);
                            dt = DateTime.MinValue;

                            pakets_sel.Clear();
                        }
                    }
                }
                if (dt != DateTime.MinValue)
                {
                    fmUserObjectReportInfo inf = new fmUserObjectReportInfo();
                    inf.inTime = dt;
                    inf.objName = obj.Name;
                    inf.objUid = obj.Uid;
                    inf.outTime = pakets[pakets.Count - 1].Time;
                    inf.pointName = this.Name;
                    inf.pointUid = this.Uid;
                    pakets_sel.Add(pakets[pakets.Count - 1]);
                    //добавим количество срабатываний доп датчиков на данной стоянке
                    inf.numSensorAction = repClass.getDopDeviceCountAction(pakets_sel, obj, ref conn);
                    res.Add(inf);
                    dt = DateTime.MinValue;
                }
            }
            catch (Exception ee)
            {
                // Any error, including an empty Points list, is reported, and the visits found so
                // far are returned.
                fmServer.OnError(ee);
            }
            
            return res;
        }
        /// <summary>
        /// Circle test around the first point only, so an object with several points is still
        /// judged by that point and Radius; a distance equal to Radius counts as outside. Points
        /// must hold at least one entry, or the indexing throws.
        /// </summary>
        public bool  pointInUserObject(double lat, double lon)
        {
            double dist=countDist.Distance(lat, lon, Points[0].Lat, Points[0].Lon, 0, 0);
            if (dist < Radius) return true;
            return false;
        }
    }
}
