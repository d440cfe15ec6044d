/*
 * Keeps the in-memory state of a tracking server, with every table keyed by a device IMEI string.
 * The tables hold registered objects, the last known packet info, and per-device lists of alarm
 * zones, composite zones and checkpoints. The add methods build those lists. The
 * update*FeatureInfo methods each open their own MySQL connection and drop a feature uid from old
 * IMEIs. They then refresh or delete every cached copy with that uid and attach it to new IMEIs.
 * updateData, updateStatus and updateBinding keep LastInfo current as packets arrive, while
 * loadLastPoints, loadAllCompositFeats and checkToDisconnectTerminals work on a connection the
 * caller supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Hashtables are untyped, so every read casts the value back to fmObject, fmLastObjectInfo or
    /// a List of features. A value of any other type stored under a key fails only at that cast,
    /// not when it is stored.
    /// </summary>
    public class fmPollInfo
    {
        /// <summary>
        /// Maps IMEI to fmObject and is filled through addObject, which keys by obj.IMEI, so each
        /// key matches its object's own IMEI.
        /// </summary>
        public Hashtable Objects;
        /// <summary>
        /// Maps IMEI to fmLastObjectInfo. updateData, updateStatus and updateBinding create entries
        /// on demand, so an IMEI can have an entry here without being in Objects.
        /// </summary>
        public Hashtable LastInfo;

        /// <summary>
        /// ключ - IMEI, объекта зоны
        /// значение - список fmAlarmFeature
        /// </summary>
        public Hashtable AlarmFeatures;

        /// <summary>
        /// ключ - IMEI, объекта КТ
        /// значение - список fmCheckPointFeature
        /// </summary>
        public Hashtable CheckPointFeatures;

        /// <summary>
        /// Maps IMEI to List&lt;fmMultipleZone&gt;. Each composite zone carries its own zonesItems
        /// alarm features, which updateAlarmFeatureInfo refreshes in a separate pass.
        /// </summary>
        public Hashtable MultAlarmFeatures;//диональные зоны

        /// <summary>
        /// Flat list of alarm features not tied to any device. It stays null until addZone,
        /// loadAllCompositFeats or updateAlarmFeatureInfo creates it, so readers must allow for
        /// null.
        /// </summary>
        public List<fmAlarmFeature> AllFeaturesForComposit = null;//только для составных

        /// <summary>
        /// Creates the four IMEI tables empty but leaves AllFeaturesForComposit null.
        /// </summary>
        public fmPollInfo()
        {
            Objects = new Hashtable();
            LastInfo = new Hashtable();
            AlarmFeatures = new Hashtable();
            CheckPointFeatures = new Hashtable();
            MultAlarmFeatures = new Hashtable();
        }
        /// <summary>
        /// Returns null both for an unknown IMEI and for an IMEI stored with a null value.
        /// </summary>
        public fmObject getObject(string IMEI)
        {
            if (Objects.ContainsKey(IMEI))
                return (fmObject)Objects[IMEI];
            return null;
        }

        /// <summary>
        /// When the IMEI is absent, Info is a new empty fmLastObjectInfo and false is returned, so
        /// callers must test the bool instead of testing Info for null.
        /// </summary>
        public bool getLastInfo(string IMEI,out fmLastObjectInfo Info)
        {
            bool ret = false;
            Info = new fmLastObjectInfo();
            if (LastInfo.ContainsKey(IMEI))
            {
                Info = (fmLastObjectInfo)LastInfo[IMEI];
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns true for any present key, even one whose value is null.
        /// </summary>
        public bool containsObject(string IMEI)
        {
            if (Objects.ContainsKey(IMEI))
                return true;
            return false;
        }

        /// <summary>
        /// Indexer assignment replaces an object already stored under the same IMEI instead of
        /// throwing as Hashtable.Add would. A null IMEI throws because Hashtable rejects null keys.
        /// </summary>
        public void addObject(fmObject obj)
        {
            Objects[obj.IMEI] = obj;
        }

        /// <summary>
        /// Only Objects and LastInfo are cleared; zone, composite and checkpoint lists under this
        /// IMEI stay in place.
        /// </summary>
        public void deleteInfo(string IMEI)
        {
            if (Objects.ContainsKey(IMEI))
                Objects.Remove(IMEI);
            if (LastInfo.ContainsKey(IMEI))
                LastInfo.Remove(IMEI);
        }

        /// <summary>
        /// The same feat instance goes into every listed IMEI's list, so a field change made
        /// through one list is seen through all of them. Duplicate IMEIs add it twice:
        /// ["A","B","A"] leaves A's list with feat twice. feat is appended to
        /// AllFeaturesForComposit once, even when IMEIs is empty.
        /// </summary>
        public void addZone(List<string> IMEIs, fmAlarmFeature feat)
        {
            for (int i = 0;i<IMEIs.Count;i++)
            {
                if (AlarmFeatures.ContainsKey(IMEIs[i]))
                {
                    ((List<fmAlarmFeature>)AlarmFeatures[IMEIs[i]]).Add(feat);
                }
                else
                {
                    List<fmAlarmFeature> L = new List<fmAlarmFeature>();
                    L.Add(feat);
                    AlarmFeatures[IMEIs[i]] = L;
                }
            }
            if (AllFeaturesForComposit == null)
                AllFeaturesForComposit = new List<fmAlarmFeature>();
            AllFeaturesForComposit.Add(feat);
        }

        /// <summary>
        /// Same per-IMEI list building as addZone, but nothing is added to AllFeaturesForComposit.
        /// </summary>
        public void addMultZone(List<string> IMEIs, fmMultipleZone feat)
        {
            for (int i = 0; i < IMEIs.Count; i++)
            {
                if (MultAlarmFeatures.ContainsKey(IMEIs[i]))
                {
                    ((List<fmMultipleZone>)MultAlarmFeatures[IMEIs[i]]).Add(feat);
                }
                else
                {
                    List<fmMultipleZone> L = new List<fmMultipleZone>();
                    L.Add(feat);
                    MultAlarmFeatures[IMEIs[i]] = L;
                }
            }
        }

        /// <summary>
        /// Same per-IMEI list building as addZone, kept in CheckPointFeatures. The shared instance
        /// means in-place refreshes reach every device holding it.
        /// </summary>
        public void addCheckPoint(List<string> IMEIs, fmCheckPointFeature feat)
        {
            for (int i = 0; i < IMEIs.Count; i++)
            {
                if (CheckPointFeatures.ContainsKey(IMEIs[i]))
                {
                    ((List<fmCheckPointFeature>)CheckPointFeatures[IMEIs[i]]).Add(feat);
                }
                else
                {
                    List<fmCheckPointFeature> L = new List<fmCheckPointFeature>();
                    L.Add(feat);
                    CheckPointFeatures[IMEIs[i]] = L;
                }
            }
        }

        /// <summary>
        /// Все зоны сохраняются по IMEI обекта, измение тревоги с сервера не дает гарантии,
        /// что сервер узнает в какой базе хранится зона, поэтому приходится обновлять состояние тревоги
        /// </summary>
        public void updateAlarmFeatureInfo(long uid,List<string> IMEIs,List<string> old_IMEIs,bool delete)
        {
            // Runs on its own connection in passes: drop the uid from old IMEIs, refresh or delete
            // every cached copy, attach it to new IMEIs, then fix AllFeaturesForComposit and
            // composite zonesItems. A refresh counts only when loadFeature returns null. IMEIs
            // must be non-null here, while old_IMEIs may be null.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            conn.Open();
            if (AlarmFeatures == null)
                AlarmFeatures = new System.Collections.Hashtable();

            int i,j;
            // In each old IMEI's list only the first entry with this uid is removed, because of
            // the break. For example, A=[uid 5, uid 7] with uid=5 becomes A=[uid 7], while other
            // devices' copies remain for the next pass.
            if (old_IMEIs != null)
            {
                for (i = 0; i < old_IMEIs.Count; i++)
                {
                    if (!AlarmFeatures.ContainsKey(old_IMEIs[i]) || AlarmFeatures[old_IMEIs[i]] == null)
                        continue;
                    for (j = 0; j < ((List<fmAlarmFeature>)AlarmFeatures[old_IMEIs[i]]).Count; j++)
                    {
                        if (((List<fmAlarmFeature>)AlarmFeatures[old_IMEIs[i]])[j].Uid == uid)
                        {
                            ((List<fmAlarmFeature>)AlarmFeatures[old_IMEIs[i]]).Remove(((List<fmAlarmFeature>)AlarmFeatures[old_IMEIs[i]])[j]);
                            break;
                        }
                    }
                }
            }
            // Every list is scanned, not only those named in IMEIs. On delete, the first matching
            // entry in each list is removed. Otherwise the loaded fields are copied onto the
            // existing instance, so holders of that same object see the new values.
            foreach (System.Collections.DictionaryEntry af in AlarmFeatures)
            {
                if (af.Value == null)
                    continue;
                for (i = 0; i < ((List<fmAlarmFeature>)af.Value).Count; i++)
                {
                    if (((List<fmAlarmFeature>)af.Value)[i] == null)
                        continue;
                    if (((List<fmAlarmFeature>)af.Value)[i].Uid == uid)
                    {
                        if (delete)
                        {
                            ((List<fmAlarmFeature>)af.Value).Remove(((List<fmAlarmFeature>)af.Value)[i]);
                            break;
                        }
                        // loadFeature runs once per matching cached copy, so a uid attached to N
                        // devices is loaded N times in this pass.
                        fmAlarmFeature f = new fmAlarmFeature();
                        f.Uid = uid;
                        string res = f.loadFeature(ref conn);
                        if (res == null)
                        {
                            ((List<fmAlarmFeature>)af.Value)[i].Active = f.Active;
                            ((List<fmAlarmFeature>)af.Value)[i].Dispersion = f.Dispersion;
                            ((List<fmAlarmFeature>)af.Value)[i].Name = f.Name;
                            ((List<fmAlarmFeature>)af.Value)[i].ObjectsId = f.ObjectsId;
                            ((List<fmAlarmFeature>)af.Value)[i].PointDispersion = f.PointDispersion;
                            ((List<fmAlarmFeature>)af.Value)[i].Points = f.Points;
                            ((List<fmAlarmFeature>)af.Value)[i].Priority = f.Priority;
                            ((List<fmAlarmFeature>)af.Value)[i].TextOnAlarm = f.TextOnAlarm;
                            ((List<fmAlarmFeature>)af.Value)[i].TextOnNorm = f.TextOnNorm;
                            ((List<fmAlarmFeature>)af.Value)[i].UseTime = f.UseTime;

                            ((List<fmAlarmFeature>)af.Value)[i].useShedule = f.useShedule;
                            ((List<fmAlarmFeature>)af.Value)[i].shedule = f.shedule;
                            ((List<fmAlarmFeature>)af.Value)[i].days_lst = null;
                        }
                    }
                }
            }
            // An IMEI with no list yet gets a new list holding its own freshly loaded instance,
            // unlike the shared instance from addZone. This pass and the next do not look at
            // delete, so IMEIs passed together with delete=true still receive the feature.
            for (i = 0; i < IMEIs.Count; i++)
            {
                if (!AlarmFeatures.ContainsKey(IMEIs[i]))
                {
                    fmAlarmFeature f = new fmAlarmFeature();
                    f.Uid = uid;
                    string res = f.loadFeature(ref conn);
                    if (res == null)
                    {
                        List<fmAlarmFeature> L = new List<fmAlarmFeature>();
                        L.Add(f);
                        AlarmFeatures[IMEIs[i]] = L;
                    }
                }
            }
            //добавляем еще раз, возможно, в зону не вошли новые объекты
            for (i = 0; i < IMEIs.Count; i++)
            {
                if (AlarmFeatures.ContainsKey(IMEIs[i]))
                {
                    bool alreadyListed = false;
                    for (j = 0; j < ((List<fmAlarmFeature>)AlarmFeatures[IMEIs[i]]).Count; j++)
                    {
                        if (((List<fmAlarmFeature>)AlarmFeatures[IMEIs[i]])[j].Uid == uid)
                        {
                            alreadyListed = true;
                            break;
                        }
                    }
                    if (!alreadyListed)
                    {
                        fmAlarmFeature f = new fmAlarmFeature();
                        f.Uid = uid;
                        string res = f.loadFeature(ref conn);
                        if (res == null)
                        {
                            ((List<fmAlarmFeature>)AlarmFeatures[IMEIs[i]]).Add(f);
                        }
                    }
                }
            }

            // Here a refresh replaces the element with a new instance instead of copying fields,
            // so after an update this list no longer shares objects with AlarmFeatures. A uid
            // missing from this list is not added.
            if (AllFeaturesForComposit == null)
                AllFeaturesForComposit = new List<fmAlarmFeature>();
            for (i = 0; i < AllFeaturesForComposit.Count; i++)
            {
                if (AllFeaturesForComposit[i].Uid == uid)
                {
                    if (delete)
                    {
                        AllFeaturesForComposit.Remove(AllFeaturesForComposit[i]);
                        break;
                    }
                    fmAlarmFeature f = new fmAlarmFeature();
                    f.Uid = uid;
                    string res = f.loadFeature(ref conn);
                    if (res == null)
                    {
                        AllFeaturesForComposit[i] = f;
                    }
                }
            }
            //исправляем и для составных
            if (MultAlarmFeatures != null)
            {
                // Matching zonesItems inside each composite zone are swapped for a freshly loaded
                // instance, or on delete the first match in that zone is removed. Without delete
                // the scan continues, so repeated items with the same uid are each reloaded.
                foreach (System.Collections.DictionaryEntry af in MultAlarmFeatures)
                {
                    if (af.Value == null)
                        continue;
                    for (i = 0; i < ((List<fmMultipleZone>)af.Value).Count; i++)
                    {
                        for (j = 0; j < ((List<fmMultipleZone>)af.Value)[i].zonesItems.Count; j++)
                        {
                            if (((List<fmMultipleZone>)af.Value)[i].zonesItems[j].Uid == uid)
                            {
                                if (!delete)
                                {
                                    fmAlarmFeature fm = new fmAlarmFeature();
                                    fm.Uid = uid;
                                    if (fm.loadFeature(ref conn) == null)
                                        ((List<fmMultipleZone>)af.Value)[i].zonesItems[j] = fm;
                                }
                                else
                                {
                                    ((List<fmMultipleZone>)af.Value)[i].zonesItems.Remove(((List<fmMultipleZone>)af.Value)[i].zonesItems[j]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            conn.Close();
        }

        public void updateMultAlarmFeatureInfo(long uid, List<string> IMEIs, List<string> old_IMEIs, bool delete)
        {
            // Same passes as updateAlarmFeatureInfo, applied to composite zones. The body is
            // wrapped in a try that reports through fmServer.OnError and then still reaches
            // conn.Close. An exception stops the remaining passes but keeps the changes already
            // made.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            conn.Open();
            if (MultAlarmFeatures == null)
                MultAlarmFeatures = new System.Collections.Hashtable();
  
            try
            {
                int i, j;
                if (old_IMEIs != null)
                {
                    for (i = 0; i < old_IMEIs.Count; i++)
                    {
                       if (!MultAlarmFeatures.ContainsKey(old_IMEIs[i]))
                           continue;
                        for (j = 0; j < ((List<fmMultipleZone>)MultAlarmFeatures[old_IMEIs[i]]).Count; j++)
                        {
                            // Only the first matching zone per old IMEI is removed before the
                            // break.
                            if (((List<fmMultipleZone>)MultAlarmFeatures[old_IMEIs[i]])[j].Uid == uid)//не факт, что тревога на этом сервере обрабатывает эту зону
                            {
                                ((List<fmMultipleZone>)MultAlarmFeatures[old_IMEIs[i]]).Remove(((List<fmMultipleZone>)MultAlarmFeatures[old_IMEIs[i]])[j]);
                                break;
                            }
                        }
                    }
                }
                // A refresh copies name, state, priority, object uids and both item lists onto the
                // cached instance. zonesItems is replaced wholesale, so per-item refreshes made
                // earlier by updateAlarmFeatureInfo give way to this load.
                foreach (System.Collections.DictionaryEntry af in MultAlarmFeatures)
                {
                    for (i = 0; i < ((List<fmMultipleZone>)af.Value).Count; i++)
                    {
                        if (((List<fmMultipleZone>)af.Value)[i].Uid == uid)//не факт, что тревога на этом сервере обрабатывает эту зону
                        {
                            if (delete)
                            {
                                ((List<fmMultipleZone>)af.Value).Remove(((List<fmMultipleZone>)af.Value)[i]);
                                break;
                            }
                            fmMultipleZone f = new fmMultipleZone();
                            f.Uid = uid;
                            string res = f.loadFeature(ref conn);
                            if (res == null)
                            {
                                ((List<fmMultipleZone>)af.Value)[i].active = f.active;
                                ((List<fmMultipleZone>)af.Value)[i].name = f.name;
                                ((List<fmMultipleZone>)af.Value)[i].objectsUids = f.objectsUids;
                                ((List<fmMultipleZone>)af.Value)[i].prior = f.prior;
                                ((List<fmMultipleZone>)af.Value)[i].agroZonesItems = f.agroZonesItems;
                                ((List<fmMultipleZone>)af.Value)[i].zonesItems = f.zonesItems;
                            }
                        }
                    }
                }

                // With IMEIs null, only the removal and refresh passes run and the zone is
                // attached to no device.
                if (IMEIs != null)
                { 
                    for (i = 0; i < IMEIs.Count; i++)
                    {
                        // A newly seen IMEI gets its own loaded instance in a new one-element
                        // list.
                        if (!MultAlarmFeatures.ContainsKey(IMEIs[i]))
                        {
                            fmMultipleZone f = new fmMultipleZone();
                            f.Uid = uid;
                            string res = f.loadFeature(ref conn);
                            if (res == null)
                            {
                                List<fmMultipleZone> L = new List<fmMultipleZone>();
                                L.Add(f);
                                MultAlarmFeatures[IMEIs[i]] = L;
                            }
                        }
                    }
                    //добавляем еще раз, возможно, в зону не вошли новые объекты
                    for (i = 0; i < IMEIs.Count; i++)
                    {
                        // Attaches the zone to IMEIs whose list existed but lacked this uid; lists
                        // created just above already contain it.
                        if (MultAlarmFeatures.ContainsKey(IMEIs[i]))
                        {
                            bool alreadyListed = false;
                            for (j = 0; j < ((List<fmMultipleZone>)MultAlarmFeatures[IMEIs[i]]).Count; j++)
                            {
                                if (((List<fmMultipleZone>)MultAlarmFeatures[IMEIs[i]])[j].Uid == uid)
                                {
                                    alreadyListed = true;
                                    break;
                                }
                            }
                            if (!alreadyListed)
                            {
                                fmMultipleZone f = new fmMultipleZone();
                                f.Uid = uid;
                                string res = f.loadFeature(ref conn);
                                if (res == null)
                                {
                                    ((List<fmMultipleZone>)MultAlarmFeatures[IMEIs[i]]).Add(f);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            conn.Close();
        }

        public void updateCheckPointFeatureInfo(long uid, List<string> IMEIs, List<string> old_IMEIs, bool delete)
        {
            // Same shape as updateAlarmFeatureInfo, applied to checkpoints, with no try block. The
            // method expects CheckPointFeatures and IMEIs to be non-null.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            conn.Open();
            int i,j;
            if (old_IMEIs != null)
            {
                for (i = 0; i < old_IMEIs.Count; i++)
                {
                    if (CheckPointFeatures.ContainsKey(old_IMEIs[i]))
                    {
                        for (j = 0; j < ((List<fmCheckPointFeature>)CheckPointFeatures[old_IMEIs[i]]).Count; j++)
                        {
                            if (((List<fmCheckPointFeature>)CheckPointFeatures[old_IMEIs[i]])[j].Uid == uid)//не факт, что тревога на этом сервере обрабатывает эту зону
                            {
                                ((List<fmCheckPointFeature>)CheckPointFeatures[old_IMEIs[i]]).Remove(((List<fmCheckPointFeature>)CheckPointFeatures[old_IMEIs[i]])[j]);
                                break;
                            }
                        }
                    }
                }
            }
            // Every device list is scanned. Delete removes the first match per list; otherwise the
            // loaded timing, order and task-end settings are copied onto the existing instance.
            foreach (System.Collections.DictionaryEntry af in CheckPointFeatures)
            {
                for (i = 0; i < ((List<fmCheckPointFeature>)af.Value).Count; i++)
                {
                    if (((List<fmCheckPointFeature>)af.Value)[i].Uid == uid)//не факт, что тревога на этом сервере обрабатывает эту зону
                    {
                        if (delete)
                        {
                            ((List<fmCheckPointFeature>)af.Value).Remove(((List<fmCheckPointFeature>)af.Value)[i]);
                            break;
                        }
                        fmCheckPointFeature f = new fmCheckPointFeature();
                        f.Uid = uid;
                        string res = f.loadFeature(ref conn);
                        if (res == null)
                        {
                            ((List<fmCheckPointFeature>)af.Value)[i].Active = f.Active;
                            ((List<fmCheckPointFeature>)af.Value)[i].ControlArrivalTime = f.ControlArrivalTime;
                            ((List<fmCheckPointFeature>)af.Value)[i].Name = f.Name;
                            ((List<fmCheckPointFeature>)af.Value)[i].ObjectsId = f.ObjectsId;
                            ((List<fmCheckPointFeature>)af.Value)[i].ControlOrder = f.ControlOrder;
                            ((List<fmCheckPointFeature>)af.Value)[i].Points = f.Points;
                            ((List<fmCheckPointFeature>)af.Value)[i].Priority = f.Priority;
                            ((List<fmCheckPointFeature>)af.Value)[i].TextOnAlarm = f.TextOnAlarm;
                            ((List<fmCheckPointFeature>)af.Value)[i].ControlTimeInto = f.ControlTimeInto;

                            ((List<fmCheckPointFeature>)af.Value)[i].EndTaskType = f.EndTaskType;
                            ((List<fmCheckPointFeature>)af.Value)[i].HoursToEnd = f.HoursToEnd;
                            ((List<fmCheckPointFeature>)af.Value)[i].NeedDeactive = f.NeedDeactive;
                            ((List<fmCheckPointFeature>)af.Value)[i].showPointsVisitInfo = f.showPointsVisitInfo;
                        }
                    }
                }
            }
            // IMEIs without a list get a new list holding their own freshly loaded checkpoint.
            for (i = 0; i < IMEIs.Count; i++)
            {
                if (!CheckPointFeatures.ContainsKey(IMEIs[i]))
                {
                    fmCheckPointFeature f = new fmCheckPointFeature();
                    f.Uid = uid;
                    string res = f.loadFeature(ref conn);
                    if (res == null)
                    {
                        List<fmCheckPointFeature> L = new List<fmCheckPointFeature>();
                        L.Add(f);
                        CheckPointFeatures[IMEIs[i]] = L;
                    }
                }
            }
            //добавляем еще раз, возможно, в зону не вошли новые объекты
            for (i = 0; i < IMEIs.Count; i++)
            {
                // Adds the checkpoint to existing lists that lack the uid, loading a separate
                // instance for each such IMEI.
                if (CheckPointFeatures.ContainsKey(IMEIs[i]))
                {
                    bool alreadyListed = false;
                    for (j = 0; j < ((List<fmCheckPointFeature>)CheckPointFeatures[IMEIs[i]]).Count; j++)
                    {
                        if (((List<fmCheckPointFeature>)CheckPointFeatures[IMEIs[i]])[j].Uid == uid)
                        {
                            alreadyListed = true;
                            break;
                        }
                    }
                    if (!alreadyListed)
                    {
                        fmCheckPointFeature f = new fmCheckPointFeature();
                        f.Uid = uid;
                        string res = f.loadFeature(ref conn);
                        if (res == null)
                        {
                            ((List<fmCheckPointFeature>)CheckPointFeatures[IMEIs[i]]).Add(f);
                        }
                    }
                }
            }
            conn.Close();
        }
        /// <summary>
        /// Raised by loadLastPoints once for each object whose newest stored packet parses.
        /// Handlers run synchronously inside that loop.
        /// </summary>
        public delegate void updateObjectPaketsDelegate(fmLastObjectPaketsInfo info);
        public event updateObjectPaketsDelegate updateObjectPaketsEvent;
        
        /// <summary>
        /// Records the newest packet for a device. An existing entry changes only when data.Time is
        /// not earlier than LastCoordTime, so a late packet is dropped. With a stored time of
        /// 12:00:05, a packet at 12:00:03 is ignored and one at 12:00:05 is applied. The entry is
        /// mutated in place, so Status set by updateStatus survives.
        /// </summary>
        public void updateData(LanviNo.Terminal_Paket data, long coordid, string IMEI,fmBindReasonsEnum binding)
        {
            fmLastObjectInfo Info = null;
            LanviNo.LanviNo s = new LanviNo.LanviNo();
            byte[] bytes;
            if (LastInfo.ContainsKey(IMEI))
            {
                Info = (fmLastObjectInfo)LastInfo[IMEI];
                if (Info.LastCoordTime <= data.Time)
                {
                    Info.LastCoordTime = data.Time;
                    // When TranZcoding returns false, paket keeps the previous bytes, so paket can
                    // belong to an earlier packet than LastCoordTime.
                    if (s.TranZcoding(data, out bytes))
                        Info.paket = bytes;
                    // Without GPS data only GPSData and HasGPSData are cleared; Lat and Lon keep
                    // the last known position.
                    if (data.GPSData != null)
                    {
                        Info.GPSData = data.GPSData;
                        Info.Lat = data.GPSData.Latitude;
                        Info.Lon = data.GPSData.Longitude;
                        Info.HasGPSData = true;
                    }
                    else
                    {
                        Info.GPSData = null;
                        Info.HasGPSData = false;
                    }
                    // LastCoordId and Binding are overwritten on every accepted packet.
                    Info.LastCoordId = coordid;
                    Info.Binding = binding;
                    if (data.IOData != null)
                    {
                        Info.HasIOData = true;
                        Info.IOData = data.IOData;
                    }
                    else
                    {
                        Info.IOData = null;
                        Info.HasIOData = false;
                    }
                    // counterPaket is replaced only by packets carrying ExtendedData, so it holds
                    // the last such packet rather than the latest one.
                    if (data.ExtendedData != null)
                        Info.counterPaket = data;
                    LastInfo[IMEI] = Info;
                }
                
            }
            else
            {
                // A first packet for an IMEI is taken without any time check and fills a new entry
                // the same way.
                Info = new fmLastObjectInfo();
                Info.LastCoordTime = data.Time;

                if (s.TranZcoding(data, out bytes))
                    Info.paket = bytes;
                if (data.GPSData != null)
                {
                    Info.GPSData = data.GPSData;
                    Info.Lat = data.GPSData.Latitude;
                    Info.Lon = data.GPSData.Longitude;
                    Info.HasGPSData = true;
                }
                else
                {
                    Info.GPSData = null;
                    Info.HasGPSData = false;
                }
                Info.LastCoordId = coordid;
                Info.Binding = binding;
                if (data.IOData != null)
                {
                    Info.HasIOData = true;
                    Info.IOData = data.IOData;
                }
                else
                {
                    Info.IOData = null;
                    Info.HasIOData = false;
                }
                if (data.ExtendedData != null)
                    Info.counterPaket = data;
                LastInfo[IMEI] = Info;
            }

        }

        public void updateStatus(fmPriorityEnum data, string IMEI)
        {
            // Changes only Status. A new entry made here holds nothing else, so a later updateData
            // compares against whatever LastCoordTime a fresh fmLastObjectInfo has.
            fmLastObjectInfo Info = null;
            if (LastInfo.ContainsKey(IMEI))
            {
                Info = (fmLastObjectInfo)LastInfo[IMEI];
                Info.Status = data;
            }
            else
            {
                Info = new fmLastObjectInfo();
                Info.Status = data;
            }
            LastInfo[IMEI] = Info;
        }

        public void updateBinding(fmBindReasonsEnum reason,double Lat,double Lon, string IMEI)
        {
            // Sets Lat and Lon apart from any packet; the next updateData carrying GPS data
            // overwrites them.
            fmLastObjectInfo Info = null;
            if (LastInfo.ContainsKey(IMEI))
            {
                Info = (fmLastObjectInfo)LastInfo[IMEI];
                Info.Binding = reason;
                Info.Lat = Lat;
                Info.Lon = Lon;
            }
            else
            {
                Info = new fmLastObjectInfo();
                Info.Binding = reason;
                Info.Lat = Lat;
                Info.Lon = Lon;
            }
            LastInfo[IMEI] = Info;
        }


        
        /// <summary>
        /// Загружает последние пакеты всех объектов (нужно после перезапуска сервера)
        /// </summary>
        public void loadLastPoints(ref MySqlConnection conn)
        {
            // Reads every imei from fm_object, then the newest row of that object's fm_t table by
            // eventtime. It raises updateObjectPaketsEvent instead of writing LastInfo. The inner
            // try reports a failing object and moves on; the outer one covers the first query.
            try
            {
            System.Data.DataTable t = new System.Data.DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);
            da.SelectCommand.CommandText = string.Format("select imei from fm_object");
            da.Fill(t);
            LanviNo.LanviNo z = new LanviNo.LanviNo();
            System.Data.DataTable t10 = new System.Data.DataTable();
            for (int i = 0;i < t.Rows.Count;i++)
            {
                try
                {
                // Clearing t10 on each pass ensures Rows[0] belongs to this object and not to the
                // previous one.
                t10.Clear();
                da.SelectCommand.CommandText = string.Format("select uid,eventtime,paket from fm_t{0} order by eventtime desc limit 1",t.Rows[i]["imei"]);
                da.Fill(t10);
                if (t10.Rows.Count > 0) 
                {
                    fmLastObjectPaketsInfo info = new fmLastObjectPaketsInfo();
                    info.coordId = Convert.ToInt64(t10.Rows[0]["uid"]);
                    // A DBNull paket column fails this cast and is reported by the inner catch.
                    byte[] paket = (byte[])t10.Rows[0]["paket"];
                    LanviNo.Terminal_Paket p2;
                    // Objects whose packet does not parse are skipped without raising the event.
                    if (z.Razbor(paket, out p2))
                    {
                        info.lastPaket = p2;
                        if (p2.GPSData != null)
                        {
                            // lastGPSPaket is set only when the newest packet itself has valid
                            // GPS; an older valid fix is not searched for.
                            if (p2.GPSData.State == LanviNo.GPSstate.GPS_valid)
                                info.lastGPSPaket = p2;
                        }
                        info.objectImei = t.Rows[i]["imei"].ToString();
                        if (this.updateObjectPaketsEvent!= null)
                            this.updateObjectPaketsEvent(info);
                    }
                }
                }
                catch (Exception ex) { fmServer.OnError(ex); }
            }
            }
            catch (Exception exp) { fmServer.OnError(exp); }
        }

        /// <summary>
        /// Загрузка всех составных зон. После перезапуска сервера, иначе не смогут рассчитываться составные
        /// </summary>
        public void loadAllCompositFeats(ref MySqlConnection cn)
        {
            //загружаем все составные
            if (AllFeaturesForComposit == null)
                AllFeaturesForComposit = new List<fmAlarmFeature>();
            // Clearing first means a repeated call rebuilds the list instead of appending
            // duplicates.
            AllFeaturesForComposit.Clear();
            try
            {
                // Allowed and forbidden zones (the composite items' zone types) are loaded. Other zones reach this list only
                // through addZone or updates.
                string q10 = string.Format("select uid from fm_alarmfeature where feat_type={0} or feat_type={1}",
                (int)fmAlarmFeatureEnum.AF_AllowZone, (int)fmAlarmFeatureEnum.AF_ForbiddenZone);
                System.Data.DataTable z = new System.Data.DataTable();
                using (MySqlDataAdapter cd = new MySqlDataAdapter(q10, cn))
                {
                    cd.Fill(z);
                }
                // Each uid is loaded into a new instance, separate from those in AlarmFeatures,
                // and kept only when loadFeature returns null. A uid that fails to load is left
                // out silently.
                for (int i = 0; i < z.Rows.Count; i++)
                {
                    fmAlarmFeature f = new fmAlarmFeature();
                    f.Uid = long.Parse(z.Rows[i]["uid"].ToString());
                    if (f.loadFeature(ref cn) == null)
                    {
                        AllFeaturesForComposit.Add(f);
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Сразу после запуска сервера НАДО делать так, чтобы все объекты считались отключенными,
        /// те, у кого наступило время пакета, подключаются? в BeginDataPacket
        /// </summary>
        public void checkToDisconnectTerminals(ref MySqlConnection conn)
        {
            // Only devices that already have a LastInfo entry and a parseable stored paket are
            // passed to AlarmOnDisconnect, so LastInfo must be filled before this call for it to
            // act. Each object has its own try, so one failure does not stop the rest.
            if (Objects == null)
                return;
            LanviNo.LanviNo z = new LanviNo.LanviNo();
            foreach (System.Collections.DictionaryEntry d in Objects)
            {
                try
                {
                    fmObject obj = (fmObject)d.Value;
                    if (obj == null)
                    {
                        continue;
                    }
                    if (!LastInfo.ContainsKey(obj.IMEI)) //ничего не знаем об объекте
                    {
                        continue;
                    }
                    // The last coordinate id and time from LastInfo are passed on with the packet
                    // type, so the alarm refers to the last packet received before the restart.
                    long LastCoordId = ((fmLastObjectInfo)LastInfo[obj.IMEI]).LastCoordId;
                    DateTime LastCoordTime = ((fmLastObjectInfo)LastInfo[obj.IMEI]).LastCoordTime;
                    byte[] lastP = ((fmLastObjectInfo)LastInfo[obj.IMEI]).paket;
                    LanviNo.Terminal_Paket p = null;
                    //последний пакет
                    bool res = false;
                    // Entries created only by updateStatus or updateBinding may hold no paket;
                    // whenever Razbor returns false the object is skipped.
                    res = z.Razbor(lastP, out p);
                    if (!res)
                        continue;
                    obj.AlarmOnDisconnect(ref conn, LastCoordId, LastCoordTime, p.PakType);
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                }
            }
        }

        private void beginDisconnectAlarm(ref MySqlConnection conn, fmObject obj)
        {
        }

        public void endDisconnectAlarm(ref MySqlConnection conn, fmObject obj, long coordId, DateTime time)
        {
        }
    }
}
