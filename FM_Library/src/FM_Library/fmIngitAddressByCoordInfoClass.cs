using System;

namespace FM_Library
{
    /// <summary>
    /// Запрос адреса по координатам к локальной службе Ingit (XML)
    /// </summary>
    [Serializable]
    public class fmIngitAddressByCoordInfoClass
    {
        public double Lat;
        public double Lon;
    }
}
