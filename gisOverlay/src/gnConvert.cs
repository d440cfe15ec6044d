/*
 * Writes a car's stored route points (`BOs`) to a file, either as an OziExplorer PLT track or as a
 * KML line string. Any existing file is replaced. Both methods walk the points in list order and
 * format coordinates with the en-US culture, so the decimal separator is always a dot. Every
 * exception is swallowed, so a failure leaves a partial file or none, and nothing reports it.
 */
using System;
using System.IO;
using System.Xml.Serialization;


namespace gisOverlay
{
    public static class gnConvert
    {
        //конветрация автомобиля в PLT формат
        public static void ConvertToPLT(gnCar Obj, long ID, string FileName)
        {
            try
            {
                FileStream myFile;
                // Both branches end up with an empty file, because FileMode.Create truncates an
                // existing one.
                if (!File.Exists(FileName))
                {
                    myFile = File.Create(FileName);
                }
                else
                {
                    myFile = new FileStream(FileName, FileMode.Create);
                }

                StreamWriter myW = new StreamWriter(myFile);

                myW.WriteLine("OziExplorer Track Point File Version 2.1");

                /*"WGS 84" - координатная сетка трека. 
                 * Существуют и другие координатные сетки (Pulkovo 1942 или Pulkovo 1942(58) ),
                 * но, думаю, "WGS 84" оптимальный вариант для загрузок треков с GPS.
                 */
                myW.WriteLine("WGS 84");

                myW.WriteLine("Altitude is in Feet");
                myW.WriteLine("Reserved 3");


                // Packs the colour into one integer as R·65536 + G·256 + B; for example, pure red
                // (255,0,0) gives 16711680.
                int RouteColor = Obj.RouteColor.R * 256 * 256 + Obj.RouteColor.G * 256 + Obj.RouteColor.B;
                myW.WriteLine("0,3," + RouteColor.ToString() + ",ZenlaTor Track,0,0,0,0");

                myW.WriteLine("0");


                if (Obj.BOs.Count > 0)
                {
                    string str;

                    foreach (gnRoutePoint rp in Obj.BOs)
                    {
                        str = "";

                        // With a "###.########" format, 55.75 prints as "55.75", and a value of
                        // exactly 0 prints as an empty string because '#' never shows a lone zero.
                        str = str + rp.Paket.GPSData.Latitude.ToString("###.########" ,new System.Globalization.CultureInfo("en-US")) + ",";

                        str = str + rp.Paket.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US")) + ",";

                        str = str + "0,";

                        double alt = -777;

                        // Multiplies metres by 3.2808399 to get feet, matching the "Altitude is in
                        // Feet" header; 100 m gives 328.08399, which is floored to 328.
                        alt = 3.2808399 * rp.Paket.GPSData.Altitude;

                        str = str + Math.Floor(alt).ToString("#####") + ",";

                        double od;
                        od = 0;
                        // The OLE Automation date is a day count with the time of day as its
                        // fraction, written here with up to seven decimals.
                        od = rp.Paket.Time.ToOADate();

                        str = str + od.ToString("#####.#######", new System.Globalization.CultureInfo("en-US")) +",";

                        // With the en-US culture, "MMM" writes an English month abbreviation such
                        // as "Jan".
                        str = str + rp.Paket.Time.ToString("yyyy-MMM-dd", new System.Globalization.CultureInfo("en-US")) + ",";
                        str = str + rp.Paket.Time.ToString("HH:mm:ss", new System.Globalization.CultureInfo("en-US"));
                        

                        myW.WriteLine(str);
                    }
                }

                // Closing the writer flushes the buffered lines before the stream is closed.
                myW.Close();
                myFile.Close();

            }
            catch
            {         
            }
        }


        static public void ConvertToKML(gnCar Obj, long ID, string FileName)
        {
            try
            {

                FileStream myFile;
                if (!File.Exists(FileName))
                {
                    myFile = File.Create(FileName);
                }
                else
                {
                    myFile = new FileStream(FileName, FileMode.Create);
                }

                StreamWriter myW = new StreamWriter(myFile);

                myW.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                myW.WriteLine("<kml>");
                myW.WriteLine("<Folder>");
                myW.WriteLine("<name>ZenlaTor Track</name>");
                myW.WriteLine("<Placemark>");

                myW.WriteLine("<Style id=\"Senior\">");
                myW.WriteLine("<LineStyle>");

                // The line colour is written as the ARGB value in uppercase hex, alpha first, with
                // no leading zeros.
                myW.WriteLine("<color>" + Obj.RouteColor.ToArgb().ToString("X") + "</color>");

                myW.WriteLine("<width>3</width>");

                myW.WriteLine("</LineStyle>");
                myW.WriteLine("</Style>");
                myW.WriteLine("<LineString>");
                myW.WriteLine("<coordinates>");

                if (Obj.BOs.Count > 0)
                {
                    string str;

                    foreach (gnRoutePoint rp in Obj.BOs)
                    {
                        str = "";

                        // KML tuples put longitude before latitude. The altitude stays in metres,
                        // floored, and each tuple ends with a comma.
                        str = str + rp.Paket.GPSData.Longitude.ToString("###.########", new System.Globalization.CultureInfo("en-US")) + ",";

                        str = str + rp.Paket.GPSData.Latitude.ToString("###.########", new System.Globalization.CultureInfo("en-US")) + ",";

                        double alt = -777;

                        alt = rp.Paket.GPSData.Altitude;

                        str = str + Math.Floor(alt).ToString("#####") + ",";

                        myW.WriteLine(str);
                    }
                }

                // The elements are closed in the reverse order in which they were opened.
                myW.WriteLine("</coordinates>");
                myW.WriteLine("</LineString>");
                myW.WriteLine("</Placemark>");
                myW.WriteLine("</Folder>");
                myW.WriteLine("</kml>");
                myW.Close();
                myFile.Close();

            }
            catch
            {

            }
        }
    }
}
