/*
 * Turns the objects found under the cursor into one tooltip string. Nothing in this class adds to
 * the public lists; callers put the hit objects in them. isTT reports whether any of them is set.
 * fillTT reads the same lists in a fixed priority and calls the canvas for car and coordinate
 * details. getStoppedCars and getStoppedInfo are helpers of fillTT that share two private lists,
 * so getStoppedCars must run before getStoppedInfo is asked about a car. Errors are either logged
 * through the canvas or returned as marker text, never thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FM_Library;
using LanviNo;

namespace gisOverlay
{
   /// <summary>
   /// Collects the objects under the cursor and builds one tooltip text from them.
   /// </summary>
   public class gnToolTip
    {
        /// <summary>
        /// canva is used for logging and for the car and coordinate info text. isTT and the stop
        /// helpers check it for null before logging, but fillTT calls it directly for a selected
        /// point, single cars, single route points and the multi-point listing. A null there ends
        /// in the catch text.
        /// </summary>
        public gisCanva canva;
        public string TTtext = "";
        /// <summary>
        /// Holds gnRoutePoint objects. Every cast and foreach in this class assumes that element
        /// type, and any other type lands in a catch.
        /// </summary>
        public ArrayList TTRoutes = new ArrayList();
        /// <summary>
        /// Holds gnCar objects. A count of exactly 1 gives full object info, while 2 or more give a
        /// name list.
        /// </summary>
        public ArrayList TTCars = new ArrayList();
        /// <summary>
        /// Holds gnAlarmZone objects, read only by fillTT.
        /// </summary>
        public ArrayList TTAZs = new ArrayList();
        /// <summary>
        /// Holds gnAgroZone objects, read only by fillTT.
        /// </summary>
        public ArrayList TTAgroZs = new ArrayList();
        public List<gnPoint> TTSPs = new List<gnPoint>();
        /// <summary>
        /// When set, fillTT returns only this point's coordinate info and ignores every list.
        /// </summary>
        public gnRoutePoint selectedRP = null;

        /// <summary>
        /// fillTT adds a trace line only when TTT.SelectedPoint is set, and that value comes from
        /// gnTrace.IsSel.
        /// </summary>
        public gnTrace TTT = null;

        /// <summary>
        /// Scratch lists rebuilt on each call to the stop helpers; their contents are only
        /// meaningful during one fillTT run.
        /// </summary>
        private ArrayList TTstopedCars = new ArrayList();
        private ArrayList TTstopedInfos = new ArrayList();


        /// <summary>
        /// True when anything at all is under the cursor or a route point is selected.
        /// </summary>
        public bool isTT()
        {
            // Each check can only set res to true, so the order of checks does not matter. If an
            // exception occurs partway, the value already reached is still returned.
            bool res = false;
            try
            {
                
                if (TTRoutes.Count > 0)
                {
                    res = true;
                }

                if (TTCars.Count > 0)
                {
                    res = true;
                }

                if (TTAZs.Count > 0)
                {
                    res = true;
                }
                if (TTAgroZs.Count > 0)
                {
                    res = true;
                }

                if (TTT != null)
                {
                    res = true;
                }

                if (selectedRP != null) { res = true; }

                if (TTSPs.Count > 0) { res = true; }

               
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnToolTip.isTT: " + ex.Message);
            }
            
            return res;

        }

        /// <summary>
        /// Collects distinct car ids that have a zero-speed point under the cursor.
        /// </summary>
        private void getStoppedCars()
        {
            try
            {
                // Cleared first so that car ids from an earlier fillTT run do not carry over.
                TTstopedCars.Clear();

                if (TTRoutes.Count > 0)
                {
                    foreach (gnRoutePoint rp in TTRoutes)
                    {
                        // Only a speed of exactly zero counts as stopped. A point with a null
                        // Paket or GPSData throws, which leaves the list partly filled.
                        if (rp.Paket.GPSData.Speed == 0)
                        {
                            // Contains keeps each car id once, and ArrayList compares the boxed
                            // longs by value. For example, three stopped points of car 7 give a
                            // single entry of 7.
                            if (TTstopedCars.Count <= 0 || !TTstopedCars.Contains(rp.carID))
                            {
                                TTstopedCars.Add(rp.carID);
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnToolTip.getStoppedCars: " + ex.Message);
            }
        }

        /// <summary>
        /// Distinct stop units of one car under the cursor, one line each; reuses a shared list, so
        /// not reentrant.
        /// </summary>
        private string getStoppedInfo(long CarUid)
        {
            string info = "";

            try
            {
             
                 // Cleared on every call, so the text for one car never includes another car's
                 // stop units.
                 TTstopedInfos.Clear();
                if (TTRoutes.Count > 0)
                {
                    foreach (gnRoutePoint rp in TTRoutes)
                    {
                        if (rp.carID == CarUid && rp.StopUnit != null)
                        {
                            // A stop unit referenced by several points under the cursor is listed
                            // only once.
                            if (TTstopedInfos.Count <= 0 || !TTstopedInfos.Contains(rp.StopUnit))
                            {
                                TTstopedInfos.Add(rp.StopUnit);
                            }
                        }
                    }
                }

                if (TTstopedInfos.Count > 0)
                {
                    foreach (gnStopUnit su in TTstopedInfos)
                    {
                        info += su.getString() + "\n";
                    }
                }
                

            }
            catch
            {
                // On failure, any lines collected so far are dropped and only this line is
                // returned.
                info = "Error in getStoppedInfo\n";
            }

            return info;
        }

        /// <summary>
        /// Sections are tried in priority order; a selected route point replaces all other content.
        /// </summary>
        public string fillTT()
        {
            String _TTtext = "";

            

            try
            {
                if (selectedRP != null)
                {
                    _TTtext = "Выделенное событие\n";
                    // Returns immediately, so none of the zone, car or route sections below are
                    // added for a selected point.
                    _TTtext += canva.gofillCoordInfoTip(selectedRP.carID, selectedRP.info);

                    return _TTtext;
                }

                if (TTAZs.Count > 0)
                {
                    String name;
                    foreach (gnAlarmZone az in TTAZs)
                    {
                        name = "";
                        // A zone that is neither an allowed nor a forbidden zone gets just "зона:
                        // " with no prefix.
                        if (az.AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_AllowZone)
                        {
                            name = "Охранная ";
                        }

                        if (az.AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_ForbiddenZone)
                        {
                            name = "Запретная ";
                        }

                        name = name + "зона: ";

                        _TTtext = _TTtext + name + az.name + '\n';
                    }

                    // Alarm zones alone end the text here; otherwise later sections, farm zones
                    // included, are appended.
                    if (TTCars.Count == 0 && TTRoutes.Count == 0 && TTSPs.Count == 0 && TTT == null && TTAgroZs.Count == 0) return _TTtext;
                }

                if (TTAgroZs.Count > 0)
                {
                    string str;

                    foreach (gnAgroZone az in TTAgroZs)
                    {
                        str = "";

                        str = az.name + '\n';
                        str = str + "Культура: " + az.AgroInfo.culture.name + '\n';
                        // The format gives at most one decimal and at least one integer digit; for
                        // example, 12.34 is shown as "12.3" and 0.5 as "0.5".
                        str = str + "Площадь: " + az.AgroInfo.getSquare().ToString("##0.#") + " Га\n";

                        _TTtext = _TTtext + str + "\n";
                    }

                    // With farm zones but no cars, route points, custom points or trace, the text
                    // ends here; otherwise it continues.
                    if (TTCars.Count == 0 && TTRoutes.Count == 0 && TTSPs.Count == 0 && TTT == null) return _TTtext;
                    
                }

                if (TTSPs.Count > 0)
                {
                    int i = 0;

                    foreach (gnPoint sp in TTSPs)
                    {
                        _TTtext = _TTtext + sp.userobject.Name + '\n';

                        i++;

                        // Shows at most three custom points, then a count of the rest.
                        if (i > 2)
                        {
                            // With 5 custom points, the first three names are listed and then the
                            // overflow line shows 2. With exactly 3 points, the overflow line
                            // still appears, showing 0.
                            _TTtext = _TTtext + "+ Пользовательских точек: " + (TTSPs.Count - 3).ToString() + "\n";
                            break;
                        }
                    }

                   
                }

                if (TTT != null)
                {
                    // Only a trace with a selected point adds text. Empty trace or point names
                    // just leave their labels without a value.
                    if (TTT.SelectedPoint != null)
                    {
                        _TTtext = _TTtext + "Маршрут движения: ";
                        
                        if (TTT.name != "") _TTtext += TTT.name;
                        
                        if (TTT.SelectedPoint.name != "") _TTtext += "\n  Точка: " + TTT.SelectedPoint.name;

                        _TTtext = _TTtext + "\n";

                    }
                    
                }

                // Must run before the car sections below, which test TTstopedCars to decide
                // whether to add stop info.
                getStoppedCars();
                
                // A single car gets full object info, and route points only as a count.
                if (TTCars.Count == 1)
                {
                  
                    // Because TTCars.Count is 1 here, neither the no-car section nor the
                    // several-cars section below can match. Without route points, the method falls
                    // through to the final return.
                    _TTtext += canva.gofillObjectInfoTip(((gnCar)TTCars[0]).CarInfo);

                    if (TTstopedCars.Count > 0 && TTstopedCars.Contains(((gnCar)TTCars[0]).CarInfo.Uid))
                    {
                        _TTtext += getStoppedInfo(((gnCar)TTCars[0]).CarInfo.Uid);
                    }

                    // With route points present, the point count ends the text, and no per-point
                    // lines are added.
                    if (TTRoutes.Count > 0)
                    {
                        _TTtext = _TTtext + "\n+ точек маршрутов под курсором: " + TTRoutes.Count.ToString();
                        return _TTtext;
                    }
                   
                }

                // One route point with no car gets full coordinate info.
                if (TTCars.Count ==0 && TTRoutes.Count == 1)
                {
                    // The single point is passed by carID together with its info.
                    _TTtext += canva.gofillCoordInfoTip(((gnRoutePoint)TTRoutes[0]).carID, ((gnRoutePoint)TTRoutes[0]).info);
                    return _TTtext;

                }

                // With several cars, only names and stop info are listed, and the method returns
                // whether or not route points exist.
                if (TTCars.Count > 1)
                {

                    foreach (gnCar car in TTCars)
                    {
                        _TTtext = _TTtext + "Объект: " + car.CarInfo.Name + '\n';

                        if (TTstopedCars.Count > 0 && TTstopedCars.Contains(car.CarInfo.Uid))
                        {
                            _TTtext += getStoppedInfo(car.CarInfo.Uid);
                        }
                    }


                    if (TTRoutes.Count > 0)
                    {
                        _TTtext = _TTtext + "+ точек маршрутов под курсором: " + TTRoutes.Count.ToString();
                    }
                   
                    return _TTtext;
                }

                // Several route points: stopped cars first, then up to 11 point lines.
                if (TTRoutes.Count > 1)
                {
                    // Lines for stopped cars come before the point lines. An id not found appends
                    // the error text with no newline, so the next line runs on.
                    if (TTstopedCars.Count > 0)
                    {
                        gnCar findCar;
                        String carName;

                        foreach (long uid in TTstopedCars)
                        {
                            findCar = canva.cars.findCar(uid);

                            if (findCar != null)
                            {
                                carName = findCar.CarInfo.Name;
                                // An empty car name falls back to the numeric uid.
                                if (carName == "") carName = uid.ToString();
                                _TTtext = _TTtext + "Объект: " + carName + "\n";

                                _TTtext += getStoppedInfo(uid);
                            }
                            else _TTtext += "Error: Объект не найден";
                        }

                        
                    }

                    // Shows the packet time in local time with day first; the separators are
                    // literal slashes in the format but follow the current culture's date
                    // separator at run time.
                    string timeFormat = "dd/MM/yyyy HH:mm:ss";

                    // Indices 0 to _showcount inclusive, so at most 11 points are listed while the
                    // overflow count subtracts 10.
                    int _showcount = TTRoutes.Count -1;

                    if (_showcount > 10) _showcount = 10;

                    // Declared outside the loop, so a car not found reuses the previous point's
                    // name unless it is empty.
                    String name = "";

                    for (int i = 0; i <= _showcount; i++)
                    {
                        // For example, with 3 points i runs 0 to 2, so all three are listed and no
                        // overflow line follows.
                        gnCar findCar = canva.cars.findCar(((gnRoutePoint)TTRoutes[i]).carID);

                        if (findCar != null)
                        {
                            name = findCar.CarInfo.Name;
                        }

                        // Fills name from the car id only when it is still empty.
                        if (name == "") name = ((gnRoutePoint)TTRoutes[i]).carID.ToString();

                        _TTtext = _TTtext + "Точка маршрута [" + name + "] " + 
                            ((gnRoutePoint)TTRoutes[i]).Paket.Time.ToLocalTime().ToString(timeFormat) + "\n";

                    }

                    if (TTRoutes.Count > 10)
                    {
                        // This line appears only for more than 10 points; for example, 15 points
                        // give a count of 5.
                        _TTtext = _TTtext + "+ точек маршрутов под курсором: " + (TTRoutes.Count - 10).ToString();

                    }

                    return _TTtext;
                   
                }

                // Reached, for example, with only a trace, only custom points, or nothing at all.
                // It returns whatever was collected, which may be empty.
                return _TTtext;



            }
            catch (Exception ex)
            {
                // The error message replaces everything built so far.
                _TTtext = "errrror " + ex.Message;
            }

            return _TTtext;
        }


    }
}
