using System;

namespace FM_Library
{
    /// <summary>
    /// Ответ службы Ingit: координаты адреса (XML)
    /// </summary>
    [Serializable]
    public class fmIngitAddressReplyInfoClass
    {
        public double Lat;
        public double Lon;
    }
}
