/*
 * Drives firmware-update jobs stored in fm_firmware_cmd through their stages and records terminal
 * replies against them. startCheck arms a one-minute timer. Each tick sends pending update
 * commands, polls for download progress, then asks finished objects for info, acting only on
 * objects whose fm_t{imei} table gained events since the previous tick. answerFromTerminal
 * receives reply text and moves rows forward: "ok" marks the command accepted, download-state and
 * error texts set load_status and finish_time, and an info reply fills info. space_hash holds a
 * per-object tick counter, shared by both paths, that paces progress polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Timers;

using MySql.Data.MySqlClient;

using System.Windows.Forms;
using System.IO;

namespace FM_Library
{
    public class fmUpdateFirmWare
    {
        /// <summary>
        /// Recreated by startCheck and set to null by stop; the tick handler restarts it only while
        /// it is non-null.
        /// </summary>
        System.Timers.Timer pingTimer;
        LanviNo.LanviNo PacketParser;

        /// <summary>
        /// Lower bound for the activity check: a row is acted on only if its object logged events
        /// after this UTC moment, which moves forward at start and at the end of every tick.
        /// </summary>
        DateTime lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// Scratch counter: it is incremented at tick start and reset after stage one, and in the
        /// progress loop it carries one object's count between the hash lookup and the store.
        /// </summary>
        int space_flg = 0;
        /// <summary>
        /// Maps obj_uid as a string to a boxed int tick count; an absent key counts as 10, so the
        /// next progress check fires at once.
        /// </summary>
        Hashtable space_hash = new Hashtable();

        public fmUpdateFirmWare(LanviNo.LanviNo parser)
        {
            PacketParser = parser;
        }

        public void startCheck()
        {
            lastCheckTime = DateTime.UtcNow;
            // Interval is 1 * 60 * 1000 = 60000 ms. System.Timers.Timer raises Elapsed on a
            // thread-pool thread and AutoReset defaults to true, so the handler stops the timer
            // itself.
            pingTimer = new System.Timers.Timer(1 * 60 * 1000);
            pingTimer.Elapsed += new System.Timers.ElapsedEventHandler(pingTimer_Elapsed);
            pingTimer.Start();
        }

        private void writeToLog(String msg)
        {
            try
            {
                // File.AppendAllText throws if the Logs folder is missing; the empty catch drops
                // any such failure so logging never breaks the caller.
                string fn = Application.StartupPath + "\\Logs\\firmware.log";
                File.AppendAllText(fn, string.Format("[{0}] {1}\r\n", DateTime.Now, msg));
            }
            catch { }
        }

        private void pingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow tick from overlapping the next one; the finally block
            // restarts the timer.
            pingTimer.Stop();

            MySqlConnection conn = null;
            try
            {
                space_flg++;
                
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                // Stage one: jobs whose command has not been sent yet.
                MySqlDataAdapter da = new MySqlDataAdapter("select uid,obj_uid,cmd_text,imei from fm_firmware_cmd where send_time is null", conn);
                DataTable dt = new DataTable();
                da.Fill(dt);

                // CommandText is replaced before every execution, so one command object serves all
                // later queries on this connection.
                MySqlCommand com = new MySqlCommand("select version()", conn);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long uid = Convert.ToInt64(dt.Rows[i]["obj_uid"]);

                    // Counts events newer than lastCheckTime in the object's own table, named fm_t
                    // plus the imei. A count of 0 skips the object this tick; a null result still
                    // lets it through.
                    com.CommandText = string.Format("select count(eventtime) from fm_t{0} where eventtime>'{1}'", dt.Rows[i]["imei"], lastCheckTime.ToString(fmServer.DateTimeFormat));
                    object obj = com.ExecuteScalar();
                    bool checkok = true;
                    if (obj != null)
                    {
                        if (obj.ToString() == "0")
                            checkok = false;
                    }
                    if (checkok)
                    {
                        // Sends the stored command, then stamps send_time so the row drops out of
                        // this query on the next tick.
                        PacketParser.SendKom(uid, dt.Rows[i]["cmd_text"].ToString());
                        com.CommandText = string.Format("update fm_firmware_cmd set send_time='{0}' where uid={1}", DateTime.UtcNow.ToString(fmServer.DateTimeFormat), dt.Rows[i]["uid"]);
                        com.ExecuteNonQuery();
                        writeToLog(string.Format("send command to update. obj: uid={0}, imei={1}", uid, dt.Rows[i]["imei"]));

                        // Clearing the counter makes the first progress poll fire on the first
                        // active tick after the terminal confirms.
                        if (space_hash.ContainsKey(uid.ToString ()))
                           space_hash.Remove(uid.ToString ());
                    }

                }
                space_flg = 0;

                da = null;
                // Stage two: the terminal has acknowledged (sended=1, set by answerFromTerminal on
                // "ok") but has not yet reported a final download state.
                da = new MySqlDataAdapter("select obj_uid,cmd_text,pass,imei from fm_firmware_cmd where sended=1 and finish_time is null", conn);
                dt = new DataTable();
                da.Fill(dt);

                

                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    // Example: no entry gives 10, so the query is sent, the counter resets to 0,
                    // is incremented to 1 and stored; nine more ticks bring it back to 10, so an
                    // active object is polled about every ten minutes. An idle object at 10 stays
                    // eligible and climbs to 11, 12 and so on.
                    if (space_hash.ContainsKey(dt.Rows[i]["obj_uid"].ToString()))
                        space_flg = (int)space_hash[dt.Rows[i]["obj_uid"].ToString()];
                    else
                        space_flg = 10;

                    // Caps the growth of counters for objects that stay idle for a long time.
                    if (space_flg > 100000)
                        space_flg=10;
                    
                    
                    if ( space_flg >= 10)
                    {
                        com.CommandText = string.Format("select count(eventtime) from fm_t{0} where eventtime>'{1}'", dt.Rows[i]["imei"], lastCheckTime.ToString(fmServer.DateTimeFormat));
                        object obj = com.ExecuteScalar();
                        bool checkok = true;
                        if (obj != null)
                        {
                            if (obj.ToString() == "0")
                                checkok = false;
                        }
                        if (checkok)
                        {
                            long uid = Convert.ToInt64(dt.Rows[i]["obj_uid"]);
                            PacketParser.SendKom(uid, "firmware=?");
                            writeToLog(string.Format("send command progress. obj: uid={0}, imei={1}", uid, dt.Rows[i]["imei"]));

                            space_flg = 0;
                        }
                    }
                    space_flg++;
                    space_hash[dt.Rows[i]["obj_uid"].ToString()] = space_flg;
                }

                da = null;
                // Stage three: the download has finished but the terminal's info reply is not yet
                // stored, so info is requested on every active tick until it arrives.
                da = new MySqlDataAdapter("select obj_uid,cmd_text,pass,imei from fm_firmware_cmd where sended=1 and finish_time is not null and info is null", conn);
                dt = new DataTable();
                da.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    com.CommandText = string.Format("select count(eventtime) from fm_t{0} where eventtime>'{1}'", dt.Rows[i]["imei"], lastCheckTime.ToString(fmServer.DateTimeFormat));
                    object obj = com.ExecuteScalar();
                    bool checkok = true;
                    if (obj != null)
                    {
                        if (obj.ToString() == "0")
                            checkok = false;
                    }
                    if (checkok)
                    {
                        long uid = Convert.ToInt64(dt.Rows[i]["obj_uid"]);
                        PacketParser.SendKom(uid, "info");
                        writeToLog(string.Format("send command info. obj: uid={0}, imei={1}", uid, dt.Rows[i]["imei"]));
                    }
                }


                conn.Close();
                conn = null;
            }
            catch (Exception ex)
            {
                // Errors from any stage are handed to the server's error handler; the remaining
                // stages of this tick are skipped.
                fmServer.OnError(ex);
            }
            finally
            {
                // Only stop() sets pingTimer to null, so after stop the loop ends here;
                // lastCheckTime moves forward even when the tick failed.
                if (pingTimer != null)
                {
                    lastCheckTime = DateTime.UtcNow;
                    pingTimer.Start();
                }
                // Covers the path where an exception skipped the Close above.
                if (conn != null)
                    conn.Close();
            }
        }

        public void stop()
        {
            if (pingTimer != null)
                pingTimer.Stop();
            // Clearing the field also keeps a tick that is already running from restarting the
            // timer.
            pingTimer = null;
        }

        /// <summary>
        /// Matches the reply against known texts. The checks are independent, so one text can fire
        /// several updates, though once a finishing update sets finish_time the later ones find no
        /// matching row.
        /// </summary>
        public void answerFromTerminal(long uid, string text)
        {
            // Null or empty replies are ignored without logging or opening a connection.
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                writeToLog(string.Format("text recieved from terminal: {0}. uid={1}", text, uid));
                MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand com = new MySqlCommand("select version()", conn);
                // @text is bound once and used by whichever update statements follow.
                com.Parameters.AddWithValue("@text", text);

                bool progress_ok = false;

                // Exact, case-insensitive "ok": the terminal accepted the command, which moves the
                // job into stage two of the timer.
                if (text.ToLower() == "ok")
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set sended=1 where obj_uid={0} and sended=0", uid);
                    com.ExecuteNonQuery();
                }

                // This and the following final-state texts store the reply and set finish_time,
                // which ends progress polling and starts the info stage.
                if (text.ToUpper().Contains("FIRMWARE: HTTP DOWNLOAD STATE=IDLE"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                if (text.ToUpper().Contains("FIRMWARE: HTTP DOWNLOAD STATE=FINISHED; DOWNLOAD COMPLETE;"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                if (text.ToUpper().Contains("HTTP: ERROR"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                if (text.ToUpper().Contains("HTTP: DOWNLOAD COMPLETE!"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                if (text.ToUpper().Contains("FIRMWARE: HTTP DOWNLOAD STATE=FINISHED; ERROR CODE="))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                // An active download only updates load_status, leaving finish_time null so polling
                // continues.
                if (text.ToUpper().Contains("FIRMWARE: HTTP DOWNLOAD STATE=ACTIVE"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text where obj_uid={0} and sended=1 and finish_time is null", uid);
                    com.ExecuteNonQuery();
                }

                // These two lowercase phrase checks close the job the same way as the final states
                // above.
                if (text.ToLower().Contains("неправильная команда или пароль"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                if (text.ToLower().Contains("неверный формат параметров команды"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set load_status=@text, finish_time='{1}' where obj_uid={0} and sended=1 and finish_time is null", uid, DateTime.UtcNow.ToString(fmServer.DateTimeFormat));
                    com.ExecuteNonQuery();
                }

                // An info reply must mention terminal, imei and software; it fills info for a
                // finished job, which removes the row from stage three.
                if (text.ToLower().Contains("terminal") && text.ToLower().Contains("imei") && text.ToLower().Contains("software"))
                {
                    com.CommandText = string.Format("update fm_firmware_cmd set info=@text where obj_uid={0} and sended=1 and finish_time is not null and info is null", uid);
                    com.ExecuteNonQuery();
                    progress_ok = true;
                }
                // progress_ok is set whenever the text matches, whether or not a row changed, so
                // the counter is dropped either way.
                if (progress_ok)
                {
                    if (space_hash.ContainsKey(uid.ToString()))
                        space_hash.Remove(uid.ToString());
                }
                conn.Close();
                conn = null;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
    }
}
