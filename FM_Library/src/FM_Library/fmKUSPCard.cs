/*
 * Holds one KUSP card (an incident with an address, a period and coordinates) and moves it to and
 * from fm_kuspcard. save and update share addParameters for the column values, and save first
 * tries to fill missing coordinates from the address. The static getCards overloads run one shared
 * select, joined with the card type table, through read. They select cards by overlapping period,
 * by period and type, or by uid above a last seen one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Карточка КУСП (происшествие с адресом и периодом), таблица fm_kuspcard
    /// </summary>
    [Serializable]
    public class fmKUSPCard
    {
        /// <summary>
        /// Row key, set from LAST_INSERT_ID by save and 0 until then; update matches the row on it.
        /// </summary>
        public long uid = 0;
        /// <summary>
        /// Номер записи в исходной базе (p99999)
        /// </summary>
        public long base_uid = 0;
        public long kusp_uid = 0;
        public string kusp_year = "";
        public int cardType = 0;
        /// <summary>
        /// Название типа карточки (fm_kuspcard_types)
        /// </summary>
        public string cardTypeText = "";
        public string rayon = "";
        public string city = "";
        public string street = "";
        public string house = "";
        public string korpus = "";
        public string fabula = "";
        /// <summary>
        /// read turns a NULL date into DateTime.MinValue, so MinValue here stands for no date.
        /// </summary>
        public DateTime startDate = DateTime.MinValue;
        public DateTime stopDate = DateTime.MinValue;
        public string startTime = "";
        /// <summary>
        /// A lat and lon of 0,0 means no coordinates: save then asks for them by address, and read
        /// also gives 0 for NULL.
        /// </summary>
        public double lat = 0;
        public double lon = 0;
        /// <summary>
        /// Номер значка группы карточки (для карты клиента)
        /// </summary>
        public int icon_num = 1;

        private void addParameters(MySqlCommand cmd)
        {
            cmd.Parameters.AddWithValue("@base_uid", base_uid);
            cmd.Parameters.AddWithValue("@kusp_uid", kusp_uid);
            cmd.Parameters.AddWithValue("@kusp_year", kusp_year ?? "");
            cmd.Parameters.AddWithValue("@card_type", cardType);
            cmd.Parameters.AddWithValue("@rayon", rayon ?? "");
            cmd.Parameters.AddWithValue("@city", city ?? "");
            cmd.Parameters.AddWithValue("@street", street ?? "");
            cmd.Parameters.AddWithValue("@house", house ?? "");
            cmd.Parameters.AddWithValue("@korpus", korpus ?? "");
            cmd.Parameters.AddWithValue("@fabula", fabula ?? "");
            cmd.Parameters.AddWithValue("@start_date", startDate);
            cmd.Parameters.AddWithValue("@stop_date", stopDate);
            cmd.Parameters.AddWithValue("@start_time", startTime ?? "");
            cmd.Parameters.AddWithValue("@lat", lat);
            cmd.Parameters.AddWithValue("@lon", lon);
        }

        /// <summary>
        /// Записывает новую карточку; координаты берутся из fm_kuspcoords по адресу, если известны
        /// </summary>
        public string save(ref MySqlConnection conn)
        {
            string res = null;
            try
            {
                // The lookup runs only when both values are exactly 0. If getCoordByAddress
                // returns anything but null, the card is stored with 0,0.
                if (lat == 0 && lon == 0)
                {
                    double la, lo;
                    if (fmKUSPtype.getCoordByAddress(ref conn, rayon, city, street, house, korpus, out la, out lo) == null)
                    {
                        lat = la;
                        lon = lo;
                    }
                }
                MySqlCommand cmd = new MySqlCommand("insert into fm_kuspcard (base_uid,kusp_uid,kusp_year,card_type,rayon,city,street,house,korpus,fabula,start_date,stop_date,start_time,lat,lon) values (@base_uid,@kusp_uid,@kusp_year,@card_type,@rayon,@city,@street,@house,@korpus,@fabula,@start_date,@stop_date,@start_time,@lat,@lon)", conn);
                addParameters(cmd);
                cmd.ExecuteNonQuery();
                // Parameters are cleared and the same command reused, so LAST_INSERT_ID runs on
                // this connection right after the insert and yields the new uid.
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                uid = Convert.ToInt64(cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                // Errors go to fmServer.OnError and come back as the message, while null means
                // success. uid keeps its old value when the insert or the id query throws.
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Обновляет карточку по uid
        /// </summary>
        public string update(ref MySqlConnection conn)
        {
            string res = null;
            try
            {
                // Unlike save, no coordinate lookup happens here, so 0,0 is written as given.
                MySqlCommand cmd = new MySqlCommand("update fm_kuspcard set base_uid=@base_uid,kusp_uid=@kusp_uid,kusp_year=@kusp_year,card_type=@card_type,rayon=@rayon,city=@city,street=@street,house=@house,korpus=@korpus,fabula=@fabula,start_date=@start_date,stop_date=@stop_date,start_time=@start_time,lat=@lat,lon=@lon where uid=@uid", conn);
                addParameters(cmd);
                cmd.Parameters.AddWithValue("@uid", uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Fills a DataTable from the adapter and turns every row into a card. NULL dates become
        /// DateTime.MinValue and NULL coordinates become 0.
        /// </summary>
        private static List<fmKUSPCard> read(MySqlDataAdapter da)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            DataTable dt = new DataTable();
            da.Fill(dt);
            foreach (DataRow r in dt.Rows)
            {
                fmKUSPCard c = new fmKUSPCard();
                c.uid = Convert.ToInt64(r["uid"]);
                c.base_uid = Convert.ToInt64(r["base_uid"]);
                c.kusp_uid = Convert.ToInt64(r["kusp_uid"]);
                c.kusp_year = r["kusp_year"].ToString();
                c.cardType = fmSensor.toInt(r["card_type"], 0);
                // crd_type comes from the left join and is NULL when the type is absent from
                // fm_kuspcard_types; DBNull.ToString then gives an empty string.
                c.cardTypeText = r["crd_type"].ToString();
                c.rayon = r["rayon"].ToString();
                c.city = r["city"].ToString();
                c.street = r["street"].ToString();
                c.house = r["house"].ToString();
                c.korpus = r["korpus"].ToString();
                c.fabula = r["fabula"].ToString();
                c.startDate = r["start_date"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["start_date"]);
                c.stopDate = r["stop_date"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["stop_date"]);
                c.startTime = r["start_time"].ToString();
                c.lat = r["lat"] == DBNull.Value ? 0 : Convert.ToDouble(r["lat"]);
                c.lon = r["lon"] == DBNull.Value ? 0 : Convert.ToDouble(r["lon"]);
                res.Add(c);
            }
            return res;
        }

        /// <summary>
        /// Ends with a space, so each caller can append its where clause directly.
        /// </summary>
        private const string select = "select c.*, t.crd_type from fm_kuspcard c left join fm_kuspcard_types t on t.crd_id=c.card_type ";

        /// <summary>
        /// Карточки, период которых пересекается с [start, stop]
        /// </summary>
        public static List<fmKUSPCard> getCards(ref MySqlConnection conn, DateTime start, DateTime stop)
        {
            // A card overlaps when it starts no later than stop and ends no earlier than start,
            // both bounds inclusive: a card from day 1 to day 5 matches a query from day 5 to day
            // 10. Rows with NULL dates fail the SQL comparisons and are left out.
            MySqlDataAdapter da = new MySqlDataAdapter(select + "where c.start_date<=@stop and c.stop_date>=@start order by c.uid", conn);
            da.SelectCommand.Parameters.AddWithValue("@start", start);
            da.SelectCommand.Parameters.AddWithValue("@stop", stop);
            return read(da);
        }

        /// <summary>
        /// То же, только указанных типов
        /// </summary>
        public static List<fmKUSPCard> getCards(ref MySqlConnection conn, DateTime start, DateTime stop, List<int> types)
        {
            // Filtering happens in memory after the period query. A null types list keeps all
            // cards, and an empty list keeps none.
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            foreach (fmKUSPCard c in getCards(ref conn, start, stop))
                if (types == null || types.Contains(c.cardType))
                    res.Add(c);
            return res;
        }

        /// <summary>
        /// Карточки, добавленные после карточки lastUid
        /// </summary>
        public static List<fmKUSPCard> getCards(ref MySqlConnection conn, long lastUid)
        {
            // Used for incremental reading: pass the largest uid already held. Results are ordered
            // by uid, so the last card gives the next lastUid, and 0 returns every card with a
            // positive uid.
            MySqlDataAdapter da = new MySqlDataAdapter(select + "where c.uid>@uid order by c.uid", conn);
            da.SelectCommand.Parameters.AddWithValue("@uid", lastUid);
            return read(da);
        }
    }
}
