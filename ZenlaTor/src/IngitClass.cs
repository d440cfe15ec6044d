/*
 * Wraps the map control and the overlay canvas of an IngitForm in static calls used to load maps,
 * zoom, pan, and show or remove vehicles, tracks, zones, user points, routes and cameras. Most
 * methods forward to form.canva and then call form.MainMap.Refresh so the change is drawn, but
 * several skip the refresh. Most methods catch exceptions and pass them to MainForm.OnError,
 * usually with true as the second argument and with false in a few. Map centering adds the form's
 * LatCorr and LonCorr offsets, and LoadMap resets those offsets for one map file.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.IO;
using gisOverlay;
using GWXLib;
using FM_Library;
using LanviNo;


namespace ZenlaTor
{
    /// <summary>
    /// Загрузка карты
    /// </summary>
    public static class IngitClass
    {
        /// <summary>
        /// A result from AddMap other than GWX_Ok is shown in a message box but not returned, and
        /// the method goes on to the correction check.
        /// </summary>
        public static void LoadMap(IngitForm form, string path)
        {
            GWX_Errors Error = form.MainMap.AddMap(path, "");
            if (Error != GWX_Errors.GWX_Ok)
            {
                MessageBox.Show(Error.ToString());
            }
                
            // Only for a file named exactly perm.chart (both parts compared case-sensitively) are
            // LatCorr and LonCorr set to zero. For any other map they keep their current values,
            // which SetMapCenter adds to every center.
            if (Path.GetExtension(path) == ".chart" && Path.GetFileNameWithoutExtension(path) == "perm")
            { 
                form.LatCorr = 0.0;
                form.LonCorr = 0.0;
            }
        }

        /// <summary>
        /// Буст карты 2 раза
        /// </summary>
        /// <param name="form"></param>
        public static void ZoomIn(IngitForm form)
        {
            // Halving CurScale enlarges the map, e.g. a scale of 10000 becomes 5000. The action
            // label is set to Pan but the left mouse mode is left unchanged.
            form.CurrentMapAction = "Pan";
            form.MainMap.CurScale = form.MainMap.CurScale / 2;
        }

        /// <summary>
        /// Отдаление в 2 раза
        /// </summary>
        /// <param name="form"></param>
        public static void ZoomOut(IngitForm form)
        {
            form.CurrentMapAction = "Pan";
            // Doubling CurScale, e.g. 10000 becomes 20000, shows a larger area. As in ZoomIn, only
            // the label changes and the mouse mode stays as it was.
            form.MainMap.CurScale = form.MainMap.CurScale * 2;
        }

        /// <summary>
        /// Приблежние области сохраняя соотношение сторон
        /// </summary>
        /// <param name="form"></param>
        public static void ZoomInRect(IngitForm form)
        {
            // Puts the left mouse button into the Up type and labels the action ZoomIn; no scale
            // is changed in this method.
            form.MainMap.mouseLeftType = GWX_MouseType.GWX_MouseTypeUp;
            form.CurrentMapAction = "ZoomIn";
        }

        /// <summary>
        /// Режим перетаскивания объекта на экане
        /// </summary>
        /// <param name="form"></param>
        public static void Pan(IngitForm form)
        {
            // The mouse mode and the action label are set together, so the label matches the Move
            // mode.
            form.MainMap.mouseLeftType = GWX_MouseType.GWX_MouseTypeMove;
            form.CurrentMapAction = "Pan";
        }

        public static void Select(IngitForm form)
        {
            // Left button in Locate mode, with the label Select, keeping the label and the mouse
            // mode paired as in Pan.
            form.MainMap.mouseLeftType = GWX_MouseType.GWX_MouseTypeLocate;
            form.CurrentMapAction = "Select";
        }

        /// <summary>
        /// Показывает на карте объекты
        /// </summary>
        /// <param name="form"></param>
        /// <param name="Groups"></param>
        public static void PaintObjects(IngitForm form, fmObjectGroupsGroup Groups)
        {
            try
            {
                // Each object in each group is passed to ShowCar with Lon before Lat. An exception
                // stops the loop at that object, and the objects placed so far are not refreshed.
                for (int i = 0; i < Groups.Groups.Count; i++)
                {
                    for (int j = 0; j < Groups.Groups[i].fmObjects.Count; j++)
                    {
                        form.canva.ShowCar(Groups.Groups[i].fmObjects[j], Groups.Groups[i].fmObjects[j].Lon, Groups.Groups[i].fmObjects[j].Lat);
                    }
                }
                // A single refresh after every object is placed, rather than one per object.
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);                
            }
        }

        /// <summary>
        /// Информация о пользовательских объектах
        /// </summary>
        /// <param name="form"></param>
        /// <param name="userObjects"></param>
        public static void PaintUserObjects(IngitForm form, List<UserObjectClass> userObjects)
        {
            // MapLat and MapLon receive the first point's own Lat and Lon unchanged, with no
            // correction added. An object whose Points are empty makes the indexer throw, and with
            // no try here the exception goes to the caller.
            for (int i = 0; i < userObjects.Count; i++)
            {
                double lon = userObjects[i].Points[0].Lon;
                double lat = userObjects[i].Points[0].Lat;
                userObjects[i].Points[0].MapLat = lat;
                userObjects[i].Points[0].MapLon = lon;
                
            }
            // The whole list is handed over after the loop, then redrawn once.
            form.canva.ShowUserObjects(userObjects);
            form.MainMap.Refresh();
        }

        /// <summary>
        /// Удаление объекта с карты по идентификатору
        /// </summary>
        /// <param name="form"></param>
        /// <param name="ObjUid"></param>
        public static void removeObject(IngitForm form, long ObjUid)
        {
            try
            {
                // Errors here are reported with false as the second argument, unlike most methods
                // in this class.
                form.canva.RemoveCar(ObjUid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        /// <summary>
        /// Удаление всех объектов с карты
        /// </summary>
        /// <param name="form"></param>
        public static void removeAllObject(IngitForm form)
        {
            try
            {
                // Clears every car from the canvas; like removeObject, errors go to OnError with
                // false.
                form.canva.RemoveAllObjects();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);                
            }
        }

        /// <summary>
        /// Перевод географических координат в метры
        /// </summary>
        /// <param name="Lat1"></param>
        /// <param name="Lon1"></param>
        /// <param name="Lat2"></param>
        /// <param name="Lon2"></param>
        /// <returns></returns>
        static double GeogrToMetric(double Lat1, double Lon1,
            double Lat2, double Lon2, double alt1, double alt2)
        {
            // Both altitudes are passed through to Distance; PaintTrace passes 0 for both.
            FM_Library.CountDistanceClass cd = new FM_Library.CountDistanceClass();
            return cd.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);
        }

        /// <summary>
        /// Функция выводит трек на карту по точкам
        /// </summary>
        /// <param name="form"></param>
        /// <param name="TraceInfo"></param>
        /// <param name="obj"></param>
        /// <param name="LineColor"></param>
        public static void PaintTrace(IngitForm form, List<fmTrackPoint> TraceInfo, fmObject obj, Color LineColor)
        {
            // Created before the try, so the Close call after the catch can reach it on both
            // success and error.
            ProgressForm pf = new ProgressForm();
            try
            {
                // The trace list replaces any earlier one on form.TraceInfo, and the object uid is
                // added to ObjectsId only once.
                form.TraceInfo.Events = TraceInfo;
                if (!form.TraceInfo.ObjectsId.Contains(obj.Uid))
                    form.TraceInfo.ObjectsId.Add(obj.Uid);
                // outPoints keeps every point, while the gisPoints rows of points at 0,0 stay
                // zero.
                fmTrackPoint[] outPoints = new fmTrackPoint[TraceInfo.Count];
                double[,] gisPoints = new double[TraceInfo.Count, 2];
                pf.ProgressBar.Maximum = TraceInfo.Count;
                pf.ProgressBar.Value = 0;
                pf.Text = "Построение маршрута (Точек: " + TraceInfo.Count.ToString() + ")";
                pf.Show(form);
                // Total route length in meters, built pair by pair from point i to point i+1.
                double dist = 0;
                int i = 0;
                while (i <= TraceInfo.Count - 1)
                {
                    // переносим центр экрана на первую найденную точку
                    if (i == 0)
                    {
                        // MapsPattern.SetMapCenter is used for the first point, whether or not
                        // that point lies at 0,0.
                        MapsPattern.SetMapCenter(form, TraceInfo[i].Lat, TraceInfo[i].Lon);
                    }
                    outPoints[i] = TraceInfo[i];
                    // The local named lat holds Lon and lon holds Lat, so gisPoints column 0 gets
                    // the longitude and column 1 the latitude, the same order ShowAlarmPoint uses.
                    double lat = TraceInfo[i].Lon;
                    double lon = TraceInfo[i].Lat;
                    // A point with both coordinates at 0 adds no distance and does not advance the
                    // progress bar, though it stays in outPoints.
                    if (lat == 0 && lon == 0) { }
                    else
                    {

                        gisPoints[i, 0] = lat;
                        gisPoints[i, 1] = lon;

                        LanviNo.LanviNo scrut = new LanviNo.LanviNo();
                        Terminal_Paket tp1 = null, tp2 = null;
                        // The last point has no successor, so it adds nothing to dist.
                        if (i < TraceInfo.Count - 1)
                        {
                            if (!obj.useSpeedforDist)
                            {
                                // Geometric mode adds a segment only when the next point has a
                                // fix, e.g. a point followed by a 0,0 point adds nothing for that
                                // pair.
                                if (TraceInfo[i + 1].Lat != 0 || TraceInfo[i + 1].Lon != 0)
                                    dist += GeogrToMetric(
                                        TraceInfo[i].Lat, TraceInfo[i].Lon, TraceInfo[i + 1].Lat, TraceInfo[i + 1].Lon, 0, 0);
                            }
                            else
                            {
                                // Speed mode needs both raw packets to parse. If either fails, the
                                // pair is skipped by advancing i and continuing, which also skips
                                // the progress step for point i.
                                if (!scrut.Razbor(TraceInfo[i].Packet, out tp1) ||
                                    !scrut.Razbor(TraceInfo[i + 1].Packet, out tp2))
                                {
                                    i++;
                                    continue;
                                }
                                // Pairs more than 600 seconds apart add nothing. Otherwise the
                                // later packet's speed in km/h times the gap is added, e.g. speed
                                // 36 and a gap of 10 s give 36*1000/3600 = 10 m/s, times 10 = 100
                                // m.
                                if (Math.Abs((tp2.Time - tp1.Time).TotalSeconds) <= 600)
                                    dist += tp2.GPSData.Speed * 1000 / 3600 * Math.Abs((tp2.Time - tp1.Time).TotalSeconds);

                            }
                        }

                        pf.ProgressBar.Value += 1;
                        pf.Refresh();
                        // Lets the progress form repaint and the UI handle messages while a long
                        // trace is processed, so user input can run during the loop.
                        Application.DoEvents();
                    }
                i++;
                }
                // The route is drawn once for the uid with the color, all points, their map
                // coordinates and the total distance.
                form.canva.ShowRoute(obj.Uid, LineColor, outPoints, gisPoints, dist);
                form.MainMap.Refresh();
                
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            // Runs after the catch too, so the progress form is closed even when building the
            // route failed.
            pf.Close();
        }

        public static void SetMapCenter(IngitForm form, double lat, double lon)
        {
            // The corrections are added before centering, e.g. lat 58.0 with LatCorr 0.001 centers
            // at 58.001; after LoadMap of perm.chart both offsets are 0.
            form.MainMap.SetGeoCenter(lat + form.LatCorr, lon + form.LonCorr);
            form.MainMap.Refresh();
        }

        public static ovAZTrack getTraceSlice(IngitForm form, long obj_id, int x, int y)
        {
            // Passes the object id and the x and y values straight to the canvas and returns its
            // ovAZTrack, with no try.
            return form.canva.GetAZTrackFromCanva(obj_id, x, y);
            
        }

        

        public static void clearTraceSlice(IngitForm form, long obj_id)
        {
            // Counterpart of getTraceSlice for the same object id; no map refresh follows.
            form.canva.unShowAZTrackFromCanva(obj_id);
        }

        /// <summary>
        /// Очищает все точки трека
        /// </summary>
        /// <param name="form"></param>
        /// <param name="ObjId"></param>
        public static void ClearTrace(IngitForm form, long ObjId)
        {
            try
            {
                // ShowTrace is cleared for the whole TraceInfo, not only for ObjId, and the uid
                // leaves ObjectsId before the canvas route is deleted.
                form.TraceInfo.ShowTrace = false;
                if (form.TraceInfo.ObjectsId.Contains(ObjId))
                    form.TraceInfo.ObjectsId.Remove(ObjId);
                form.canva.DeleteRoute(ObjId);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Показывает границу зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="feat"></param>
        public static void PaintAlarmZone(IngitForm form, fmAlarmFeature feat)
        {
            try
            {
                // Zones added here are later addressed by their Uid, through CloseAlarmZone in
                // closeAlarmFeature and DeleteAlarmZone in clearAlarmFeature.
                form.canva.AddAlarmZone(feat);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        /// <summary>
        /// Показывает АЗ на карте
        /// </summary>
        /// <param name="form"></param>
        /// <param name="feat"></param>
        public static void PaintAgroZone(IngitForm form, fmAgroZone feat)
        {
            try
            {
                // Agro zones follow the same pattern, addressed later by Uid in closeAgroZone and
                // clearAgroZone.
                form.canva.AddAgroZone(feat);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        /// <summary>
        /// Закрытие отображеия зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="Feature"></param>
        public static void closeAlarmFeature(IngitForm form, fmAlarmFeature Feature)
        {
            try
            {
                // Only the feature's Uid is passed, so any feature object with the same Uid closes
                // the shown zone.
                form.canva.CloseAlarmZone(Feature.Uid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        /// <summary>
        /// Закрытие отображения АЗ
        /// </summary>
        /// <param name="form"></param>
        /// <param name="Feature"></param>
        public static void closeAgroZone(IngitForm form, fmAgroZone Feature)
        {
            try
            {
                form.canva.CloseAgroZone(Feature.Uid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Убирает границу зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="Feature"></param>
        public static void clearAlarmFeature(IngitForm form, fmAlarmFeature Feature)
        {
            try
            {
                // Goes through DeleteAlarmZone, a different canvas call from the CloseAlarmZone
                // used by closeAlarmFeature.
                form.canva.DeleteAlarmZone(Feature.Uid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        /// <summary>
        /// Убирает границы АЗ
        /// </summary>
        /// <param name="form"></param>
        /// <param name="Feature"></param>
        public static void clearAgroZone(IngitForm form, fmAgroZone Feature)
        {
            try
            {
                // Goes through DeleteAgroZone, a different canvas call from the CloseAgroZone used
                // by closeAgroZone.
                form.canva.DeleteAgroZone(Feature.Uid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Показывает линию зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="XPointCoord"></param>
        /// <param name="YPointCoord"></param>
        /// <param name="TraceId"></param>
        /// <param name="TraceName"></param>
        public static void PaintAlarmTrace(IngitForm form, IDictionary<long, double> XPointCoord, IDictionary<long, double> YPointCoord, long TraceId, string TraceName)
        {
            try
            {
                // Both dictionaries are read with i as the key, so they must hold keys 0 through
                // Count-1. A missing key throws KeyNotFoundException, which the catch passes to
                // OnError.
                double[,] g = new double[XPointCoord.Count, 2];
                double[,] ng = new double[XPointCoord.Count, 2];
                for (int i = 0; i < XPointCoord.Count; i++)
                {
                    double lat = XPointCoord[i];
                    double lon = YPointCoord[i];
                    g[i, 0] = lat;
                    g[i, 1] = lon;
                    ng[i, 0] = lat;
                    ng[i, 1] = lon;
                }
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Убирает с карты линию зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="TraceId"></param>
        public static void ClearAlarmTrace(IngitForm form, long TraceId, int Flag)
        {
            try
            {
                // Uses DeleteTrace, the same canvas call ClearAlarmGraph uses for the ids added by
                // PaintAlarmGraph.
                form.canva.DeleteTrace(TraceId);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// График прохождения зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="Alarm"></param>
        public static void PaintAlarmGraph(IngitForm form, fmAlarmFeature Alarm)
        {
            try
            {
                // Adds the whole alarm feature as a trace; GetCurrentAlarmsTracesId lists what the
                // canvas holds.
                form.canva.AddTrace(Alarm);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Очистка графика прохождения зоны тревоги
        /// </summary>
        /// <param name="form"></param>
        /// <param name="GraphId"></param>
        public static void ClearAlarmGraph(IngitForm form, long GraphId)
        {
            try
            {
                form.canva.DeleteTrace(GraphId);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        /// <summary>
        /// Добавление объекта в список наблюдаемых за уходом
        /// </summary>
        /// <param name="form"></param>
        /// <param name="ObjectID"></param>
        /// <param name="LastCoordTime"></param>
        public static void SetObservableObject(IngitForm form, long ObjectID, DateTime LastCoordTime, string IMEI)
        {
            try
            {
                // Only the first call for an id records the time and IMEI; a later call with the
                // same id changes neither ObservableObjects nor its info entry.
                if (!form.ObservableObjects.Contains(ObjectID))
                {
                    form.ObservableObjects.Add(ObjectID);
                    ObservableClass oc = new ObservableClass(LastCoordTime, IMEI);
                    (form.ObservableObjectsInfo)[ObjectID] = oc;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// фокус на объекте
        /// </summary>
        /// <param name="form"></param>
        /// <param name="ObjectID"></param>
        public static void SetFocusedObject(IngitForm form, long ObjectID)
        {
            try
            {
                // Only stores the id on the form; the list of observed objects is not changed.
                form.ObservableObjectId = ObjectID;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Удаление объекта из списка наблюдаемых за уходом
        /// </summary>
        /// <param name="form"></param>
        /// <param name="ObjectID"></param>
        public static void RemoveObservableObject(IngitForm form, long ObjectID)
        {
            try
            {
                // Each collection is checked on its own, so an id present in only one of them is
                // still removed from that one.
                if (form.ObservableObjects.Contains(ObjectID))
                {
                    form.ObservableObjects.Remove(ObjectID);
                }
                if (form.ObservableObjectsInfo.Contains(ObjectID))
                {
                    form.ObservableObjectsInfo.Remove(ObjectID);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Получение объекта, за которым наблюдаем прямо сейчас
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static long GetObservableObject(IngitForm form)
        {
            // -1 is returned when reading the id throws.
            long objId = -1;
            try
            {
                objId = form.TraceInfo.ObservableObjectId;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            return objId;
        }

        /// <summary>
        /// Выводит на карту всю карту
        /// </summary>
        /// <param name="form"></param>
        public static void ShowAllMap(IngitForm form)
        {
            try
            {
                // Asks the map control for its full view; no Refresh call follows here.
                form.MainMap.Overview();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Показ точек тревоги на карте
        /// </summary>
        /// <param name="form"></param>
        /// <param name="points"></param>
        /// <param name="obj"></param>
        public static void ShowAlarmPoint(IngitForm form, List<fmTrackPoint> points, fmObject obj)
        {
            // The arrays are made before the try. If points is empty, ShowPoint receives empty
            // arrays and then points[0] throws, which OnError reports.
            fmTrackPoint[] _points = new fmTrackPoint[points.Count];
            double[,] gisPoints = new double[points.Count, 2];
            try
            {
                for (int i = 0; i < points.Count; i++)
                {
                    _points[i] = points[i];
                    // Lon goes in column 0 and Lat in column 1, as in PaintTrace.
                    gisPoints[i, 0] = points[i].Lon;
                    gisPoints[i, 1] = points[i].Lat;
                }
                form.canva.ShowPoint(obj.Uid, _points, gisPoints);
                // Centering goes through SetMapCenter, so the correction offsets are added and the
                // map is refreshed there rather than here.
                SetMapCenter(form, points[0].Lat, points[0].Lon); 
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Показ точек пользователя оперативного сообщения
        /// </summary>
        /// <param name="form"></param>
        /// <param name="text"></param>
        /// <param name="pointType"></param>
        /// <param name="forever"></param>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        public static void ShowUserPoint(IngitForm form, string text, ovUserPointType pointType, bool forever, double lat, double lon)
        {
            try
            {
                // Both arrays carry longitude first and latitude second, with the same two values.
                double[] mapXY = new double[2] { lon, lat };
                double[] latlon = new double[2] { lon, lat };
                form.canva.ShowUserPoint(pointType, forever, latlon, mapXY, text);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ClearUsersPoints(IngitForm form)
        {
            try
            {
                // Same canvas call as DeleteUsersPoints, with no map refresh.
                form.canva.DeleteAllUserPoints();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Очищает контрольные точки
        /// </summary>
        /// <param name="form"></param>
        public static void ClearCheckFeature(IngitForm form)
        {
            try
            {
                // No map refresh follows the removal, unlike ShowCheckFeature.
                form.canva.RemoveCheckPoints();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Выводит на карту контрольные точки
        /// </summary>
        /// <param name="form"></param>
        /// <param name="feat"></param>
        public static void ShowCheckFeature(IngitForm form, fmCheckPointFeature feat)
        {
            // Lat and Lon are copied into MapLat and MapLon of each first point, then the points
            // go to the canvas (ClearCheckFeature takes them off). There is no try, so a UserPoint
            // without points throws to the caller.
            for (int i = 0; i < feat.Points.Count; i++)
            {
                double lon = feat.Points[i].UserPoint.Points[0].Lon;
                double lat = feat.Points[i].UserPoint.Points[0].Lat;
                feat.Points[i].UserPoint.Points[0].MapLat = lat;
                feat.Points[i].UserPoint.Points[0].MapLon = lon;
            }
            form.canva.ShowCheckPoints(feat);
            form.MainMap.Refresh();
        }

        /// <summary>
        /// Вернет картинку участка карты, видимого на экране
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static bool GetMapPrintImage(IngitForm form, string fileName)
        {
            try
            {
                double lonStart = 0;
                double latStart = 0;
                double lonEnd = 0;
                double latEnd = 0;
                // The top-left pixel (0,0) and the bottom-right pixel (Width, Height) of the
                // control give the geographic corners of the visible area.
                form.MainMap.Dev2Geo(0, 0, out lonStart, out latStart);
                form.MainMap.Dev2Geo(form.MainMap.Width, form.MainMap.Height, out lonEnd, out latEnd);
                // The image is written to fileName at the control's pixel size. A true result
                // means no exception was thrown during the call.
                form.MainMap.getBitmap(fileName, lonStart, latStart, lonEnd, latEnd, form.MainMap.Width, form.MainMap.Height, 10);
                return true;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Возвращает текущие тревоги, показанные на карте
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static List<long> GetCurrentAlarmsFeaturesId(IngitForm form, fmAlarmFeatureEnum Flag)
        {
            List<long> result = new List<long>();
            try
            {
                // On error the empty list made above is returned; otherwise the canvas's list for
                // Flag is returned.
                result = form.canva.GetAlarmZones(Flag);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            return result;
        }

        /// <summary>
        /// Возвращает текущие траектории, показанные на карте
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static List<long> GetCurrentAlarmsTracesId(IngitForm form)
        {
            List<long> result = new List<long>();
            try
            {
                // On error the empty list made above is returned instead.
                result = form.canva.GetTraces();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            return result;
        }

        /// <summary>
        /// Отображение во вкладке полигона на плане полигон задачи
        /// </summary>
        /// <param name="form"></param>
        /// <param name="way"></param>
        public static void addTaskWay(IngitForm form, fmTaskWay way) 
        {
            try
            {
                // The way is handed to the canvas, and clearTaskWay removes it without needing an
                // id.
                form.canva.AddTaskWay(way);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Удаление полигона с карты
        /// </summary>
        /// <param name="form"></param>
        public static void clearTaskWay(IngitForm form) 
        {
            try
            {
                // Takes no id, so whatever task way the canvas holds is removed.
                form.canva.RemoveTaskWay();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        public static void showSensorActivity(IngitForm form, List<List<fmTrackPoint>> pak, fmObject obj)
        {
            try 
            { 
                // The nested lists are passed with the object uid; clearSensorActivity clears
                // them, and no refresh follows.
                form.canva.ShowListPoints(obj.Uid, pak);
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        public static void clearSensorActivity(IngitForm form)
        {
            try
            {
                // Takes no id and calls no refresh.
                form.canva.ClearShowPoint();                
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        public static void showBusRoute(IngitForm form, fmRouteClass route)
        {
            try
            {
                // Forward and back stop lists both copy each stop's first uoc point Lat and Lon
                // into MapLat and MapLon, as PaintUserObjects does. A stop whose uoc has no points
                // throws, and the catch reports it. No map refresh follows AddBusRoute.
                for (int i = 0; i < route.stopList.Count; i++)
                {
                    double lon = route.stopList[i].uoc.Points[0].Lon;
                    double lat = route.stopList[i].uoc.Points[0].Lat;
                    route.stopList[i].uoc.Points[0].MapLat = lat;
                    route.stopList[i].uoc.Points[0].MapLon = lon;
                } 
                for (int i = 0; i < route.backStopList.Count; i++)
                {
                    double lon = route.backStopList[i].uoc.Points[0].Lon;
                    double lat = route.backStopList[i].uoc.Points[0].Lat;
                    route.backStopList[i].uoc.Points[0].MapLat = lat;
                    route.backStopList[i].uoc.Points[0].MapLon = lon;
                }                    
                form.canva.AddBusRoute(route); 
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        public static void clearBusRoute(IngitForm form)
        {
            try
            {
                // Removes the bus route without an id and without a refresh.
                form.canva.RemoveBusRoute();                
            }
            catch (Exception ex)
            {

                MainForm.OnError(ex, true);
            }
        }

        
        /// <summary>
        /// Вывод на карту объектов - камер видеонаблюдения
        /// </summary>
        /// <param name="form"></param>
        /// <param name="CGs"></param>
        public static void ShowCamsObjects(IngitForm form, List<fmCamGroup> CGs)
        {
            try
            {
                // All camera groups are handed over in one call and redrawn once.
                form.canva.ShowCamsObjects(CGs);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Удаление с карты всех камер видеонаблюдения
        /// </summary>
        /// <param name="form"></param>
        public static void RemoveAllCamsObjects(IngitForm form)
        {
            try
            {
                // Clears every camera from the canvas, then redraws.
                form.canva.RemoveAllCamsObjects();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ShowTelriNixEvents(IngitForm form, List<fmKUSPCard> SPEs)
        {
            try
            {
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {                
                MainForm.OnError(ex, true);
            }
        }

        public static void RemoveAllTelriNixEvents(IngitForm form)
        {
            try
            {
                // Clears these events from the canvas, then redraws.
                form.canva.RemoveAllTelriNixEvents();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void DeleteUsersPoints(IngitForm form)
        {
            try
            {
                // Same canvas call as ClearUsersPoints, with no map refresh.
                form.canva.DeleteAllUserPoints();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        
    
    }
}
