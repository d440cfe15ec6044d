/*
 * Exposes a remotely callable server object whose methods mostly check that a login is registered
 * and then forward the call to that login's fmClient, returning an empty list, null, -1, false or
 * a Russian error string when it is not. A second group talks to MySQL directly. One is a
 * dedicated connection, clearDoubleConn, opened by startClearDoublingPoints, probed and reopened
 * on demand by the login-free executeSelectQuery and executeNonQuery, and closed by
 * stopClearDoublingPoints. Another is per-object packet tables named fm_t plus the IMEI, written
 * by insertIntoFm_t and counted by getObjectPaketsNum, with isSafeImei screening the IMEI before
 * it becomes part of a table name. The last is an admin-only firmware command queue in
 * fm_firmware_cmd.
 */
using System;
using System.Collections;
using System.Data;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Net.Mail;
using SocialExplorer.IO.FastDBF;
using ICSharpCode.SharpZipLib.Zip;

namespace FM_Library
{
    public partial class fmServer : MarshalByRefObject
    {
        //=============================================================
        //Публичные функции
        //=============================================================
        /// <summary>
        /// Получить статистику для отчетов
        /// </summary>
        public List<fmRouteReportInfo> getRouteReport(string Login, List<fmObject> obj, DateTime first,DateTime second)
        {
            // The empty list is returned only when checkContainsClient rejects the login;
            // otherwise the result is whatever the fmClient stored under Login in Clients
            // produces. The cast assumes every Clients value is an fmClient and would throw
            // InvalidCastException otherwise.
            List<fmRouteReportInfo> res = new List<fmRouteReportInfo>();
            if (!checkContainsClient(Login)) return res;
            return ((fmClient)Clients[Login]).getRouteReport(obj, first, second);
        }

        /// <summary>
        /// Получить отчет с точками
        /// </summary>
        public List<fmRoutePointInfo> getRoutePointReport(string Login, List<fmSourceforRoutePointReport> src, DateTime first, DateTime second)
        {
            // The same login gate applies here; the per-source point list, period and result all
            // come from the client's own getRoutePointReport.
            List<fmRoutePointInfo> res = new List<fmRoutePointInfo>();
            if (!checkContainsClient(Login)) return res;
            return ((fmClient)Clients[Login]).getRoutePointReport(src, first, second);
        }

        /// <summary>
        /// Выполняет SELECT запрос
        /// </summary>
        public DataTable executeSelectQuery(string Login,string query)
        {
            // This overload runs the query through the client's own executeSelectQuery, not
            // through clearDoubleConn. An unregistered login gets an empty, column-less table
            // rather than null.
            DataTable dt = new DataTable();
            if (!checkContainsClient(Login)) return dt;
            return ((fmClient)Clients[Login]).executeSelectQuery(query);
        }
        /// <summary>
        /// Выполняет SELECT запрос 1-ый поток
        /// </summary>
        public DataTable executeSelectQuery(string query, out string err_str)
        {
            // The empty table is replaced by null if the query fails. Callers should test err_str
            // or null rather than the row count to detect failure.
            DataTable dt = new DataTable();
            err_str = null;
            try
            {
                // This is a liveness probe: a cheap scalar query on clearDoubleConn. If the
                // connection is null, closed or dropped by the server, ExecuteScalar throws and
                // the catch below builds a fresh connection.
                using (MySqlCommand ln_comm = new MySqlCommand("select version()", clearDoubleConn))
                {
                    ln_comm.ExecuteScalar();
                }
            }
            catch (Exception)
            {
                // The old connection object is discarded without Close. If Open itself throws
                // here, that exception is not caught in this method and reaches the caller instead
                // of being reported through err_str.
                clearDoubleConn = null;
                clearDoubleConn = new MySqlConnection(getConnectionString());
                clearDoubleConn.Open();
            }
            try
            {
                // The adapter works on the already-open clearDoubleConn and leaves it open, so the
                // connection stays available for the next call until stopClearDoublingPoints.
                using (MySqlDataAdapter ad = new MySqlDataAdapter(query, clearDoubleConn))
                {
                    // CommandTimeout is in seconds, so a long SELECT may run for 4000 s, about 66
                    // minutes, before the provider aborts it.
                    ad.SelectCommand.CommandTimeout = 4000;
                    ad.Fill(dt);
                }    
            }
            catch (Exception ex)
            {
                // Failure contract: err_str carries the provider message and the returned table is
                // null. On success err_str stays null.
                err_str = ex.Message;
                dt = null;
            }
            finally
            {

            }
            return dt;
        }
        /// <summary>
        /// Очитска дублирующих точек
        /// </summary>
        public void startClearDoublingPoints()
        {
            try
            {
                // This replaces the field with a newly opened connection. A failure to open is
                // silently swallowed, which leaves an unopened connection. The probe in
                // executeSelectQuery or executeNonQuery then fails on first use and reconnects.
                clearDoubleConn = new MySqlConnection(getConnectionString());
                clearDoubleConn.Open();
            }
            catch { }
        }
        /// <summary>
        /// Остановить очистку дублирующих точек
        /// </summary>
        public void stopClearDoublingPoints()
        {
            try
            {
                // Errors from Close, including a NullReferenceException when the field was never
                // set, are ignored. The field is then nulled, so any later executeSelectQuery or
                // executeNonQuery will fail its probe and open a new connection.
                clearDoubleConn.Close();
            }
            catch { }
            clearDoubleConn = null;
        }

        /// <summary>
        /// Выполняет QUERY запрос 1-ый поток
        /// </summary>
        public int executeNonQuery(string query, out string err_str)
        {
            // err_str stays null on success. res stays -1 if the command throws, so -1 means
            // failure here, as opposed to the zero that a statement matching no rows returns.
            err_str = null;
            int res = -1;
            try
            {
                // This is the same liveness probe as in executeSelectQuery: any failure rebuilds
                // and reopens clearDoubleConn before the real command runs.
                using (MySqlCommand ln_comm = new MySqlCommand("select version()", clearDoubleConn))
                {
                    ln_comm.ExecuteScalar();
                }
            }
            catch (Exception)
            {
                // As in the SELECT path, an exception from reopening escapes to the caller rather
                // than being returned through err_str.
                clearDoubleConn = null;
                clearDoubleConn = new MySqlConnection(getConnectionString());
                clearDoubleConn.Open();
            }
            try
            {
                // The 4000-second timeout lets long bulk statements finish. res receives the
                // affected-row count reported by the server.
                using (MySqlCommand comm = new MySqlCommand(query, clearDoubleConn))
                {
                    comm.CommandTimeout = 4000;
                    res = comm.ExecuteNonQuery();    
                }    
            }
            catch (Exception ex)
            {
                err_str = ex.Message;
            }
            finally
            {

            }
            return res;
        }
        
        /// <summary>
        /// Запись датаТейбла с пакетами для объекта с заданным IMEI
        /// </summary>
        public string insertIntoFm_t(string Login, string imei, DataTable dt)
        {
            // An unregistered login gets a Russian error string. Otherwise the client's
            // insertIntoFm_t result is returned, where null signals success in the server-side
            // version below.
            if (!checkContainsClient(Login)) return "Нет подключения к серверу!";
            return ((fmClient)Clients[Login]).insertIntoFm_t(imei, dt);
        }

        /// <summary>
        /// узнает uid "непочатого" пакета задачи на изменение местоположения объекта
        /// </summary>
        public long getNextTaskUid(string Login)
        {
            // -1 marks both an unregistered login and a failed query, so a valid task uid is
            // always at least 1.
            if (!checkContainsClient(Login)) return -1;
            long uid = -1;
            try
            {
                // This uses the shared Connection field rather than a private connection. The next
                // uid is derived as the current maximum plus one; for example, a maximum taskuid
                // of 41 gives 42.
                MySqlCommand comm = new MySqlCommand("select max(taskuid) from fm_taskway", Connection);
                object o = comm.ExecuteScalar();
                // max() of an empty table is NULL: the first task then gets 1
                if (o != null && o != DBNull.Value)
                {
                    // Convert.ToInt64 accepts whatever numeric type the provider returns for
                    // max(taskuid).
                    long max_uid = Convert.ToInt64(o);
                    uid = max_uid + 1;
                }
                else
                    uid = 1;
            }
            catch (Exception ex)
            {
                // Errors are reported through OnError and the method returns -1.
                OnError(ex);
            }
            return uid;
        }
        /// <summary>
        /// Сколько пакетов пришло от объекта за данный период
        /// </summary>
        public long getObjectPaketsNum(string Login, string IMEI,DateTime first,DateTime second)
        {
            // The IMEI check happens before any SQL is built, because the IMEI is formatted into
            // the table name and cannot be passed as a parameter.
            long res = -1;
            if (!isSafeImei(IMEI)) return res;
            try
            {
                // Both bounds are inclusive and are written as literals using DateTimeFormat. IMEI
                // is placeholder {2}, so the table is fm_t followed by the IMEI, for example
                // fm_t356000123 for IMEI 356000123.
                MySqlCommand comm = new MySqlCommand(String.Format("select count(uid) from fm_t{2} where eventtime >='{0}' and eventtime<='{1}'",
                    first.ToString(DateTimeFormat),second.ToString(DateTimeFormat),IMEI), Connection);
                object o = comm.ExecuteScalar();
                // count() always yields a row, so the null check only guards an unexpected
                // provider result; -1 remains for errors such as a missing fm_t table.
                if (o != null)
                {
                    long count = Convert.ToInt64(o);
                    res = count;
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            return res;
        }

        /// <summary>
        /// Отчет по отработанному времени
        /// </summary>
        public List<fmObjWorkTimeInfo> getWorkTimeReport(string Login, List<fmObject> obj, DateTime first, DateTime second, double timeZone)
        {
            // The timeZone offset is passed through unchanged; how it shifts the period is decided
            // in fmClient.getWorkTimeReport.
            if (!checkContainsClient(Login)) return new List<fmObjWorkTimeInfo>();
            return ((fmClient)Clients[Login]).getWorkTimeReport(obj, first, second, timeZone);
        }

        /// <summary>
        /// Читает из базы все группы камер
        /// </summary>
        public List<fmCamGroup> loadAllCamsGroup(string Login)
        {
            // This is the login-gated read of all camera groups; the list comes from the client's
            // loadAllCamsGroup.
            List<fmCamGroup> res = new List<fmCamGroup>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            return ((fmClient)Clients[Login]).loadAllCamsGroup();
        }

        //========================
        //CAMs
        //========================
        /// <summary>
        /// Создает и записывает в базу камеру
        /// </summary>
        public string createCam(string Login, ref fmCam cam)
        {
            // cam is passed by ref so that changes made to it by the client's saveCam reach the
            // remote caller. The returned string is the client's result, or the no-connection
            // message for an unknown login.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveCam(ref cam);
        }

        /// <summary>
        /// Обновляет параметры камеры в базе данных
        /// </summary>
        public string updateCam(string Login, fmCam cam)
        {
            // Update and delete take the camera by value. Only the returned string reports the
            // outcome.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateCam(cam);
        }

        /// <summary>
        /// Удаляет камеру из базы
        /// </summary>
        public string deleteCam(string Login, fmCam cam)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteCam(cam);
        }
        //========================
        //========================

        //========================
        //Группы камер
        //========================
        /// <summary>
        /// Создает и записывает в базу группу камер
        /// </summary>
        public string createCamGroup(string Login, ref fmCamGroup cam)
        {
            // This follows the camera create pattern: the group is passed by ref through to
            // saveCamGroup so that values set there return to the caller.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveCamGroup(ref cam);
        }

        /// <summary>
        /// Обновляет параметры группы камер в базе
        /// </summary>
        public string updateCamGroup(string Login, fmCamGroup cam)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateCamGroup(cam);
        }

        /// <summary>
        /// Удаляет группу камер из базы данных
        /// </summary>
        public string deleteCamGroup(string Login, fmCamGroup cam)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteCamGroup(cam);
        }
        //========================
        //========================

        //========================
        // Автоподразделения (divisions)
        //========================
        /// <summary>
        /// Создает и записывает в базу подразделение
        /// </summary>
        public string createDivision(string Login, ref fmObjectDivision div)
        {
            // The division is passed by ref to saveDivision for the same reason as createCam.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveDivision(ref div);
        }

        /// <summary>
        /// Обновляет параметры объекта автоподразделения в базе
        /// </summary>
        public string updateDivision(string Login, fmObjectDivision div)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateDivision(div);
        }

        /// <summary>
        /// Удаляет объект автоподразделения из базы данных
        /// </summary>
        public string deleteDivision(string Login, fmObjectDivision div)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteDivision(div);
        }

        /// <summary>
        /// Читает из базы все подразделения
        /// </summary>
        public List<fmObjectDivision> loadAllDivisions(string Login)
        {
            List<fmObjectDivision> res = new List<fmObjectDivision>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            return ((fmClient)Clients[Login]).loadAllDivisions();
        }
        //========================
        //========================

        //========================
        // Спецлаба
        //========================
        /// <summary>
        /// Создает и записывает в базу запись в спецлабу
        /// </summary>
        public string createTelriNixEvent(string Login, ref fmTelriNixEvent ev)
        {
            // Spec-lab events follow the same create/update/delete/load pattern as cameras and
            // divisions. Only create passes the event by ref.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveTelriNixEvent(ref ev);
        }

        public string updateTelriNixEvent(string Login, fmTelriNixEvent ev)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateTelriNixEvent(ev);
        }

        public string deleteTelriNixEvent(string Login, fmTelriNixEvent ev)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteTelriNixEvent(ev);
        }

        /// <summary>
        /// Читает из базы данных все записи спецлаба
        /// </summary>
        public List<fmTelriNixEvent> loadAllTelriNixEvents(string Login)
        {
            List<fmTelriNixEvent> res = new List<fmTelriNixEvent>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            return ((fmClient)Clients[Login]).loadAllTelriNixEvents();
        }
        //========================
        //========================

        //========================
        // Карта агробригад
        //========================
        /// <summary>
        /// Загрузка всех участков
        /// </summary>
        public List<fmAgroTailClass> loadAllAgroTiles(string Login)
        {
            // Tiles, registered crossings, driver registrations and object-to-zone links all use
            // the login gate followed by delegation to the matching fmClient method.
            List<fmAgroTailClass> res = new List<fmAgroTailClass>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            return ((fmClient)Clients[Login]).loadAllAgroTiles();
        }

        /// <summary>
        /// Создает и записывает в базу участок
        /// </summary>
        public string createAgroTile(string Login, ref fmAgroTailClass tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveAgroTile(ref tile);
        }

        /// <summary>
        /// Обновляет участок
        /// </summary>
        public string updateAgroTile(string Login, fmAgroTailClass tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateAgroTile(tile);
        }

        /// <summary>
        /// Удаляет участок 
        /// </summary>
        public string deleteAgroTile(string Login, fmAgroTailClass tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteAgroTile(tile);
        }


        /// <summary>
        /// Загрузка всех пересеканий
        /// </summary>
        public List<fmRegAgroTile> loadAllRegTiles(string Login, DateTime start, DateTime stop)
        {
            // start and stop are passed unchanged to the client, which decides how the period
            // filters stored crossings.
            List<fmRegAgroTile> res = new List<fmRegAgroTile>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            return ((fmClient)Clients[Login]).loadAllRegTiles(start, stop);
        }


        /// <summary>
        /// Создает и записывает в базу зарегистрированное пересечение
        /// </summary>
        public string createRegTile(string Login, ref fmRegAgroTile tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveRegTile(ref tile);
        }


        /// <summary>
        /// Удаляет зарегистрированный участок 
        /// </summary>
        public string deleteRegTile(string Login, fmRegAgroTile tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteRegTile(tile);
        }

        /// <summary>
        /// Загрузка всех регистраций
        /// </summary>
        public List<fmDriverRegClass> loadAllRegDrivers(string Login, DateTime start, DateTime stop)
        {
            // start and stop are passed unchanged to the client, which decides how the period
            // filters stored driver registrations.
            List<fmDriverRegClass> res = new List<fmDriverRegClass>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            return ((fmClient)Clients[Login]).loadAllRegDrivers(start, stop);
        }

        /// <summary>
        /// Создает и записывает в базу регистрацию водителя
        /// </summary>
        public string saveRegDriver(string Login, ref fmDriverRegClass tile)
        {
            // Despite the parameter name, this is a driver registration passed by ref to the
            // client's saveRegDriver.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveRegDriver(ref tile);
        }


        /// <summary>
        /// Удаляет регистрацию водителя
        /// </summary>
        public string deleteRegDriver(string Login, fmDriverRegClass tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteRegDriver(tile);
        }
         
        
        /// <summary>
        /// Загрузка всех объектов с зонами
        /// </summary>
        public List<fmSetObjToAgroZoneClass> loadAllObjsToZones(string Login)
        {
            List<fmSetObjToAgroZoneClass> res = new List<fmSetObjToAgroZoneClass>();
            if (!checkContainsClient(Login))
            {
                return res;
            }

            // The server method is named loadAllObjsToZones but forwards to the client's
            // loadAllSetObjsToZones.
            return ((fmClient)Clients[Login]).loadAllSetObjsToZones();
        }

        /// <summary>
        /// Создает и записывает в базу объект с зонами
        /// </summary>
        public string createObjsToZone(string Login, fmSetObjToAgroZoneClass tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveObjsToZone(tile);
        }

        /// <summary>
        /// This list overload hands the whole list to the client's saveObjsToZone in one call
        /// instead of looping here.
        /// </summary>
        public string createObjsToZone(string Login, List<fmSetObjToAgroZoneClass> tiles)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveObjsToZone(tiles);
        }

        /// <summary>
        /// Удаляет объект с зонами
        /// </summary>
        public string deleteObjsToZone(string Login, fmSetObjToAgroZoneClass tile)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteObjsToZone(tile);
        }

        /// <summary>
        /// This list overload likewise passes the whole list to the client's deleteObjsToZone.
        /// </summary>
        public string deleteObjsToZone(string Login, List<fmSetObjToAgroZoneClass> tiles)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteObjsToZone(tiles);
        }

        /// <summary>
        /// Отчет по пребыванию ищет пересечения по радиусу, а сохраняет их использую agro_tiles
        /// </summary>
        public List<fmObjAgroZoneInfo> getAgroZonesReport(string Login, List<fmObject> obj, DateTime first, DateTime second, double timeZone)
        {
            List<fmObjAgroZoneInfo> res = new List<fmObjAgroZoneInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // Per the summary, stays are found by radius and stored through agro_tiles; that work
            // happens in fmClient.getAgroZonesReport.
            return ((fmClient)Clients[Login]).getAgroZonesReport(obj, first, second, timeZone);
        }
         

        /// <summary>
        /// Отчет по водителям
        /// </summary>
        public List<fmDriverReportInfo> getDriversReport(string Login, List<fmObject> obj, DateTime first, DateTime second)
        {
            List<fmDriverReportInfo> res = new List<fmDriverReportInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getDriversReport(obj,first,second);
        }

        /// <summary>
        /// Сводный отчет
        /// </summary>
        public List<fmDeviceStatusReportInfo> getDeviceStatusReport(string Login)
        {
            // The summary report takes no objects or period. The client decides its scope.
            List<fmDeviceStatusReportInfo> res = new List<fmDeviceStatusReportInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getDeviceStatusReport();
        }

        /// <summary>
        /// Отчет по пропаданиям сигнала
        /// </summary>
        public List<fmDisconnectInfoClass> getDisconnectReport(string Login, List<fmObject> obj, DateTime first, DateTime second)
        {
            List<fmDisconnectInfoClass> res = new List<fmDisconnectInfoClass>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // Signal-loss intervals for the given objects and period come from the client's
            // getDisconnectReport.
            return ((fmClient)Clients[Login]).getDisconnectReport(obj, first, second);
        }

        /// <summary>
        /// Получить координаты для адреса
        /// </summary>
        public bool getCoordByAddress(string Login, string normAddr, string nominatimAddr, out double lat, out double lon)
        {
            // lat and lon are zeroed first so the out parameters are set even when the login is
            // rejected.
            bool res = false;
            lat = 0;
            lon = 0;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // After the login check, the lookup is done by the static getCoordByAddressStatic,
            // which gets both address forms and does not use the client object.
            res = getCoordByAddressStatic(normAddr, nominatimAddr, out lat, out lon);
            return res;
        }

        /// <summary>
        /// Получить координаты для адреса в КУСПе
        /// </summary>
        public bool getKUSPAddress(string Login,string oblast, string city, string street, string house, string korpus,out double lat,out double lon)
        {
            bool res = false;
            lat = 0;
            lon = 0;
            if (!checkContainsClient(Login))
            {
                return res;
            }

            // Unlike most methods here, this one does not delegate to fmClient. It opens its own
            // temporary connection for the lookup.
            try
            {
                MySqlConnection tmpConn = new MySqlConnection(getConnectionString());
                tmpConn.Open();
                fmKUSPtype type = new fmKUSPtype();
                // The second argument to GetLatLon is passed as an empty string. The connection
                // goes by ref, so the method could replace it.
                GeoPoint pt = type.GetLatLon(ref tmpConn, oblast, "", city, street, house, korpus);
                lat = pt.lat;
                lon = pt.lon;
                // A result of exactly 0,0 counts as "not found". For example, pt = (0, 0) returns
                // false, while (55.7, 37.6) returns true.
                if ((lat == 0) && (lon == 0))
                {
                    res = false;
                }
                else
                    res = true;
                tmpConn.Close();
                tmpConn = null;
            }
            catch (Exception ex)
            {
                // On an exception, res stays false. lat and lon keep whatever was assigned before
                // the failure.
                OnError(ex);
            }

            return res;
        }

        /// <summary>
        /// Отчет по маршрутам водителей
        /// </summary>
        public List<fmDriverRouteIdentInfo> getRouteDriverReport(string Login, List<fmDriver> driver, DateTime first, DateTime second)
        {
            List<fmDriverRouteIdentInfo> res = new List<fmDriverRouteIdentInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // Driver route and identification reports take fmDriver lists rather than objects, and
            // are otherwise forwarded unchanged.
            return ((fmClient)Clients[Login]).getRouteDriverReport(driver, first, second);
        }

        /// <summary>
        /// Отчет по идентификации водителей
        /// </summary>
        public List<fmDriverRouteIdentInfo> getRouteDriverIdentsReport(string Login, List<fmDriver> driver, DateTime first, DateTime second)
        {
            List<fmDriverRouteIdentInfo> res = new List<fmDriverRouteIdentInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getRouteDriverIdentsReport(driver, first, second);
        }

        /// <summary>
        /// Отчет по температурным датчикам
        /// </summary>
        public List<fmTermoDayReportSensorInfo> getTermoReport(string Login, List<fmObject> objs,
            DateTime start, DateTime stop, double timeZone, bool needAlarms, bool onlyWorkTime)
        {
            List<fmTermoDayReportSensorInfo> res = new List<fmTermoDayReportSensorInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // needAlarms and onlyWorkTime are passed straight through to the client's
            // getTermoReport along with timeZone.
            return ((fmClient)Clients[Login]).getTermoReport(objs, start, stop, timeZone, needAlarms, onlyWorkTime);

        }


        /// <summary>
        /// Посылает тестовое сообщение
        /// </summary>
        public void sendTestSMSonSMPP(string msg, string phone)
        {
            // A new SMPP client is created for each call. SingleSms reports success as a bool.
            EasySMPP.SmsClient gbk = new EasySMPP.SmsClient();
            msg = "Test Message";

            bool b = gbk.SingleSms(phone, msg);

            if (!b)
            {
                // On failure, the client's Status code is turned into text by GetMessage and
                // written to the GSM log.
                AddToLogGSM("Ошибка посылки SMS по SMPP: " + gbk.GetMessage(gbk.Status));
                return;
            }

            AddToLogGSM("Сообщение успешно отправлено");
        }
        //=============================================================


        //=============================================================

        /// <summary>
        /// Записывает датаТейбл с пакетами для объекта с заданным IMEI
        /// </summary>
        public string insertIntoFm_t(string imei, DataTable dt)
        {
            // null means success: every row was inserted and committed. Otherwise the exception
            // message is returned and the transaction is rolled back, so no row from dt stays in
            // the table.
            string res = null;
            // The IMEI is checked before building the table name fm_t+imei, because table names
            // cannot be bound as parameters.
            if (!isSafeImei(imei)) return "Недопустимый IMEI";
            MySqlConnection Conn = new MySqlConnection(getConnectionString());
            MySqlTransaction tran = null;
            // test holds the last SQL text built, so the catch block can log which statement was
            // being run when the failure happened.
            string test = "";
            try
            {
                Conn.Open();
                tran = Conn.BeginTransaction();
                // An empty dt still opens, commits and closes a transaction, and returns null.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string sql = String.Format("insert into fm_t{0} (lat,lon,paket,eventtime,coordtype) values(@lat,@lon,@pak,@evt,@ctype)",
                        imei);
                    test = sql;
                    MySqlParameter p_img = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                    // The cast requires the paket column to hold byte[]. Any other type throws
                    // InvalidCastException, which rolls back the whole batch.
                    p_img.Value = (byte[])dt.Rows[i]["paket"];
                    MySqlCommand m_comm = Conn.CreateCommand();
                    m_comm.Transaction = tran;
                    m_comm.CommandText = sql;
                    // Replacing commas with dots turns culture-formatted decimals into the dot
                    // form the database expects; for example, "55,7512" becomes "55.7512".
                    m_comm.Parameters.AddWithValue("@lat", dt.Rows[i]["lat"].ToString().Replace(",", "."));
                    m_comm.Parameters.AddWithValue("@lon", dt.Rows[i]["lon"].ToString().Replace(",", "."));
                    m_comm.Parameters.Add(p_img);
                    // eventtime is converted to DateTime and then formatted with DateTimeFormat,
                    // so both DateTime values and parsable strings are accepted.
                    m_comm.Parameters.AddWithValue("@evt", Convert.ToDateTime(dt.Rows[i]["eventtime"]).ToString(DateTimeFormat));
                    m_comm.Parameters.AddWithValue("@ctype", Convert.ToString(dt.Rows[i]["coordtype"]));
                    // Each command is prepared and executed inside the transaction. Nothing is
                    // visible to other connections until Commit.
                    m_comm.Prepare();
                    m_comm.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch (Exception ex)
            {
                AddToLog(test);
                OnError(ex);
                res = ex.Message;
                // tran is null only if the failure happened in Open or BeginTransaction, in which
                // case there is nothing to roll back.
                if (tran != null) tran.Rollback();
            }
            finally
            {
                try
                {
                    // The connection is closed in finally on both the success and the failure
                    // path. Errors from Close are ignored.
                    Conn.Close();
                }
                catch { }
                Conn = null;
            }
            return res;
        }

        /// <summary>
        /// Проверяет, что IMEI можно подставить в имя таблицы
        /// </summary>
        private static bool isSafeImei(string imei)
        {
            // Only non-empty strings made of ASCII letters, digits and underscores pass. A value
            // containing a space, quote or semicolon returns false.
            return !String.IsNullOrEmpty(imei)
                && System.Text.RegularExpressions.Regex.IsMatch(imei, "^[0-9A-Za-z_]+$");
        }

        //==================================================
        //Водительские карточки
        //==================================================
        /// <summary>
        /// Создает и записывает новую карту
        /// </summary>
        public string saveDriverCard(string Login,ref fmDriverCard crd)
        {
            // Driver cards follow the same gate-and-delegate pattern. Only the save path passes
            // the card by ref.
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveDriverCard(ref crd);
        }


        /// <summary>
        /// Обвновляет карту
        /// </summary>
        public string updateDriverCard(string Login,fmDriverCard crd)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateDriverCard(crd);
        }


        /// <summary>
        /// Удаляет карту
        /// </summary>
        public string deleteDriverCard(string Login,fmDriverCard crd)
        {
            string res = "Нет подключения к серверу!";
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteDriverCard(crd);
        }

        /// <summary>
        /// Загружает из базы все карты
        /// </summary>
        public List<fmDriverCard> loadAllDriverCards(string Login)
        {
            List<fmDriverCard> res = new List<fmDriverCard>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).loadAllDriverCards();
        }

        /// <summary>
        /// Загружает из базы все карты
        /// </summary>
        public List<fmDriverCardShort> loadAllDriverCardsShort(string Login)
        {
            List<fmDriverCardShort> res = new List<fmDriverCardShort>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).loadAllDriverCardsShort();
        }

        /// <summary>
        /// Загружает информацию о карте с сервера
        /// </summary>
        public fmDriverCard loadDriverCard(string Login,long cardUid)
        {
            // Unlike the list loaders, this single-card loader returns null, not an empty object,
            // for an unknown login.
            fmDriverCard res = null;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).loadDriverCard(cardUid);
        }



        //==================================================
        //==================================================


        /// <summary>
        /// Получение списка точек для данных зон
        /// </summary>
        public List<fmAgroZonePointInfo> getZonesPoints(string Login, List<long> zonesUids)
        {
            List<fmAgroZonePointInfo> res = new List<fmAgroZonePointInfo>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // The zone uid list is forwarded as given. Its handling when empty or containing
            // duplicates is left to the client's getZonesPoints.
            return ((fmClient)Clients[Login]).getZonesPoints(zonesUids);
        }

        /// <summary>
        /// Получение полигонов для интересующих зон для карты
        /// </summary>
        public List<fmAgroZone> loadZonesToMap(string Login, List<long> zonesUids)
        {
            List<fmAgroZone> res = new List<fmAgroZone>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).loadZonesToMap(zonesUids);
        }

        /// <summary>
        /// Получение непознанных пактов 
        /// </summary>
        public List<lastPacketInfo> getUnknownPackets(string Login)
        {
            // This returns null rather than an empty list when the login is not registered, so
            // callers must handle null.
            List<lastPacketInfo> res = null;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getUnknownPackets();
        }

        /// <summary>
        /// Удаление информации о непознанных пактах 
        /// </summary>
        public void deleteUnknownPackets (string Login, List<long> uids)
        {
            // When the login is rejected, nothing is deleted and no error is reported.
            if (!checkContainsClient (Login))
            {
                return;
            }
            ((fmClient)Clients[Login]).deleteUnknownPackets(uids);
        }


        /// <summary>
        /// Использовать ли visicom
        /// </summary>
        public bool getVisicomKey(string Login)
        {
            // The value is a server-wide flag, visicomEnable, not a per-client setting. An unknown
            // login always gets false.
            if (!checkContainsClient(Login))
            {
                return false;
            }
            return visicomEnable;
        }

        /// <summary>
        /// Получение групп КУСП-карт
        /// </summary>
        public List<fmKUSPCardGroup> getAllKUSPCardGroups(string Login)
        {
            List<fmKUSPCardGroup> res = new List<fmKUSPCardGroup>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getAllKUSPCardGroups();
        }

        /// <summary>
        /// Получение info свободных типов
        /// </summary>
        public Hashtable getFreeKUSPCardTypes(string Login)
        {
            // The client's Hashtable is returned as is. The empty table only stands for a rejected
            // login.
            Hashtable res = new Hashtable();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getFreeKUSPCardTypes();
        }

        /// <summary>
        /// Получение КУСПовских карточек по промежутку времени
        /// </summary>
        public List<fmKUSPCard> getKUSPCards(string Login, DateTime start, DateTime stop)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // This overload filters only by period. The one below adds a list of type codes.
            return ((fmClient)Clients[Login]).getKUSPCards(start, stop);
        }

        /// <summary>
        /// Получение КУСПовских карточек по данному типу и промежутку времени
        /// </summary>
        public List<fmKUSPCard> getKUSPCards(string Login, DateTime start, DateTime stop, List<int> types)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getKUSPCards(start, stop, types);
        }

        /// <summary>
        /// Обновляет КУСПовскую карточку
        /// </summary>
        public string updateKUSPCards(string Login, fmKUSPCard card, bool saveAddrForAll)
        {
            // The KUSP card update and group methods return null for an unknown login, not the
            // no-connection message used elsewhere.
            string res = null;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateKUSPCards(card, saveAddrForAll);
        }

        /// <summary>
        /// Получение всех типов
        /// </summary>
        public Hashtable getAllKUSPCardTypes(string Login)
        {
            Hashtable res = new Hashtable();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getAllKUSPCardTypes();
        }

        /// <summary>
        /// Сохраняет группу КУСП
        /// </summary>
        public string saveKUSPGroup(string Login,ref fmKUSPCardGroup group)
        {
            // The group is passed by ref so values set by the client's saveKUSPGroup return to the
            // caller.
            string res = null;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).saveKUSPGroup(ref group);
        }

        /// <summary>
        /// Обновляет группу КУСП
        /// </summary>
        public string updateKUSPGroup(string Login, fmKUSPCardGroup group)
        {
            string res = null;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).updateKUSPGroup(group);
        }

        /// <summary>
        /// Удаляет группу КУСП
        /// </summary>
        public string deleteKUSPGroup(string Login, fmKUSPCardGroup group)
        {
            string res = null;
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).deleteKUSPGroup(group);
        }
        /// <summary>
        /// Возвращает карты, которые не обрабатывались
        /// </summary>
        public List<fmKUSPCard> getNewKUSPCards(string Login)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            return ((fmClient)Clients[Login]).getNewKUSPCards();
        }

        //==================================================
        //==================================================

        /// <summary>
        /// Карты, которым прошло Х часов 
        /// </summary>
        public List<fmKUSPCard> getDaysKUSPCards(string Login, int hoursOld)
        {
            List<fmKUSPCard> res = new List<fmKUSPCard>();
            if (!checkContainsClient(Login))
            {
                return res;
            }
            // hoursOld is passed unchanged to the client's getDaysKUSPCards.
            return ((fmClient)Clients[Login]).getDaysKUSPCards(hoursOld);
        }
        //==================================================
        //==================================================

        public void sendCommandsFirmware(string Login, List<fmObject> Objs, string cmd_text)
        {
            if (!checkContainsClient(Login))
            {
                return;
            }
            // The connection object is created before the admin check, but it is opened only after
            // the check passes.
            MySqlConnection conn = new MySqlConnection(getConnectionString());
            try
            {
                // Only users whose parent group is an admin may queue firmware commands. Others
                // return silently.
                if (!((fmClient)Clients[Login]).CurrentUser.ParentGroup.isAdmin)
                {
                    return;
                }

                conn.Open();
                // A row with info null counts as a command still pending for that object. Those
                // object uids are collected once, without duplicates.
                MySqlDataAdapter ad = new MySqlDataAdapter("select obj_uid from fm_firmware_cmd where info is null", conn);
                DataTable dt = new DataTable();
                ad.Fill(dt);
                List<long> uids = new List<long>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long uid = Convert.ToInt64(dt.Rows[i]["obj_uid"]);
                    if (!uids.Contains(uid))
                        uids.Add(uid);
                }

                MySqlCommand comm = new MySqlCommand("", conn);
                // Objects that already have a pending command are skipped, so each object has at
                // most one pending command at a time. For example, with pending uid 7 and Objs 5,
                // 7, 9, only 5 and 9 are considered.
                for (int i = 0; i < Objs.Count; i++)
                {
                    if (uids.Contains(Objs[i].Uid))
                    {
                        continue;
                    }
                    // Only OC_Fort111 objects get a command, since their password comes from the
                    // fmFort111 cast. Other classes are ignored.
                    if (Objs[i].ClassType == fmObjectClassEnum.OC_Fort111)
                    {
                        // The object uid and the UTC creation time are formatted into the SQL. The
                        // command text, IMEI and password are bound as parameters.
                        comm.CommandText = String.Format("insert into fm_firmware_cmd(obj_uid,cmd_text,imei,pass,create_time) " +
                            "values({0},@cmd,@imei,@pass,'{1}')", Objs[i].Uid
                            , DateTime.UtcNow.ToString(DateTimeFormat));
                        // One command object is reused for all inserts, so its parameters are
                        // cleared each time to stop duplicate names from piling up.
                        comm.Parameters.Clear();
                        comm.Parameters.AddWithValue("@cmd", cmd_text);
                        comm.Parameters.AddWithValue("@imei", Objs[i].IMEI);
                        comm.Parameters.AddWithValue("@pass", ((fmFort111)Objs[i]).DevicePassword);
                        comm.ExecuteNonQuery();
                    }
                }
                conn.Close();
                conn = null;
            }
            catch (Exception ex)
            {
                // Any failure is reported through OnError. Rows inserted before the failure stay,
                // because no transaction is used.
                OnError(ex);
            }
        }

        public DataTable getFirmwareStatus(string Login)
        {
            // null is returned for an unknown login, a non-admin user, or a query error, so
            // callers cannot tell these cases apart from the result alone.
            if (!checkContainsClient(Login))
            {
                return null;
            }
            MySqlConnection conn = new MySqlConnection(getConnectionString());
            try
            {
                if (!((fmClient)Clients[Login]).CurrentUser.ParentGroup.isAdmin)
                {
                    return null;
                }

                conn.Open();
                // Every row of fm_firmware_cmd is returned, both pending and completed, with all
                // its columns.
                MySqlDataAdapter ad = new MySqlDataAdapter("select * from fm_firmware_cmd", conn);
                DataTable dt = new DataTable();
                ad.Fill(dt);
                conn.Close();
                conn = null;
                return dt;
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            return null;
        }
        //=============================================================
    }
}
