/*
 * Resolves a point to an address text in a fixed order: the nearest user object of a group whose
 * first point lies within the object's radius, then the objects of a second group, and last the
 * geocoding services reached through fmServer.geoCoder. findUserObject and fromServices each
 * return null when they find nothing, and the public GetAddress overloads chain them on that null.
 * The string form falls back to Unknown, while the FM_Address_info form leaves the street empty.
 * GetOblast uses only the services and cuts their reply at its first comma.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Определение адреса точки: ближайший пользовательский объект группы (fm_userobjects, в пределах его
    /// радиуса), иначе - сервисы геокодирования (fmServer.geoCoder), если они разрешены
    /// </summary>
    public class FM_Address
    {
        /// <summary>
        /// Returned by the string GetAddress and by GetOblast when no source gives an address.
        /// </summary>
        public const string Unknown = "Не определен";

        /// <summary>
        /// Адрес по пользовательским объектам группы groupId (с объектами, видимыми всем)
        /// </summary>
        private string findUserObject(ref MySqlConnection conn, double lon, double lat, long groupId, out long uid)
        {
            // uid stays 0 unless an object matches; the FM_Address_info overload relies on this
            // reset for addresses that come from the services.
            uid = 0;
            // Rows come sorted by object and point number, so each object's rows are adjacent and
            // its first row is its lowest-numbered point; objects with visibletoall=1 are found
            // for every group.
            MySqlDataAdapter da = new MySqlDataAdapter("select o.uid,o.name,o.address,o.radius,p.lat,p.lon from fm_userobjects o, fm_userobjectspoints p where p.uid=o.uid and (o.groupid=@groupid or o.visibletoall=1) order by o.uid,p.num", conn);
            da.SelectCommand.Parameters.AddWithValue("@groupid", groupId);
            DataTable dt = new DataTable();
            da.Fill(dt);
            CountDistanceClass cdc = new CountDistanceClass();
            string best = null;
            double bestDist = double.MaxValue;
            long lastUid = -1;
            foreach (DataRow r in dt.Rows)
            {
                long u = Convert.ToInt64(r["uid"]);
                if (u == lastUid) continue; // центр объекта - его первая точка
                lastUid = u;
                // The distance is compared with radius unchanged, so both must be in the same
                // unit; a null radius becomes 0, and then only a point exactly at the centre
                // matches.
                double d = cdc.Distance(lat, lon, Convert.ToDouble(r["lat"]), Convert.ToDouble(r["lon"]), 0, 0);
                int radius = r["radius"] == DBNull.Value ? 0 : Convert.ToInt32(r["radius"]);
                // Strict < keeps the first of equally near objects in uid order: objects 3 and 7,
                // both 40 away with radius 50, give object 3.
                if (d <= radius && d < bestDist)
                {
                    bestDist = d;
                    string addr = r["address"].ToString();
                    // An object with an empty address is reported by its name.
                    best = string.IsNullOrEmpty(addr) ? r["name"].ToString() : addr;
                    uid = u;
                }
            }
            return best;
        }

        private string fromServices(double lon, double lat)
        {
            try
            {
                // A reply counts only if it is non-null with nonzero Accuracy and a non-empty
                // Place; exceptions are passed to fmServer.OnError and become null, so a failing
                // service ends in the Unknown fallback instead of an exception.
                GeoCoding.GeoCoderInfo info = fmServer.geoCoder.GetAddress(lon, lat);
                if (info != null && info.Accuracy != 0 && !string.IsNullOrEmpty(info.Place))
                    return info.Place;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return null;
        }

        /// <summary>
        /// Адрес точки; useGroupObjects - искать среди пользовательских объектов группы
        /// </summary>
        public string GetAddress(ref MySqlConnection conn, double lon, double lat, long groupId, bool useGroupObjects, long userGroupId)
        {
            // Takes the services switch from fmServer.useGoogleAddress.
            return GetAddress(ref conn, lon, lat, groupId, useGroupObjects, fmServer.useGoogleAddress, userGroupId);
        }

        /// <summary>
        /// Адрес точки; useServices - при отсутствии объекта спросить сервисы геокодирования
        /// </summary>
        public string GetAddress(ref MySqlConnection conn, double lon, double lat, long groupId, bool useGroupObjects, bool useServices, long userGroupId)
        {
            string res = null;
            long uid;
            // With useGroupObjects false, only the userGroupId search can run, and it runs only
            // when userGroupId differs from groupId. Example: groupId 5, userGroupId 9, no match
            // in group 5: the objects of group 9 are tried before the services.
            if (useGroupObjects)
                res = findUserObject(ref conn, lon, lat, groupId, out uid);
            if (res == null && userGroupId != groupId)
                res = findUserObject(ref conn, lon, lat, userGroupId, out uid);
            if (res == null && useServices)
                res = fromServices(lon, lat);
            return res ?? Unknown;
        }

        /// <summary>
        /// Адрес точки по частям (улица - найденный адрес с uid пользовательского объекта)
        /// </summary>
        public FM_Address_info GetAddress(ref MySqlConnection conn, double lon, double lat, long groupId, bool useServices, int oblastId, long userGroupId)
        {
            FM_Address_info info = new FM_Address_info();
            info.OblastID = oblastId;
            long uid;
            // Unlike the string form, this overload always searches groupId's objects. An address
            // from the services is stored with uid 0, because every findUserObject call resets uid
            // first; with no address, Street and StreetIDs are not set.
            string addr = findUserObject(ref conn, lon, lat, groupId, out uid);
            if (addr == null && userGroupId != groupId)
                addr = findUserObject(ref conn, lon, lat, userGroupId, out uid);
            if (addr == null && useServices)
                addr = fromServices(lon, lat);
            if (addr != null)
            {
                info.Street = addr;
                info.StreetIDs.Add(new FM_Address_atom(addr, uid, oblastId));
            }
            return info;
        }

        /// <summary>
        /// Регион точки: первая часть адреса от сервисов геокодирования (до запятой)
        /// </summary>
        public string GetOblast(ref MySqlConnection conn, double lon, double lat)
        {
            string addr = fromServices(lon, lat);
            if (string.IsNullOrEmpty(addr))
                return Unknown;
            // Only a comma after the first character splits the reply; a reply without one, or one
            // starting with a comma, is returned whole after trimming. Example: "A, B, C" gives
            // "A".
            int k = addr.IndexOf(',');
            return (k > 0 ? addr.Substring(0, k) : addr).Trim();
        }
    }
}
