using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Serialization;
using LanviNo;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Win32;
using GeoCoding;
using System.Net.NetworkInformation;

namespace FM_Library
{
    /// <summary>
    /// Основной серверный класс системы "Спутниковый мониторинг"
    /// </summary>
    public partial class fmServer : MarshalByRefObject
    {
        // Имя продукта
        public static string ProductName = "PriteZo";
        /// <summary>
        /// Путь к логотипу компании для всех отчетов
        /// </summary>
        public static string logoPath = Path.Combine(Application.StartupPath, "logo.jpg");
        /// <summary>
        /// Путь к файлу, содержащему название компании
        /// </summary>
        public static string companyPath = Application.StartupPath + "\\company.name";
        /// <summary>
        /// Признак того, что протокол Fort-* является собственным
        /// </summary>
        public static bool fortAsVendor = true;
        /// <summary>
        /// Признак проекта "Церебер"
        /// </summary>
        public static bool isCerber = false;
        /// <summary>
        /// Признак использования новой обработки топлива
        /// </summary>
        public static bool useNewFuelCount = true;
        /// <summary>
        /// Признак использования считывания топлива пересланного из записей средствами СКВ
        /// </summary>
        public static bool useRealFuel = false;
        /// <summary>
        /// Время действия записи DUT_SEND_STATE для учета остановки слива топлива 
        /// </summary>
        public static int slivTimeInterval = 60;
        /// <summary>
        /// Признак учета времени остановки двигателя на последней записи при расчете времени остановок
        /// </summary>
        public static bool zaprTimeOnEnd = false;
        ///<summary>Делегат функции записи в лог-файл основного сервера</summary>
        public delegate void AddToLogDelegate(string message);
        /// <summary>
        /// Делегат метода ведения лога GSM-модуля
        /// </summary>
        public delegate void AddToLogGSMDelegate(string message);
        ///<summary>Делегат функции остановки сервера</summary>
        public delegate void OnNeedStopDelegate();
        public delegate void OnErrorDelegate(Exception Err);
        public delegate void OnGSMErrorDelegate(Exception Err);
        /// <summary>
        /// Делегат функции получения строки соединения с mysql-сервером
        /// </summary>
        /// <returns>Строка соединения</returns>
        public delegate string connectionStringDelegate();
        /// <summary>
        /// Делегат функции вычисления корректирующих параметров фильтра
        /// </summary>
        /// <param name="Speed">Рассчитанное значение скорости</param>
        /// <param name="Dist">Рассчитанное значение дистанции</param>
        public delegate void correctParamsDelegate(out double Speed, out double Dist);
        /// <summary>
        /// Делегат для получения времени последнего цикла сервера
        /// </summary>
        /// <param name="time">Переданная глобальная переменная времени</param>
        public delegate void lastCycleTimeDelegate(DateTime time);
        public delegate bool useIngitDelegate();
        /// <summary>
        /// Формат вывода даты в строке запроса mysql
        /// </summary>
        public static string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Признак использования расширенного адреса
        /// </summary>
        public static bool useExtendedAddress = false;
        /// <summary>
        /// Признак использования геокодирования посредством Google
        /// </summary>
        public static bool useGoogleAddress = false;
        /// <summary>
        /// Класс для расчета адреса
        /// </summary>
        public static GeoCoder geoCoder = new GeoCoder();
        /// <summary>
        /// Ключ для работы с сервером Google
        /// </summary>
        public static string googleKey = "YOUR_GOOGLE_MAPS_KEY";
        //ключ для ярнекса
		public static string yandexKey = "YOUR_YANDEX_MAPS_KEY";
		//ключ для Cloudmade
		public static string cloudKey="YOUR_CLOUDMADE_KEY";
        //Ключ для визикома
        public static string visicomKey = "";
        private static bool visicomEnable = false;

        /// <summary>
        /// Признак того, что включенный экземпляр mis-listera является "разболтанным" (запись всех результатов расчета в лог-файл)
        /// </summary>
        public static bool extendedLog = false;
        public static fmIngitMapForm ingitMap = null;



        /// <summary>
        /// Runs the same action for every uid in cmd_uid: 1 deletes the command, 2 resets it for
        /// resending with a new UTC create time. Non-admin callers are ignored without any message.
        /// </summary>
        public void updateFirmwareCommand(string Login, List<long> cmd_uid, int action)
        {
            if (!checkContainsClient(Login)) return;

            MySqlConnection conn = new MySqlConnection(getConnectionString());
            try
            {
                if (!((fmClient)Clients[Login]).CurrentUser.ParentGroup.isAdmin)
                    return;

                conn.Open();

                MySqlCommand cmdA = new MySqlCommand("", conn);

                foreach (long uid in cmd_uid)
                {
                    if (action == 1) // delete cmd
                    {
                        cmdA.CommandText = "delete from fm_firmware_cmd where uid=" + uid.ToString();
                    }
                    if(action == 2) // replay cmd
                    {
                        // Resetting sended and the times puts the command back in its unsent
                        // state; create_time is stored in UTC using DateTimeFormat.
                        cmdA.CommandText = string.Format("update fm_firmware_cmd set info=null,load_status=null,sended=0,finish_time=null,send_time=null,create_time='{1}' where uid={0}", uid, DateTime.UtcNow.ToString(DateTimeFormat));
                    }
                    // With any action other than 1 or 2, CommandText is still empty or holds the
                    // previous statement, and that is what gets executed.
                    cmdA.ExecuteNonQuery();
                }

                conn.Close();
                conn = null;
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        /// <summary>
        /// Удаление точек для объекта с нарушением из аламов для нескольких объектов
        /// </summary>
        /// <param name="Login">Идентификатор пользователя</param>
        /// <param name="obj_uids">список объектов</param>
        /// <returns>Строка с описанием ошибки</returns>
        public string deleteOldSVANCheckPoints(string Login, List<long> obj_uids)
        {
            string ret = @"Нет подключения к серверу!";
            if (!checkContainsClient(Login))
                return ret;
            return ((fmClient)Clients[Login]).deleteOldSVANCheckPoints(obj_uids);
        }
        /// <summary>
        /// Получение отчета по препятствиям и зонам на маршруте
        /// </summary>
        /// <param name="Login">Логин пользователя</param>
        /// <param name="obj">Объект, для которого делается отчет</param>
        /// <param name="first">Начало периода</param>
        /// <param name="second">Конец периода</param>
        /// <param name="data">Выходной параметр(лист, содержащий информацию для отчета)</param>
        /// <returns></returns>
        public string getAvtoNavZonesReport(string Login, List<fmObject> obj, DateTime first, DateTime second, out List<fmZonesAndCPReportInfo> data, double timeZone)
        {            
            data = new List<fmZonesAndCPReportInfo>();
            if (!checkContainsClient(Login))
                return "Нет подключения к серверу";
            return ((fmClient)Clients[Login]).getAvtoNavZonesReport(obj, first, second,out data,timeZone);
        }

        /// <summary>
        /// Экранирование имени таблицы для использования в запросе
        /// </summary>
        /// <param name="name">Имя таблицы</param>
        /// <returns>Экранированное имя</returns>
        private static string quoteTableName(string name)
        {
            // Backticks inside the name are doubled so the whole name stays one quoted identifier;
            // e.g. a`b becomes `a``b`.
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// Changes a tracker's IMEI: renames its three data tables, updates fm_object,
        /// listener_table and optionally the 1C base, then restarts the listener. Only
        /// administrators may call it.
        /// </summary>
        public string chacngeObjectIMEI(string Login, ref fmObject obj, string newIMEI)
        {
            string ret = @"Нет подключения к серверу!";
            if (!checkContainsClient(Login))
                return ret;
            if (!((fmClient)Clients[Login]).CurrentUser.ParentGroup.isAdmin)
                return "Недостаточно прав для смены IMEI-кода";

            // The licence check only runs when Fort is not the own protocol, and it only blocks
            // the listed tracker classes; other classes may take any IMEI.
            if (!fortAsVendor)
            {
                List<string> ListIMEI;
                string errorString = checkLicence(out ListIMEI);
                if (errorString != null)
                    return errorString;
                if (!ListIMEI.Contains(newIMEI))
                {
                    if (obj.ClassType == fmObjectClassEnum.OC_AT200 ||
                        obj.ClassType == fmObjectClassEnum.OC_AT300 ||
                        obj.ClassType == fmObjectClassEnum.OC_Fort100 ||
                        obj.ClassType == fmObjectClassEnum.OC_Fort200 ||
                        obj.ClassType == fmObjectClassEnum.OC_Fort300 ||
                        obj.ClassType == fmObjectClassEnum.OC_Fort111)
                        return "Невозможно сменить IMEI-код: не разрешен лицензией!";
                }
            }
            ret = null;
            MySqlConnection conn = new MySqlConnection(getConnectionString());
            MySqlTransaction oTrans = null;
            try
            {
                conn.Open();
                // ImeiPrefix is the key actually stored in fm_object and used in table names; for
                // the listed types it carries a type tag, e.g. Granit with IMEI 123 gives
                // "granit123" and tables fm_agranit123, fm_pgranit123, fm_tgranit123.
                string ImeiPrefix = newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_Hiton)
                    ImeiPrefix = "hiton" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_NUC051)
                    ImeiPrefix = "nuc" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_Autopeleng)
                    ImeiPrefix = "ap" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_AutografV7)
                    ImeiPrefix = "agv7" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_VT310)
                    ImeiPrefix = "gtvt" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_Granit)
                    ImeiPrefix = "granit" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_Locarus)
                    ImeiPrefix = "loc" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_STATT)
                    ImeiPrefix = "statt" + newIMEI;
                if (obj.ClassType == fmObjectClassEnum.OC_IntelliTracX8)
                    ImeiPrefix = "itx8" + newIMEI;

                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = "select count(*) from fm_object where imei=@imei";
                cmd.Parameters.AddWithValue("@imei", ImeiPrefix);
                object a = cmd.ExecuteScalar();
                // An empty or null count result is treated as "no duplicate" and the change goes
                // ahead.
                if (a != null && !string.IsNullOrEmpty(a.ToString()))
                {
                    if (a.ToString() != "0")
                        return "Объект с таким IMEI-кодом уже создан";
                }
                oTrans = conn.BeginTransaction();
                // Tables are renamed in the order a, p, t; MySQL RENAME TABLE commits implicitly,
                // so the transaction opened just above cannot undo a rename that already ran if a
                // later step throws.
                cmd.CommandText = string.Format("RENAME TABLE {0} TO {1}", quoteTableName("fm_a" + obj.IMEI), quoteTableName("fm_a" + ImeiPrefix));
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("RENAME TABLE {0} TO {1}", quoteTableName("fm_p" + obj.IMEI), quoteTableName("fm_p" + ImeiPrefix));
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("RENAME TABLE {0} TO {1}", quoteTableName("fm_t" + obj.IMEI), quoteTableName("fm_t" + ImeiPrefix));
                cmd.ExecuteNonQuery();
                // This statement reuses the @imei parameter added earlier, so it writes
                // ImeiPrefix.
                cmd.CommandText = string.Format("update fm_object set imei=@imei where uid={0}", obj.Uid);
                cmd.ExecuteNonQuery();
                // listener_table receives the bare newIMEI without the type tag, while fm_object
                // and the 1C base receive ImeiPrefix; the two stores therefore differ for prefixed
                // tracker types.
                cmd.Parameters.AddWithValue("@newImei", newIMEI);
                cmd.CommandText = string.Format("update listener_table set imei=@newImei where objectid={0}", obj.Uid);
                cmd.ExecuteNonQuery();
                

                /*Работа с базой 1С*/
                try
                {
                    fm1CServerConfiguration config1C = new fm1CServerConfiguration();
                    config1C.loadConfig();
                    if (config1C.use1C)
                    {
                        MySqlConnection conn1C = new MySqlConnection(config1C.getConnString());
                        conn1C.Open();
                        MySqlCommand cmd1C = new MySqlCommand(string.Format("update fm_1c_object set imei=@imei where id={0}", obj.Uid), conn1C);
                        cmd1C.Parameters.AddWithValue("@imei", ImeiPrefix);
                        cmd1C.ExecuteNonQuery();
                        conn1C.Close();
                        conn1C = null;
                    }
                }
                catch { }


                oTrans.Commit();
                ((fmClient)Clients[Login]).ActionLog.addToLog(obj.Uid, fmUserActionObjectTypeEnum.OT_Terminal,
                    fmUserActionTypeEnum.UA_Edit, "Смена IMEI-кода объекта. " + obj.IMEI + " -> " + newIMEI, ref conn);
                // The update event is raised with the old IMEI before obj.IMEI is replaced, so
                // listeners receive the key they already hold.
                client_OnNeedUpdateEvent(obj.IMEI);
                // obj is passed by ref, so the caller sees the prefixed IMEI after a successful
                // change.
                obj.IMEI = ImeiPrefix;
                ((fmClient)Clients[Login]).AllGroups.updateObject(obj);
                fmUpdatedObjectsInfoClass objectInfo = new fmUpdatedObjectsInfoClass();
                objectInfo.ActionType = fmUserActionTypeEnum.UA_Edit;
                objectInfo.Object = obj;
                objectInfo.ObjectType = fmUserActionObjectTypeEnum.OT_Terminal;
                addUpdatedObject(Login, objectInfo);
                if (allObjectgroups != null)
                {
                    allObjectgroups.updateObject(obj);
                }
                client_OnNeedReloadListenerEvent();
                restartListener();
            }
            catch (Exception E)
            {
                OnError(E);
                ret = E.Message;
                // oTrans is null when the failure happened before the transaction began, e.g.
                // while opening the connection or during the duplicate check.
                if (oTrans != null)
                    oTrans.Rollback();
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            // Returns null on success, otherwise a message for the user.
            return ret;
        }

        /// <summary>
        /// Finds a running MultiListener.exe from the startup folder, asks it to close, force-kills
        /// it by image name, then starts it again. If the file is absent, the reload event is
        /// raised instead.
        /// </summary>
        private void restartListener()
        {
            try
            {
                string ListenerPath = System.Windows.Forms.Application.StartupPath + "\\MultiListener.exe";
                Process p = null;

                if (File.Exists(ListenerPath))
                {
                    Process[] processes = Process.GetProcesses();
                    foreach (Process proc in processes)
                    {
                        try
                        {
                            // Reading MainModule throws for processes the service cannot inspect;
                            // those are skipped.
                            if (proc.MainModule.FileName == ListenerPath)
                            {
                                p = proc;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (p != null)
                    {
                        try
                        {
                            p.CloseMainWindow();
                        }
                        catch
                        {
                        }
                        p = null;
                    }
                    try
                    {
                        if (File.Exists("kill.bat")) File.Delete("kill.bat");
                        // taskkill /IM matches by file name, so every process with this image name
                        // is killed, not only the one found above.
                        File.AppendAllText("kill.bat", string.Format("taskkill /IM {0} /F", Path.GetFileName(ListenerPath)));
                        Process killer = Process.Start("kill.bat");
                        // The wait is capped at one second, after which the listener is started
                        // whether or not the kill has finished.
                        killer.WaitForExit(1000);
                        if (File.Exists("kill.bat")) File.Delete("kill.bat");
                    }
                    catch { }
                    p = new Process();
                    p.StartInfo.FileName = ListenerPath;
                    if (p.Start())
                    {
                    }
                }
                else client_OnNeedReloadListenerEvent();
            }
            catch (Exception Ex)
            {
                OnError(Ex);
            }
        }
    }

    /// <summary>
    /// Структура, содержащая информацию о последних полученных пакетах
    /// </summary>
    public class fmLastObjectPaketsInfo
    {
        //uid объекта
        public long objectUid;
        //IMEI-код объекта
        public string objectImei;
        //последний обработанный пакет
        public LanviNo.Terminal_Paket lastPaket = null;
        //последний обработанный пакет с GPS-информацией
        public LanviNo.Terminal_Paket lastGPSPaket = null;
        //Информация об изменении координаты
        public long coordId = 0;
    }

    /// <summary>
    /// Класс, представляющий подправо объекта прав пользователя
    /// </summary>
    [Serializable]
    public class fmSubPermission
    {
        /// <summary>
        /// Право на создание
        /// </summary>
        public bool CanCreate;
        /// <summary>
        /// Право на изменение
        /// </summary>
        public bool CanEdit;
        /// <summary>
        /// Право на удаление
        /// </summary>
        public bool CanDelete;
        /// <summary>
        /// Право на просмотр
        /// </summary>
        public bool CanView;
        /// <summary>
        /// Конструктор (всех прав)
        /// </summary>
        public fmSubPermission()
        {
        }
        /// <summary>
        /// Разбор битмаски полномочий в каждое из полномочий
        /// </summary>
        /// <param name="Permission">Битмаска полномочий</param>
        public void parsePermission(byte Permission)
        {
            // Bit layout of one byte: bit0 create, bit1 edit, bit2 delete, bit3 view. The upper
            // four bits are ignored, e.g. 0x0B gives create, edit and view.
            byte Create = (byte)(Permission & 0x01);
            byte Edit = (byte)((Permission & 0x02) >> 1);
            byte Delete = (byte)((Permission & 0x04) >> 2);
            byte View = (byte)((Permission & 0x08) >> 3);
            CanCreate = getBoolFromByte(Create);
            CanEdit = getBoolFromByte(Edit);
            CanDelete = getBoolFromByte(Delete);
            CanView = getBoolFromByte(View);
        }
        /// <summary>
        /// Объединение прав в битмаску полномочий
        /// </summary>
        /// <returns></returns>
        public string parsePermission()
        {
            // Produces an 8-character binary string, most significant bit first, matching the
            // layout read by parsePermission(byte); e.g. view and create only give "00001001".
            string retValue = "0000{0}{1}{2}{3}";
            retValue = string.Format(retValue, getStringFromBool(CanView), getStringFromBool(CanDelete),
                getStringFromBool(CanEdit), getStringFromBool(CanCreate));
            return retValue;
        }
        /// <summary>
        /// Получение Boolean из 0 или 1
        /// </summary>
        /// <param name="value">значение</param>
        /// <returns>true-1 false-иное</returns>
        private bool getBoolFromByte(byte value)
        {
            if (value == 1)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Получение 0 или 1 из Boolean
        /// </summary>
        /// <param name="value">значение</param>
        /// <returns>1-true 0-false</returns>
        private string getStringFromBool(bool value)
        {
            if (value)
                return "1";
            else
                return "0";
        }
    }
    /// <summary>
    /// Класс, представляющий объект прав пользователя
    /// </summary>
    [Serializable]
    public class fmPermission
    {
        /// <summary>
        /// Права на группы объектов
        /// </summary>
        public fmSubPermission GroupObject;
        /// <summary>
        /// Права на аларм
        /// </summary>
        public fmSubPermission AlarmsObject;
        /// <summary>
        /// Права на объект
        /// </summary>
        public fmSubPermission Object;
        /// <summary>
        /// Конструктор (всех прав)
        /// </summary>
        public fmPermission()
        {
            GroupObject = new fmSubPermission();
            AlarmsObject = new fmSubPermission();
            Object = new fmSubPermission();
        }
        /// <summary>
        /// Разбор 64-битной битмаски полномочий в USER_PERMISSIONS
        /// </summary>
        /// <param name="Permission">Битмаска полномочий</param>
        public void parsePermission(Int64 Permission)
        {
            // Byte 0 holds group rights, byte 1 object rights, byte 2 alarm rights; bits above 23
            // are dropped.
            byte First = (byte)(Permission);
            GroupObject.parsePermission(First);
            byte Second = (byte)(Permission >> 8);
            Object.parsePermission(Second);
            byte Third = (byte)(Permission >> 16);
            AlarmsObject.parsePermission(Third);
        }
        /// <summary>
        /// Объединение прав в 64-битную битмаску
        /// </summary>
        /// <returns>64-битная битмаска</returns>
        public Int64 parsePermission()
        {
            string firstPart = GroupObject.parsePermission();
            string secondPart = Object.parsePermission();
            string thirdPart = AlarmsObject.parsePermission();
            // The strings are joined high byte first (alarms, object, group), so the result
            // round-trips with parsePermission(Int64); e.g. all rights in every part give
            // 0x0F0F0F.
            return Convert.ToInt64(string.Format("{0}{1}{2}", thirdPart, secondPart, firstPart), 2);
        }
    }
    /// <summary>
    /// Класс, описывающий подразделение определенной фирмы
    /// </summary>
    [Serializable]
    public class fmObjectDivision
    {
        /// <summary>
        /// Идентификатор подразделения
        /// </summary>
        public long uid = 0;
        /// <summary>
        /// Наименование подразделения
        /// </summary>
        public string name = "Не задано";
        /// <summary>
        /// Массив байтов иконки подразделения. Формата BMP размером 16х16
        /// </summary>
        protected byte[] IconBytes = null;
        /// <summary>
        /// Иконка подразделения
        /// </summary>
        public Image icon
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
        /// The image is saved as BMP and then disposed, so the caller's Image cannot be used after
        /// being assigned to icon.
        /// </summary>
        private byte[] BmpToBytes_MemStream(System.Drawing.Image bmp)
        {
            if (bmp == null)
                return null;

            MemoryStream ms = new MemoryStream();
            // Save to memory using the Bmp format
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            // read to end
            byte[] bmpBytes = ms.GetBuffer();
            bmp.Dispose();
            ms.Close();

            return bmpBytes;
        }
        /// <summary>
        /// Every read of icon decodes a new Image from the stored bytes.
        /// </summary>
        private Image BytesToImg(Byte[] bmpBytes)
        {
            if (bmpBytes == null)
                return null;
            System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
            System.Drawing.Image mImage = (System.Drawing.Image)converter.ConvertFrom(bmpBytes);
            return mImage;
        }
        /// <summary>
        /// Загрузка из БД данных по подразделению 
        /// </summary>
        /// <param name="divUid">Идентфикатор подразделения</param>
        /// <param name="conn">Поключение к БД</param>
        /// <returns>Строка с описанием ошибки. Если ошибки нет, то null</returns>
        public string load(long divUid, ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select * from fm_division where uid={0}", divUid), conn);
                DataTable dataTable = new DataTable();
                // uid is set before the lookup, so it holds divUid even when the row is missing.
                uid = divUid;
                adapter.Fill(dataTable);
                if (dataTable.Rows.Count == 0)
                    return "Подразделение не найдено (" + uid.ToString() + ")";
                IconBytes = dataTable.Rows[0]["icon"] as byte[];
                name = dataTable.Rows[0]["name"].ToString();
            }
            catch (Exception E)
            {
                ret = E.Message;
                fmServer.OnError(E);
            }
            return ret;
        }
        /// <summary>
        /// Сохранение объекта данного типа в БД
        /// </summary>
        /// <param name="conn">Подключение к БД</param>
        /// <returns>Строка с описанием ошибки. Если ошибки нет, то null</returns>
        public string save(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                MySqlParameter prm_icon = new MySqlParameter("?ic", MySqlDbType.LongBlob);
                prm_icon.Value = IconBytes;
                cmd.CommandText = "insert into fm_division(name,icon) values(@nm,@ic)";
                cmd.Parameters.AddWithValue("@nm", name);
                cmd.Parameters.Add(prm_icon);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                // считаем идентификатор
                cmd.CommandText = "select LAST_INSERT_ID()";
                // LAST_INSERT_ID is per connection, so it returns this insert's key only because
                // the same connection is used.
                long newid = Convert.ToInt64(cmd.ExecuteScalar());
                uid = newid;
            }
            catch (Exception E)
            {
                ret = E.Message;
                fmServer.OnError(E);
            }
            return ret;
        }
        /// <summary>
        /// Обновление объекта данного типа в БД
        /// </summary>
        /// <param name="conn">Подключение к БД</param>
        /// <returns>Строка с описанием ошибки. Если ошибки нет, то null</returns>
        public string update(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                MySqlParameter prm_icon = new MySqlParameter("?ic", MySqlDbType.LongBlob);
                prm_icon.Value = IconBytes;
                cmd.CommandText = string.Format("update fm_division set name=@nm,icon=@ic where uid={0}", uid);
                cmd.Parameters.AddWithValue("@nm", name);
                cmd.Parameters.Add(prm_icon);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                ret = E.Message;
                fmServer.OnError(E);
            }
            return ret;
        }
        /// <summary>
        /// Удаление объекта данного типа из БД
        /// Не будет произведено удаление, если к подразделению привязан хотя бы один объект
        /// </summary>
        /// <param name="conn">Подключение к БД</param>
        /// <returns>Строка с описанием ошибки. Если ошибки нет, то null</returns>
        public string delete(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                // A division that is still assigned to any object is kept, and the method returns
                // a message instead of deleting it.
                cmd.CommandText = string.Format("select count(uid) from fm_object where division={0}", uid);
                Object o = cmd.ExecuteScalar();
                if (o != null)
                {
                    if (Convert.ToInt64(o) > 0)
                    {
                        return "Невозможно удалить подразделение. Данное подразделение назначено на объекты.";
                    }
                }
                cmd.CommandText = string.Format("delete from fm_division where uid={0}", uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                ret = E.Message;
                fmServer.OnError(E);
            }
            return ret;
        }
        /// <summary>
        /// Загрузка экземпляров данного класса из БД
        /// </summary>
        /// <param name="conn">Подключение к БД</param>
        /// <returns>Коллекция экземпляров данного класса</returns>
        public List<fmObjectDivision> loadAllDivisions(ref MySqlConnection conn)
        {
            List<fmObjectDivision> ret = new List<fmObjectDivision>();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select uid from fm_division"), conn);
                DataTable dataTable = new DataTable();
                adapter.Fill(dataTable);
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    long divUid = Convert.ToInt64(dataTable.Rows[i]["uid"]);
                    fmObjectDivision division = new fmObjectDivision();
                    // Divisions that fail to load are left out of the list without any error.
                    if (division.load(divUid, ref conn) == null)
                        ret.Add(division);
                }
                // A default entry with uid 0 and name "Не задано" is always appended last,
                // standing for "no division".
                ret.Add(new fmObjectDivision());
            }
            catch (Exception E)
            {
                // On any error the partial list is discarded and an empty list is returned,
                // without the default entry.
                ret = new List<fmObjectDivision>();
                fmServer.OnError(E);
            }
            return ret;
        }
        /// <summary>
        /// Является наименованием подразделения
        /// </summary>
        /// <returns>Наименование</returns>
        public override string ToString()
        {
            return name;
        }
    }
    /// <summary>
    /// Класс, описывающий объект типа "GalileoSky"
    /// </summary>
    [Serializable]
    public class fmGalileoSky : fmObject
    {
        /// <summary>
        /// Конструктор 
        /// </summary>
        public fmGalileoSky()
        {
            ClassType = fmObjectClassEnum.OC_GalileoSky;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        /// <summary>
        /// Загрузка из БД
        /// </summary>
        /// <param name="conn">Подключение</param>
        /// <returns>true - успешно, false - ошибка</returns>
        public override bool loadObject(ref MySqlConnection conn)
        {
            bool ret = base.loadObject(ref conn);

            return ret;
        }
        /// <summary>
        /// Сохранение объекта в БД
        /// </summary>
        /// <returns></returns>
        public override string saveObject()
        {
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                ret = base.saveObject();
                if (!string.IsNullOrEmpty(ret))
                    return ret;
                conn.Open();
                string cmdText = "";
                MySqlCommand cmd = new MySqlCommand(cmdText, conn);
                // The listener row is added only after base.saveObject succeeds, since it needs
                // Uid; password is stored empty and obj_type as GalileoSky.
                cmd.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@name)",
                    Uid, "", "GalileoSky");
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@name", fmTranslitter.getTranslit(Name));
                cmd.ExecuteNonQuery();
                /*Работа с базой 1С*/
                fm1CServerConfiguration config1C = new fm1CServerConfiguration();
                if (config1C.loadConfig() && config1C.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(config1C.getConnString()))
                    {
                        conn1C.Open();
                        cmd.Connection = conn1C;
                        cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@fullName)",
                            "GalileoSky", Uid);
                        // The @imei parameter added for listener_table is reused here, so 1C gets the
                        // same IMEI.
                        cmd.Parameters.AddWithValue("@fullName", Name);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
                ret = E.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }
        /// <summary>
        /// Обновление объекта в БД
        /// </summary>
        /// <param name="conn">Подключение</param>
        /// <returns>сообщение об ошибке, null - при успешном обновлении</returns>
        public override string updateObject(ref MySqlConnection conn)
        {
            string ret = base.updateObject(ref conn);
            return ret;
        }
        /// <summary>
        /// Удаление объекта из БД
        /// </summary>
        /// <returns></returns>
        public override string deleteObject()
        {
            string ret = base.deleteObject();
            return ret;
        }
    }


    [Serializable]
    [XmlRoot]
    public class StoreServerInfo
    {
        [XmlElement]
        public List<string> ObjectsListKey = new List<string>();
        [XmlElement]
        public List<fmObject> ObjectsListValue = new List<fmObject>();
        [XmlElement]
        public List<string> LastInfoListKey = new List<string>();
        [XmlElement]
        public List<fmLastObjectInfo> LastInfoListValue = new List<fmLastObjectInfo>();
        [XmlElement]
        public List<string> AlarmFeaturesListKey = new List<string>();
        [XmlElement]
        public List<List<fmAlarmFeature>> AlarmFeaturesListValue = new List<List<fmAlarmFeature>>();
        [XmlElement]
        public List<string> CheckPointFeaturesListKey = new List<string>();
        [XmlElement]
        public List<List<fmCheckPointFeature>> CheckPointFeaturesListValue = new List<List<fmCheckPointFeature>>();
    }
    /// <summary>
    /// Класс, описывающий объект типа "RosNavi"
    /// </summary>
    [Serializable]
    public class fmRosNavi : fmObject
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public fmRosNavi()
        {
            ClassType = fmObjectClassEnum.OC_RosNavi;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        /// <summary>
        /// Загрузка из БД
        /// </summary>
        /// <param name="conn">Подключение</param>
        /// <returns>true - успешно, false - ошибка</returns>
        public override bool loadObject(ref MySqlConnection conn)
        {
            bool ret = false;
            try
            {
                ret = base.loadObject(ref conn);
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
            }
            return ret;

        }
        /// <summary>
        /// Сохранение объекта в БД
        /// </summary>
        /// <returns></returns>
        public override string saveObject()
        {
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                ret = base.saveObject();
                if (!string.IsNullOrEmpty(ret))
                    return ret;
                conn.Open();
                string cmdText = "";
                MySqlCommand cmd = new MySqlCommand(cmdText, conn);
                // RosNavi trackers are registered in the listener under type TR203, and the 1C row
                // uses the same type.
                cmd.CommandText = string.Format("insert into listener_table (objectid,imei,obj_type,obj_name) values({0},@imei,'{1}',@name)",
                    Uid, "TR203");
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@name", fmTranslitter.getTranslit(Name));
                cmd.ExecuteNonQuery();
                /*Работа с базой 1С*/
                fm1CServerConfiguration config1C = new fm1CServerConfiguration();
                if (config1C.loadConfig() && config1C.use1C)
                {
                    using (MySqlConnection conn1C = new MySqlConnection(config1C.getConnString()))
                    {
                        conn1C.Open();
                        cmd.Connection = conn1C;
                        cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@fullName)",
                            "TR203", Uid);
                        cmd.Parameters.AddWithValue("@fullName", Name);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
                ret = E.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }
        /// <summary>
        /// Удаление объекта из БД
        /// </summary>
        /// <returns></returns>
        public override string deleteObject()
        {
            string ret = base.deleteObject();
            return ret;
        }
    }
}
