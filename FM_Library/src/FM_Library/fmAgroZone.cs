/*
 * Models a field zone as a polygon of latitude/longitude points and stores it in the MySQL tables
 * fm_agrozone and fm_agropoint. It can test whether a point lies inside the zone, measure the
 * zone's area in hectares, and split a stream of terminal packets into visits to the zone. A
 * geodesic distance helper serves the area and visit code. An in-memory collection of object
 * groups offers lookups and updates and can be loaded from the database. Most methods pass
 * exceptions to fmServer.OnError and return the message, or null on success. Public methods open
 * their own connection, while the ref overloads reuse the caller's open connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Data;
using MapWinGeoProc;
using System.Windows.Forms;

namespace FM_Library
{
    /// <summary>
    /// An agro zone: one fm_agrozone row plus its ordered vertices in fm_agropoint, linked through
    /// agrozoneid = Uid.
    /// </summary>
    [Serializable]
    public class fmAgroZone
    {
        /// <summary>
        /// Set by save() from LAST_INSERT_ID. load, update and delete use it as the row key, and
        /// every saved point carries it as agrozoneid.
        /// </summary>
        public long Uid;
        public string Name;
        /// <summary>
        /// The vertices in polygon order. The area and containment code treats consecutive entries
        /// as edges and the last entry as joined to the first.
        /// </summary>
        public List<fmAgroZonePoint> Points;
        public long UserGroupId;
        public long zoneGroupUid;
        /// <summary>
        /// save() and update() write cultureid 0 when this is null. load() always replaces it with
        /// a new instance, even when cultureid is 0.
        /// </summary>
        public fmAgroCulture culture=null;
        /// <summary>
        /// Starts as the construction time and is overwritten by load() only when the row has an
        /// updtime.
        /// </summary>
        public DateTime lastUpdateTime = DateTime.Now;

        public fmAgroZone()
        {
            Points = new List<fmAgroZonePoint>();
        }

        public string save()
        {
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                long cultureUid = 0;
                if (culture != null) cultureUid = culture.uid;
                MySqlCommand comm = new MySqlCommand("", conn);
                if (Name !="") comm.CommandText = string.Format("insert into fm_agrozone(name,groupid,cultureid,zonegroupid) values(@name,{0},{1},{2})", UserGroupId, cultureUid, zoneGroupUid);
                comm.Parameters.AddWithValue("@name", Name);

                conn.Open();
                comm.ExecuteNonQuery();
                // LAST_INSERT_ID is per connection in MySQL, so it must run on this same open
                // connection right after the insert.
                comm.CommandText = "select LAST_INSERT_ID()";
                long zUid = Convert.ToInt64(comm.ExecuteScalar());

                Uid = zUid;
                // The point rows need the new Uid as their agrozoneid, so this call has to follow
                // the Uid assignment while the connection is still open.
                savePoints(ref conn);
               
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Inserts one fm_agropoint row per vertex on a connection that must already be open. Any
        /// failure propagates to the caller's catch, leaving the rows inserted before it in place.
        /// </summary>
        private void savePoints(ref MySqlConnection conn)
        {
           MySqlCommand comm= new MySqlCommand("", conn);
            for (int i = 0; i < Points.Count; i++)
            {
                string lat = "0";
                // The custom format "###.######" prints 0 as an empty string, which would leave an
                // empty value in the SQL, so zero is written as "0" explicitly. en-US keeps the
                // decimal point a dot. For example, 37.61755512 formats as "37.617555".
                if (Points[i].Lat != 0) lat = Points[i].Lat.ToString("###.######", new System.Globalization.CultureInfo("en-US"));
                string lon = "0";
                if (Points[i].Lon != 0) lon = Points[i].Lon.ToString("###.######", new System.Globalization.CultureInfo("en-US"));
                // Each point's own Uid is stored as given; this method does not generate one.
                comm.CommandText = string.Format("insert into fm_agropoint(agrozoneid,lat,lon,uid) values({0},{1},{2},{3})", Uid, lat, lon, Points[i].Uid);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens a connection, loads the zone row, its culture and its points, and always closes
        /// the connection.
        /// </summary>
        public string load()
        {
            string ret=null;
            MySqlConnection conn= new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                ret = load(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
                conn.Close();
                conn=null;
            }
            return ret;
        }
     
        public string load(ref MySqlConnection conn)
        {
            return load(ref conn, true);
        }
        /// <summary>
        /// Fills the fields from the row whose uid is Uid, then loads the culture on the same
        /// connection, and the points only when loadPoints is true. Returns null, a not-found
        /// message, or an exception message.
        /// </summary>
        public string load(ref MySqlConnection conn,bool loadPoints)
        {
            string ret = null;
            try
            {
                DataTable data = new DataTable();
                using (MySqlDataAdapter adap = new MySqlDataAdapter(string.Format("select * from fm_agrozone where uid={0}", Uid), conn))
                {
                    adap.Fill(data);
                }
                // When no row is found, this returns without calling OnError and leaves every
                // field unchanged.
                if (data.Rows.Count == 0) return "Агрозона не найдена";
                Name = data.Rows[0]["name"].ToString();
                UserGroupId = long.Parse(data.Rows[0]["groupid"].ToString());
                zoneGroupUid = long.Parse(data.Rows[0]["zonegroupid"].ToString());
                culture = new fmAgroCulture();
                long cultUid = Convert.ToInt64(data.Rows[0]["cultureid"]);
                // updtime is written by update() only: a zone never edited has none yet
                if (data.Rows[0]["updtime"] != DBNull.Value)
                    lastUpdateTime = Convert.ToDateTime(data.Rows[0]["updtime"]);
                culture.uid = cultUid;
                // Reuses the caller's open connection, so it must stay open across the whole load.
                culture.load(ref conn);
                if (loadPoints)
                {
                    // The result of the point load becomes this method's result, so a point-load
                    // error is reported even though the zone fields are already filled.
                    ret = loadZonePoints(ref conn);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Replaces Points with the rows stored for Uid on an open connection. It returns an error
        /// message only if the query itself fails.
        /// </summary>
        public string loadZonePoints(ref MySqlConnection conn)
        {
            string ret=null;
            try
            {
                DataTable data = new DataTable();
                using (MySqlDataAdapter adap = new MySqlDataAdapter(string.Format("select * from fm_agropoint where agrozoneid={0}", Uid), conn))
                {
                    adap.Fill(data);
                    // Points is cleared only after Fill succeeds, so a failed query leaves the
                    // previous vertices intact.
                    Points.Clear();
                    for (int i = 0; i < data.Rows.Count; i++)
                        try
                        {
                            fmAgroZonePoint p = new fmAgroZonePoint();
                            // The unboxing cast works only when the column value is boxed as
                            // double. Any row that fails here or in the uid parse is dropped
                            // silently by the empty catch below.
                            p.Lat = (double)data.Rows[i]["lat"];
                            p.Lon = (double)data.Rows[i]["lon"];
                            p.Uid = int.Parse(data.Rows[i]["uid"].ToString());
                            Points.Add(p);
                        }
                        catch { }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Removes the zone row and then its points, using one connection, and always closes it.
        /// </summary>
        public string delete()
        {
            string ret=null;
            MySqlConnection conn= new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand comm = new MySqlCommand("", conn);
                comm.CommandText=string.Format("delete from fm_agrozone where uid={0}", Uid);
                conn.Open();
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format("delete from fm_agropoint where agrozoneid={0}",Uid);
                comm.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the zone row, stamps updtime with the current time, then replaces all point
        /// rows by deleting them and inserting the current Points.
        /// </summary>
        public string update()
        {
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand comm = new MySqlCommand("", conn);
                conn.Open();
                long cultureUid = 0;
                if (culture != null) cultureUid = culture.uid;
                // The placeholders are numbered out of order: {3} is Uid in the where clause and
                // {4} is the timestamp, formatted with fmServer.DateTimeFormat.
                comm.CommandText = string.Format("update fm_agrozone set name=@name, groupid={0},cultureid={1},zonegroupid={2},updtime='{4}' where uid={3}", UserGroupId,cultureUid, zoneGroupUid, Uid, DateTime.Now.ToString(fmServer.DateTimeFormat));
                comm.Parameters.AddWithValue("@name", Name);
                comm.ExecuteNonQuery();
                // The points are not diffed. Deleting then reinserting makes the stored vertices
                // match Points exactly, including removals and reordering.
                comm.CommandText = string.Format("delete from fm_agropoint where agrozoneid={0}", Uid);
                comm.ExecuteNonQuery();
                savePoints(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }
        /// <summary>
        /// Builds the coordinate arrays the ispip routine takes and asks whether (Lon, Lat) lies
        /// inside the polygon. Returns false on any exception.
        /// </summary>
        public bool pointIntoZone(double Lat, double Lon)
        {
            bool ret = false;
            try
            {
                // The arrays are one longer than Points: the vertices are copied from index 1
                // onward and slot 0 stays 0. X holds longitude and Y holds latitude, matching the
                // argument order of the test point.
                double[] XPoints = new double[Points.Count + 1];
                double[] YPoints = new double[Points.Count + 1];
                for (int i = 0; i < Points.Count; i++)
                {
                    XPoints[i + 1] = Points[i].Lon;
                    YPoints[i + 1] = Points[i].Lat;
                }
                ret = ispip.ispointinpolygon(Lon, Lat, Points.Count, ref XPoints, ref YPoints);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return ret;
        }

        /// <summary>
        /// Projects every vertex to UTM metres and applies the shoelace formula. The result is in
        /// hectares, and it is 0 for fewer than three points.
        /// </summary>
        public double getSquare()
        {
            double ret = 0;
            if (Points.Count < 3) return 0;
            List<double> X = new List<double>();
            List<double> Y = new List<double>();

            // The UTM zone comes from the first vertex only, and every vertex is projected into
            // that zone. For example, a longitude of 37.6 gives 37.6/6 + 31 = 37.27, which
            // truncates to zone 37.
            int UTMzone = (int)((Points[0].Lon / 6) + 31);

            if (Points[0].Lon < 0)
            {
                // For western longitudes the sum is integer arithmetic. For example, -73.9
                // truncates to -73, then (180 - 73)/6 = 107/6 = 17, plus 1 gives zone 18.
                UTMzone = (int)((180 + (int)Points[0].Lon) / 6) + 1;
            }

            for (int i = 0; i < Points.Count; i++)
            {
                double x = Points[i].Lon;
                double y = Points[i].Lat;
                

                // ProjectPoint rewrites x and y in place from geographic WGS84 degrees into
                // easting and northing metres in the chosen zone.
                bool ok = MapWinGeoProc.SpatialReference.ProjectPoint(ref x, ref y, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs", 
                    "+proj=utm +zone=" + UTMzone+" +ellps=WGS84 +units=m +no_defs");

                X.Add(x);
                Y.Add(y);
            }
            ret = getSquare5(X, Y);
            if (ret < 0) ret= 0;
            // The projection is in metres, so the shoelace result is in square metres, and
            // dividing by 10000 gives hectares. For example, a 100 m by 100 m square gives 10000
            // m², which is 1 ha.
            ret = ret / 10000;
            return ret;
        }

        /// <summary>
        /// Fans triangles out from vertex 0 to each pair of consecutive vertices and sums their
        /// areas, using geodesic edge lengths on lat/lon input (y is latitude, x is longitude). For
        /// a convex polygon these triangles cover it exactly.
        /// </summary>
        private double getSquare7(List<double> x, List<double> y)
        {
            double ret = 0;
            CountDistanceClass dist = new CountDistanceClass();
            try
            {
                for (int i = 1; i < x.Count - 1; i++)
                {
                    double a = dist.Distance(y[0], x[0], y[i], x[i], 0, 0);
                    double b = dist.Distance(y[0], x[0], y[i + 1], x[i + 1], 0, 0);
                    double c = dist.Distance(y[i], x[i], y[i + 1], x[i + 1], 0, 0);
                    double p = (a + b + c) / 2;
                    // Heron's formula: with semi-perimeter p, the area is sqrt(p(p−a)(p−b)(p−c)).
                    // For example, sides 3, 4 and 5 give p = 6 and sqrt(6·3·2·1) = 6.
                    ret = ret + Math.Sqrt(p * (p - a) * (p - b) * (p - c));
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// A shoelace variant: twice the area equals the sum of x[i]·(y[i−1] − y[i+1]) with cyclic
        /// neighbours. It needs at least three points, which getSquare guarantees.
        /// </summary>
        private double getSquare5(List<double> x, List<double> y)
        {
            int N = x.Count;
            double dd=0;
            double S=0;
            try
            {
                for (int i = 0; i < N; i++)
                {
                    // The first and last vertices take their missing neighbour from the other end
                    // of the list, which closes the polygon.
                    if (i == 0)
                    {
                        double d = x[i] * (y[N - 1] - y[i + 1]);
                        dd = dd + d;
                    }
                    else
                        if (i == N - 1)
                        {
                            double d = x[i] * (y[i - 1] - y[0]);
                            dd = dd + d;
                        }
                        else
                        {
                            double d = x[i] * (y[i - 1] - y[i + 1]);
                            dd = dd + d;
                        }
                }
                // Taking the absolute value makes the vertex direction irrelevant. For example,
                // for (0,0), (100,0), (100,100), (0,100) the terms are 0, −10000, −10000 and 0, so
                // dd = −20000 and S = 10000.
                S = Math.Abs(dd / 2);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return S;
        }

        /// <summary>
        /// The standard shoelace sum of x[i]·y[i+1] − x[i+1]·y[i] over the closed ring.
        /// </summary>
        private double getSquare6(List<double> x, List<double> y)
        {
            // Appends the first vertex to close the ring. This modifies the caller's lists, so
            // each one grows by one element per call.
            x.Add(x[0]);
            y.Add(y[0]);
            int N = x.Count;
            double dd = 0;
            double S = 0;
            try
            {
                for (int i = 0; i < N -1; i++)
                {
                    dd = dd + (x[i] * y[i + 1] - x[i + 1] * y[i]);
                }
                S = Math.Abs(dd / 2);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return S;
        }

        /// <summary>
        /// Turns each vertex into distances from vertex 0 along longitude and along latitude, then
        /// applies a trapezoid sum. Returns −1 if an exception occurs.
        /// </summary>
        private double getSquare4(List<double> list_x,List<double> list_y) 
        {
            double ret = -1;
            try
            {
                //определим расстояния по долготе
                //координаты p1 - начальная точка, координы px - любая следующая
                List<double> listDx = new List<double>();
                List<double> listDy = new List<double>();
                listDx.Add(0);
                listDy.Add(0);

                CountDistanceClass dist = new CountDistanceClass();
                for (int i = 1; i < list_x.Count; i++)
                {
                    // Dx is the distance measured along vertex 0's latitude to vertex i's
                    // longitude; Dy is the distance measured along vertex 0's longitude to vertex
                    // i's latitude. Both come from Distance and are lengths in metres.
                    double Dx = dist.Distance(list_y[0], list_x[0], list_y[0], list_x[i], 0, 0);
                    double Dy = dist.Distance(list_y[0], list_x[0], list_y[i], list_x[0], 0, 0);
                    listDy.Add(Dy);
                    listDx.Add(Dx);
                }

                double sum = 0;
                for (int i = 0; i < listDx.Count - 1; i++)
                {

                    // Each step adds the signed trapezoid between consecutive offsets, and halving
                    // the total gives the area.
                    sum += (listDx[i] + listDx[i + 1]) * (listDy[i] - listDy[i + 1]);
                }
                sum = sum / 2;
                ret = Math.Abs(sum);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return ret;
        }
        
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Splits a packet sequence into visits. A visit is a run of packets that starts with a
        /// valid fix inside the zone and ends at the next valid fix outside it, or at the last
        /// packet. For example, with packets in, in, out, in, invalid, the visits are [p0, p1] and
        /// [p3, p4]. Exceptions end the scan and return the visits collected so far.
        /// </summary>
        public List<fmVisitZoneInfo> zoneVisits(List<Terminal_Paket> pakets, fmObject obj, ref MySqlConnection conn)
        {
            List<fmVisitZoneInfo> retList = new List<fmVisitZoneInfo>();
            try
            {
                List<Terminal_Paket> currentList = new List<Terminal_Paket>();
                fmReportsClass rpt = new fmReportsClass();
                bool inZone = false;
                for (int i = 0; i < pakets.Count; i++)
                {
                    bool isCurrPktGood = true;
                    // A packet with no GPS data or a non-valid fix cannot be tested, so it joins
                    // the current visit only if the last valid fix was inside the zone.
                    if (pakets[i].GPSData == null || pakets[i].GPSData.State != GPSstate.GPS_valid) isCurrPktGood = false;
                    bool needAdd = false;

                    if (isCurrPktGood)
                    {
                        if (pointIntoZone(pakets[i].GPSData.Latitude, pakets[i].GPSData.Longitude))
                        {
                            currentList.Add(pakets[i]);
                            inZone = true;
                        }
                        else
                        {
                            needAdd = true;
                            inZone = false;
                        }
                    }
                    else
                        if (inZone) currentList.Add(pakets[i]);
                    // The last packet always closes the pending visit, whether or not its fix is
                    // valid.
                    if (i == pakets.Count-1)
                    {
                        needAdd = true;
                        isCurrPktGood = true;
                    }
                        if (needAdd && isCurrPktGood)
                        {
                            needAdd = false;
                            // An outside fix with no packets collected, such as consecutive
                            // outside points, produces no visit.
                            if (currentList.Count == 0) continue;
                            fmVisitZoneInfo info = new fmVisitZoneInfo();
                            DateTime dt;
                            DateTime dtend;
                            // The distance from getDistance is divided by 1000. The start and end
                            // times it returns through dt and dtend are not used; the visit times
                            // come from the first and last packets.
                            info.dist = rpt.getDistance(currentList, out dt, out dtend, obj, true) / 1000;
                            info.endVisit = currentList[currentList.Count - 1].Time;
                            // The fuel figure is computed with the caller's connection, so that
                            // connection must be open.
                            info.fuel = rpt.getFuel(currentList, obj, ref conn);
                            info.startVisit = currentList[0].Time;
                            // The list is handed to info and a new list is started for the next
                            // visit, so each visit keeps its own packets.
                            info.pkts = currentList;
                            retList.Add(info);
                            currentList = new List<Terminal_Paket>();
                        }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return retList;
        }
    }

    /// <summary>
    /// A helper that computes distances between geographic points in metres.
    /// </summary>
    [Serializable]
    public class CountDistanceClass
    {

        public CountDistanceClass()
        {
        }

        /// <summary>
        /// Converts each point to Earth-centred Cartesian coordinates on an ellipsoid and measures
        /// the straight chord between them. It turns the chord into an arc on a sphere whose radius
        /// comes from the first point. When the altitudes differ, it combines that arc with the
        /// height difference. Any failure in the ground step yields 0.
        /// </summary>
        public double Distance(double Latitude1, double Longitude1, double Latitude2, double Longitude2, double alt1, double alt2)
        {
            double ret = 0;
            try
            {
                //	Input:	Latitude1	-	широта первой точки,
                //			Longitude1	-	долгота первой точки,
                //			Latitude2	-	широта второй точки,
                //			Longitude2	-	долгота второй точки,
                //			Alt1		-	высота первой точки
                //			Alt2		-	высота второй точки
                //	Return:	Расстояние между точками

                double	RadLat1 = 0.0;
                double	RadLat2 = 0.0;
                double	RadLon1 = 0.0;
                double	RadLon2 = 0.0;
                double	CLA1    = 0.0;
                double	SLA1    = 0.0;
                double	CLA2    = 0.0;
                double	SLA2    = 0.0;
                double	TempC   = 0.0;
                double	TempS   = 0.0;
                double	Xx1,Yy1,Zz1;
                double	Xx2,Yy2,Zz2,L ;
                double	RAD,x;
                double	PI     = 3.14159265358979;
                double	b      = 6372795.0;
                double	c      = 7.0;
                double	e      = 6378137.0;
                double	g      = 1 / 298.25722210100002;
                double	j      = 2.0 * g - g * g;

                // Despite their names, CLA holds sines and SLA holds cosines: CLA1 and SLA1 are
                // for the latitude, and CLA2 and SLA2 are for the longitude.
                CLA1 = System.Math.Sin(Latitude1 *  PI / 180.0 ) ;
                SLA1 = System.Math.Cos(Latitude1 *  PI / 180.0 ) ;
                CLA2 = System.Math.Sin(Longitude1 * PI / 180.0 );
                SLA2 = System.Math.Cos(Longitude1 * PI / 180.0 );
                // The radius is e / sqrt(1 − j·sin²(lat)), using j = 2g − g². RAD keeps this value
                // for the first point and is used below as the sphere radius.
                x    = e / ((System.Math.Sqrt(1.0 - j * CLA1 * CLA1 )));
                RAD  = x;
                Xx1  = x * SLA1 * SLA2;
                Yy1  = x * SLA1 * CLA2;
                Zz1  = (1.0 - j) * x * CLA1;

                CLA1 = System.Math.Sin(Latitude2 * PI / 180.0 ) ;
                SLA1 = System.Math.Cos(Latitude2 * PI / 180.0 ) ;
                CLA2 = System.Math.Sin(Longitude2 * PI / 180.0 );
                SLA2 = System.Math.Cos(Longitude2 * PI / 180.0 );
                x    = e / (System.Math.Sqrt(1.0 - j * CLA1 * CLA1 ));
                Xx2  = x  * SLA1 * SLA2;
                Yy2  = x  * SLA1 * CLA2;
                Zz2  = (1.0 - j) * x  * CLA1;

                x = System.Math.Sqrt((Xx2 - Xx1) * (Xx2 - Xx1) + (Yy2 - Yy1) * (Yy2 - Yy1) + (Zz2 - Zz1) * (Zz2 - Zz1));
                // L = 2R·asin(chord / 2R) turns the chord into the arc length on a sphere of
                // radius R. For short distances the two values are nearly equal.
                L = 2* RAD * System.Math.Asin( .5 * x / RAD );
                ret = L;
            }
            catch { ret = 0; }

            // The height difference is added at right angles: a 300 m ground distance with
            // altitudes 0 and 400 gives sqrt(300² + 400²) = 500.
            if (alt2 != alt1)
            {
                try
                {
                    double Ls = System.Math.Sqrt(ret * ret + System.Math.Abs(alt1 - alt2) * System.Math.Abs(alt1 - alt2));
                    ret = Ls;
                }
                catch { }
            }
            return ret;
        }	
    }

    /// <summary>
    /// Группа групп объектов
    /// </summary>
    [Serializable]
    public class fmObjectGroupsGroup
    {
        /// <summary>
        /// The groups in load order. The lookups below scan them in list order and return the first
        /// match.
        /// </summary>
        public List<fmObjectGroup> Groups;

        /// <summary>
        /// Конструктор
        /// </summary>
        public fmObjectGroupsGroup()
        {
            Groups = new List<fmObjectGroup>();
        }

        /// <summary>
        /// Возвращает объект из всех групп по IMEI
        /// </summary>
        public fmObject getObject(string IMEI)
        {
            fmObject ret = null;
            for (int i = 0; i < Groups.Count; i++)
            {
                // Null entries are skipped here, unlike in the other lookups.
                if (Groups[i] != null)
                {
                    ret = Groups[i].getObject(IMEI);
                    if (ret != null) break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Возвращает объект из всех групп по Id
        /// </summary>
        public fmObject getObject(long Id)
        {
            fmObject ret = null;
            for (int i = 0; i < Groups.Count; i++)
            {
                ret = Groups[i].getObject(Id);
                if (ret != null) break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first object found by the groups' own getObjectByGosNUm, searching the
        /// groups in list order, or null.
        /// </summary>
        public fmObject getObjectByGosNUm(string gosNum)
        {
            fmObject ret = null;
            for (int i = 0; i < Groups.Count; i++)
            {
                ret = Groups[i].getObjectByGosNUm(gosNum);
                if (ret != null) break;
            }
            return ret;
        }
        /// <summary>
        /// Удаляет объект из всех групп по уникальному Id
        /// </summary>
        public void deleteObject(long Id)
        {
            // Every group is asked, so an object listed in several groups is removed from all of
            // them.
            for (int i = 0; i < Groups.Count; i++)
            {
                Groups[i].removeObject(Id);
            }
        }

        /// <summary>
        /// Обновление информации об объекте мониторинга.
        /// Объект перемещается в новую группу.
        /// </summary>
        /// <param name="Obj">Объект мониторинга</param>
        public void updateObject(fmObject Obj)
        {
            // The object is first removed everywhere. If no group's Uid equals Obj.GroupId, it
            // ends up in no group.
            if (Obj == null) return;
            deleteObject(Obj.Uid);
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Groups[i].Uid == Obj.GroupId)
                {
                    Groups[i].fmObjects.Add(Obj);
                    return;
                }
            }
        }

        /// <summary>
        /// Обновление информации об объекте мониторинга.
        /// Объект остается в своей группе
        /// </summary>
        public void updateObjectInfo(fmObject Obj)
        {
            if (Obj == null) return;
            // Only the group whose Uid equals Obj.GroupId is searched. An object that is not
            // already there is not added.
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Groups[i].Uid == Obj.GroupId)
                {
                    for (int j = 0; j < Groups[i].fmObjects.Count; j++)
                    {
                        // Every entry with a matching Uid is replaced by the same Obj reference.
                        if (Groups[i].fmObjects[j].Uid == Obj.Uid ) Groups[i].fmObjects[j] = Obj;
                    }
                    return;
                }
            }
        }

        
        /// <summary>
        /// Обновление информации о группе
        /// </summary>
        /// <param name="Group">Обновленная Группа</param>
        public void updateGroup(fmObjectGroup Group)
        {
            // Every group with a matching Uid is replaced by the given instance. A group with an
            // unknown Uid is not added.
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Group.Uid == Groups[i].Uid) Groups[i] = Group;
            }
        }

        /// <summary>
        /// Возвращает группу по уникальному Id
        /// </summary>
        /// <param name="Id">uid</param>
        public fmObjectGroup getGroup(long Id)
        {
            fmObjectGroup ret = null;
            for (int i = 0; i < Groups.Count; i++)
                if (Groups[i].Uid == Id)
                {
                    ret = Groups[i];
                    break;
                }
            return ret;
        }

        /// <summary>
        /// Возвращает группу по названию
        /// </summary>
        public fmObjectGroup getGroup(string Name)
        {
            fmObjectGroup ret = null;
            for (int i = 0; i < Groups.Count; i++)
                if (Groups[i].Name == Name)
                {
                    ret = Groups[i];
                    break;
                }
            return ret;
        }

        /// <summary>
        /// Проверяет корректность объекта
        /// </summary>
        /// <param name="obj">Объект мониторинга</param>
        public string checkObject(fmObject obj)
        {
            string ret = null;
            // Objects are compared in group order, with the name checked before the IMEI for each
            // one. The first clash returns its message, and null means neither value is taken.
            for (int i = 0; i < Groups.Count; i++)
            {
                for (int j = 0; j < Groups[i].fmObjects.Count; j++)
                {
                    if (Groups[i].fmObjects[j].Name == obj.Name) 
                    {
                        ret = "Объект с таким именем уже создан";
                        return ret;
                    }
                    if (Groups[i].fmObjects[j].IMEI == obj.IMEI)
                    {
                        ret = "Объект с таким IMEI-кодом уже создан";
                        return ret;
                    }
                    
                }
            }
            return ret;
        }

        /// <summary>
        /// Проверяет корректность имени группы
        /// </summary>
        /// <param name="GroupName">Имя группы</param>
        public string checkGroup(string GroupName)
        {
            string ret = null;
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Groups[i].Name == GroupName)
                {
                    ret = "Группа с таким именем уже создана";
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Создание новой группы
        /// </summary>
        /// <param name="Group">Группа</param>
        public string addGroup(fmObjectGroup Group)
        {
            string ret = null;
            // Rejects a duplicate name with checkGroup's message and leaves Groups unchanged;
            // otherwise appends the group and returns null.
            ret = checkGroup(Group.Name);
            if (ret != null) return ret;
            Groups.Add(Group);
            return ret;
        }

        /// <summary>
        /// Удаление группы
        /// </summary>
        /// <param name="GroupId">Id группы</param>
        public string removeGroup(long GroupId)
        {
            // Always returns null. An unknown GroupId changes nothing.
            string ret = null;
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Groups[i].Uid == GroupId)
                {
                    for (int j = 0; j < Groups[i].fmObjects.Count; j++)
                    {
                        try { Groups[i].removeObject(Groups[i].fmObjects[j].Uid); }catch {}
                    }
                    Groups.Remove(Groups[i]);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Загрузка всех групп объектов из БД
        /// </summary>
        public string loadAllGroups(bool loadObjects)
        {
            // Groups is cleared before the connection opens, so a connection failure leaves the
            // list empty.
            Groups.Clear();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            string ret = null;
            try
            {
                conn.Open();
                ret = loadAllGroups(ref conn, loadObjects);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        public string loadAllGroups(ref MySqlConnection conn)
        {
            return loadAllGroups(ref conn, true, false);
        }
        public string loadAllGroups(ref MySqlConnection conn, bool needObjects)
        {
            return loadAllGroups(ref conn, needObjects, false);
        }
        /// <summary>
        /// Reloads every group ordered by name, optionally with its objects, and optionally logs
        /// each group with its object count. Returns null or the exception message.
        /// </summary>
        public string loadAllGroups(ref MySqlConnection conn, bool needObjects, bool showLog)
        {
            try
            {
                // A cheap probe query to check that the connection works.
                MySqlCommand comm0 = new MySqlCommand("select version()", conn);
                comm0.ExecuteNonQuery();
            }
            catch
            {
                // If the probe fails, a new connection is opened and assigned through ref, so the
                // caller's variable ends up pointing at this new connection.
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
            string ret = null;
            try
            {
                MySqlCommand comm = new MySqlCommand("", conn);
                string q = string.Format("select * from fm_objectgroup order by name asc");
                MySqlDataAdapter adap = new MySqlDataAdapter(q, conn);
                DataTable tabl = new DataTable();
                adap.Fill(tabl);
                // Groups is cleared only after the query succeeds, so a failed query leaves the
                // existing groups in place.
                Groups.Clear();
                for (int i = 0; i < tabl.Rows.Count; i++)
                {
                    fmObjectGroup g = new fmObjectGroup(tabl.Rows[i]["name"].ToString(), tabl.Rows[i]["description"].ToString());
                    g.Uid = long.Parse(tabl.Rows[i]["uid"].ToString());
                    // Each group loads its objects on the same connection, so it has to stay open
                    // through the whole loop.
                    if (needObjects) g.loadAllObjects(ref conn);
                    Groups.Add(g);
                    if (showLog) fmServer.AddToLog(string.Format("Загружена группа объектов `{0}`. Объектов: {1}", g.Name, g.fmObjects.Count));
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Loads only the groups that the permission table links to userGroupUid, always including
        /// their objects. It uses the same probe and reconnect step and the same return convention
        /// as loadAllGroups.
        /// </summary>
        public string loadGroupsForUser(ref MySqlConnection conn, long userGroupUid)
        {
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
            string ret = null;
            try
            {
                MySqlCommand comm = new MySqlCommand("", conn);
                // Joins fm_objectgroup to fm_usergroup_permiss on objgroupid, which limits the
                // groups to those that have a permission row for this user group.
                string q = string.Format("select t1.name, t1.uid, t1.description from fm_objectgroup as t1, fm_usergroup_permiss as t2 where t2.usergroupid={0} and t2.objgroupid=t1.uid order by name asc", userGroupUid);
                MySqlDataAdapter adap = new MySqlDataAdapter(q, conn);
                DataTable tabl = new DataTable();
                adap.Fill(tabl);
                Groups.Clear();
                for (int i = 0; i < tabl.Rows.Count; i++)
                {
                    fmObjectGroup g = new fmObjectGroup(tabl.Rows[i]["name"].ToString(), tabl.Rows[i]["description"].ToString());
                    g.Uid = long.Parse(tabl.Rows[i]["uid"].ToString());
                    g.loadAllObjects(ref conn);
                    Groups.Add(g);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            finally
            {
            }
            return ret;
        }
    }


    /// <summary>
    /// A waypoint holder with a user object, in and out times, and a string signature. The times
    /// start at DateTime.MinValue until they are assigned.
    /// </summary>
    [Serializable]
    public class fmTaskWayPoint
    {
        public UserObjectClass userObject = null;
        public DateTime inTime = DateTime.MinValue;
        public DateTime outTime = DateTime.MinValue;
        public string splitWaySig = "";

    }

    /// <summary>
    /// A track vertex with its latitude, longitude and position in the sequence.
    /// </summary>
    [Serializable]
    public class fmTaskWayTrackPoint
    { 
        public int order;
        public double lat;
        public double lon;
    }

    /// <summary>
    /// Holds two waypoints along with an order and an inSecondPoint flag.
    /// </summary>
    [Serializable]
    public class fmTaskWayPointPaire
    {
        /// <summary>
        /// Starts at −1 until an order is assigned.
        /// </summary>
        public int order=-1;
        public fmTaskWayPoint point1 = null;
        public fmTaskWayPoint point2 = null;
        public bool inSecondPoint = false;
    }
}
