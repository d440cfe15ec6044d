/*
 * Brings an existing MySQL schema up to what the server code expects, in two passes over one
 * connection. The first pass runs a fixed list of create-table-if-not-exists statements. The
 * second takes table, column and definition triples and runs alter table only where the table
 * exists and the column does not. Each statement goes through execute or addColumn, which log
 * their own errors through OnError and return, so one failing statement does not stop the rest.
 * Only a failure to create or open the connection ends the run early, and the connection is closed
 * in every case.
 */
using System;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    public partial class fmServer
    {
        /// <summary>
        /// Дополняет схему базы таблицами и столбцами, которые читает и пишет код сервера, но не создает
        /// createScheme. Создает только отсутствующее, поэтому повторный вызов ничего не меняет.
        /// Ошибка одной команды записывается в журнал, остальные выполняются.
        /// </summary>
        public void updateDataBase()
        {
            // Declared outside the try and set to null first, so the finally block can tell
            // whether a connection object was ever created before closing it.
            MySqlConnection conn = null;
            try
            {
                // One connection serves every statement below. If the constructor or Open throws,
                // nothing is executed and the catch below logs the error.
                conn = new MySqlConnection(getConnectionString());
                conn.Open();

                // Every entry is a create table if not exists statement, so a table that already
                // exists is left as it is, even if its columns differ from this text. Columns
                // missing from existing tables are added only through the columns list further
                // down. The fm_tankfuelsensor definition is the same one
                // fmTankFuelSensor.saveSensor runs before its insert.
                string[] tables = {
                    // маршруты, остановки, перевозчики и рейсы
                    "create table if not exists fm_routes (uid bigint AUTO_INCREMENT, name varchar(255), show_in_event tinyint(1) default 0, min_diff int default 0, bring_time int default 0, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_stopping (id_route bigint, id_userobject bigint, serial_number int, line int, driving int default 0, time_standing int default 0, index route_idx(id_route)) CHARACTER SET=utf8",
                    "create table if not exists fm_carrier (uid bigint AUTO_INCREMENT, name varchar(255), phone varchar(255), description varchar(255), PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_carrierobjects (id_carrier bigint, id_object bigint, index carrier_idx(id_carrier)) CHARACTER SET=utf8",
                    "create table if not exists fm_carrierroutes (id_carrier bigint, id_route bigint, index carrier_idx(id_carrier)) CHARACTER SET=utf8",
                    "create table if not exists fm_transportations (uid bigint AUTO_INCREMENT, id_route bigint, rate varchar(255), start_time varchar(50), stop_time varchar(50), PRIMARY KEY (uid), index route_idx(id_route)) CHARACTER SET=utf8",
                    "create table if not exists fm_transpobjects (id_transp bigint, id_object bigint, index transp_idx(id_transp)) CHARACTER SET=utf8",
                    "create table if not exists fm_transpflights (id_transp bigint, `time` varchar(10), index transp_idx(id_transp)) CHARACTER SET=utf8",
                    // камеры, подразделения, события
                    "create table if not exists fm_camsgroup (uid bigint AUTO_INCREMENT, usergroup bigint, name varchar(255), PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_cams (uid bigint AUTO_INCREMENT, showonmap tinyint(1) default 0, groupid bigint, name varchar(255), url varchar(255), login varchar(100), pass varchar(100), dir_angle double default 0, view_angle double default 0, lat double default 0, lon double default 0, fps int default 0, host varchar(255), moniker varchar(255), width int default 0, height int default 0, cam_tp int default 0, diameter double default 0, location varchar(255), PRIMARY KEY (uid), index grp_idx(groupid)) CHARACTER SET=utf8",
                    "create table if not exists fm_division (uid bigint AUTO_INCREMENT, name varchar(255), icon longblob, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_events (uid bigint AUTO_INCREMENT, userId bigint, name varchar(255), fio varchar(255), role varchar(255), evtime datetime, evtype int default 0, lat double default 0, lon double default 0, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    // водители
                    "create table if not exists fm_drivercard (uid bigint AUTO_INCREMENT, fio varchar(255), birth datetime, pr_phone varchar(100), sec_phone varchar(100), passp varchar(255), addrr varchar(255), role varchar(255), brig varchar(255), tabel varchar(100), udost varchar(100), cls varchar(100), categ varchar(100), photo longblob, us_grp bigint, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_driverreg (uid bigint AUTO_INCREMENT, driver bigint, route bigint, starttime datetime, stoptime datetime, PRIMARY KEY (uid), index driver_idx(driver)) CHARACTER SET=utf8",
                    // КУСП
                    "create table if not exists fm_kuspcard (uid bigint AUTO_INCREMENT, base_uid bigint, kusp_uid bigint, kusp_year varchar(10), card_type int, rayon varchar(255), city varchar(255), street varchar(255), house varchar(50), korpus varchar(50), fabula text, start_date datetime, stop_date datetime, start_time varchar(100), lat double default 0, lon double default 0, PRIMARY KEY (uid), index base_idx(base_uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_kuspcard_types (crd_id int, crd_type varchar(255), index crd_idx(crd_id)) CHARACTER SET=utf8",
                    "create table if not exists fm_kuspcoords (rayon varchar(255), city varchar(255), street varchar(255), house varchar(50), korpus varchar(50), lat double default 0, lon double default 0) CHARACTER SET=utf8",
                    "create table if not exists fm_kuspcard_group (uid bigint AUTO_INCREMENT, name varchar(255), ico_num int default 0, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_kuspcard_group_types (uid bigint, tp_uid int, index uid_idx(uid)) CHARACTER SET=utf8",
                    // адресный справочник, по которому fmKUSPtype.GetLatLon ищет координаты (заполняется извне)
                    "create table if not exists ar_gc (region varchar(255), rayon varchar(255), city varchar(255), street varchar(255), house varchar(50), korpus varchar(50), lat double default 0, lon double default 0, index city_idx(city)) CHARACTER SET=utf8",
                    // смены, прошивки, агро, группы пользовательских объектов, неизвестные пакеты
                    "create table if not exists fm_shift (uid bigint AUTO_INCREMENT, name varchar(255), fm_objectid bigint, shift_BT datetime, shift_ET datetime, time_change datetime, PRIMARY KEY (uid), index obj_idx(fm_objectid)) CHARACTER SET=utf8",
                    "create table if not exists fm_firmware_cmd (uid bigint AUTO_INCREMENT, obj_uid bigint, cmd_text text, imei varchar(50), pass varchar(50), create_time datetime, send_time datetime, sended tinyint(1) default 0, finish_time datetime, load_status varchar(255), info text, PRIMARY KEY (uid), index obj_idx(obj_uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_agroobjs (objid bigint, zoneid bigint, index obj_idx(objid)) CHARACTER SET=utf8",
                    "create table if not exists fm_agrotail (uid bigint AUTO_INCREMENT, name varchar(255), rfid bigint default 0, width double default 0, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_objtails (objid bigint, tileid bigint, regtime datetime, index obj_idx(objid), index tile_idx(tileid)) CHARACTER SET=utf8",
                    "create table if not exists fm_userobjectgroup (uid bigint AUTO_INCREMENT, name varchar(255), user_id bigint, visible_to_all tinyint(1) default 0, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_punknown (uid bigint AUTO_INCREMENT, objectid varchar(50), paket blob, eventtime datetime, PRIMARY KEY (uid)) CHARACTER SET=utf8",
                    "create table if not exists fm_emailreportobj(repid bigint,objid bigint,index repid_idx(repid)) CHARACTER SET=utf8",
                    "create table if not exists fm_emailreporttypes(repid bigint,reptype int,index repid_idx(repid)) CHARACTER SET=utf8",
                    "create table if not exists fm_itxa1_info (imei varchar(30) not null, extpwr double default 0, intpwr double default 0) CHARACTER SET=utf8",
                    "create table if not exists fm_tankfuelsensor (uid bigint, calibration text, calibrunit varchar(50), useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8",
                };
                // Tables are created before columns are added, and the order matters. addColumn
                // does nothing for a table that does not exist, so fm_itxa1_info must be created
                // here before its accel column is checked below.
                foreach (string sql in tables)
                    execute(conn, sql);

                // Each entry is { table, column, definition }, and the definition is appended
                // exactly as typed after the column name. For example { "fm_object", "start_work",
                // "time default '08:00:00'" } becomes alter table `fm_object` add column
                // `start_work` time default '08:00:00'. Tables such as fm_object, fm_sensor or
                // fm_taskway are not created in this method, so their columns are added only where
                // the table already exists.
                string[][] columns = {
                    new string[] { "fm_usergroup", "isadmin", "tinyint(1) default 0" },
                    new string[] { "fm_userobjects", "iconnum", "int default -1" },
                    new string[] { "fm_userobjects", "load_prc", "double default 0" },
                    new string[] { "fm_userobjects", "objgroupid", "bigint default 0" },
                    new string[] { "fm_agrozone", "updtime", "datetime" },
                    new string[] { "fm_agrozonegroup", "usergroup", "bigint default 0" },
                    new string[] { "fm_drivers", "prof", "int default -1" },
                    new string[] { "fm_itxa1_info", "accel", "int default 0" },
                    // путевые задания: номер задания и параметры построения маршрута
                    new string[] { "fm_taskway", "taskuid", "bigint default 0" },
                    new string[] { "fm_taskway", "manyused", "tinyint(1) default 0" },
                    new string[] { "fm_taskway", "wayformat", "int default 0" },
                    new string[] { "fm_taskway", "way_optimize", "tinyint(1) default 0" },
                    new string[] { "fm_taskway", "opt_latlon", "int default 0" },
                    new string[] { "fm_taskway", "opt_speeddist", "int default 0" },
                    new string[] { "fm_taskway", "opt_time", "tinyint(1) default 0" },
                    // датчики: стоянка, внешнее питание как зажигание, пропуск точек после зажигания
                    new string[] { "fm_sensor", "max_park", "int default 0" },
                    new string[] { "fm_sensor", "pwr_ignition", "tinyint(1) default 0" },
                    new string[] { "fm_sensor", "num_after_ign", "int default 0" },
                    // объекты: настройки расчета отчетов
                    new string[] { "fm_object", "summ_telt", "tinyint(1) default 0" },
                    new string[] { "fm_object", "summ_analog", "tinyint(1) default 0" },
                    new string[] { "fm_object", "summ_lls", "tinyint(1) default 0" },
                    new string[] { "fm_object", "summ_tank", "tinyint(1) default 0" },
                    new string[] { "fm_object", "summ_weight", "tinyint(1) default 0" },
                    new string[] { "fm_object", "dist_odo", "tinyint(1) default 0" },
                    new string[] { "fm_object", "dist_alt", "tinyint(1) default 0" },
                    new string[] { "fm_object", "dist_qualif", "double default 0" },
                    new string[] { "fm_object", "moto_qualif", "double default 0" },
                    new string[] { "fm_object", "fuel_park", "tinyint(1) default 0" },
                    new string[] { "fm_object", "weight_park", "tinyint(1) default 0" },
                    new string[] { "fm_object", "zs_control", "tinyint(1) default 0" },
                    new string[] { "fm_object", "zs_minutes", "int default 0" },
                    new string[] { "fm_object", "zs_procent", "double default 0" },
                    new string[] { "fm_object", "task_alarm", "tinyint(1) default 0" },
                    new string[] { "fm_object", "no_dist_fuel", "tinyint(1) default 0" },
                    new string[] { "fm_object", "start_work", "time default '08:00:00'" },
                    new string[] { "fm_object", "stop_work", "time default '17:00:00'" },
                    // подразделение объекта (fmObjectDivision.delete проверяет, что оно не занято)
                    new string[] { "fm_object", "division", "bigint default 0" },
                    // контрольные точки: признак базовой точки (fmCheckPointFeature)
                    new string[] { "fm_checkpointfeature", "base_feat", "tinyint(1) default 0" },
                };
                // The inner arrays are indexed 0..2 directly. An entry with fewer than three
                // strings would throw here, outside addColumn's own try, and the outer catch would
                // then end the loop for all following columns.
                foreach (string[] c in columns)
                    addColumn(conn, c[0], c[1], c[2]);
            }
            catch (Exception e)
            {
                // Reached when the connection cannot be created or opened, or when the loop itself
                // throws. Errors inside single statements are already logged by execute and
                // addColumn and never get here.
                OnError(e);
            }
            finally
            {
                // Close runs whether or not the statements succeeded. The null check covers a
                // constructor that threw before conn was assigned.
                if (conn != null)
                    conn.Close();
            }
        }

        /// <summary>
        /// Runs one DDL statement on the open connection passed in. A failure is logged through
        /// OnError and swallowed, so the caller's loop goes on with the next statement. OnError is
        /// called from this static method, so it is a static member of fmServer.
        /// </summary>
        private static void execute(MySqlConnection conn, string sql)
        {
            try
            {
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// Добавляет столбец, если таблица есть, а столбца в ней нет
        /// </summary>
        private static void addColumn(MySqlConnection conn, string table, string column, string definition)
        {
            // Works in three steps on the same connection: check that the table exists in the
            // current schema (database()), check whether the column exists, and only then alter
            // the table. An exception in any step is logged and swallowed, as in execute.
            try
            {
                MySqlCommand cmd = new MySqlCommand("select count(*) from information_schema.tables where table_schema=database() and table_name=@t", conn);
                // @t stays in the parameter collection and is used again by the column query after
                // CommandText changes below.
                cmd.Parameters.AddWithValue("@t", table);
                // A missing table is not treated as an error. The method returns without creating
                // it, so columns for tables the schema does not have are silently skipped.
                if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                    return;
                cmd.CommandText = "select count(*) from information_schema.columns where table_schema=database() and table_name=@t and column_name=@c";
                cmd.Parameters.AddWithValue("@c", column);
                // Example: for { "fm_object", "division", ... } on a schema whose fm_object
                // already has division, the count is 1 and nothing is altered. On a schema without
                // that column the count is 0 and the alter below runs.
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    return;
                // Table and column names are wrapped in backticks as MySQL identifiers. The
                // definition text is inserted as is, so it must be valid MySQL column syntax.
                new MySqlCommand(string.Format("alter table `{0}` add column `{1}` {2}", table, column, definition), conn).ExecuteNonQuery();
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }
    }
}
