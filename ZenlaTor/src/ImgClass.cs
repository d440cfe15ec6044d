/*
 * Static helpers that drive a map window: each public method takes the ImgForm to act on and reads
 * or changes its map control (MainMap), its canvas (canva), its parent form's scale status label
 * or its observed-object collections, so all state lives in the form and the class keeps none.
 * Cursor methods switch MainMap's tool and set the form's CurrentMapAction string. Many methods
 * wrap their body in try/catch and hand any exception to MainForm.OnError instead of letting it
 * reach the caller.
 */
namespace ZenlaTor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    using GM_engine;

    using FM_Library;

    /// <summary>
    /// Управление картой и графическими примитивами.
    /// </summary>
    public static class ImgClass
    {
        #region Подключение карты

        /// <summary>
        /// Loads the map file at path into MainMap, then reads the scale the map now reports and
        /// shows it in the parent form's status bar, so the label matches the newly loaded map.
        /// </summary>
        public static void LoadMap(ImgForm form, string path)
        {
            form.MainMap.LoadMap(path);
            double scale = form.MainMap.curScale;
            // The custom format "###.######" has no zero placeholder before the decimal point and
            // keeps at most six fractional digits, so 0.25 formats as ".25" and 1234.5 as
            // "1234.5"; the decimal separator follows the current culture.
            string sScale = scale.ToString("###.######");
            // Restores the leading zero for scales below one, turning ".25" into "0.25".
            if (scale < 1) sScale = "0" + sScale;
            form.parentForm.ScaleStatusLabel.Text = "Масштаб: " + sScale + " м/см";          
        }

        #endregion

        #region Перемещение карты

        /// <summary>
        /// Switches MainMap to its zoom-in cursor mode while setting the form's action to "Pan",
        /// and refreshes the scale label from curScale as it stands when the mode is switched,
        /// using the same formatting as LoadMap.
        /// </summary>
        public static void ZoomIn(ImgForm form)
        {
            form.CurrentMapAction = "Pan";
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmZoomIn;
            double scale = form.MainMap.curScale;
            string sScale = scale.ToString("###.######");
            if (scale < 1) sScale = "0" + sScale;
            form.parentForm.ScaleStatusLabel.Text = "Масштаб: " + sScale + " м/см";
        }

        /// <summary>
        /// Same steps as ZoomIn but with the zoom-out cursor mode; the scale label is formatted the
        /// same way.
        /// </summary>
        public static void ZoomOut(ImgForm form)
        {
            form.CurrentMapAction = "Pan";
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmZoomOut;
            double scale = form.MainMap.curScale;
            string sScale = scale.ToString("###.######");
            if (scale < 1) sScale = "0" + sScale;
            form.parentForm.ScaleStatusLabel.Text = "Масштаб: " + sScale + " м/см";
        }

        /// <summary>
        /// Changes only the form's action string to "ZoomIn"; MainMap's cursor mode and the scale
        /// label stay as they were.
        /// </summary>
        public static void ZoomInRect(ImgForm form)
        {
            form.CurrentMapAction = "ZoomIn";
        }

        /// <summary>
        /// Pan and Select each set both MainMap's cursor mode and the matching action string, so
        /// the map tool and the form's own action stay in step.
        /// </summary>
        public static void Pan(ImgForm form)
        {
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmPan;
            form.CurrentMapAction = "Pan";
        }


        public static void Select(ImgForm form)
        {
            form.MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmSelection;
            form.CurrentMapAction = "Select";
        }

        #endregion

        #region Графические примитивы.

        public static void PaintObjects(ImgForm form, fmObjectGroupsGroup Groups)
        {  
        }

        public static void PaintTrace(ImgForm form, List<fmTrackPoint> TraceInfo, fmObject obj, Color LineColor)
        {
        }

        public static void SetMapCenter(ImgForm form, double lat, double lon)
        {
            // setGeoCenter takes longitude first, so the arguments are passed in the reverse of
            // this method's (lat, lon) order; passing them as received would center the map on the
            // wrong point.
            form.MainMap.setGeoCenter(lon, lat);
        }

        #endregion

        #region Удаление графических примитивов

        public static void ClearTrace(ImgForm form, long ObjId)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }

        }

        public static void PaintAlarmZone(ImgForm form, IDictionary<long, double> XPointCoord, IDictionary<long, double> YPointCoord, int Flag)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }
        
        public static void CloseAlarmZone(ImgForm form, long ZoneId, int Flag)
        {
            try
            {
                // Closing is delegated to the form's canvas by zone id; an exception there is
                // reported through MainForm.OnError.
                form.canva.CloseAlarmZone(ZoneId);
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void ClearAlarmZone(ImgForm form)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void PaintAlarmTrace(ImgForm form, IDictionary<long, double> XPointCoord, IDictionary<long, double> YPointCoord)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void ClearAlarmTrace(ImgForm form)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void PaintAlarmGraph(ImgForm form, fmAlarmFeature Alarm)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void ClearAlarmGraph(ImgForm form)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        /// <summary>
        /// Adds ObjectID to the form's observed set and records its last coordinate time and IMEI
        /// in ObservableObjectsInfo under the same id.
        /// </summary>
        public static void SetObservableObject(ImgForm form, long ObjectID, DateTime LastCoordTime, string IMEI)
        {
            try
            {
                // The Contains check makes repeated calls for the same id no-ops: a second call
                // neither adds a duplicate nor replaces the stored time and IMEI.
                if (!form.ObservableObjects.Contains(ObjectID))
                {
                    form.ObservableObjects.Add(ObjectID);
                    ObservableClass info = new ObservableClass(LastCoordTime, IMEI);

                    form.ObservableObjectsInfo[ObjectID] = info;
                }
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void SetFocusedObject(ImgForm form, long ObjectID)
        {
            try
            {
                // Only stores the id as the form's focused object; it is not checked against
                // ObservableObjects.
                form.ObservableObjectId = ObjectID;
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static void RemoveObservableObject(ImgForm form, long ObjectID)
        {
            try
            {
                // The Contains check skips ids that are not in the set, so removing an unknown id
                // does nothing.
                if (form.ObservableObjects.Contains(ObjectID))
                    form.ObservableObjects.Remove(ObjectID);
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        public static long GetObservableObject(ImgForm form)
        {
            long ObjectID = -1;
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }

            return ObjectID;
        }

        public static void ShowAllMap(ImgForm form)
        {
            try
            {
                // Asks the map to fit its whole extent into view, then Refresh redraws it with
                // that extent.
                form.MainMap.ShowAllMap();

                form.MainMap.Refresh();
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
        }

        #region Аварии

        public static void ShowAlarmPoint(ImgForm form, Dictionary<long, string> coordBytes, Type ObjType, 
            long AlarmID, long ObjID, int AlarmPrior)
        {
        }

        #endregion

        public static bool GetMapPrintImage(ImgForm form, string fileName)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a new CountDistanceClass on each call and returns its Distance for two points,
        /// each given as latitude, longitude and altitude, with the arguments passed through in the
        /// order received.
        /// </summary>
        private static double GeogrToMetric(double Lat1, double Lon1, double Lat2, double Lon2, double alt1, double alt2)
        {
            FM_Library.CountDistanceClass dist = new FM_Library.CountDistanceClass();
            return dist.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);
        }

        public static List<long> GetCurrentAlarmsZonesId(ImgForm form)
        {
            List<long> ids = new List<long>();
            try
            {
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }

            return ids;
        }

        public static List<long> GetCurrentAlarmsTracesId(ImgForm form)
        {
            List<long> ids = new List<long>();
            try
            {
                // The canvas supplies the trace ids; if GetTraces throws, the empty list created
                // above is returned, so callers get an empty list rather than an exception.
                ids = form.canva.GetTraces();
            }
            catch (Exception exc)
            {
                MainForm.OnError(exc, true);
            }
            return ids;

        }

        #endregion
    }
}
