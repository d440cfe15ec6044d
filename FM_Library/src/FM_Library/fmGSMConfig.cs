/*
 * Holds the GSM server settings and keeps them as XML in gsm.cfg in the application's startup
 * folder. saveConfig serializes the whole object and replaces any earlier file. loadConfig reads
 * the file into a separate instance and copies each field into this one, so callers already
 * holding this object see the loaded values. Both report exceptions through fmServer.OnGSMError
 * and return false; a missing file also gives false and leaves the current values.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FM_Library
{
    /// <summary>
    /// Описывает класс с конфигурационными настройками для GSM-сервера
    /// </summary>
    [Serializable]
    public class fmGSMConfig
    {
        public string COMPortName;

        /// <summary>
        /// Field initializers are the values used when gsm.cfg is absent, and also when the file
        /// lacks an element, since the deserializer starts from a new instance.
        /// </summary>
        public int Speed = 115200;

        public int Interval = 1;

        public SMS_Source SMSSource = SMS_Source.MEMORY;

        public bool StartWithServer = false;

        public bool flowControl = false;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public fmGSMConfig()
        {

        }

        /// <summary>
        /// Сохраняет настройки в файл конфигурации
        /// </summary>
        /// <returns>В случае успешного сохранения возвращает true, иначе false</returns>
        public bool saveConfig()
        {
            bool result = false;
            try
            {
                string pathConfig = System.Windows.Forms.Application.StartupPath + "\\gsm.cfg";
                // FileMode.Create truncates an existing file before writing.
                FileStream fs = new FileStream(pathConfig, System.IO.FileMode.Create);
                XmlSerializer xs = new XmlSerializer(typeof(fmGSMConfig));
                xs.Serialize(fs, this);
                fs.Close();
                result = true;
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Загружает конфигурационные настройки из файла конфигурации
        /// </summary>
        /// <returns>Возвращает true в случае успешной загрузки, иначе - false</returns>
        public bool loadConfig()
        {
            bool result = false;
            try
            {
                string pathConfig = System.Windows.Forms.Application.StartupPath + "\\gsm.cfg";
                if (System.IO.File.Exists(pathConfig))
                {
                    FileStream fs = new FileStream(pathConfig, System.IO.FileMode.Open);
                    XmlSerializer xs = new XmlSerializer(typeof(fmGSMConfig));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // A file that contains a DTD makes Deserialize throw, which ends in the catch
                    // and a false result.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    XmlReader reader = XmlReader.Create(fs, settings);
                    fmGSMConfig _GSMConfig = (fmGSMConfig)xs.Deserialize(reader);
                    reader.Close();
                    fs.Close();
                    // A field added to the class must also be copied here, or loadConfig will not
                    // restore it.
                    COMPortName = _GSMConfig.COMPortName;
                    Speed = _GSMConfig.Speed;
                    Interval = _GSMConfig.Interval;
                    SMSSource = _GSMConfig.SMSSource;
                    StartWithServer = _GSMConfig.StartWithServer;
                    flowControl = _GSMConfig.flowControl;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnGSMError(ex);
                result = false;
            }
            return result;
        } // load()
    }
}
