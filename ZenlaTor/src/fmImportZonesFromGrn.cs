using System;
using System.Collections.Generic;
using System.IO;

namespace ZenlaTor
{
    /// <summary>
    /// Импорт границ участков в формате GeoLab из файла grn
    /// </summary>
    public class fmImportZonesFromGrn
    {
        /// <summary>
        /// Импорт границ участков в формате GeoLab из файла grn
        /// </summary>
        /// <param name="fileName">Путь к файлу</param>
        /// <param name="lats">Массив широт</param>
        /// <param name="lons">Массив долгот</param>
        /// <returns>Сообщение об ошибке, или null если все нормально</returns>
        public static string import(string fileName, out List<double> lats, out List<double> lons)
        {
            string error = null;
            // The lists are created before the existence check, so callers get non-null lists even
            // when an error message is returned.
            lats = new List<double>();
            lons = new List<double>();

            if (!File.Exists(fileName)) return "Файл не найден";

            try
            {
                string[] strArr = File.ReadAllLines(fileName);

                for (int i = 0; i < strArr.Length; i++)
                {
                    // Header lines are recognised case-insensitively by this marker and skipped.
                    if (strArr[i].ToUpper().Contains("AGRO-MAP")) continue;
                    string str = strArr[i];

                    string[] strArr1 = str.Split(',');

                    // первый элемент это широта
                    string s = strArr1[0];
                    int i1 = 1;

                    if (s.Contains("S")) i1 = -1;
                    lats.Add(i1 * Convert.ToDouble(s.Remove(0, 1).Replace(".", ",")));

                    // второй элемент это долгота
                    s = strArr1[1];
                    i1 = 1;

                    if (s.Contains("W")) i1 = -1;
                    lons.Add(i1 * Convert.ToDouble(s.Remove(0, 1).Replace(".", ",")));
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
                // On any failure the lists keep the points parsed before the bad line.
                error = ex.Message;
            }

            return error;
        }
    }
}
