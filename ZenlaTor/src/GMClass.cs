/*
 * Static operations that work on a GMForm through its two parts: MainMap, the GM engine control,
 * and canva, the overlay drawn over it. Most drawing calls hand data to canva and then call
 * MainMap.Refresh, because the overlay is repainted only inside the form's Paint handler. Errors
 * are caught and passed to MainForm.OnError rather than rethrown. Some calls also keep state on
 * the form itself: TraceInfo, ObservableObjects with their info table, ObservableObjectId,
 * DigitCircles and StopVoices. The form's paint and mouse handlers read these fields. Scale text
 * goes to the parent MDI window's status bar when the form has one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using gisOverlay;
using FM_Library;
using LanviNo;

namespace ZenlaTor
{
    /// <summary>
    /// Операции с картой GM (GMForm): GM_control и холст gisCanva. ImgClass и IngitClass - её
    /// двойники.
    /// </summary>
    public static class GMClass
    {
        #region Подключение карты

        public static void LoadMap(GMForm form, string path)
        {
            // The online flag is set after the file loads, then the scale label is filled from the
            // loaded map's curScale.
            form.MainMap.LoadMap(path);
            // The "work online" mode of the main window decides whether missing tiles are fetched.
            if (form.parentForm != null) form.MainMap.settings.isOnline = form.parentForm.isMapsOnline();
            ShowScale(form);
        }

        static void ShowScale(GMForm form)
        {
            // A form without an MDI parent has no status bar, so nothing is shown.
            if (form.parentForm == null) return;
            double scale = form.MainMap.curScale;
            // The custom format drops the integer zero, so the "0" prefix turns ".5" into "0.5".
            string sScale = scale.ToString("###.######");
            if (scale < 1) sScale = "0" + sScale;
            form.parentForm.ScaleStatusLabel.Text = "Масштаб: " + sScale + " м/см";
        }

        #endregion

        #region Перемещение карты

        public static void ZoomIn(GMForm form)
        {
            // The zoom tools keep the "Pan" action, so a left click still falls through to object
            // selection in GMForm's MouseUp while the engine's cursor mode does the zooming.
            form.CurrentMapAction = "Pan";
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmZoomIn;
            // Shows the scale at the moment the mode is set. GMForm's MouseUp refreshes the label
            // after each click.
            ShowScale(form);
        }

        public static void ZoomOut(GMForm form)
        {
            form.CurrentMapAction = "Pan";
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmZoomOut;
            ShowScale(form);
        }

        public static void Pan(GMForm form)
        {
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmPan;
            form.CurrentMapAction = "Pan";
        }

        public static void Select(GMForm form)
        {
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmSelection;
            form.CurrentMapAction = "Select";
        }

        /// <summary>
        /// Режим "адрес по координатам": щелчок по карте показывает адрес точки.
        /// </summary>
        public static void Address(GMForm form)
        {
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmHEnd;
            // GMForm's MouseUp tests for this string and sends left clicks to ShowAddress instead
            // of selecting objects.
            form.CurrentMapAction = "Address";
        }

        /// <summary>
        /// Shows the address of the point (x, y) of the map in a tip beside it. A result holding
        /// the "%ingit" placeholder is completed by the second lookup, as on the GMO map.
        /// </summary>
        public static void ShowAddress(GMForm form, int x, int y)
        {
            try
            {
                // Pixel to geographic: x gives the longitude and y gives the latitude.
                double lon = form.MainMap.XToGeo(x);
                double lat = form.MainMap.YToGeo(y);
                string address = form.parentForm.GetCurrentAddress(lat, lon, true);
                // Only when the first lookup's text holds the placeholder is the second lookup
                // made. Replace then fills every occurrence of it.
                if (address.Contains("%ingit"))
                    address = address.Replace("%ingit", form.parentForm.GetCurrentAddress(lat, lon, false));
                // The tip sits 10 pixels right of and below the click and hides after 15000 ms.
                form.AddressTip.Show(address, form.MainMap, x + 10, y + 10, 15000);
            }
            catch (Exception ex)
            {
                // A failure in conversion or lookup is reported here instead of escaping into the
                // mouse handler.
                MainForm.OnError(ex, true);
            }
        }

        #endregion

        #region Графические примитивы

        /// <summary>
        /// Показывает на карте объекты; карта следует за объектом в фокусе.
        /// </summary>
        public static void PaintObjects(GMForm form, fmObjectGroupsGroup Groups)
        {
            try
            {
                // Every object of every group is passed to ShowCar, longitude before latitude.
                for (int i = 0; i < Groups.Groups.Count; i++)
                {
                    for (int j = 0; j < Groups.Groups[i].fmObjects.Count; j++)
                    {
                        fmObject o = Groups.Groups[i].fmObjects[j];
                        form.canva.ShowCar(o, o.Lon, o.Lat);
                        // The focused object is kept in the middle of the window when it has
                        // coordinates.
                        if (o.Uid == form.ObservableObjectId && o.Lat != 0 && o.Lon != 0)
                            form.MainMap.setGeoCenter(o.Lon, o.Lat);
                    }
                }
                // One repaint after all objects, not one per object.
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void PaintUserObjects(GMForm form, List<UserObjectClass> userObjects)
        {
            // There is no try block here, so an empty Points list or a canvas failure reaches the
            // caller.
            for (int i = 0; i < userObjects.Count; i++)
            {
                // Only Points[0] is copied into the map coordinates.
                userObjects[i].Points[0].MapLat = userObjects[i].Points[0].Lat;
                userObjects[i].Points[0].MapLon = userObjects[i].Points[0].Lon;
            }
            form.canva.ShowUserObjects(userObjects);
            form.MainMap.Refresh();
        }

        public static void removeObject(GMForm form, long ObjUid)
        {
            try
            {
                // Only the overlay drops the object. ObservableObjects and TraceInfo keep their
                // entries.
                form.canva.RemoveCar(ObjUid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        public static void removeAllObject(GMForm form)
        {
            try
            {
                form.canva.RemoveAllObjects();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        /// <summary>
        /// Расстояние в метрах между двумя точками.
        /// </summary>
        public static double GeogrToMetric(double Lat1, double Lon1, double Lat2, double Lon2, double alt1, double alt2)
        {
            // A new calculator on every call. Arguments go latitude then longitude for each point,
            // unlike the engine calls, which take longitude first.
            FM_Library.CountDistanceClass cd = new FM_Library.CountDistanceClass();
            return cd.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);
        }

        /// <summary>
        /// Выводит трек на карту по точкам; длина трека считается по координатам или, у объектов
        /// с useSpeedforDist, по скорости между пакетами (не более 600 с).
        /// </summary>
        public static void PaintTrace(GMForm form, List<fmTrackPoint> TraceInfo, fmObject obj, Color LineColor)
        {
            // Created before the try so that the Close at the end runs after both the normal and
            // the caught path.
            ProgressForm pf = new ProgressForm();
            try
            {
                // Events refers to the caller's own list, not a copy. ObjectsId gains this
                // object's Uid once, with no duplicates.
                form.TraceInfo.Events = TraceInfo;
                if (!form.TraceInfo.ObjectsId.Contains(obj.Uid))
                    form.TraceInfo.ObjectsId.Add(obj.Uid);
                fmTrackPoint[] outPoints = new fmTrackPoint[TraceInfo.Count];
                // Column 0 is the longitude and column 1 the latitude; (0,0) points stay zero rows.
                double[,] gisPoints = new double[TraceInfo.Count, 2];
                pf.ProgressBar.Maximum = TraceInfo.Count;
                pf.ProgressBar.Value = 0;
                pf.Text = "Построение маршрута (Точек: " + TraceInfo.Count.ToString() + ")";
                pf.Show(form);
                double dist = 0;
                // The packet parser is used only when the object measures distance by speed.
                LanviNo.LanviNo scrut = new LanviNo.LanviNo();
                for (int i = 0; i < TraceInfo.Count; i++)
                {
                    if (i == 0)
                    {
                        // The map is centred once, on the first point.
                        MapsPattern.SetMapCenter(form, TraceInfo[i].Lat, TraceInfo[i].Lon);
                    }
                    outPoints[i] = TraceInfo[i];
                    // A (0,0) point adds no distance of its own. The segment leading into it is
                    // also skipped by the next-point check below.
                    if (TraceInfo[i].Lat == 0 && TraceInfo[i].Lon == 0) continue;
                    gisPoints[i, 0] = TraceInfo[i].Lon;
                    gisPoints[i, 1] = TraceInfo[i].Lat;
                    if (i < TraceInfo.Count - 1)
                    {
                        if (!obj.useSpeedforDist)
                        {
                            // The next point counts unless both its coordinates are zero; one zero
                            // coordinate alone still counts.
                            if (TraceInfo[i + 1].Lat != 0 || TraceInfo[i + 1].Lon != 0)
                                dist += GeogrToMetric(TraceInfo[i].Lat, TraceInfo[i].Lon, TraceInfo[i + 1].Lat, TraceInfo[i + 1].Lon, 0, 0);
                        }
                        else
                        {
                            Terminal_Paket tp1 = null, tp2 = null;
                            // Both packets must parse and lie at most 600 s apart in either order.
                            // Otherwise the segment adds nothing.
                            if (scrut.Razbor(TraceInfo[i].Packet, out tp1) && scrut.Razbor(TraceInfo[i + 1].Packet, out tp2)
                                && Math.Abs((tp2.Time - tp1.Time).TotalSeconds) <= 600)
                                dist += tp2.GPSData.Speed * 1000 / 3600 * Math.Abs((tp2.Time - tp1.Time).TotalSeconds);
                        }
                    }
                    pf.ProgressBar.Value += 1;
                    pf.Refresh();
                    // DoEvents lets the progress window repaint during a long loop. It also lets
                    // other queued UI events run before the route is drawn.
                    Application.DoEvents();
                }
                // The total in metres is stored on the form and passed to the canvas together with
                // the route.
                form.TraceInfo.TraceLength = dist;
                form.canva.ShowRoute(obj.Uid, LineColor, outPoints, gisPoints, dist);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            pf.Close();
        }

        public static void SetMapCenter(GMForm form, double lat, double lon)
        {
            // The engine takes longitude first.
            form.MainMap.setGeoCenter(lon, lat);
        }

        public static ovAZTrack getTraceSlice(GMForm form, long obj_id, int x, int y)
        {
            // Asks the canvas for the piece of obj_id's track at pixel (x, y). clearTraceSlice
            // removes what the canvas shows for that object.
            return form.canva.GetAZTrackFromCanva(obj_id, x, y);
        }

        public static void clearTraceSlice(GMForm form, long obj_id)
        {
            form.canva.unShowAZTrackFromCanva(obj_id);
        }

        public static void ClearTrace(GMForm form, long ObjId)
        {
            try
            {
                // ShowTrace is turned off for the whole form, even while other objects' routes
                // stay on the canvas.
                form.TraceInfo.ShowTrace = false;
                if (form.TraceInfo.ObjectsId.Contains(ObjId))
                    form.TraceInfo.ObjectsId.Remove(ObjId);
                // Only this object's route is deleted from the overlay.
                form.canva.DeleteRoute(ObjId);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #endregion

        #region Зоны и траектории

        public static void PaintAlarmZone(GMForm form, fmAlarmFeature feat)
        {
            try
            {
                // The zone methods below pass the feature to the canvas and repaint. The close and
                // delete calls identify the zone only by its Uid.
                form.canva.AddAlarmZone(feat);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void PaintAgroZone(GMForm form, fmAgroZone feat)
        {
            try
            {
                form.canva.AddAgroZone(feat);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void closeAlarmFeature(GMForm form, fmAlarmFeature Feature)
        {
            try
            {
                // Only Feature.Uid is used; the rest of the feature is ignored here.
                form.canva.CloseAlarmZone(Feature.Uid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void closeAgroZone(GMForm form, fmAgroZone Feature)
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

        public static void clearAlarmFeature(GMForm form, fmAlarmFeature Feature)
        {
            try
            {
                form.canva.DeleteAlarmZone(Feature.Uid);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearAgroZone(GMForm form, fmAgroZone Feature)
        {
            try
            {
                form.canva.DeleteAgroZone(Feature.Uid);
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
        public static void PaintAlarmGraph(GMForm form, fmAlarmFeature Alarm)
        {
            try
            {
                // The alarm feature is handed to the canvas as a trace. GetCurrentAlarmsTracesId
                // lists the traces the canvas holds.
                form.canva.AddTrace(Alarm);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static List<long> GetCurrentAlarmsFeaturesId(GMForm form, fmAlarmFeatureEnum Flag)
        {
            // Starts as an empty list so a failure returns an empty list instead of null.
            List<long> result = new List<long>();
            try
            {
                // Flag chooses which kind of alarm zones the canvas lists.
                result = form.canva.GetAlarmZones(Flag);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            return result;
        }

        public static List<long> GetCurrentAlarmsTracesId(GMForm form)
        {
            // Same fallback: empty on failure.
            List<long> result = new List<long>();
            try
            {
                result = form.canva.GetTraces();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            return result;
        }

        #endregion

        #region Наблюдаемые объекты

        public static void SetObservableObject(GMForm form, long ObjectID, DateTime LastCoordTime, string IMEI)
        {
            try
            {
                // The info entry is made only on the first add.
                if (!form.ObservableObjects.Contains(ObjectID))
                {
                    form.ObservableObjects.Add(ObjectID);
                    // Stored in the Hashtable under the object id. A repeat call keeps the first
                    // LastCoordTime and IMEI; GMForm.RefreshObservableInfo updates the time later.
                    form.ObservableObjectsInfo[ObjectID] = new ObservableClass(LastCoordTime, IMEI);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void SetFocusedObject(GMForm form, long ObjectID)
        {
            try
            {
                // Any id is accepted. PaintObjects then keeps the map centred on the object with
                // this Uid.
                form.ObservableObjectId = ObjectID;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void RemoveObservableObject(GMForm form, long ObjectID)
        {
            try
            {
                // Each collection is checked on its own, so an id missing from either one is not
                // an error. ObservableObjectId is left unchanged even when it equals the removed
                // id.
                if (form.ObservableObjects.Contains(ObjectID))
                    form.ObservableObjects.Remove(ObjectID);
                if (form.ObservableObjectsInfo.Contains(ObjectID))
                    form.ObservableObjectsInfo.Remove(ObjectID);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// The object in focus, or -1.
        /// </summary>
        public static long GetObservableObject(GMForm form)
        {
            return form.ObservableObjectId;
        }

        #endregion

        public static void ShowAllMap(GMForm form)
        {
            try
            {
                // The scale label is refreshed after the whole map is fitted into the window.
                form.MainMap.ShowAllMap();
                form.MainMap.Refresh();
                ShowScale(form);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #region Точки

        public static void ShowAlarmPoint(GMForm form, List<fmTrackPoint> points, fmObject obj)
        {
            // Both arrays are sized up front. Unlike PaintTrace, zero points are copied as they
            // are.
            fmTrackPoint[] _points = new fmTrackPoint[points.Count];
            double[,] gisPoints = new double[points.Count, 2];
            try
            {
                for (int i = 0; i < points.Count; i++)
                {
                    _points[i] = points[i];
                    gisPoints[i, 0] = points[i].Lon;
                    gisPoints[i, 1] = points[i].Lat;
                }
                form.canva.ShowPoint(obj.Uid, _points, gisPoints);
                // Centres on the first point after drawing. An empty list throws here and is
                // reported through OnError.
                SetMapCenter(form, points[0].Lat, points[0].Lon);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ShowUserPoint(GMForm form, string text, ovUserPointType pointType, bool forever, double lat, double lon)
        {
            try
            {
                // Both arrays are in lon, lat order.
                double[] mapXY = new double[2] { lon, lat };
                double[] latlon = new double[2] { lon, lat };
                // The same pair goes in as both geographic and map coordinates. forever is passed
                // to the canvas unchanged.
                form.canva.ShowUserPoint(pointType, forever, latlon, mapXY, text);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ClearUsersPoints(GMForm form)
        {
            try
            {
                form.canva.DeleteAllUserPoints();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void DeleteUsersPoints(GMForm form)
        {
            try
            {
                form.canva.DeleteAllUserPoints();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ShowCheckFeature(GMForm form, fmCheckPointFeature feat)
        {
            // There is no try block, so a checkpoint without a user point or points throws to the
            // caller. Each checkpoint's first point gets its map coordinates before the canvas
            // draws the feature.
            for (int i = 0; i < feat.Points.Count; i++)
            {
                feat.Points[i].UserPoint.Points[0].MapLat = feat.Points[i].UserPoint.Points[0].Lat;
                feat.Points[i].UserPoint.Points[0].MapLon = feat.Points[i].UserPoint.Points[0].Lon;
            }
            form.canva.ShowCheckPoints(feat);
            form.MainMap.Refresh();
        }

        public static void ClearCheckFeature(GMForm form)
        {
            try
            {
                form.canva.RemoveCheckPoints();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #endregion

        /// <summary>
        /// Картинка видимого участка карты с объектами, в файл fileName.
        /// </summary>
        public static bool GetMapPrintImage(GMForm form, string fileName)
        {
            try
            {
                // At least 1×1, since Bitmap throws on a zero width or height, as with a minimised
                // window.
                using (Bitmap bmp = new Bitmap(Math.Max(1, form.MainMap.Width), Math.Max(1, form.MainMap.Height)))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // Map first, overlay over it, the same order as GMForm's Paint handler.
                        form.MainMap.DrawMap(g);
                        form.canva.refresh(g);
                    }
                    // Saved after the Graphics is disposed, so all drawing is finished first.
                    bmp.Save(fileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
                // false tells the caller the image could not be made or saved.
                return false;
            }
        }

        #region Задания, маршруты, датчики

        public static void addTaskWay(GMForm form, fmTaskWay way)
        {
            try
            {
                // The task route goes to the canvas. clearTaskWay removes it through a call that
                // takes no id.
                form.canva.AddTaskWay(way);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearTaskWay(GMForm form)
        {
            try
            {
                form.canva.RemoveTaskWay();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void showSensorActivity(GMForm form, List<List<fmTrackPoint>> pak, fmObject obj)
        {
            try
            {
                // Each inner list is one group of points, handed over under the object's Uid.
                // clearSensorActivity clears shown points with no object id.
                form.canva.ShowListPoints(obj.Uid, pak);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearSensorActivity(GMForm form)
        {
            try
            {
                form.canva.ClearShowPoint();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void showBusRoute(GMForm form, fmRouteClass route)
        {
            try
            {
                // Every stop gets its map coordinates from its first point.
                for (int i = 0; i < route.stopList.Count; i++)
                {
                    route.stopList[i].uoc.Points[0].MapLat = route.stopList[i].uoc.Points[0].Lat;
                    route.stopList[i].uoc.Points[0].MapLon = route.stopList[i].uoc.Points[0].Lon;
                }
                // The return-direction stops get the same copy from their first point.
                for (int i = 0; i < route.backStopList.Count; i++)
                {
                    route.backStopList[i].uoc.Points[0].MapLat = route.backStopList[i].uoc.Points[0].Lat;
                    route.backStopList[i].uoc.Points[0].MapLon = route.backStopList[i].uoc.Points[0].Lon;
                }
                form.canva.AddBusRoute(route);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearBusRoute(GMForm form)
        {
            try
            {
                form.canva.RemoveBusRoute();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #endregion

        #region TelriNix

        public static void ShowCamsObjects(GMForm form, List<fmCamGroup> CGs)
        {
            try
            {
                // The camera groups are drawn by the canvas. RemoveAllCamsObjects clears all of
                // them.
                form.canva.ShowCamsObjects(CGs);
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void RemoveAllCamsObjects(GMForm form)
        {
            try
            {
                form.canva.RemoveAllCamsObjects();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ShowTelriNixEvents(GMForm form, List<fmKUSPCard> SPEs)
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

        public static void RemoveAllTelriNixEvents(GMForm form)
        {
            try
            {
                form.canva.RemoveAllTelriNixEvents();
                form.MainMap.Refresh();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #endregion

        #region Круги и остановки (только GMForm)

        public static void AddDigitCircles(GMForm form, List<double[]> pr)
        {
            // These lists belong to the form and are drawn by its own Paint handler, not by the
            // canvas, so Refresh is what makes them appear.
            form.DigitCircles.AddRange(pr);
            form.MainMap.Refresh();
        }

        public static void RemoveDigitCircles(GMForm form)
        {
            // Clears every circle at once.
            form.DigitCircles.Clear();
            form.MainMap.Refresh();
        }

        public static void AddStopVoice(GMForm form, List<fmStopVoiceInfoClass> lst)
        {
            // Stops accumulate across calls until RemoveStopVoice clears them.
            form.StopVoices.AddRange(lst);
            form.MainMap.Refresh();
        }

        public static void RemoveStopVoice(GMForm form)
        {
            form.StopVoices.Clear();
            form.MainMap.Refresh();
        }

        #endregion
    }
}
