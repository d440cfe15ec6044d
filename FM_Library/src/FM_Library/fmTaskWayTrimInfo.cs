using System;

namespace FM_Library
{
    /// <summary>
    /// The times have no initializer, so unassigned ones read as DateTime.MinValue, and status
    /// reads as the enum's zero value.
    /// </summary>
    [Serializable()]
    public class fmTaskWayTrimInfo
    {
        public string name;             // имя задачи
        public string objName;          // имя объекта мониторинга
        public DateTime start;          // время начала работы объекта над задачей
        public DateTime stop;           // время окончания работы объекта над задачей
        public fmTaskWayStatusEnum status;  // статус выполнения работы
        public long uid;                    // Uid задачи
        public long objUId;                // Uid объекта мониторинга
        public fmTaskWayTrimInfo()
        {
        }
    }
}
