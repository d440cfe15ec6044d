using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace FM_Library
{
    /// <summary>
    /// Настройки передачи треков в Яндекс.Пробки (файл yandex.cfg в папке сервера, XML этого класса)
    /// </summary>
    [Serializable]
    public class fmYandexConfigClass
    {
        /// <summary>
        /// Период отправки, с
        /// </summary>
        public int period = 60;
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        public string clid = "";
        /// <summary>
        /// Отправлять на тестовый адрес
        /// </summary>
        public bool testSend = true;

        /// <summary>
        /// Читает yandex.cfg; false - файла нет или он не читается
        /// </summary>
        public bool loadConfig()
        {
            string path = Application.StartupPath + "\\yandex.cfg";
            if (!File.Exists(path))
                return false;
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    fmYandexConfigClass cfg = (fmYandexConfigClass)new XmlSerializer(typeof(fmYandexConfigClass)).Deserialize(sr);
                    period = cfg.period;
                    clid = cfg.clid;
                    testSend = cfg.testSend;
                }
                return period > 0;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                return false;
            }
        }
    }
}
