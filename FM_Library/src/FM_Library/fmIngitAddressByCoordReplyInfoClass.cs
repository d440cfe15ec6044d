using System;

namespace FM_Library
{
    /// <summary>
    /// Ответ службы Ingit: адрес по координатам (XML)
    /// </summary>
    [Serializable]
    public class fmIngitAddressByCoordReplyInfoClass
    {
        public string address = "";
    }
}
