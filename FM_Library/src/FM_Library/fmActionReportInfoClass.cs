using System;
using System.Collections.Generic;

namespace FM_Library
{
    [Serializable()]
    public class fmActionReportInfoClass
    {
        public long ObjUID;             // идентификатор объекта мониторинга
        /// <summary>
        /// Starts as an empty, non-null list, so stops can be added without a null check.
        /// </summary>
        public List<fmActionInfo> actions = new List<fmActionInfo>();  // операции
        /// <summary>
        /// конструктор, создает новый экземпляр класса
        /// </summary>
        public fmActionReportInfoClass()
        {
        }
    }
}
