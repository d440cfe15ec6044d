/*
 * Stores culture records, each a name and a color, in the MySQL table fm_agro_culture, where uid
 * ties the object to its row. save creates the table on first use, inserts the row and reads back
 * the new uid; load, update and delete then find the row by that uid. Each method opens its own
 * connection from fmServer.getConnectionString, except the load overload that uses a connection
 * the caller has already opened. Failures go to fmServer.OnError and come back as message text,
 * with null meaning success.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using MySql.Data.MySqlClient;


namespace FM_Library
{
    [Serializable]
    public class fmAgroCulture
    {
        /// <summary>
        /// 0 until save assigns the generated key; load, update and delete use whatever value it
        /// holds.
        /// </summary>
        public long uid;
        public string name;
        /// <summary>
        /// Stored as a signed ARGB int: Green is FF008000, which ToArgb gives as -16744448.
        /// </summary>
        public Color color = Color.Green;


        /// <summary>
        /// Сохранение культуры
        /// </summary>
        /// <returns></returns>
        public string save()
        {
            string ret = null;
            //подключение к БД
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                conn.Open();    //открытие подключения к БД
                //создание объекта запроса БД
                MySqlCommand cmd = new MySqlCommand("", conn);

                // "if not exists" lets the first save work on an empty database; int(8) holds the
                // signed value from ToArgb.
                cmd.CommandText = "create table if not exists fm_agro_culture(uid bigint AUTO_INCREMENT,name varchar(255),color int(8),PRIMARY KEY (uid)) CHARACTER SET=utf8";
                cmd.ExecuteNonQuery();

                // The color goes into the SQL text as a number; the name is bound as a parameter.
                cmd.CommandText = String.Format("insert into fm_agro_culture(name,color) values(@name,{0})", color.ToArgb());
                cmd.Parameters.AddWithValue("@name", name);
                cmd.ExecuteNonQuery();

                cmd.Parameters.Clear();
                // LAST_INSERT_ID is kept per connection, so it must run on the same open
                // connection as the insert to return this row's key.
                cmd.CommandText = "select LAST_INSERT_ID()";
                long id = Convert.ToInt64(cmd.ExecuteScalar());
                uid = id;
                
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();   //закрытие подключения к БД
            }
            return ret;
        }

        /// <summary>
        /// Загрузка культуры
        /// </summary>
        /// <returns></returns>
        public string load()
        {
            string ret = null;
            //подключение к БД
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                conn.Open();    //открытие подключения к БД

                // Opens a connection for one call and hands it to the overload that does the
                // reading.
                ret = load(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();   //закрытие подключения к БД
                conn = null;
            }
            return ret;
        }


        /// <summary>
        /// Загрузка культуры
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public string load(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                using (MySqlDataAdapter da = new MySqlDataAdapter(String.Format("select * from fm_agro_culture where uid={0}", uid), conn))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    // When no row matches, the "not found" text is returned and name and color
                    // stay as they were.
                    if (dt.Rows.Count == 0)
                        return "Культура не найдена";

                    name = dt.Rows[0]["name"].ToString();
                    // FromArgb reverses ToArgb; for example -16744448 becomes alpha 255, red 0,
                    // green 128, blue 0.
                    color = Color.FromArgb(Convert.ToInt32(dt.Rows[0]["color"]));
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Удаление культуры
        /// </summary>
        /// <returns></returns>
        public string delete()
        {
            string ret = null;
            //подключение к БД
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = String.Format("delete from fm_agro_culture where uid={0}", uid);

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }


        /// <summary>
        /// Обновление культуры
        /// </summary>
        /// <returns></returns>
        public string update()
        {
            string ret = null;
            //подключение к БД
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);

                conn.Open();    //открытие подключения к БД

                // The row count is not checked, so an unknown uid changes nothing and still
                // returns null.
                cmd.CommandText = String.Format("update fm_agro_culture set name=@name,color={0} where uid={1}", color.ToArgb(), uid);
                cmd.Parameters.AddWithValue("@name", name);
                //executes the command

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();   //закрытие подключения к БД
            }
            return ret;
        }

        /// <summary>
        /// The name is what string conversion shows, so an unnamed culture gives null.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
