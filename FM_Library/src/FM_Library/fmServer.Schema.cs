/*
 * Part of the fmServer remoting server. It stops an external routing process and disconnects every
 * client. It registers and unregisters the TCP and HTTP remoting channels and rebuilds the whole
 * MySQL schema from scratch. It also keeps per-login client bookkeeping in the ClientCollection
 * and Clients hashtables, checks client versions and parses hosts out of connection strings.
 * Nothing can reach the server until registerChannels has run, and unregisterChannels undoes it.
 * createScheme drops and recreates almost every table, so any call to it erases the stored data.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Windows.Forms;

namespace FM_Library
{
    public partial class fmServer : MarshalByRefObject
    {
        /// <summary>
        /// Stops the external routing helper. It uses the cached ingit Process when one is set;
        /// otherwise it scans running processes for one whose main module path equals
        /// IngitRouting.exe in the application's startup folder, caches it in ingit and kills it.
        /// Every exception is swallowed, so callers carry on whether or not anything was stopped.
        /// </summary>
        private void killIngit()
        {
            try
            {
                // With a cached process the kill is tried directly, with no scan; any exception
                // from Kill goes to the outer catch, so no scan follows it.
                if (ingit != null)
                {
                    ingit.Kill();
                }
                else
                {
                    string exeName = Application.StartupPath+"\\IngitRouting.exe";
                    // The scan runs only when the executable exists at that exact path, because
                    // only a process started from that file can match the comparison below.
                    if (File.Exists(exeName))
                    {
                        Process[] proc = Process.GetProcesses();
                        foreach (Process p in proc)
                        {
                            try
                            {
                                // Reading MainModule throws for processes the caller may not
                                // inspect, such as system processes; the inner catch skips those
                                // so the scan goes on to the next process.
                                if (p.MainModule.FileName == exeName)
                                {
                                    ingit = p;
                                    // Only the first matching process is taken and cached; any
                                    // other instance started from the same file keeps running.
                                    break;
                                }
                            }
                            catch{ }                           
                        }

                        // ingit stays null when nothing matched, so nothing is killed and no error
                        // is raised.
                        if (ingit != null)
                        {
                            ingit.Kill();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Calls disconnect on each fmClient stored as a value in Clients. A single try wraps the
        /// whole loop, so an exception from one client stops the loop and the remaining clients are
        /// not disconnected.
        /// </summary>
        private void disconnectAllUsers()
        {
            try
            {
                foreach (DictionaryEntry entry in Clients)
                {
                    ((fmClient)entry.Value).disconnect();
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds one TCP and one HTTP remoting channel on the configured ports, registers both and
        /// sets the process-wide lease defaults. It returns null on success; on failure it reports
        /// through OnError and returns the exception message, so callers test for null.
        /// </summary>
        public string registerChannels()
        {
            string retVal = null;
            try
            {
                // The "port" entry is the channel property that sets the listening port; the HTTP
                // channel gets its own port from Config below.
                Hashtable tcp_props = new Hashtable();
                tcp_props.Add("port", Config.TCPClientPort);

                Hashtable http_props = new Hashtable();
                http_props.Add("port", Config.HTTPClientPort);
                http_props.Add("proxyname","null");

                // Both channels use binary formatter sinks on the client and server side, so the
                // HTTP channel also carries binary-serialized messages rather than SOAP.
                tcp_serverProvider    = new BinaryServerFormatterSinkProvider();
                http_serverProvider   = new BinaryServerFormatterSinkProvider();
                tcp_clientProvider    = new BinaryClientFormatterSinkProvider();
                http_clientProvider   = new BinaryClientFormatterSinkProvider();

                // At TypeFilterLevel.Low the server-side formatters refuse to deserialize types
                // that need Full level, such as object references or delegates passed in from
                // clients for callbacks.
                tcp_serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                http_serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

                tcp_chan = new TcpChannel(tcp_props, tcp_clientProvider, tcp_serverProvider);
                http_chan = new HttpChannel(http_props, http_clientProvider, http_serverProvider);

                // The false argument turns off channel security. Registering a channel whose name
                // is already registered throws; that is caught below and returned as the message.
                // If only the HTTP registration fails, the TCP channel stays registered.
                ChannelServices.RegisterChannel(tcp_chan,false);
                ChannelServices.RegisterChannel(http_chan,false);

                // Lifetime settings can only be changed before the remoting lease manager starts;
                // the inner catch swallows the resulting exception so a repeated call does not
                // report failure.
                try
                {
                    // A remote object's lease starts at 7 days, each call extends it to at least 5
                    // days, sponsors get 5 days to answer, and expiry is checked once a day. An
                    // object called at least once every 5 days therefore stays alive.
                    LifetimeServices.LeaseTime = TimeSpan.FromDays(7);
                    LifetimeServices.RenewOnCallTime = TimeSpan.FromDays(5);
                    LifetimeServices.SponsorshipTimeout = TimeSpan.FromDays(5);
                    LifetimeServices.LeaseManagerPollTime = TimeSpan.FromDays(1);
                }
                catch { }
            }
            catch (Exception e)
            {
                OnError(e);
                retVal = e.Message;
            }

            return retVal;
        }

        /// <summary>
        /// Unregisters every channel in the application domain, not only the two created by
        /// registerChannels. Then it drops the stored channel and provider references so a later
        /// registerChannels call builds fresh ones.
        /// </summary>
        public void unregisterChannels()
        {
            try
            {
                
                // RegisteredChannels returns an array, so unregistering inside this loop does not
                // disturb the enumeration; the per-channel try lets the remaining channels be
                // unregistered when one fails.
                foreach (IChannel ch in ChannelServices.RegisteredChannels)
                {
                    try
                    {
                        ChannelServices.UnregisterChannel(ch);
                    }
                    catch { }
                }

                
                tcp_chan = null;
                tcp_clientProvider = null;
                tcp_serverProvider = null;
                http_chan = null;
                http_clientProvider = null;
                http_serverProvider = null;                
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// Opens a MySQL connection with getConnectionString. For each table it drops the table if
        /// present and creates it anew, so existing data is lost. It returns true only if every
        /// statement ran; the first failure goes to OnError, later tables are not created and false
        /// is returned.
        /// </summary>
        public bool createScheme()
        {
            bool retVal = false;

            // The connection is opened before the try, so a failing Open is not reported through
            // OnError and its exception reaches the caller directly.
            MySqlConnection conn = new MySqlConnection(getConnectionString());
            conn.Open();
            
            try
            {

                // One command object is reused for every statement; only CommandText changes
                // between executions.
                MySqlCommand comm = new MySqlCommand("", conn);

                // These format strings contain no placeholders, so the text passes through
                // unchanged; adding a literal brace to any statement here would make string.Format
                // throw a FormatException.
                comm.CommandText = string.Format("drop table if exists fm_usergroup");
                comm.ExecuteNonQuery();
                // fm_usergroup gets an auto-increment key; operatorzoneid defaults to -1 when an
                // insert leaves it out.
                comm.CommandText = string.Format(
@"create table fm_usergroup (
uid bigint AUTO_INCREMENT,
name varchar(100),
description varchar(255), 
permission bigint, 
maxusercount int, 
company varchar(255),
operatorzoneid bigint default -1,
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_usergroup_permiss");
                comm.ExecuteNonQuery();
                // Link table pairing object groups with user groups. Both columns are indexed, but
                // there is no primary or unique key, so the same pair can be stored twice.
                comm.CommandText = string.Format(
@"create table fm_usergroup_permiss (
objgroupid bigint, 
usergroupid bigint,
operatorzoneid bigint default -1,
index objgrid_idx(objgroupid),
index usergrid_idx(usergroupid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();


                comm.CommandText = string.Format("drop table if exists fm_user");
                comm.ExecuteNonQuery();
                // login and password are varbinary, so MySQL stores them as raw bytes and compares
                // them byte for byte, case-sensitive, with no collation.
                comm.CommandText = string.Format(
@"create table fm_user (
uid bigint AUTO_INCREMENT,
login varbinary(50), 
password varbinary(50),
description varchar(255), 
groupid bigint, 
blocked tinyint, 
create_time datetime,
last_connect datetime,
PRIMARY KEY (uid),
index grid_idx(groupid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_objectgroup");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_objectgroup (
uid bigint AUTO_INCREMENT, 
name varchar(100), 
description varchar(255), 
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_object");
                comm.ExecuteNonQuery();
                // The widest table. Many columns carry defaults, such as beginsummer 4, endsummer
                // 10, c_max_speed 200 and qualif 3.5, so an insert naming only a few columns still
                // gets a complete row; groupid is indexed.
                comm.CommandText = string.Format(
@"create table fm_object (
uid bigint AUTO_INCREMENT, 
name varchar(100), 
phone varchar(40), 
imei char(15),
virt_imei char(15),
description varchar(255), 
objtype tinyint, 
classtype tinyint, 
extpwrnorm double,
polltimeout tinyint default 1,
groupid bigint, 
statenumber varchar(100),
garagenumber varchar(100),
model varchar(100),
basesensorid int(4) default 0, 
objcolor varchar(30),
vin varchar(17),
fio varchar(100), 
summerfuel double, 
winterfuel double, 
workfuel double, 
beginsummer int(4) default 4, 
endsummer int(4) default 10, 
motohoursfuel double default 0, 
sendtoyandex tinyint(1) default '0', 
c_speed int(4) default 2, 
c_dist int(4) default 20, 
c_max_speed int(4) default 200, 
c_use_speed tinyint(1) default 0, 
c_use_moto tinyint(1) default 0, 
speed_dist tinyint(1) default 0,
qualif double default 3.5,
owner_phone varchar(255),
driver_fio varchar(255),
driver_phone varchar(255),
cargo varchar(255),
destin varchar(255),
dop_device int(4) default -1,
realxx tinyint(1) default 0,
`kz_debit` double NULL DEFAULT '0', 
`kz_load_gsm` double NULL DEFAULT '0',
`kz_rate_gsm` double NULL DEFAULT '0',
PRIMARY KEY (uid),
index grid_idx(groupid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_fort300");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_fort300 (
uid bigint, 
cfgfile varchar(255), 
devicepass varchar(8),
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_fort111");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_fort111 (
uid bigint, 
cfgfile varchar(255), 
devicepass varchar(8),
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();
                
                comm.CommandText = string.Format("drop table if exists fm_webterm");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_webterm (
uid bigint, 
cfgfile varchar(255), 
devicepass varchar(8),
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_fort200");
                comm.ExecuteNonQuery();
                // Same layout as the tables above, plus a lat/lon pair.
                comm.CommandText = string.Format(
@"create table fm_fort200 (
uid bigint,
cfgfile varchar(255),
devicepass varchar(8),
lat double,
lon double,
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_at300");
                comm.ExecuteNonQuery();
                // Because the drop runs just before it, "if not exists" here behaves like a plain
                // create.
                comm.CommandText = string.Format(
@"create table if not exists fm_at300 (
uid bigint,
devicepass varchar(8),
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_at200");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table if not exists fm_at200 (
uid bigint,
devicepass varchar(8),
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_command");
                comm.ExecuteNonQuery();
                // Commands are keyed by an auto-increment uid and indexed on objectid for
                // per-object lookups.
                comm.CommandText = string.Format(
@"create table fm_command(
uid bigint auto_increment,
objectid bigint,
code varchar(255),
description varchar(100),
PRIMARY KEY (uid),
index objid_idx(objectid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_sensor");
                comm.ExecuteNonQuery();
                // Sensor rows are indexed on fm_objectid; min_fueling defaults to 5, alias_window
                // to 50 and cerberalarm to 0.
                comm.CommandText = string.Format(
@"create table fm_sensor (
uid bigint AUTO_INCREMENT, 
name varchar(100), 
fm_objectid bigint, 
sensorid bigint, 
sensortype tinyint, 
textonalarm varchar(255), 
textonnorm varchar(255), 
extpwrdepend tinyint(1),
playsound tinyint(1),
soundpath varchar(100), 
showwindow tinyint(1),
correctextpower tinyint(1),
min_fueling int(8) default 5,
alias_window int(4) default 50,
cerberalarm tinyint(1) default 0,
PRIMARY KEY (uid),
index objid_idx(fm_objectid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_sensorpriority");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_sensorpriority (
sensorid bigint, 
priority tinyint, 
minvalue double, 
max_value double,
message varchar(100),
index senid_idx(sensorid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_alarms");
                comm.ExecuteNonQuery();
                // Alarms are indexed on objectid and flag; the cerber group and operator ids
                // default to 0.
                comm.CommandText = string.Format(
@"create table fm_alarms (
uid bigint AUTO_INCREMENT, 
objectid bigint, 
aend bigint,
zend bigint,
isfixed tinyint, 
alarmtext varchar(255), 
priority tinyint, 
flag tinyint, 
sensorid bigint,
cerbergrpid bigint default 0,
cerberoprid bigint default 0,
PRIMARY KEY (uid),
index objid_idx(objectid),
index flag_idx(flag)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists listener_table");
                comm.ExecuteNonQuery();
                // listener_table has no key and no index, so every lookup scans the whole table
                // and duplicate rows are allowed.
                comm.CommandText = string.Format(
@"create table listener_table(
objectid bigint,
imei varchar(15), 
password varchar(8),
obj_type varchar(255),
obj_name varchar(100)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_alarmpoint");
                comm.ExecuteNonQuery();
                // uid here is a plain int defaulting to -1, not auto-increment; rows are grouped
                // by the indexed alarmfid.
                comm.CommandText = string.Format(
@"create table fm_alarmpoint(
uid int(4) not null default '-1',
alarmfid bigint,
lat double,
lon double,
pointname varchar(50),
pointtime int(8),
index alarmf_idx(alarmfid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_multalarmfeat");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_multalarmfeat(
uid bigint AUTO_INCREMENT, 
name varchar(50),
active tinyint(1),
prior int, 
groupid bigint,
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_multalarmobject");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_multalarmobject(
alarmfid bigint, 
objid bigint,
index alarmf_idx(alarmfid),
index objid_idx(objid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_multalarmzones");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_multalarmzones(
alarmfid bigint, 
zoneid bigint,
zonetype int(4),
index alarmf_idx(alarmfid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_alarmfeature");
                comm.ExecuteNonQuery();
                // Indexed on feat_type; shedule is a text column, so its size is not bounded by a
                // declared length.
                comm.CommandText = string.Format(
@"create table fm_alarmfeature(
uid bigint AUTO_INCREMENT, 
name varchar(50),
textonalarm varchar(100),
textonnorm varchar(100),
active tinyint(1),
usetime tinyint(1),
usetrack tinyint(1),
dispersion double,
pointdispersion double,
feat_type int, 
prior int, 
groupid bigint,
for_operator tinyint(1) default 0,
use_shedule tinyint(1) default 0,
shedule text,
PRIMARY KEY (uid),
index ftype_idx(feat_type)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_alarmobject");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_alarmobject(
alarmfid bigint, 
objid bigint,
index alarmf_idx(alarmfid),
index objid_idx(objid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_agropoint");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_agropoint(
uid int(4) not null default '-1',
agrozoneid bigint,
lat double,
lon double,
index agroz_idx(agrozoneid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_agrozone");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_agrozone(
uid bigint AUTO_INCREMENT, 
name varchar(50),
groupid bigint,
cultureid bigint,
zonegroupid bigint,
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_agrozonegroup");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_agrozonegroup(
uid bigint AUTO_INCREMENT, 
name varchar(50),
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_agro_culture");
                comm.ExecuteNonQuery();
                // The preceding drop makes "if not exists" act as a plain create here too.
                comm.CommandText = string.Format(
@"create table if not exists fm_agro_culture(
uid bigint AUTO_INCREMENT,
name varchar(255),
color int(8),
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_useraction");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_useraction(
eventtime datetime, 
userid bigint, 
objtype int(4),
actiontype int(4), 
objectid bigint, 
description varchar(100),
index time_idx(eventtime),
index objid_idx(objectid),
index acttype_idx(actiontype),
index objtype_idx(objtype),
index user_idx(userid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_userobjects");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_userobjects(
uid bigint AUTO_INCREMENT, 
name varchar(100),
type tinyint,
radius int(8),
icon longblob,
showonmap tinyint(1),
groupid bigint,
visibletoall tinyint(1),
address varchar(150),
addr1c varchar(250),
PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_userobjectspoints");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_userobjectspoints(
uid bigint, 
lat double,
lon double,
num int(4),
index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_checkpointfeature");
                comm.ExecuteNonQuery();
                // This statement is assigned directly, without string.Format, so braces in it
                // would be harmless.
                comm.CommandText =
@"CREATE TABLE fm_checkpointfeature (uid BIGINT(20) NOT NULL AUTO_INCREMENT,name VARCHAR(50) DEFAULT NULL,textonalarm VARCHAR(100) DEFAULT NULL,active TINYINT(1) NOT NULL DEFAULT '0',needdeactive TINYINT(1) NOT NULL DEFAULT '0',controlorder TINYINT(1) NOT NULL DEFAULT '0',controltimeinto TINYINT(1) NOT NULL DEFAULT '0',controlarrivetime TINYINT(1) NOT NULL DEFAULT '0',endtasktype INT(4) DEFAULT NULL,priority INT(4) DEFAULT NULL,usergroupid BIGINT(20) DEFAULT NULL,hourstoend int(4) default 0,showpointinfo TINYINT(1) NOT NULL DEFAULT '0',PRIMARY KEY (uid)) CHARACTER SET=utf8";
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_checkpointobjects");
                comm.ExecuteNonQuery();
                comm.CommandText = "CREATE TABLE fm_checkpointobjects (featid BIGINT(20) DEFAULT NULL,objectid BIGINT(20) DEFAULT NULL,index feat_idx(featid)) CHARACTER SET=utf8";
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_checkpointpoints");
                comm.ExecuteNonQuery();
                // maxtime and mintime also carry column comments stored in the table definition.
                comm.CommandText =
@"CREATE TABLE fm_checkpointpoints(featid BIGINT(20) DEFAULT NULL,pointid BIGINT(20) DEFAULT NULL,pointorder INT(4) DEFAULT NULL,arrivaltime int(4) DEFAULT NULL,maxtime INT(11) DEFAULT NULL COMMENT 'В минутах!',mintime INT(11) DEFAULT NULL COMMENT 'В минутах!',index point_idx(pointid),index feat_idx(featid)) CHARACTER SET=utf8";
                comm.ExecuteNonQuery();

                // The only table not dropped first: it is created only when absent, so existing
                // email-report rows and their existing layout survive a schema rebuild. form
                // defaults to 'pdf' and timezone to 5.
                comm.CommandText = string.Format("create table if not exists fm_emailreport(uid bigint AUTO_INCREMENT, name varchar(100),sendhour int default 0, reporttime int default 0, emails text, form varchar(100) default 'pdf',timezone int default 5, lastsend datetime,userid bigint, PRIMARY KEY (uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_drivers");
                comm.ExecuteNonQuery();
                // rfid defaults to -1 and is indexed, so lookups by RFID do not scan the table.
                comm.CommandText = string.Format(
@"create table fm_drivers(
uid bigint auto_increment,
fio varchar(255),
phone varchar(255),
rfid bigint default -1,
groupid bigint,
visibletoall tinyint(1),
PRIMARY KEY (uid),
index rfid_idx(rfid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_drivers_objects");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_drivers_objects(
uid bigint,
obj_uid bigint,
index uid_idx(uid),
index objuid_idx(obj_uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_taskway");
                comm.ExecuteNonQuery();
                // useddays is a 7-character string; the object reference objuid is indexed.
                comm.CommandText = string.Format(
@"create table fm_taskway(
uid bigint AUTO_INCREMENT, 
objuid bigint, 
objident varchar(50),
name varchar(255), 
starttime datetime, 
stoptime datetime,
starteat datetime,
stopeat datetime,
controlarrive tinyint(1),
showinfo tinyint(1),
controlstop tinyint(1),
parktime int(4),
notcontrolpoints tinyint(1),
notcontrolzones tinyint(1),
controlway tinyint(1),
controlorder tinyint(1),
waydispersion int(4),
timedispersion int(4),
useddays varchar(7),
groupid bigint,
PRIMARY KEY (uid),
index obj_idx (objuid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_taskwaypoint");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_taskwaypoint(
taskuid bigint,
porder int(4),
intime1 datetime,
outtime1 datetime,
userobj1 bigint,
intime2 datetime,
outtime2 datetime,
userobj2 bigint,
splitway varchar(255) default '',
index tsk_idx (taskuid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                comm.CommandText = string.Format("drop table if exists fm_taskwaytrack");
                comm.ExecuteNonQuery();
                comm.CommandText = string.Format(
@"create table fm_taskwaytrack(
taskuid bigint,
porder int(4),
lat double,
lon double,
index tsk_idx (taskuid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();
                // Reached only after the last statement succeeds; any earlier exception skips this
                // and leaves false.
                retVal = true;
            }
            catch (Exception e)
            {
                OnError(e);
            }
            finally {
                // The connection is closed on both success and failure, after the result has been
                // decided.
                conn.Close();
            }

            return retVal;
        }

        /// <summary>
        /// For a login present in ClientCollection, it stamps the ping and action times with the
        /// current local time and sets the last action to a fixed ping label. Unknown logins are
        /// ignored without error.
        /// </summary>
        public void onClientPing(string Login)
        {
            try
            {
                if (ClientCollection.ContainsKey(Login))
                {
                    ((fmClientListItem)ClientCollection[Login]).LastPingTime = DateTime.Now ;
                    ((fmClientListItem)ClientCollection[Login]).LastActionTime = DateTime.Now;
                    ((fmClientListItem)ClientCollection[Login]).LastAction = "Пинг";
                }
            }
            catch(Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// Updates the same fields as onClientPing, but with the given action text. The log call
        /// sits outside the try, so the action is logged even for an unknown login or when the
        /// update threw.
        /// </summary>
        public void onClientAction(string Login, string action)
        {
            try
            {
                if (ClientCollection.ContainsKey(Login))
                {
                    ((fmClientListItem)ClientCollection[Login]).LastPingTime = DateTime.Now;
                    ((fmClientListItem)ClientCollection[Login]).LastActionTime = DateTime.Now;
                    ((fmClientListItem)ClientCollection[Login]).LastAction = action;
                }
            }
            catch (Exception e)
            {
                OnError(e);
            }
            addToLogAction(Login+" "+action);
        }

        /// <summary>
        /// Removes the login from both ClientCollection and Clients; each table is checked on its
        /// own, so a login present in only one of them is still removed there.
        /// </summary>
        public void client_onDisconnectEvent(string Login)
        {
            try
            {
                if (ClientCollection.ContainsKey(Login))
                {
                    ClientCollection[Login] = null;
                    ClientCollection.Remove(Login);
                }
                if (Clients.ContainsKey(Login))
                {
                    Clients[Login] = null;
                    Clients.Remove(Login);
                }
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// is_vendor becomes true when the text contains "vendor" in any case. Only the ";vendor"
        /// form is stripped before parsing, and only major and minor are compared. With minimum
        /// "2.5": "2.7;vendor" gives is_vendor true and 2 == 2, 7 &gt;= 5, so true; "3.0" gives
        /// true; "2.4" gives false; "2.5.9" compares as 2.5.
        /// </summary>
        private bool checkClientVersion(string ClientVersion, out bool is_vendor)
        {
            bool retVal = false;
            is_vendor = false;
            // A null ClientVersion throws here, before the try, so the exception reaches the
            // caller instead of OnError.
            if (ClientVersion.ToLower().Contains("vendor")) is_vendor = true;
            ClientVersion = ClientVersion.ToLower().Replace(";vendor", "");
            try
            {
                string[] minVInfo, curVInfo;
               minVInfo = minClientVersion.Split('.');
               curVInfo = ClientVersion.Split('.');

               // Fewer than two dot-separated parts, or a non-numeric part, throws; the catch
               // turns that into false. For example, "2.7 vendor" keeps " vendor" after the
               // Replace, so parsing "7 vendor" fails.
               int minMaj = int.Parse(minVInfo[0]), minMin = int.Parse(minVInfo[1]);
               int curMaj = int.Parse(curVInfo[0]), curMin = int.Parse(curVInfo[1]);

               if (curMaj > minMaj || (curMaj == minMaj && curMin >= minMin)) retVal = true;
            }
            catch(Exception e)
            {
                OnError(e);
                retVal = false;
            }
            
            return retVal;
        }

        /// <summary>
        /// Returns the host part of a connection description, or "" when parsing throws. Each call
        /// is written to the debug log, including failed ones.
        /// </summary>
        private string getIP(string connInfo)
        {
            string host = "";
            try
            {
                // The tags are removed case-sensitively wherever they occur, not only as a prefix.
                // "TCP hostA:4000" becomes "hostA:4000", and then the text before the first colon,
                // "hostA", is taken.
                connInfo = connInfo.Replace("TCP", "").Replace("HTTP", "").Replace("WEB", "").Replace("MOB", "").Trim();
                if (connInfo.Contains(":"))
                    host = connInfo.Substring(0, connInfo.IndexOf(":")).Trim();
                else
                    host = connInfo;
            }
            catch (Exception e)
            {
                OnError(e);
            }
            debugLog("ip parse: " + host);
            return host;
        }

        /// <summary>
        /// Forwards to the four-argument connect with String.Empty as the last argument; Login is
        /// passed by ref, so that overload may change the caller's value.
        /// </summary>
        public fmConnectionStatusEnum connect(ref string Login, string Password, string version)
        {
            return connect(ref Login, Password, version, String.Empty);
        }
    }
}
