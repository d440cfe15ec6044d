/*
 * Keeps a composite sensor: one alarm condition built from several items, each pointing either at
 * another sensor of the same object or at a zone feature, with an optional inversion per item. Its
 * items and actions are stored in two MySQL tables keyed by the sensor's Uid, next to the base
 * sensor record that the base class saves, loads and updates first. For each packet, checkAlarm
 * asks isAlarm whether every matching item holds, using getSensorsAlarm for sensor items and the
 * GPS position for zone items, then runs the configured actions and opens, continues or closes
 * alarm records through eraseEvent. Packets that are not current are routed to checkBlackBoxAlarm,
 * which places the event among already stored alarm points by time. The database methods take the
 * connection by ref, may swap in a new one, and report failures as returned message strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// A sensor whose alarm is the conjunction of its items. It reuses the base sensor's priority
    /// table, alarm text and alarm state fields (WasSend, LastPriority, LastCoordId).
    /// </summary>
    [Serializable]
    public class fmCompositSensor:fmSensor
    {
        /// <summary>
        /// Each item names a target by ItemId: for AT_Sensor items it is matched against SensorId
        /// of the object's sensors, for AT_AlarmZone and AT_ForbiddenZone items against the Uid of
        /// the features passed to isAlarm. Inverted flips that item's result.
        /// </summary>
        public List<fmCompositSensorItem> Items = new List<fmCompositSensorItem>();
        /// <summary>
        /// Actions run in list order on every checkAlarm call that finds the alarm active.
        /// </summary>
        public List<fmCompositSensorAction> Actions = new List<fmCompositSensorAction>();
        /// <summary>
        /// Latch for SMS sending: checkAlarm clears it when it hands out an SMS action and sets it
        /// again once the alarm is no longer active, so while the alarm stays active across packets
        /// only the first call reports needSendSMS.
        /// </summary>
        public bool NeedSendSMS = true;

        /// <summary>
        /// Sets the type to ST_Composit so the base class records this sensor as composite, and
        /// starts with an empty priority table that loading or the caller fills in.
        /// </summary>
        public fmCompositSensor()
        {
            this.Priority = new fmPriority();

            // The message starts as the current alarm text; checkAlarm later overwrites it from
            // the priority table or from an erase-event action.
            this.message = TextOnAlarm;
            this.SensorType = fmSensorTypeEnum.ST_Composit;
        }

        /// <summary>
        /// Saves the base record, then the items, then the actions. Each step runs only if the
        /// previous one returned null, and the first error string is returned unchanged.
        /// </summary>
        public override string saveSensor(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                // Connection probe used by every database method here: a trivial query is run, and
                // if it throws because the connection is closed or broken, a new connection is
                // opened from the server's connection string. Because conn is passed by ref, the
                // caller keeps the new connection afterwards.
                try
                {
                    MySqlCommand command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // Items and actions are written with this.Uid as their sensorid, so the base
                // record is handled before them.
                error = base.saveSensor(ref conn);
                if (error != null) return error;

                error = saveItems(ref conn);
                if (error != null) return error;

                error = saveActions(ref conn);
            }
            catch (Exception ex)
            {
                // Exceptions do not leave this method; they are passed to the server's error
                // handler and turned into the returned message.
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        /// <summary>
        /// Creates the item table if it does not exist and appends one row per item. Rows are never
        /// removed here, so to replace the stored set the rows for this sensorid must be deleted
        /// first, as updateSensor does.
        /// </summary>
        public String saveItems(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                try
                {
                    MySqlCommand command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand comm = new MySqlCommand("", conn);
                // The table has no primary key, only an index on sensorid, so every call adds rows
                // even if identical ones already exist.
                comm.CommandText = String.Format("create table if not exists fm_compositsensoritem(" +
                                                "sensorid bigint, "+
                                                "itemid bigint, " +
                                                "inverted tinyint(1), "+
                                                "itemtype tinyint(4), "+
                                                "index uid_idx(sensorid)) CHARACTER SET=utf8");
                
                // The same command object is reused: its text is replaced for each insert in the
                // loop below.
                comm.ExecuteNonQuery();

                // Example: Uid 40 and an item with ItemId 12, Inverted true and an item type whose
                // numeric value is 2 produce the row (40, 12, 1, 2); Convert.ToInt32 turns the
                // bool into 1 or 0.
                for (int i = 0; i < Items.Count; i++)
                {
                    comm.CommandText = String.Format("insert into fm_compositsensoritem "+
                                                    "(sensorid, itemid, inverted, itemtype)"+
                                                    "values ({0},{1},{2},{3})", 
                                                    this.Uid, 
                                                    Items[i].ItemId, Convert.ToInt32(Items[i].Inverted), (int)Items[i].ItemType);
                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        /// <summary>
        /// Replaces Items with the rows stored for this Uid, in the order the database returns
        /// them, since the query has no ORDER BY.
        /// </summary>
        public String loadItems(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                try
                {
                    MySqlCommand command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // Uid is a number, so it is formatted straight into the query text.
                String query = String.Format("select * from fm_compositsensoritem where sensorid={0}", this.Uid);
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, conn);
                DataTable items = new DataTable();
                adapter.Fill(items);

                // The list is cleared only after Fill succeeded; if the query throws, control goes
                // to the catch and the previous items stay in place.
                this.Items.Clear();
                for (int i = 0; i < items.Rows.Count; i++)
                {
                    fmCompositSensorItem item = new fmCompositSensorItem();
                    // inverted is stored as tinyint(1); Convert.ToBoolean maps 0 to false and any
                    // other value to true.
                    item.Inverted = Convert.ToBoolean(items.Rows[i]["inverted"]);
                    item.ItemId = Convert.ToInt64(items.Rows[i]["itemid"]);
                    // The stored number is cast to the enum without a range check, so a value
                    // outside the enum still loads as an item.
                    item.ItemType = (fmAlarmTypeEnum)Convert.ToInt32(items.Rows[i]["itemtype"]);
                    this.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        /// <summary>
        /// Creates the action table if it does not exist and appends one row per action; like
        /// saveItems it never deletes, so updateSensor clears the rows first.
        /// </summary>
        public String saveActions(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                try
                {
                    MySqlCommand command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                MySqlCommand comm = new MySqlCommand("", conn);
                // The text column holds 200 characters and smsnumber 255.
                comm.CommandText = String.Format("create table if not exists fm_compositsensoraction(" +
                                                "sensorid bigint, "+
                                                "actiontype tinyint(4), " +
                                                "smsnumber varchar(255), "+
                                                "text varchar(200), "+
                                                "index uid_idx(sensorid)) CHARACTER SET=utf8");
                
                comm.ExecuteNonQuery();

                for (int i = 0; i < Actions.Count; i++)
                {
                    // The numeric fields are formatted into the SQL, while the two text fields go
                    // through parameters so their content is not parsed as SQL.
                    comm.CommandText = String.Format("insert into fm_compositsensoraction "+
                                                    "(sensorid, actiontype, smsnumber, text)"+
                                                    "values ({0},{1},@smsnumber,@text)", 
                                                    this.Uid, 
                                                    (int)Actions[i].ActionType);
                    // The command is reused across iterations, so the parameters from the previous
                    // action are removed before the new pair with the same names is added.
                    comm.Parameters.Clear();
                    // Null strings are stored as empty strings, so after a reload such an action
                    // has "" rather than null.
                    comm.Parameters.AddWithValue("@smsnumber", Actions[i].SMSnumber ?? String.Empty);
                    comm.Parameters.AddWithValue("@text", Actions[i].ActionText ?? String.Empty);
                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        /// <summary>
        /// Replaces Actions with the rows stored for this Uid.
        /// </summary>
        public String loadActions(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                try
                {
                    MySqlCommand command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // No ORDER BY is given, so the actions come back in the order the database returns
                // them, and that is the order checkAlarm will run them in.
                String query = String.Format("select * from fm_compositsensoraction where sensorid={0}", this.Uid);
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, conn);
                DataTable actions = new DataTable();
                adapter.Fill(actions);

                // The list is cleared before it is filled, so reloading replaces the actions.
                this.Actions.Clear();
                for (int i = 0; i < actions.Rows.Count; i++)
                {
                    fmCompositSensorAction action = new fmCompositSensorAction();
                    // ToString on a DBNull value gives an empty string, so a NULL column loads as
                    // "".
                    action.ActionText = actions.Rows[i]["text"].ToString();
                    action.SMSnumber = actions.Rows[i]["smsnumber"].ToString();
                    // The action type number is cast to the enum without a range check.
                    action.ActionType = (fmCompositSensorActionTypeEnum)Convert.ToInt32(actions.Rows[i]["actiontype"]);
                    this.Actions.Add(action);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        /// <summary>
        /// Loads the base record, then actions, then items; each later step runs only if the
        /// earlier one returned null. The two child loads do not depend on each other, so their
        /// order is free.
        /// </summary>
        public override String loadSensor(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                try
                {
                    MySqlCommand command = new MySqlCommand("select version()", conn);
                    command.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // Actions and items are queried by this.Uid, so the base data is loaded before
                // them.
                error = base.loadSensor(ref conn);
                if (error != null) return error;

                error = loadActions(ref conn);
                if (error != null) return error;

                error = loadItems(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }

        /// <summary>
        /// Updates the base record and then replaces the stored actions and items: all rows for
        /// this Uid are deleted from both tables and the current lists are inserted again, so
        /// entries removed from the lists also disappear from the database.
        /// </summary>
        public override String updateSensor(ref MySqlConnection conn)
        {
            // Unlike the other database methods, there is no connection probe here; the deletes
            // run on the connection that the base update left in conn.
            String error = base.updateSensor(ref conn);
            if (error != null) return error;
            try
            {
                String query = String.Format("delete from fm_compositsensoraction where sensorid={0}", this.Uid);
                MySqlCommand command = new MySqlCommand(query, conn);
                command.ExecuteNonQuery();

                // If saveActions returns an error, saveItems below is not run, so the item rows
                // deleted here are not written back in that call.
                command.CommandText = String.Format("delete from fm_compositsensoritem where sensorid={0}", this.Uid);
                command.ExecuteNonQuery();
                
                error = saveActions(ref conn);
                if (error != null) return error;
                
                error = saveItems(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                error = ex.Message;
            }

            return error;
        }


        /// <summary>
        /// Returns true when no item fails: each matching sensor item must be in alarm and each
        /// matching zone item must return true from pointInFeatureAlarm, after inversion. Items
        /// whose id matches no sensor or feature do not change the result.
        /// </summary>
        public bool isAlarm(fmObject obj, Terminal_Paket paket, List<fmAlarmFeature> feats)
        {
            bool isAlarm = false;

            try
            {
                // The result starts as true and can only be lowered, so a sensor with no items
                // reports an alarm. Example: a sensor item in alarm and an inverted zone item
                // whose feature returns true from pointInFeatureAlarm give true and then false, so
                // the result is false.
                bool isAl = true;
                // A null Items list is replaced on the instance itself, not only for this call.
                if (Items == null) Items = new List<fmCompositSensorItem>();
                if (feats == null) feats = new List<fmAlarmFeature>();

                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].ItemType == fmAlarmTypeEnum.AT_Sensor)
                    {
                        // Every sensor of the object with the same SensorId is checked, and each
                        // of them must be in alarm.
                        for (int j = 0; j < obj.Sensors.Count; j++)
                        {
                            if (Items[i].ItemId == obj.Sensors[j].SensorId)
                            {
                                // The sensor's current reading is judged with its own priority
                                // table; the priority found there is not used here.
                                bool al = getSensorsAlarm(paket, ref obj, obj.Sensors[j]);
                                if (Items[i].Inverted) al = !al;

                                // This can only turn the running result false and never back to
                                // true.
                                isAl = (al == false) ? false : isAl;
                            }
                        }
                    }

                    // Once an item has failed the result cannot become true again, so leaving the
                    // loop early gives the same answer as finishing it.
                    if (!isAl) break;

                    if (Items[i].ItemType == fmAlarmTypeEnum.AT_AlarmZone || Items[i].ItemType == fmAlarmTypeEnum.AT_ForbiddenZone)
                    {
                        // Without GPS data in the packet, zone items are skipped and do not affect
                        // the result.
                        if (paket.GPSData != null)
                        {
                            for (int k = 0; k < feats.Count; k++)
                            {
                                // The item is matched by feature Uid, so each feature in feats
                                // with that Uid is tested.
                                if (feats[k].Uid == Items[i].ItemId)
                                {
                                    bool al = feats[k].pointInFeatureAlarm(paket.GPSData.Latitude, paket.GPSData.Longitude);
                                    if (Items[i].Inverted) al = !al;

                                    isAl = (al == false) ? false : isAl;
                                }
                            }
                        }
                    }
                }

                isAlarm = isAl;
            }
            catch (Exception ex)
            {
                // Any exception, for example from a null obj while sensor items exist, is reported
                // and makes the result false.
                fmServer.OnError(ex);
                isAlarm = false;
            }

            return isAlarm;
        }


        /// <summary>
        /// Drives the alarm records for one evaluation. A non-normal priority on a current packet
        /// begins an alarm if none is active, continues it while the priority stays the same, and
        /// on a priority change closes it and begins a new one. A normal priority closes an active
        /// alarm, but only for current packets.
        /// </summary>
        private void eraseEvent(fmObject obj, ref MySqlConnection conn, long CoordId, DateTime EvTime, Terminal_Paket paket, bool power_on, fmPriorityEnum pr)
        {
            try
            {
                // P_Normal is what checkAlarm passes when the composite condition is false.
                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Non-online packets may be older than the current state, so LastPriority,
                    // WasSend and LastCoordId are left unchanged.
                    if (paket.PakType != PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, 1, CoordId, EvTime, pr);
                    }
                    else
                    {
                        if (!this.WasSend)
                        {
                            // The priority is recorded here so a later current packet can be
                            // compared against it.
                            beginAlarm(ref conn, 1, CoordId, EvTime, pr);
                            this.LastPriority = pr;
                        }
                        else
                        {
                            // Example: a previous current packet recorded one priority and this
                            // one carries another; the old alarm is closed and a new one begun at
                            // the same coordinate and time.
                            if (this.LastPriority == pr)
                            {
                                continueAlarm(ref conn, 1, CoordId, EvTime, pr);
                            }
                            else
                            {
                                closeAlarm(ref conn, 1, CoordId, EvTime, pr);
                                beginAlarm(ref conn, 1, CoordId, EvTime, pr);
                            }
                            this.WasSend = true;
                        }
                        this.LastCoordId = CoordId;
                    }
                }
                else
                {
                    if (this.WasSend && paket.PakType == PaketType.PT_current)
                    {
                        // Only an active alarm is closed, and only from a current packet; older
                        // packets never end an alarm here.
                        closeAlarm(ref conn, 0, CoordId, EvTime, pr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so checkAlarm continues with its remaining
                // actions.
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Evaluates the composite condition for one packet and returns its priority: P_Normal when
        /// the condition is false, otherwise the priority configured for value 1. The out
        /// parameters tell the caller whether to send an SMS and which action holds the number and
        /// text.
        /// </summary>
        public fmPriorityEnum checkAlarm(fmObject obj, ref MySqlConnection conn, long CoordId, DateTime EvTime, Terminal_Paket paket, bool power_on, List<fmAlarmFeature> feats, out bool needSendSMS, out fmCompositSensorAction smsAction)
        {
            // The outputs are set before anything can fail, so the caller sees no SMS request if
            // evaluation throws.
            needSendSMS = false;
            smsAction = null;

            // isAlarm does not throw; on its own errors it returns false, which leads down the
            // no-alarm path.
            bool alarm = isAlarm(obj, paket, feats);
            fmPriorityEnum pr = fmPriorityEnum.P_Normal;
            if (alarm)
            {
                // Convert.ToInt32 of true is 1, so the priority table is consulted at value 1;
                // getPriority also writes the matching text into message.
                pr = Priority.getPriority(Convert.ToInt32(alarm), out message);
            }
            // When the priority table gives no text, the sensor's own alarm text is used.
            if (message == "") message = TextOnAlarm;

            try
            {
                if (alarm)
                {
                    // Several actions of the same kind all run; for erase-event actions the last
                    // one in the list decides the final message and TextOnAlarm.
                    for (int i = 0; i < Actions.Count; i++)
                    {
                        if (Actions[i].ActionType == fmCompositSensorActionTypeEnum.AT_EraseEvent)
                        {
                            // The action text is copied into TextOnAlarm before eraseEvent runs,
                            // because alarms created for older packets through beginAndCloseAlarm
                            // take their text from TextOnAlarm.
                            message = Actions[i].ActionText;
                            TextOnAlarm = Actions[i].ActionText;
                            eraseEvent(obj, ref conn, CoordId, EvTime, paket, power_on, pr);
                        }

                        if (Actions[i].ActionType == fmCompositSensorActionTypeEnum.AT_SendCommand)
                        {
                        }

                        // Only the first SMS action in the list is reported per call, because
                        // NeedSendSMS is cleared as soon as one is taken.
                        if (Actions[i].ActionType == fmCompositSensorActionTypeEnum.AT_SendSMS)
                        {
                            if (NeedSendSMS)
                            {
                                needSendSMS = true;
                                NeedSendSMS = false;
                                smsAction = Actions[i];
                            }
                        }
                    }
                }
                else
                {
                    // With the condition false, eraseEvent receives P_Normal and closes the active
                    // alarm if the packet is current; the SMS latch is reset so the next alarm can
                    // send again.
                    if (this.WasSend) eraseEvent(obj, ref conn, CoordId, EvTime, paket, power_on, pr);
                    NeedSendSMS = true;
                }

                // Set after eraseEvent, so a priority change is detected there against the value
                // from the previous online packet.
                if (paket.PakType == PaketType.PT_current)
                    this.LastPriority = pr;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            // The priority is returned even when an action threw, since the catch only reports the
            // error.
            return pr;
        }

        /// <summary>
        /// Convenience overload for callers that need only the yes/no answer and not the priority.
        /// </summary>
        public bool getSensorsAlarm(Terminal_Paket tp, ref fmObject obj, fmSensor sens)
        {
            fmPriorityEnum pr = fmPriorityEnum.P_Normal;
            return getSensorsAlarm(tp, ref obj, sens, out pr);
        }
        /// <summary>
        /// Judges one plain sensor against the packet. The reading for its type is calibrated and
        /// looked up in its priority table, and a priority below P_NotConnect counts as an alarm.
        /// When the packet lacks the needed data, the sensor's last stored priority is used
        /// instead. For power-dependent types, a missing external power turns the answer into
        /// false.
        /// </summary>
        public bool getSensorsAlarm(Terminal_Paket tp, ref fmObject obj, fmSensor sens, out fmPriorityEnum prior)
        {
            bool retVal = false;
            // Both priorities start at P_NotConnect, so a sensor type that no case handles, or a
            // case that sets no priority, yields no alarm.
            fmPriorityEnum pr = fmPriorityEnum.P_NotConnect;
            prior = fmPriorityEnum.P_NotConnect;

            // The type name is taken before the try block so the log line can name it even when
            // the switch throws.
            String sType = sens.SensorType.ToString();

            // power_on is computed once and used by every case that checks ExtPwrDepend.
            bool power_on = fmUtils.checkSensorOnPower(obj, sens.SensorId, tp);
            // delta is subtracted from the sensor id to get the digital input index for the
            // digital and motor cases.
            int delta = obj.getDelta;
            String mess = "";
            try
            {
                switch (sens.SensorType)
                {
                    case fmSensorTypeEnum.ST_Velocity:
                        // Without GPS data the stored LastPriority decides, so a packet with no
                        // position does not by itself clear or raise a velocity alarm.
                        if (tp.GPSData != null)
                        {
                            pr = ((fmVelocitySensor)sens).Priority.getPriority(tp.GPSData.Speed, out mess);
                            if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        }
                        else pr = ((fmVelocitySensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        prior = pr;
                        break;

                    // Analog input value by sensor id, then calibration, then the priority table.
                    // Example: a raw value that calibrates to 35 is looked up as 35; a resulting
                    // priority below P_NotConnect means alarm, unless the sensor depends on
                    // external power and power is off.
                    case fmSensorTypeEnum.ST_Fuel:
                        if (tp.IOData != null)
                        {
                            double aVal = tp.IOData.getAnalogInputValue(sens.SensorId);
                            aVal = ((fmFuelSensor)sens).getCalibrValue(aVal);
                            pr = ((fmFuelSensor)sens).Priority.getPriority(aVal, out mess);
                        }
                        else pr = ((fmFuelSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmFuelSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    // Same steps as the fuel case, with the weight sensor's calibration and table.
                    case fmSensorTypeEnum.ST_Weight:
                        if (tp.IOData != null)
                        {
                            double aVal = tp.IOData.getAnalogInputValue(sens.SensorId);
                            aVal = ((fmWeightSensor)sens).getCalibrValue(aVal);
                            pr = ((fmWeightSensor)sens).Priority.getPriority(aVal, out mess);
                        }
                        else pr = ((fmWeightSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmWeightSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    // Same steps as the fuel case, using the tank sensor's calibration and table.
                    case fmSensorTypeEnum.ST_TankFuel:
                        if (tp.IOData != null)
                        {
                            double aVal = tp.IOData.getAnalogInputValue(sens.SensorId);
                            aVal = ((fmTankFuelSensor)sens).getCalibrValue(aVal);
                            pr = ((fmTankFuelSensor)sens).Priority.getPriority(aVal, out mess);
                        }
                        else pr = ((fmFuelSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmTankFuelSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_StrelaD232:
                        if (tp.ExtendedData != null)
                        {
                            // A value of -1 from the extended data is handled like a missing
                            // reading: the last stored priority is used.
                            double sVal = tp.ExtendedData.getDUTstrelaD232();
                            if (sVal == -1)
                                pr = ((fmRS232Sensor)sens).LastPriority;
                            else
                            {
                                sVal = ((fmRS232Sensor)sens).getCalibrValue(sVal);
                                pr = ((fmRS232Sensor)sens).Priority.getPriority(sVal, out mess);
                            }
                        }
                        else pr = ((fmRS232Sensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmRS232Sensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_LLS:
                        if (tp.ExtendedData != null)
                        {
                            // As in the previous case, but the reading is taken for the sensor's
                            // lls_number, and -1 again falls back to the last priority.
                            double sVal = tp.ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                            if (sVal == -1)
                                pr = ((fmLLSSensor)sens).LastPriority;
                            else
                            {
                                sVal = ((fmLLSSensor)sens).getCalibrValue(sVal);
                                pr = ((fmLLSSensor)sens).Priority.getPriority(sVal, out mess);
                            }
                        }
                        else pr = ((fmLLSSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmLLSSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    // Plain analog input: calibrated value looked up in the sensor's table.
                    case fmSensorTypeEnum.ST_Analog:
                        if (tp.IOData != null)
                        {
                            double aVal = tp.IOData.getAnalogInputValue(sens.SensorId);
                            aVal = ((fmAnalogSensor)sens).getCalibrValue(aVal);
                            pr = ((fmAnalogSensor)sens).Priority.getPriority(aVal, out mess);
                        }
                        else pr = ((fmAnalogSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmAnalogSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    // Same steps as the analog case for a temperature sensor.
                    case fmSensorTypeEnum.ST_Term:
                        if (tp.IOData != null)
                        {
                            double aVal = tp.IOData.getAnalogInputValue(sens.SensorId);
                            aVal = ((fmTermoSensor)sens).getCalibrValue(aVal);
                            pr = ((fmTermoSensor)sens).Priority.getPriority(aVal, out mess);
                        }
                        else pr = ((fmTermoSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmTermoSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_1WireTerm:
                        if (tp.IOData != null)
                        {
                            // The thermo input index is the sensor id minus a fixed offset, and a
                            // NaN reading falls back to the last stored priority.
                            double aVal = tp.IOData.getThermoInputValue(sens.SensorId - 56);
                            if (!double.IsNaN(aVal))
                            {
                                aVal = ((fm1WireTermoSensor)sens).getCalibrValue(aVal);
                                pr = ((fm1WireTermoSensor)sens).Priority.getPriority(aVal, out mess);
                            }
                            else
                                pr = ((fm1WireTermoSensor)sens).LastPriority;
                        }
                        else pr = ((fm1WireTermoSensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fm1WireTermoSensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_Frequency:
                        if (tp.ExtendedData != null)
                        {
                            // The frequency reading is taken from counter 1 of the extended data.
                            double cVal = tp.ExtendedData.getCounter(1);
                            cVal = ((fmFrequencySensor)sens).getCalibrValue(cVal);
                            pr = ((fmFrequencySensor)sens).Priority.getPriority(cVal, out mess);
                        }
                        else pr = ((fmFrequencySensor)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        if (((fmFrequencySensor)sens).ExtPwrDepend && !power_on)
                            retVal = false;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_Counter:
                        if (tp.ExtendedData != null)
                        {
                            // The counter number comes from the sensor itself; this case has no
                            // external power check.
                            double cVal = tp.ExtendedData.getCounter(sens.getCounterNum());
                            cVal = ((fmCounterSensorClass)sens).getCalibrValue(cVal);
                            pr = ((fmCounterSensorClass)sens).Priority.getPriority(cVal, out mess);
                        }
                        else pr = ((fmCounterSensorClass)sens).LastPriority;
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_Digital:
                        if (tp.IOData != null)
                        {
                            // A digital input is an alarm when it is active. Its priority is
                            // looked up only then, so an inactive input leaves pr at P_NotConnect.
                            retVal = tp.IOData.getDigitInputValue(sens.SensorId - delta);
                            if (sens.ExtPwrDepend && !power_on)
                                retVal = false;
                            if (retVal)
                            {
                                pr = sens.Priority.getPriority(1, out mess);
                            }
                        }
                        else
                        {
                            // Without IO data the answer comes from the stored priority, and in
                            // this branch ExtPwrDepend is not checked.
                            pr = ((fmDigitalSensor)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        }

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_Output:
                        if (tp.IOData != null)
                        {
                            // The output index is the sensor id minus a fixed offset; otherwise
                            // this works like the digital input case.
                            retVal = tp.IOData.getDigitOutputValue(sens.SensorId - 35);
                            if (sens.ExtPwrDepend && !power_on)
                                retVal = false;
                            if (retVal)
                            {
                                pr = sens.Priority.getPriority(1, out mess);
                            }
                        }
                        else
                        {
                            pr = ((fmOutputSensor)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        }

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_ExtPower:
                        // TerminalInfo is read without a null check; if it throws, the catch below
                        // logs the error and the method returns false.
                        pr = ((fmExtPowerSensor)sens).Priority.getPriority(tp.TerminalInfo.ExtPower, out mess);
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_IntPower:
                        pr = ((fmIntPowerSensor)sens).Priority.getPriority(tp.TerminalInfo.IntPower, out mess);
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_GSM:
                        if (tp.GSMData != null)
                        {
                            // No GSM state or an unknown state counts as an alarm.
                            if (tp.GSMData.State == GSMstate.GSM_none || tp.GSMData.State == GSMstate.GSM_unknown)
                                retVal = true;
                            if (retVal)
                            {
                                // The first configured priority is used; with an empty table
                                // retVal stays true while the priority stays P_NotConnect.
                                if (sens.Priority.Priorities.Count > 0)
                                    pr = sens.Priority.Priorities[0].Priority;
                            }
                        }
                        else
                        {
                            pr = ((fmGSMSensor)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        }

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_GPS:
                        if (tp.GPSData != null)
                        {
                            // Any GPS state other than valid counts as an alarm, with the first
                            // configured priority as for GSM.
                            if (tp.GPSData.State != GPSstate.GPS_valid)
                                retVal = true;
                            if (retVal)
                            {
                                if (sens.Priority.Priorities.Count > 0)
                                    pr = sens.Priority.Priorities[0].Priority; 
                            }
                        }
                        else
                        {
                            pr = ((fmGPSSensor)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        }

                        prior = pr;
                        break;

                    case fmSensorTypeEnum.ST_ActionNum:
                        // The terminal's action number is looked up in the priority table
                        // directly, without calibration.
                        pr = ((fmActionNumSensor)sens).Priority.getPriority(tp.TerminalInfo.ActionNumber, out mess);
                        if (pr < fmPriorityEnum.P_NotConnect) retVal = true;

                        prior = pr;
                        break;

                    // Reads a digital input exactly as the digital case does, with the motor
                    // sensor's stored priority as fallback.
                    case fmSensorTypeEnum.ST_MotorWatch:
                        if (tp.IOData != null)
                        {
                            retVal = tp.IOData.getDigitInputValue(sens.SensorId - delta);
                            if (sens.ExtPwrDepend && !power_on)
                                retVal = false;
                            if (retVal)
                            {
                                pr = sens.Priority.getPriority(1, out mess);
                            }
                        }
                        else
                        {
                            pr = ((fmMotoSensorClass)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_NotConnect) retVal = true;
                        }

                        prior = pr;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, not passed on; retVal and prior keep whatever values
                // they had when the exception was thrown.
                fmServer.AddToLog("Error on "+sType+" : "+ex.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Places an event from a non-current packet among the alarm points already stored for this
        /// sensor in the object's fm_a table. It reads the nearest point after the event and the
        /// nearest point before it within 14 days, then extends, splits or adds alarms depending on
        /// which of the two exist and whether their alarm ids and priorities match. Example: points
        /// of alarm 7 at 10:00 and 10:20 and an event at 10:10 with the same priority add one point
        /// to alarm 7; with a different priority alarm 7 is split around a new one-point alarm.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            MySqlCommand command = new MySqlCommand("", conn);
            MySqlDataAdapter adapter = new MySqlDataAdapter("", conn);
            try
            {
                // The comparison is strict, so a stored point with exactly the event's time is
                // found neither before nor after it.
                adapter.SelectCommand.CommandText = String.Format("select * from " +
                                                                  "fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable ft = new DataTable();
                adapter.Fill(ft);

                // The lookback is limited to 14 days before the event; older points are not
                // considered for joining.
                adapter.SelectCommand.CommandText = String.Format("select * from " +
                                                                  "fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId,
                                                                  EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable bt = new DataTable();
                adapter.Fill(bt);

                // Both neighbours exist. If they belong to the same alarm, the event lies inside
                // it.
                if (ft.Rows.Count > 0 && bt.Rows.Count > 0)
                {
                    long alarm_id = long.Parse(bt.Rows[0]["alarmid"].ToString());
                    long alarm_id1 = long.Parse(ft.Rows[0]["alarmid"].ToString());

                    if (alarm_id == alarm_id1)
                    {
                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarm_id);
                        DataTable saf = new DataTable();
                        adapter.Fill(saf);
                        // If fm_alarms has no row for this id, Rows[0] throws and the outer catch
                        // reports it, so nothing after this point runs.
                        if (pr == (fmPriorityEnum)int.Parse(saf.Rows[0]["priority"].ToString()))
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id);
                        else
                        {
                            // The old alarm now ends at the coordinate of the point before the
                            // event.
                            closeAlarm(ref conn, long.Parse(bt.Rows[0]["coordid"].ToString()), alarm_id);
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            // reopenAlarm moves the rows of the old alarm id after this point to
                            // the new copy, so the split must run after closeAlarm and
                            // beginAndCloseAlarm have used the old id.
                            reopenAlarm(ref conn, Speed, long.Parse(ft.Rows[0]["coordid"].ToString()), saf.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(saf.Rows[0]["priority"].ToString()), saf.Rows[0]["alarmtext"].ToString(), alarm_id1);
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms; the event may join the
                        // earlier one, the later one, both, or neither.
                        bool isComplete = false;
                        bool isComplete1 = false;

                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarm_id);
                        DataTable saf = new DataTable();
                        adapter.Fill(saf);

                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarm_id1);
                        DataTable saf1 = new DataTable();
                        adapter.Fill(saf1);

                        if (pr == (fmPriorityEnum)int.Parse(saf.Rows[0]["priority"].ToString()))
                        {
                            // Counts rows in the object's fm_t table strictly between the earlier
                            // alarm's last point and the event. If there are any, the earlier
                            // alarm is not extended.
                            command.CommandText = String.Format("select count(uid) from " +
                                                                "fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(bt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            Object ob = command.ExecuteScalar();
                            // A null or empty scalar is treated like a count of zero, so the alarm
                            // is extended.
                            if (ob != null && !string.IsNullOrEmpty(ob.ToString()) && int.Parse(ob.ToString()) != 0)
                                isComplete = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id);
                                long coordId = 0;
                                // If the earlier alarm already has a nonzero end, the end moves to
                                // this event. Example: zend 500 and CoordId 640 give zend 640.
                                if (saf.Rows[0]["zend"] != null && long.TryParse(saf.Rows[0]["zend"].ToString(), out coordId))
                                {
                                    if (coordId != 0) closeAlarm(ref conn, CoordId, alarm_id);
                                }
                                
                                isComplete = true;
                            }
                        }

                        // This check runs even when the earlier alarm was already extended, so
                        // with both priorities equal and no rows in between the event is added to
                        // both alarms.
                        if (pr == (fmPriorityEnum)int.Parse(saf1.Rows[0]["priority"].ToString()))
                        {
                            // Here the gap checked is from the event up to the later alarm's first
                            // point.
                            command.CommandText = String.Format("select count(uid) from " +
                                                                "fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(ft.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            Object ob = command.ExecuteScalar();
                            if (ob != null && !string.IsNullOrEmpty(ob.ToString()) && int.Parse(ob.ToString()) != 0)
                                isComplete1 = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id1);
                                // The event now comes before the later alarm's first point, so
                                // that alarm's start coordinate is moved to it.
                                updateBeginAlarm(ref conn, CoordId, alarm_id1);
                                isComplete1 = true;
                            }
                        }

                        // Only when the event joined neither neighbour does it become its own
                        // closed one-point alarm.
                        if (!isComplete && !isComplete1)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (ft.Rows.Count==0 && bt.Rows.Count>0)
                {
                    // Only an earlier point exists within the window: extend that alarm if the
                    // priority matches and the gap has no fm_t rows, otherwise add a one-point
                    // alarm.
                    bool isComplete = false;

                    long alarm_id = long.Parse(bt.Rows[0]["alarmid"].ToString());
                    adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarm_id);
                    DataTable saf = new DataTable();
                    adapter.Fill(saf);

                    if (pr == (fmPriorityEnum)int.Parse(saf.Rows[0]["priority"].ToString()))
                    {
                        command.CommandText = String.Format("select count(uid) from " +
                                                            "fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(bt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),EvTime.ToString(fmServer.DateTimeFormat));
                        Object ob = command.ExecuteScalar();
                        if (ob != null && !string.IsNullOrEmpty(ob.ToString()) && int.Parse(ob.ToString()) != 0)
                            isComplete = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id);
                            long coordId = 0;
                            if (saf.Rows[0]["zend"] != null && long.TryParse(saf.Rows[0]["zend"].ToString(), out coordId))
                            {
                                if (coordId != 0) closeAlarm(ref conn, CoordId, alarm_id);
                            }

                            isComplete = true;
                        }
                    }

                    if (!isComplete)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (ft.Rows.Count > 0 && bt.Rows.Count == 0)
                {
                    // Only a later point exists: extend that alarm backwards by moving its start,
                    // under the same priority and gap conditions, otherwise add a one-point alarm.
                    bool isComplete = false;

                    long alarm_id = long.Parse(ft.Rows[0]["alarmid"].ToString());
                    adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarm_id);
                    DataTable saf = new DataTable();
                    adapter.Fill(saf);

                    if (pr == (fmPriorityEnum)int.Parse(saf.Rows[0]["priority"].ToString()))
                    {
                        command.CommandText = String.Format("select count(uid) from " +
                                                            "fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(ft.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        Object ob = command.ExecuteScalar();
                        if (ob != null && !string.IsNullOrEmpty(ob.ToString()) && int.Parse(ob.ToString()) != 0)
                            isComplete = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarm_id);
                            updateBeginAlarm(ref conn, CoordId, alarm_id);
                            
                            isComplete = true;
                        }
                    }

                    if (!isComplete)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (ft.Rows.Count == 0 && bt.Rows.Count == 0)
                {
                    // No stored points near the event, so it becomes its own one-point alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex) { fmServer.OnError(ex); }
            finally
            {
                command = null;
                adapter = null;
            }
        }
        /// <summary>
        /// Adds one point row linking the alarm id, coordinate and event time for this sensor to
        /// the object's fm_a table, whose name is built from ObjectIMEI.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            String query = String.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand command = new MySqlCommand(query, conn);
            // Opens the connection if it is closed; the same check is repeated in each of the
            // helpers below.
            if(conn.State==ConnectionState.Closed) conn.Open();
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Sets the end coordinate (zend) of the given alarm; an alarm that already had an end gets
        /// the new one.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            String query = String.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand command = new MySqlCommand(query, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Creates a closed alarm for a single event and adds its one point row, so later
        /// non-current packets can find it as a neighbour.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // The alarm is stored as a sensor alarm (AT_Sensor). Its start and end are the same
            // coordinate, so it is a closed one-point alarm.
            String query = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})", fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);
            MySqlCommand command = new MySqlCommand(query, conn);
            command.Parameters.AddWithValue("@alarmtext", this.TextOnAlarm ?? String.Empty);
            if (conn.State == ConnectionState.Closed) conn.Open();
            command.ExecuteNonQuery();
            // The same command is reused for the following statements, so the @alarmtext parameter
            // is removed before they run.
            command.Parameters.Clear();

            command.CommandText = "select LAST_INSERT_ID()";
            // LAST_INSERT_ID is tracked per connection in MySQL, which is why it is read on the
            // same connection right after the insert.
            long alarm_id = Convert.ToInt64(command.ExecuteScalar());
            query = String.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            command.CommandText = query;
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Creates a copy of a split alarm that starts at ACoordId and keeps the old end, priority
        /// and text, then hands over the old alarm's later points to it.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, String alarmText, long old_uid)
        {
            String query = "";
            // A null (or database NULL) end coordinate leaves zend unset, so the copied alarm
            // stays open.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
                query = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})", fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            else
                query = String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})", fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            // The text is passed as a parameter; the numeric fields and ZCoordId are formatted
            // into the SQL.
            MySqlCommand command = new MySqlCommand(query, conn);
            command.Parameters.AddWithValue("@alarmtext", alarmText ?? String.Empty);
            if (conn.State == ConnectionState.Closed) conn.Open();
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText = "select LAST_INSERT_ID()";
            // The new alarm's uid is read on the same connection right after the insert, as in
            // beginAndCloseAlarm.
            long alarm_id = Convert.ToInt64(command.ExecuteScalar());


            // This moves the point rows of the old alarm after this point to the copy, so the old
            // alarm keeps its earlier rows.
            command.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, alarm_id,old_uid);
            // The time is bound as a DateTime parameter rather than formatted with the server's
            // format string like the other queries in this class.
            command.Parameters.AddWithValue("@evtime", EvTime);
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Moves the start coordinate (aend) of the given alarm to CoordId, used when an older
        /// event extends an alarm backwards.
        /// </summary>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            String query = String.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand command = new MySqlCommand(query, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            command.ExecuteNonQuery();
        }
    }
}
