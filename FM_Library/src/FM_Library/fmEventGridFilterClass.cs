/*
 * Filters a list of fmAlarms by event type, by object and sensor, by priority and by time, and
 * stores the filter settings in an XML file. filterEvents runs these four steps in that order,
 * each taking the list the previous step returned. An empty EventTypes, Objects or Priorities list
 * makes that step pass its input through unchanged, while the time step is always applied.
 * fmFilterGridObjectClass pairs an object uid with the sensor uids allowed for it. saveFilter and
 * loadFilter round-trip the public fields through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;

namespace FM_Library
{
    [Serializable]
    [XmlRoot]
    public class fmFilterGridObjectClass
    {
        /// <summary>
        /// Object uid matched against fmAlarms.ObjectId. An empty SensorUids list lets every sensor
        /// alarm of that object pass.
        /// </summary>
        public long Uid = 0;
        public List<long> SensorUids = new List<long>();
    }

    /// <summary>
    /// Класс фильтра для журнала событий
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class fmEventGridFilterClass
    {
        /// <summary>
        /// Lower bound on ATime. If it is never set it stays DateTime.MinValue, so every alarm
        /// passes it.
        /// </summary>
        public DateTime SinceTime;
        public DateTime ToTime;
        public string FilterName;

        /// <summary>
        /// When true, ToTime also bounds ZTime; when false, ToTime is ignored.
        /// </summary>
        public bool UseSecondTime = false;

        public List<fmPriorityEnum> Priorities = new List<fmPriorityEnum>();
        public List<fmFilterGridObjectClass> Objects = new List<fmFilterGridObjectClass>();
        public List<fmAlarmTypeEnum> EventTypes = new List<fmAlarmTypeEnum>();

        public fmEventGridFilterClass() { }

        /// <summary>
        /// Фильтр событий
        /// </summary>
        /// <param name="alarms">Все тревоги, полученные по группам объектов</param>
        /// <returns>Отфильтрованные тревоги</returns>
        public List<fmAlarms> filterEvents(List<fmAlarms> alarms)
        {
            List<fmAlarms> als = new List<fmAlarms>();

            als = filterTypes(alarms);
            als = filterObjects(als);
            als = filterPriority(als);
            als = filterTimes(als);

            return als;
        }

        /// <summary>
        /// Keeps alarms whose ObjectId is one of the listed uids, then hands the survivors to
        /// filterSensors. An empty Objects list returns the input list itself and skips the sensor
        /// check.
        /// </summary>
        private List<fmAlarms> filterObjects(List<fmAlarms> alarms)
        {
            List<fmAlarms> als = new List<fmAlarms>();

            if (Objects.Count == 0)
                return alarms;

            List<long> uids = new List<long>();

            for (int i = 0; i < Objects.Count; i++)
            {
                uids.Add(Objects[i].Uid);
            }

            for (int i = 0; i < alarms.Count; i++)
            {
                if (uids.Contains(alarms[i].ObjectId))
                    als.Add(alarms[i]);

            }

            als = filterSensors(als);
            return als;
        }

        /// <summary>
        /// Only AT_Sensor alarms are checked here, and the first Objects entry with the alarm's
        /// ObjectId decides. The alarm passes if that entry has no sensors or lists the alarm's
        /// SensorId. For example, an entry with uid 7 and sensors {3} keeps a sensor alarm of
        /// object 7 with SensorId 3 and drops one with SensorId 4. A sensor alarm with no matching
        /// entry is dropped.
        /// </summary>
        private List<fmAlarms> filterSensors(List<fmAlarms> alarms)
        {
            List<fmAlarms> als = new List<fmAlarms>();

            for (int i = 0; i < alarms.Count; i++)
            {
                if (alarms[i].Flag != fmAlarmTypeEnum.AT_Sensor)
                {
                    als.Add(alarms[i]);
                    continue;
                }

                for (int j = 0; j < Objects.Count; j++)
                {
                    if (alarms[i].ObjectId == Objects[j].Uid)
                    {
                        if (Objects[j].SensorUids.Count == 0)
                        {
                            als.Add(alarms[i]);
                            break;
                        }

                        List<long> uids = new List<long>();
                        uids.AddRange(Objects[j].SensorUids);

                        if (uids.Contains(alarms[i].SensorId))
                        {
                            als.Add(alarms[i]);
                        }
                        break;
                    }
                }
            }

            return als;

        }

        private List<fmAlarms> filterPriority(List<fmAlarms> alarms)
        {
            List<fmAlarms> als = new List<fmAlarms>();

            if (Priorities.Count == 0)
                return alarms;

            for (int i = 0; i < alarms.Count; i++)
            {
                if (Priorities.Contains(alarms[i].Priority))
                    als.Add(alarms[i]);
            }

            return als;
        }

        /// <summary>
        /// AT_CheckPoint alarms are told apart by their text. Selecting AT_CheckPoint keeps those
        /// containing "Выполнение задания", AT_CheckPointInfo keeps those containing "Посещение
        /// точки", and AT_AlarmCheckPoint keeps those containing neither phrase. Such an alarm is
        /// never matched on its own flag; any other alarm passes when its Flag is in EventTypes.
        /// </summary>
        private List<fmAlarms> filterTypes(List<fmAlarms> alarms)
        {
            List<fmAlarms> als = new List<fmAlarms>();

            if (EventTypes.Count == 0)
                return alarms;

            for (int i = 0; i < alarms.Count; i++)
            {
                if (alarms[i].Flag == fmAlarmTypeEnum.AT_CheckPoint)
                { 
                    if (EventTypes.Contains(fmAlarmTypeEnum.AT_CheckPoint))
                    {
                        if (alarms[i].AlarmText.Contains("Выполнение задания"))
                            als.Add(alarms[i]);
                    }
                    
                    if (EventTypes.Contains(fmAlarmTypeEnum.AT_CheckPointInfo))
                    {
                        if (alarms[i].AlarmText.Contains("Посещение точки"))
                            als.Add(alarms[i]);
                    }

                    if (EventTypes.Contains(fmAlarmTypeEnum.AT_AlarmCheckPoint))
                    {
                        if (!alarms[i].AlarmText.Contains("Выполнение задания") && !alarms[i].AlarmText.Contains("Посещение точки"))
                            als.Add(alarms[i]);
                    }
                }
                else if (EventTypes.Contains(alarms[i].Flag))
                {
                    als.Add(alarms[i]);
                }
            }

            return als;
        }

        /// <summary>
        /// With UseSecondTime, SinceTime 08:00 and ToTime 18:00, an alarm from 09:00 to 19:00 is
        /// dropped because ZTime exceeds ToTime. Without UseSecondTime the same alarm is kept,
        /// since only ATime is compared.
        /// </summary>
        private List<fmAlarms> filterTimes(List<fmAlarms> alarms)
        {
            List<fmAlarms> als = new List<fmAlarms>();

            for (int i = 0; i < alarms.Count; i++)
            {
                if (UseSecondTime)
                {
                    if (alarms[i].ATime >= SinceTime && alarms[i].ZTime <= ToTime)
                        als.Add(alarms[i]);
                }
                else
                {
                    if (alarms[i].ATime >= SinceTime)
                        als.Add(alarms[i]);
                }
                
            }

            return als;

        }

        /// <summary>
        /// Метод сохранения фильтра в файле
        /// </summary>
        /// <param name="file">Полный путь к файлу</param>
        /// <returns>Результат выполнения</returns>
        public bool saveFilter(string file)
        {
            bool res = false;

            try
            {
                // The old file is deleted first, so the append below writes the whole XML into a
                // new file instead of adding to old content.
                if (File.Exists(file))
                    File.Delete(file);

                // Serializes to a string with invariant culture. Any exception while serializing
                // or writing is swallowed and reported only as false.
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                StringBuilder builder = new StringBuilder();
                StringWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);

                serializer.Serialize(writer, this);

                string xmlStr = builder.ToString();
                File.AppendAllText(file, xmlStr);
                res = true;
            }
            catch
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Метод загрузки фильтра из файла
        /// </summary>
        /// <param name="file">Полный путь к файлу</param>
        /// <returns>Результат загрузки</returns>
        public bool loadFilter(string file)
        {
            bool res = false;

            try
            {
                // A missing file returns false and leaves the current settings as they are.
                if (!File.Exists(file))
                    return false;

                string sourceFile = File.ReadAllText(file);

                StringReader reader = new StringReader(sourceFile);
                // DTD processing is prohibited and no resolver is set. A file containing a DTD
                // therefore makes Deserialize throw, and the method returns false.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;

                XmlSerializer deser = new XmlSerializer(this.GetType());
                fmEventGridFilterClass filter = (fmEventGridFilterClass)deser.Deserialize(XmlReader.Create(reader, settings));

                // Fields are copied only after deserialization succeeds, so a failed load leaves
                // this instance unchanged. The lists are taken over from the deserialized object,
                // not merged with the current ones.
                this.EventTypes = filter.EventTypes;
                this.Objects = filter.Objects;
                this.Priorities = filter.Priorities;
                this.SinceTime = filter.SinceTime;
                this.ToTime = filter.ToTime;
                this.UseSecondTime = filter.UseSecondTime;
                this.FilterName = filter.FilterName;

                res = true;
            }
            catch
            {
                res = false;
            }

            return res;
        }

    }
}
