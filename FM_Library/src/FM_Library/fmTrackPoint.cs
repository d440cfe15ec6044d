/*
 * Holds one track point of an object: its position, speed, raw packet, time, bind reason and
 * status. It can also delete its own row from the per-object table fm_t plus IMEI.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Класс информации о треке
    /// </summary>
    [Serializable]
    public class fmTrackPoint
    {
        public long Uid;
        public double Lat;
        public double Lon;
        public double speed;
        public byte[] Packet;
        public fmBindReasonsEnum Reason;
        public fmPriorityEnum Status;
        public String IMEI;

        public DateTime time;

        public fmTrackPoint()
        {
            // New points start unbound and with normal status.
            Reason = fmBindReasonsEnum.BR_NoBind;
            Status = fmPriorityEnum.P_Normal;
        }

        /// <summary>
        /// Удаление записи приндлежащей объекту
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
		public int delete(ref MySqlConnection conn)
        {
            // Stays 0 whatever the delete affected.
            int res = 0;

            string q_t = string.Format("delete from fm_t{0} where uid = {1}", IMEI, Uid);

            // CreateCommand does not open conn, so the caller must pass an open connection. IMEI
            // picks the table and Uid picks the row.
            MySqlCommand com_t = conn.CreateCommand();
            com_t.CommandText = q_t;
            com_t.ExecuteNonQuery();

            return res;
        }
    }
}
