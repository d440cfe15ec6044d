/*
 * Imports new KUSP cards from a folder of dBase files into MySQL. workFile reads the highest
 * base_uid already stored and pulls up to 3000 newer records from PKVD01.DBF through the ACE OLE
 * DB provider. For each record it builds a fmKUSPCard, adds the time window from getTimeText and
 * the fabula text from the table readFabulaFile builds out of PKVD03.DBF, then saves the card. The
 * caller's MySQL connection and padding flag are passed by ref, so a reconnect or a cleared flag
 * carries over to the next call. Progress and errors go to a daily log file through addToLog and
 * addErrorToLog.
 */
using System;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;
using System.IO;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data.OleDb;

namespace FM_Library
{
    /// <summary>
    /// Holds the import routine and the static logging helpers, which fmKUSPtype also calls.
    /// </summary>
    public class fmKUSPClass
    {
        /// <summary>
        /// Runs one import pass; path is the folder holding the .DBF files. It returns early,
        /// saving nothing, when the source can't be read or has no records past the last stored
        /// base_uid.
        /// </summary>
        public void workFile(string path, ref MySqlConnection mysql_conn, ref bool needPadding)
        {
            string filePath = path + "\\PKVD01.DBF";

            addToLog("Чтение новых карточек из файла " + filePath);

            DataTable dbTable = new DataTable();
            // Stays 0 when fm_kuspcard is empty, which turns off the skip check in the row loop so
            // that every fetched record is taken.
            long ignoreIndex = 0;
            int dbYear = DateTime.Now.Year;              
            try
            {
                // Takes the row with the largest base_uid; its value is the resume point for the
                // p99999 filter below.
                MySqlDataAdapter adp = new MySqlDataAdapter(String.Format("select base_uid,kusp_year from fm_kuspcard order by base_uid desc limit 1"), mysql_conn);
                adp.Fill(dbTable);

                if (dbTable.Rows.Count > 0)
                {
                    ignoreIndex = Convert.ToInt64(dbTable.Rows[0]["base_uid"]);
                    dbYear = Convert.ToInt32(dbTable.Rows[0]["kusp_year"]);
                }
                // The data source is the folder itself, and each query names its table by the full
                // file path.
                var oleConn = new OleDbConnection("PROVIDER=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=dbase IV;");               
                dbTable = new DataTable();
                oleConn.Open();                


                int pad_length = 6;
                // Probes the first record: when its p99999 text contains spaces, that field width
                // becomes the padding length; otherwise the flag is cleared for this call and,
                // through ref, for the caller. Any error here is swallowed and the default width
                // of 6 is kept.
                if (needPadding)
                {
                    try
                    {
                        OleDbCommand c_exp = oleConn.CreateCommand();
                        c_exp.CommandText = "SELECT TOP 1 * FROM " + filePath;

                        DataTable dt = new DataTable();                       
                        dt.Load(c_exp.ExecuteReader());
                        if (dt.Rows.Count > 0)
                        {
                            if (dt.Rows[0]["p99999"].ToString().Contains(" "))
                                pad_length = dt.Rows[0]["p99999"].ToString().Length;
                            else
                                needPadding = false;
                        }
                    }
                    catch (Exception) { }
                }


                OleDbCommand c = oleConn.CreateCommand();
                // Batches are capped at 3000 records in p99999 order; a later pass resumes from
                // the new highest stored base_uid.
                c.CommandText = "SELECT TOP 3000 * FROM " + filePath + " where p99999>@last_nku order by p99999";
                
                string ignore_index_s = ignoreIndex.ToString();
                // Pads the resume value to the stored field width so that the text comparison on
                // p99999 lines up with the stored form. For example, ignoreIndex 99 with width 6
                // gives "    99".
                if(needPadding)
                    ignore_index_s = ignoreIndex.ToString().PadLeft(pad_length, ' ');

                c.Parameters.Add(new OleDbParameter("last_nku",ignore_index_s));
                dbTable.Load(c.ExecuteReader());
                addToLog("needPadding: " + needPadding.ToString() + ", paddingLength: " + pad_length);           

                // When nothing is new, logs the file's largest p99999 next to the stored one for
                // comparison; a null scalar is logged as an empty string.
                if (dbTable.Rows.Count == 0)
                {
                    c.CommandText = "SELECT max(p99999) FROM " + filePath;
                    object d = c.ExecuteScalar();
                    string max = "";
                    if (d != null) max = d.ToString();
                    addToLog(String.Format("Новых записей не обнаружено. Номер последней считанной записи: {0}. Последний номер в файле БД: {1}", ignoreIndex, max.Trim()));
                }

                oleConn.Close();
            }
            catch (Exception ex)
            {
                // Any read failure ends the pass here, before the fabula file is read.
                fmServer.OnError(ex);
                addErrorToLog("Ошибка чтения файла " + filePath, ex);
                return;
            }


            if (dbTable.Rows.Count == 0) return;

            addToLog("Новых карточек: " + dbTable.Rows.Count.ToString() + ", чтение начато с индекса " + ignoreIndex.ToString());
            DataTable fabTable = new DataTable();
            fabTable = readFabulaFile(path);

            foreach (DataRow dbRow in dbTable.Rows)
            {
                try
                {
                    // Records without an NKU, or whose p99999 isn't a whole number, are logged and
                    // skipped.
                    if (dbRow["nku"] == null || String.IsNullOrEmpty(dbRow["nku"].ToString()))
                    {
                        addToLog(String.Format("Ошибка разбора данных карточки: Поле NKU пустое! p99999={0}", dbRow["p99999"].ToString()));
                        continue;
                    }

                    long cur_base_uid = 0;
                    
                    if (!Int64.TryParse(dbRow["p99999"].ToString().Trim(), out cur_base_uid)) {
                        addToLog(String.Format("Ошибка разбора данных карточки: Некорректное поле p99999={0}. NKU={1}. Карточка пропущена.", dbRow["p99999"], dbRow["nku"]));
                        continue;
                    }

                    // Drops records at or below the resume point that the text filter still let
                    // through. Clearing the ref padding flag makes the caller's next pass query
                    // without padding.
                    if (ignoreIndex > 0 && cur_base_uid <= ignoreIndex)
                    {
                        addToLog(String.Format("Поле p99999={0} меньше имеющегося в базе: {1}. Карточка пропущена.", cur_base_uid, ignoreIndex));
                        needPadding = false;
                        continue;
                    }

                    try
                    {
                        // Runs a trivial query as a liveness check; on any failure the caller's
                        // connection is replaced with a fresh one. If that Open throws, the outer
                        // catch logs it and the record is skipped.
                        using (MySqlCommand com = new MySqlCommand("select version()", mysql_conn))
                            com.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        mysql_conn = null;
                        mysql_conn = new MySqlConnection(fmServer.getConnectionString());
                        mysql_conn.Open();
                    }

                    fmKUSPCard rec_card = new fmKUSPCard();
                    rec_card.cardType = Convert.ToInt32(dbRow["vpr"]);
                    rec_card.kusp_uid = Convert.ToInt64(dbRow["nku"]);
                    rec_card.city = dbRow["npu"].ToString();
                    rec_card.street = dbRow["mkr"].ToString();
                    rec_card.house = dbRow["dom"].ToString();
                    rec_card.korpus = dbRow["krp"].ToString();
                    rec_card.rayon = dbRow["ray"].ToString();

                    // Year, month and day come from separate fields. An out-of-range value throws,
                    // and the outer catch then skips the whole record.
                    rec_card.startDate = new DateTime(Convert.ToInt32(dbRow["dsg"]), Convert.ToInt32(dbRow["dsm"]), Convert.ToInt32(dbRow["dsd"]));
                    rec_card.stopDate = new DateTime(Convert.ToInt32(dbRow["dpg"]), Convert.ToInt32(dbRow["dpm"]), Convert.ToInt32(dbRow["dpd"]));
                    int h = 0;
                    int sh = 0;
                    // vrp selects a six-hour slot. Its start hour goes onto startDate and its end
                    // hour onto stopDate, and both are then converted from local time to UTC. For
                    // example, vrp=4 gives 12:00 and 18:00 local; an unlisted code gives 00:00 and
                    // 24:00, so stopDate lands on the next midnight.
                    rec_card.startTime = getTimeText(path, Convert.ToInt32(dbRow["vrp"]), out h, out sh);
                    rec_card.startDate = rec_card.startDate.AddHours(h).ToUniversalTime();
                    rec_card.stopDate = rec_card.stopDate.AddHours(sh).ToUniversalTime();
                    rec_card.kusp_year = dbRow["dsg"].ToString();
                    rec_card.base_uid = cur_base_uid;

                    
                    string error_text = "";
                    try
                    {
                        string ddt = "";
                        // Collects every fabula fragment with this key, skips empty ones and joins
                        // the rest with single spaces in table order, so "A", "", "B" become "A
                        // B". A missing fabula is logged, but the card is still saved.
                        DataRow[] rw = fabTable.Select("p99999=" + cur_base_uid.ToString());
                        foreach (DataRow row in rw)
                        {
                            long cur_base_uid2 = Convert.ToInt64(row["p99999"]);

                            if (cur_base_uid2 != cur_base_uid)
                                continue;

                            string str = row["fab"].ToString();

                            if (String.IsNullOrEmpty(row["fab"].ToString())) continue;
                            if (ddt == "") ddt = str;
                            else
                                ddt += " " + str;
                        }
                        rec_card.fabula = ddt;

                        if (String.IsNullOrEmpty(rec_card.fabula))
                        {
                            addToLog("Фабула для карточки не найдена. p99999=" + cur_base_uid.ToString().PadLeft(6, ' '));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here leaves fabula unset and still lets the card be saved
                        // below.
                        fmServer.OnError(ex);
                        addErrorToLog("Ошибка чтения БД Фабул (p99999=" + cur_base_uid.ToString().PadLeft(6,' ') + "): " + error_text, ex);
                    }

                    // save returns null on success and an error message otherwise; either outcome
                    // is logged and the loop moves on.
                    string save_result = rec_card.save(ref mysql_conn);
                    if (save_result != null)
                    {
                        addToLog(String.Format("Ошибка сохранения карточки (NKU={0}, p99999={1}): {2}", rec_card.kusp_uid, rec_card.base_uid, save_result));
                        continue;
                    }
                    else
                        addToLog(String.Format("Карточка успешно сохранена (NKU={0}, p99999={1})", rec_card.kusp_uid, rec_card.base_uid));
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                    addErrorToLog(String.Format("Ошибка разбора данных карточки. p99999={0}", dbRow["p99999"].ToString()), ex);
                    continue;
                }

            }


        }

        /// <summary>
        /// Copies PKVD03.DBF to ppp.dbf in the startup folder, overwriting any earlier copy, and
        /// reads the copy with FastDBF. Column 0 becomes the integer key p99999 and column 1 the
        /// trimmed fabula text; records whose key doesn't parse are counted and dropped. Reading
        /// stops at the first record that fails to read. On error, the table built so far, possibly
        /// empty, is returned.
        /// </summary>
        public static DataTable readFabulaFile(string path)
        {
            addToLog("Чтение БД фабул");
            DataTable dbTable = new DataTable();
            dbTable.Columns.Add("p99999",typeof(int));
            dbTable.Columns.Add("fab", typeof(string));

            string filePath = path + "\\PKVD03.DBF";
            try
            {
                string tmppath = Application.StartupPath + "\\ppp.dbf";
                File.Copy(filePath, tmppath, true);
                SocialExplorer.IO.FastDBF.DbfFile dbf = new SocialExplorer.IO.FastDBF.DbfFile();
                dbf.Open(tmppath, FileMode.Open);

                SocialExplorer.IO.FastDBF.DbfRecord record = new SocialExplorer.IO.FastDBF.DbfRecord(dbf.Header);

                int ie = 0;
                int im = 0;
                for (int recordIndex = 0; recordIndex < dbf.Header.RecordCount; recordIndex++)
                {
                    if (!dbf.Read(recordIndex, record))
                    {
                        break;
                    }

                    string s_p99999 = record.getColumnValue(record.Column(0)).Trim();

                    int p99999 = -1;

                    if (!int.TryParse(s_p99999, out p99999)) 
                    {
                        ie++;
                        continue;
                    }
                    string fab = record.getColumnValue(record.Column(1)).Trim();

                    DataRow fr = dbTable.NewRow();
                    fr["p99999"] = p99999;
                    fr["fab"] = fab;
                    dbTable.Rows.Add(fr);
                }
                dbf.Close();

                // Placeholder {1} is the kept row count and {0} the dropped count.
                addToLog(String.Format("Чтение БД фабул завершено. Всего записей: {1}, Некорректных записей: {0}", ie, dbTable.Rows.Count));


            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                addErrorToLog("Ошибка чтения БД Фабул " + filePath, ex);
            }

            return dbTable;
        }

        /// <summary>
        /// Prefixes the message with the local timestamp and appends it to kusp_logs\yyyy_MM_dd.log
        /// under the startup folder, creating the folder when needed. Failures go to
        /// fmServer.OnError and never reach the caller.
        /// </summary>
        public static void addToLog(string msg)
        {
            try
            {
                msg = String.Format("[{0}] {1}", DateTime.Now, msg);
                if (!Directory.Exists(Application.StartupPath + "\\kusp_logs")) Directory.CreateDirectory(Application.StartupPath + "\\kusp_logs");
                File.AppendAllText(Application.StartupPath + "\\kusp_logs\\" + DateTime.Now.ToString("yyyy_MM_dd") + ".log", msg + "\r\n");
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

        }
        /// <summary>
        /// Appends the exception message, and the inner exception's message on a new line, to the
        /// description before logging it.
        /// </summary>
        public static void addErrorToLog(string descr, Exception err)
        {
            try
            {
                string msg = descr + ": " + err.Message;
                if (err.InnerException != null)
                    msg = msg + "\r\n" + err.InnerException.Message;

                addToLog(msg);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

        }

        /// <summary>
        /// Maps a time code to hour bounds through the out parameters. It returns column P1 of the
        /// first SLVPP2.DBF row whose p2 equals the code, or "" when there is none. The out values
        /// are set before the file is opened, so they hold even when the lookup fails.
        /// </summary>
        public string getTimeText(string path, int timeNum, out int hour, out int stop_hour)
        {
            string retstr = "";

            hour = 0;
            stop_hour = 24;
            switch (timeNum)
            {
                case 2: hour = 6; stop_hour=12; break;
                case 4: hour = 12; stop_hour=18; break;
                case 6: hour = 18; stop_hour=24; break;
                case 8: hour = 0; stop_hour=6; break;
            }
            
            string filePath = path + "\\SLVPP2.DBF";
            var oleConn = new OleDbConnection("PROVIDER=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=dbase IV;");

            DataTable dbTable = null;

            try
            {
                oleConn.Open();                

                dbTable = new DataTable();

                OleDbCommand c = oleConn.CreateCommand();
                c.CommandText = "SELECT * FROM " + filePath + " where p2=@tm_num";
                c.Parameters.Add(new OleDbParameter("tm_num", timeNum));

                dbTable.Load(c.ExecuteReader());

                oleConn.Close();

                if (dbTable.Rows.Count > 0)
                    retstr = dbTable.Rows[0]["P1"].ToString();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                addErrorToLog("Ошибка чтения файла " + filePath, ex);
                return retstr;
            }

            return retstr;
        }



    }
}
