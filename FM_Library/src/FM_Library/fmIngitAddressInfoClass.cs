using System;

namespace FM_Library
{
    /// <summary>
    /// Запрос координат по адресу к локальной службе Ingit (XML)
    /// </summary>
    [Serializable]
    public class fmIngitAddressInfoClass
    {
        public string address = "";
    }
}
