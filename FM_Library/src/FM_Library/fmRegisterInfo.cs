/*
 * Holds the owner registration fields and keeps them as XML in owner.cfg in the application's
 * startup folder. save serializes the object and replaces any earlier file. load reads the file
 * into a separate instance and copies the five fields into this one. Exceptions from both go to
 * fmServer.OnError and give false; a missing file also gives false and keeps the current values.
 */
using System;


using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FM_Library
{
    /// <summary>
    /// Описывает класс с регистрационной информацией пользователя
    /// </summary>
    [Serializable]
    public class fmRegisterInfo
    {
        /// <summary>
        /// Empty-string defaults make each field appear as an empty element in the saved XML,
        /// whereas XmlSerializer leaves null strings out.
        /// </summary>
        public string company = "";
        public string server = "";
        public string fio = "";
        public string phone = "";
        public string email = "";

        public fmRegisterInfo()
        {
            // The local host name is only a default: load replaces it with the stored value, so a
            // file written on another machine brings that machine's name.
            server = System.Net.Dns.GetHostName();
        }


        /// <summary>
        /// Сохраняет настройки в файл конфигурации
        /// </summary>
        /// <returns>В случае успешного сохранения возвращает true, иначе false</returns>
        public bool save()
        {
            bool result = false;
            try
            {
                string pathConfig = System.Windows.Forms.Application.StartupPath + "\\owner.cfg";
                FileStream fs = new FileStream(pathConfig, System.IO.FileMode.Create);
                XmlSerializer xs = new XmlSerializer(typeof(fmRegisterInfo));
                xs.Serialize(fs, this);
                fs.Close();
                result = true;
            }
            catch (Exception ex)
            {
                // result keeps its initial false here.
                fmServer.OnError(ex);
            }
            return result;
        }

        /// <summary>
        /// Загружает конфигурационные настройки из файла конфигурации
        /// </summary>
        /// <returns>Возвращает true в случае успешной загрузки, иначе - false</returns>
        public bool load()
        {
            bool result = false;
            try
            {
                string pathConfig = System.Windows.Forms.Application.StartupPath + "\\owner.cfg";
                if (System.IO.File.Exists(pathConfig))
                {
                    FileStream fs = new FileStream(pathConfig, System.IO.FileMode.Open);
                    XmlSerializer xs = new XmlSerializer(typeof(fmRegisterInfo));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // A DTD in the file makes Deserialize throw, so load returns false.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    XmlReader reader = XmlReader.Create(fs, settings);
                    fmRegisterInfo __RInfo = (fmRegisterInfo)xs.Deserialize(reader);
                    reader.Close();
                    fs.Close();
                    // Every field must be copied here; a field left out keeps its constructor
                    // value after load.
                    company = __RInfo.company;                                     
                    email = __RInfo.email;                    
                    fio = __RInfo.fio;                    
                    phone = __RInfo.phone;
                    server = __RInfo.server;                                     
                    result = true;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = false;
            }
            return result;
        } // load()
    }
}
