using System;

namespace FM_Library
{
    /// <summary>
    /// Ответ службы Ingit на проверку связи (XML)
    /// </summary>
    [Serializable]
    public class fmIngitPingReplyInfoClass
    {
        public bool ping;
    }
}
