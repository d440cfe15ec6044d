using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using System.Drawing;
using System.IO;
//Класс, который отвечает за сохранение и загрузку карточки водителя из базы данных
namespace FM_Library
{
    [Serializable]
    public class fmDriverCardShort//Класс, который содержит сокращенную информарцию о карточке
    {
        public long uid = 0;
        public string fio = "";
        /// <summary>
        /// Данная функция позволяет приводить класс к типу строки. При этом строка отображает информарцию о Фамилии, Имени, Отчестве сотрудника
        /// </summary>
        /// <returns>Возвращает строку, соответствующую объекту, полученному при приведении к типу строки</returns>
        public override string ToString()
        {
            return fio;
        }
    }
    [Serializable]
    public class fmDriverCard
    {
        public long uid = 0;
        public string fio = "";
        public DateTime birthDate = DateTime.MinValue.Date;
        public string primaryPhone = "";
        public string secondaryPhone = "";
        public string passport = "";
        public string address = "";
        public string role = "";
        public string brigade = "";
        public string tabelNumber = "";
        public string pravaNumber = "";
        public string classNum = "";
        public string category = "";
        /// <summary>
        /// The photo is kept as bytes so the card stays serializable; each read of photo decodes a
        /// new Image from them.
        /// </summary>
        private byte[] photoBytes = null;
        /// <summary>
        /// Фотография сотрудника. Стоит заметить, что при установке данного свойства для дальнейшего его использования требуется вызвать функцию Save или Update.
        /// </summary>
        public Image photo
        {
            get
            {
                return BytesToImg(photoBytes);
            }
            set
            {
                // Setting null clears the stored bytes, and the next save or update writes a null
                // photo.
                photoBytes = BmpToBytes_MemStream(value);
            }
        }
        public long userGroupId = 0;
        /// <summary>
        /// Функция, которая выполняет сохранение текущего объекта в базу данных
        /// </summary>
        /// <param name="conn">Тут укажите открытое текущее соединение с базой данных</param>
        /// <returns>Возвращает строку для системы с описанием прошла ли данная операция успешно или нет (при возвращении пустой строки, значит операция прошла успешно)</returns>
        public string save(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                // The photo goes through a typed VarBinary parameter so a null array is sent as a
                // database null and bytes are not treated as text.
                MySqlParameter imgParam = new MySqlParameter("?pht", MySqlDbType.VarBinary);
                imgParam.Value = photoBytes;
                cmd.CommandText = @"insert into fm_drivercard(fio,birth,pr_phone,sec_phone,passp,addrr,role,brig,tabel,udost,cls,categ,photo,us_grp) values(@fio,@birth,@prphone,@secphone,@passp,@addrr,@role,@brig,@tabel,@udost,@cls,@categ,@pht,@usgrp)";
                cmd.Parameters.AddWithValue("@fio", fio);
                // The birth date is sent as a string in fmServer.DateTimeFormat; the default
                // DateTime.MinValue date is also written this way when no date was set.
                cmd.Parameters.AddWithValue("@birth", birthDate.ToString(fmServer.DateTimeFormat));
                cmd.Parameters.AddWithValue("@prphone", primaryPhone);
                cmd.Parameters.AddWithValue("@secphone", secondaryPhone);
                cmd.Parameters.AddWithValue("@passp", passport);
                cmd.Parameters.AddWithValue("@addrr", address);
                cmd.Parameters.AddWithValue("@role", role);
                cmd.Parameters.AddWithValue("@brig", brigade);
                cmd.Parameters.AddWithValue("@tabel", tabelNumber);
                cmd.Parameters.AddWithValue("@udost", pravaNumber);
                cmd.Parameters.AddWithValue("@cls", classNum);
                cmd.Parameters.AddWithValue("@categ", category);
                cmd.Parameters.AddWithValue("@usgrp", userGroupId);
                cmd.Parameters.Add(imgParam);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                // LAST_INSERT_ID is per connection, so it must be read on this same connection
                // straight after the insert, before any other insert on it.
                cmd.CommandText = "select LAST_INSERT_ID()";
                // uid changes only after both statements succeed; on failure it keeps its old
                // value and the message is returned.
                long readuid = Convert.ToInt64(cmd.ExecuteScalar());
                uid = readuid;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Служит для преобразования изображения типа Image в массив байтов для дальнейшего его сохранения в базу данных
        /// </summary>
        /// <param name="bmp">Картинка для преобразования</param>
        /// <returns>Возвращает массив байтов, содержащих введенную картинку</returns>
        private byte[] BmpToBytes_MemStream(Image bmp)
        {
            if (bmp == null)
                return null;
            MemoryStream bytestream = new MemoryStream();
            bmp.Save(bytestream, System.Drawing.Imaging.ImageFormat.Bmp);
            // GetBuffer returns the whole internal buffer, which can be longer than the written
            // image, so the stored array may end in unused bytes.
            byte[] bmpBytes = bytestream.GetBuffer();
            bytestream.Close();
            return bmpBytes;
        }
        /// <summary>
        /// Функция, которая выполняет обновление параметров объекта в базе данных
        /// </summary>
        /// <param name="conn">Тут укажите открытое текущее соединение с базой данных</param>
        /// <returns>Возвращает строку для системы с описанием прошла ли данная операция успешно или нет (при возвращении пустой строки, значит операция прошла успешно)</returns>
        public string update(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                MySqlParameter imgParam = new MySqlParameter("?pht", MySqlDbType.VarBinary);
                imgParam.Value = photoBytes;
                // Every column, including the photo, is overwritten; a card whose photo was never
                // loaded or set writes a null photo over the stored one.
                cmd.CommandText = @"update fm_drivercard set fio=@fio,birth=@birth,pr_phone=@prphone,sec_phone=@secphone,passp=@passp,addrr=@addrr,role=@role,brig=@brig,tabel=@tabel,udost=@udost,cls=@cls,categ=@categ,photo=@pht,us_grp=@usgrp where uid=@uid";
                cmd.Parameters.AddWithValue("@fio", fio);
                cmd.Parameters.AddWithValue("@birth", birthDate.ToString(fmServer.DateTimeFormat));
                cmd.Parameters.AddWithValue("@prphone", primaryPhone);
                cmd.Parameters.AddWithValue("@secphone", secondaryPhone);
                cmd.Parameters.AddWithValue("@passp", passport);
                cmd.Parameters.AddWithValue("@addrr", address);
                cmd.Parameters.AddWithValue("@role", role);
                cmd.Parameters.AddWithValue("@brig", brigade);
                cmd.Parameters.AddWithValue("@tabel", tabelNumber);
                cmd.Parameters.AddWithValue("@udost", pravaNumber);
                cmd.Parameters.AddWithValue("@cls", classNum);
                cmd.Parameters.AddWithValue("@categ", category);
                cmd.Parameters.AddWithValue("@usgrp", userGroupId);
                // uid comes from save, load or parsingRow; with the default 0 the statement
                // matches no row and still returns no error.
                cmd.Parameters.AddWithValue("@uid", uid);
                cmd.Parameters.Add(imgParam);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Функция, которая выполняет удаление данных об объекте из базы данных
        /// </summary>
        /// <param name="conn">Тут укажите открытое текущее соединение с базой данных</param>
        /// <returns>Возвращает строку для системы с описанием прошла ли данная операция успешно или нет (при возвращении пустой строки, значит операция прошла успешно)</returns>
        public string delete(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                // uid is a long, so joining it into the SQL text can only produce a number.
                MySqlCommand cmd = new MySqlCommand(@"delete from fm_drivercard where uid=" + uid, conn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Функция, которая выполняет загрузку данных об объекте из базы данных
        /// </summary>
        /// <param name="conn">Тут укажите открытое текущее соединение с базой данных</param>
        /// <param name="cardUid">Тут укажите uid объекта карточки, которая потребуется из базы данных</param>
        /// <returns>Возвращает строку для системы с описанием прошла ли данная операция успешно или нет (при возвращении пустой строки, значит операция прошла успешно)</returns>
        public string load(ref MySqlConnection conn, long cardUid)
        {
            string result = null;
            try
            {
                string sSql = @"select * from fm_drivercard where uid=" + cardUid;
                MySqlDataAdapter adapter = new MySqlDataAdapter(sSql, conn);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                if (dt.Rows.Count == 0)
                    return "Карточка не найдена";
                parsingRow(dt.Rows[0]);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Функции, которая выполняет приведение строки из базы данных в поля и параметры в текущую карточку
        /// </summary>
        /// <param name="row">Тут укажите строку из базы данных, которая была загружена при обработке функции Load</param>
        public void parsingRow(DataRow row)
        {
            uid = Convert.ToInt64(row["uid"]);
            // Convert.ToInt64 throws on a database null in uid or us_grp, which load reports as a
            // failure.
            userGroupId = Convert.ToInt64(row["us_grp"]);
            fio = row["fio"].ToString();
            // A null birth column makes Convert.ToDateTime throw, so every stored card needs a
            // birth value.
            birthDate = Convert.ToDateTime(row["birth"]);
            brigade = row["brig"].ToString();
            category = row["categ"].ToString();
            classNum = row["cls"].ToString();
            passport = row["passp"].ToString();
            // The as-cast turns a database null into a null array, so photo then returns null.
            photoBytes = row["photo"] as byte[];
            pravaNumber = row["udost"].ToString();
            primaryPhone = row["pr_phone"].ToString();
            role = row["role"].ToString();
            secondaryPhone = row["sec_phone"].ToString();
            tabelNumber = row["tabel"].ToString();
            address = row["addrr"].ToString();
        }
        /// <summary>
        /// Служит для преобразования массива байтов в объект типа Image (для дальнейшего его использования)
        /// </summary>
        /// <param name="bmpBytes">массив байтов, который требуется преобразовать</param>
        /// <returns>Возвращает Image</returns>
        private Image BytesToImg(byte[] bmpBytes)
        {
            if (bmpBytes == null)
                return null;
            Image img = null;
            try
            {
                ImageConverter ic = new System.Drawing.ImageConverter();
                // Any bytes that are not a readable image give null instead of an exception.
                img = (System.Drawing.Image)ic.ConvertFrom(bmpBytes);
                ic = null;
                // A full collection runs on every photo read, which makes repeated photo reads
                // slow.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch
            {
                //картинка не загрузилась
            }
            return img;
        }
        /// <summary>
        /// Загружает все карточки и для дальнейшего их использования
        /// </summary>
        /// <param name="conn">Открытое текущее соединение с базой данных</param>
        /// <returns>Возвращает список карточек водителей</returns>
        public static List<fmDriverCard> loadAll(ref MySqlConnection conn,string companyName)
        {
            List<fmDriverCard> cards = new List<fmDriverCard>();
            try
            {
                // Only cards whose group belongs to the given company are returned; an unknown
                // company gives an empty list.
                string sSql = @"select * from fm_drivercard where us_grp in (select uid from fm_usergroup where company=@company)";
                MySqlDataAdapter adapter = new MySqlDataAdapter(sSql, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@company", companyName);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmDriverCard card = new fmDriverCard();
                    card.parsingRow(dt.Rows[i]);
                    cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                // On error the list is returned with whatever was added before it, or empty, so
                // callers cannot tell failure from no cards.
                fmServer.OnError(ex);
            }
            return cards;
        }
        /// <summary>
        /// Загружает из базы данных карточки, но для сокращения времени и нагрузки на сеть, выполняет выгрузку частями 
        /// </summary>
        /// <param name="conn">Тут укажите открытое текущее соединение с базой данных</param>
        /// <returns>Возвращает список сокращенных карточек водителей</returns>
        public static List<fmDriverCardShort> loadAllShort(ref MySqlConnection conn,string companyName)
        {
            List<fmDriverCardShort> cards = new List<fmDriverCardShort>();
            try
            {
                // select * still brings the photo column across the network even though only uid
                // and fio are kept.
                string sSql = @"select * from fm_drivercard where us_grp in (select uid from fm_usergroup where company=@company)";
                MySqlDataAdapter adapter = new MySqlDataAdapter(sSql, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@company", companyName);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmDriverCardShort card = new fmDriverCardShort();
                    card.uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    card.fio = dt.Rows[i]["fio"].ToString();
                    cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return cards;
        }
    }
}
