using System;
using System.Collections.Generic;

namespace FM_Library
{
    /// <summary>
    /// Ответ на периодический опрос клиента: положения объектов, тревоги, изменения и сообщения
    /// </summary>
    [Serializable]
    public class fmUpdateInfoToClientClass
    {
        public List<fmGPSInfo> GPSInfo = new List<fmGPSInfo>();
        public List<fmAlarms> newAlarms = new List<fmAlarms>();
        public List<fmAlarms> editedAlarms = new List<fmAlarms>();
        public List<long> oldAlarmsId = new List<long>();
        public List<fmUpdatedObjectsInfoClass> updateInfo = new List<fmUpdatedObjectsInfoClass>();
        public List<string> messages = new List<string>();
    }
}
