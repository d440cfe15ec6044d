/*
 * Turns a latitude/longitude pair into text through the GeoNames web service. getAddress names the
 * nearest place with its enclosing regions on one comma-separated line, preferring Russian names.
 * getWeather formats the nearest weather observation as a multi-line report. The two methods share
 * no state.
 */
using System;
using System.Collections.Generic;
using BenjaminSchroeter.GeoNames;

namespace FM_Library
{
  public class fmAddrFromLocClass
  {
    public fmAddrFromLocClass()
    {

    }

    public string getAddress(double Lat, double Lon)
    {
      string resulAdr = "Не определен";

      try
      {
        // The service takes decimal coordinates, so the doubles are cast first; a NaN or
        // out-of-range double throws here and yields the default text.
        decimal LatitudeForClass = (decimal)Lat;
        decimal LongitudeForClass = (decimal)Lon;

        string[] ff = new string[0];
        string[] ff2 = new string[0];

        Geoname geoname = GeoNamesOrgWebservice.FindNearby(LatitudeForClass, LongitudeForClass, ff, ff2);


        if (geoname == null)
          return resulAdr;

        IEnumerable<Geoname> collArray = geoname.Hierarchy();

        List<string> endArray = new List<string>();
        foreach (Geoname item in collArray)
        {
          // Entries named Earth or with feature code CONT are skipped, so no planet or continent
          // level appears in the result.
          if (item.Name == "Earth" || item.Fcode == "CONT")
            continue;

          string tmpLang = null;
          string tmpLang1 = null;
          // Among several names in one language the last one seen wins; a non-empty Russian name
          // is used first, then any English one, then the entry's own name.
          foreach (AlternateName itemName in item.AlternateNames())
          {
            if (itemName.Language == "ru")
            {
              tmpLang = itemName.Name;
            }
            if (itemName.Language == "en")
            {
              tmpLang1 = itemName.Name;
            }
          }
          if (!String.IsNullOrEmpty(tmpLang))
            endArray.Add(tmpLang);
          else if (tmpLang1 != null)
            endArray.Add(tmpLang1);
          else
            endArray.Add(item.Name);

        }

        if (endArray.Count > 0)
          resulAdr = "";
        // Names are joined in reverse order with a comma after all but the last: a hierarchy
        // yielding A, B, C gives "C, B, A".
        for (int i = endArray.Count - 1; i >= 0; i--)
        {
          if (i == 0)
            resulAdr += endArray[i];
          else
            resulAdr = resulAdr + endArray[i] + ", ";
        }

      }
      catch (Exception)
      {
        resulAdr = "Не определен";
      }

      return resulAdr;
    }
    public string getWeather(double Lat, double Lon)
    {
      string resulAdr = "Не определенa";

      decimal wLatitudeForClass = (decimal)Lat;
      decimal wLongitudeForClass = (decimal)Lon;
      // Unlike getAddress, nothing here catches an exception from the casts or the service call.
      WeatherObservation objWheater = GeoNamesOrgWebservice.FindNearbyWeather(wLatitudeForClass, wLongitudeForClass);
      if (objWheater == null)
        return resulAdr;

      string dir = "С";
      // Eight 45-degree sectors are centred on the compass points, so 100 degrees gives east;
      // below 22.5 or from 337.5 up the direction stays north.
      if (objWheater.WindDirection >= 22.5M && objWheater.WindDirection < 67.5M)
        dir = "СВ";
      if (objWheater.WindDirection >= 67.5M && objWheater.WindDirection < 112.5M)
        dir = "В";
      if (objWheater.WindDirection >= 112.5M && objWheater.WindDirection < 157.5M)
        dir = "ЮВ";
      if (objWheater.WindDirection >= 157.5M && objWheater.WindDirection < 202.5M)
        dir = "Ю";
      if (objWheater.WindDirection >= 202.5M && objWheater.WindDirection < 247.5M)
        dir = "ЮЗ";
      if (objWheater.WindDirection >= 247.5M && objWheater.WindDirection < 292.5M)
        dir = "З";
      if (objWheater.WindDirection >= 292.5M && objWheater.WindDirection < 337.5M)
        dir = "СЗ";
      if (objWheater.WindDirection >= 337.5M)
        dir = "С";

      resulAdr = String.Format("Погода на {0}\nТемпература: {1}°C\nУсловия: {2}\nВетер: {3}, {4} м/с\nВлажность: {5}%",
        objWheater.ObservationTime.ToLocalTime().ToString("d MMMM H:mm"),
        objWheater.Temperature,
        objWheater.WeatherCondition,
        dir,
        objWheater.WindSpeed,
        objWheater.Humidity
        );

      return resulAdr;
    }
  }
}
