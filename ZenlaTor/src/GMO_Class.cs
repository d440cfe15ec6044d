/*
 * Static helpers that forward map requests from the rest of the program to a GMO_Form, such as
 * painting object groups, routes, alarm and agro zones, user points and observed objects. Nearly
 * every call is wrapped in try/catch so that a failure is passed to MainForm.OnError instead of
 * reaching the caller. The form keeps the shared state, including its TraceInfo (a TraceInfoClass
 * defined at the end of this file) and its observable-object collections, and these helpers read
 * and update that state directly. The methods don't depend on one another, so callers may use them
 * in any order once the form exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using FM_Library;
using gisOverlay;

namespace ZenlaTor
{
    internal class GMO_Class
    {
        #region Functions

        /// <summary>
        /// Hands the whole group collection to the form in one call. Any exception from painting is
        /// reported with the flag set to true.
        /// </summary>
        public static void PaintObjects(GMO_Form form, fmObjectGroupsGroup Groups)
        {
            
            try
            {
                form.PaintObjects(Groups);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        /// <summary>
        /// Unlike most helpers here, this one reports failures to MainForm.OnError with the flag
        /// set to false.
        /// </summary>
        public static void removeAllObject(GMO_Form form)
        {
            try
            {
                form.RemoveAllObjects();
            }
            catch (Exception error)
            {
                MainForm.OnError(error, false);
            }
        }

        /// <summary>
        /// Takes latitude before longitude, but the form's setGeoCenter receives longitude first.
        /// Callers must pass lat and lon in the order of this signature, for example
        /// SetMapCenter(form, 50.4, 30.5) for latitude 50.4 and longitude 30.5.
        /// </summary>
        public static void SetMapCenter(GMO_Form form, double lat, double lon)
        {
            form.setGeoCenter(lon, lat);
        }

        /// <summary>
        /// Draws the track of one object as a route keyed by the object's Uid, in the given colour.
        /// </summary>
        public static void PaintTrace(GMO_Form form, List<fmTrackPoint> TraceInfo, fmObject obj, Color LineColor)
        {

            try
            {

                // Registers the object in TraceInfo.ObjectsId once, so repeated calls for the same
                // Uid never add a duplicate entry. ClearTrace later removes the Uid from this
                // list.
                if (!form.TraceInfo.ObjectsId.Contains(obj.Uid)) form.TraceInfo.ObjectsId.Add(obj.Uid);

                // The route is always shown with a length of 0. TraceInfo.TraceLength is not
                // updated here.
                double tralength = 0;
                form.ShowRoute(obj.Uid, LineColor, TraceInfo, tralength);
                // Processes pending window messages, such as repaints, before returning, so the
                // route appears while the caller keeps running on the UI thread.
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception error)
            {
               
                MainForm.OnError(error, true);
            }
        }
        /// <summary>
        /// Has no try/catch, so exceptions from ShowUserObjects reach the caller.
        /// </summary>
        public static void PaintUserObjects(GMO_Form form, List<UserObjectClass> userObjects)
        {
            form.ShowUserObjects(userObjects);
        }
        public static void ClearUsersPoints(GMO_Form form) 
        { 
            try { form.RemoveAllUserObjects(); }
            catch (Exception error) { MainForm.OnError(error, true); }

        }
        /// <summary>
        /// Returns the distance between two points, given as latitude, longitude and altitude, as
        /// computed by FM_Library's CountDistanceClass. A new calculator is created on each call.
        /// </summary>
        static double GeogrToMetric(double Lat1, double Lon1, double Lat2, double Lon2, double alt1, double alt2)
        {
            
            FM_Library.CountDistanceClass countClass = new FM_Library.CountDistanceClass();
            return countClass.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);
        }

        /// <summary>
        /// Like removeAllObject, reports errors with the flag set to false.
        /// </summary>
        internal static void removeObject(GMO_Form form, long ObjUid)
        {
            try
            {

            }
            catch (Exception error)
            {
                MainForm.OnError(error, false);
            }
        }

        /// <summary>
        /// Undoes PaintTrace for one object by dropping its Uid from TraceInfo.ObjectsId and
        /// deleting its route from the form.
        /// </summary>
        internal static void ClearTrace(GMO_Form gMO_Form, long ObjId)
        {
            try
            {
                // ShowTrace is cleared for the whole form, not just for this object, even if other
                // Uids remain in ObjectsId.
                gMO_Form.TraceInfo.ShowTrace = false;
                // The Contains check makes the call harmless when the id was never registered.
                if (gMO_Form.TraceInfo.ObjectsId.Contains(ObjId)) gMO_Form.TraceInfo.ObjectsId.Remove(ObjId);
                gMO_Form.DeleteRoute(ObjId);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// Adds an alarm zone to the form. The zone is later closed with closeAlarmFeature or
        /// deleted with clearAlarmFeature, both keyed by the feature's Uid.
        /// </summary>
        internal static void PaintAlarmZone(GMO_Form gMO_Form, fmAlarmFeature feat)
        {
            
            try
            {
                gMO_Form.AddAlarmZone(feat);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        /// <summary>
        /// Works like PaintAlarmZone but for agro zones, which have their own Add/Close/Delete
        /// calls on the form.
        /// </summary>
        internal static void PaintAgroZone(GMO_Form gMO_Form, fmAgroZone feat)
        {

            try
            {
                gMO_Form.AddAgroZone(feat);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        internal static void closeAlarmFeature(GMO_Form gMO_Form, fmAlarmFeature Feature)
        {
            try
            {
            gMO_Form.CloseAlarmZone(Feature.Uid);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        internal static void closeAgroZone(GMO_Form gMO_Form, fmAgroZone Feature)
        {
            try
            {
                gMO_Form.CloseAgroZone(Feature.Uid);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        internal static void clearAlarmFeature(GMO_Form gMO_Form, fmAlarmFeature Feature)
        {
            try
            {
            gMO_Form.DeleteAlarmZone(Feature.Uid);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        internal static void clearAgroZone(GMO_Form gMO_Form, fmAgroZone Feature)
        {
            try
            {
                gMO_Form.DeleteAgroZone(Feature.Uid);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
            
        /// <summary>
        /// Draws an alarm as a trace on the form. ClearAlarmGraph removes it by id, and
        /// GetCurrentAlarmsTracesId lists the traces currently shown.
        /// </summary>
        internal static void PaintAlarmGraph(GMO_Form gMO_Form, fmAlarmFeature Alarm)
        {
            try
            {
                gMO_Form.AddTrace(Alarm);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        internal static void ClearAlarmGraph(GMO_Form gMO_Form, long GraphId)
        {
            try
            {
                gMO_Form.DeleteTrace(GraphId);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        #endregion

        /// <summary>
        /// Starts observing an object. The list and the info entry are written only when the id is
        /// not yet in ObservableObjects, so a repeated call keeps the first LastCoordTime and IMEI
        /// and ignores the new ones.
        /// </summary>
        internal static void SetObservableObject(GMO_Form form, long ObjectID, DateTime LastCoordTime, string IMEI)
        {
            try
            {
                if (!form.ObservableObjects.Contains(ObjectID))
                {
                    form.ObservableObjects.Add(ObjectID);
                    ObservableClass data = new ObservableClass(LastCoordTime, IMEI);
                    form.ObservableObjectsInfo[ObjectID] = data;
                }
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// Writes the form's own ObservableObjectId property. This is a different member from
        /// TraceInfo.ObservableObjectId, which GetObservableObject reads.
        /// </summary>
        internal static void SetFocusedObject(GMO_Form form, long ObjectID)
        {
            try
            {
                form.ObservableObjectId = ObjectID;
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
        /// <summary>
        /// Removes the id from both collections, each checked on its own, so a missing entry in one
        /// does not stop removal from the other.
        /// </summary>
        internal static void RemoveObservableObject(GMO_Form form, long ObjectID)
        {
            try
            {
                if(form.ObservableObjects.Contains(ObjectID)) form.ObservableObjects.Remove(ObjectID);
                if(form.ObservableObjectsInfo.Contains(ObjectID))  form.ObservableObjectsInfo.Remove(ObjectID);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// Returns TraceInfo.ObservableObjectId. The result is -1 if reading it throws, and -1 is
        /// also the value TraceInfoClass sets in its constructor.
        /// </summary>
        internal static long GetObservableObject(GMO_Form form)
        {
            long tmp = -1;
            try
            {
                tmp = form.TraceInfo.ObservableObjectId;
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
            return tmp;
        }

         internal static void ShowAllMap(GMO_Form gMO_Form)
        {
            try
            {
             
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// Shows the given track points for one object, then centres the map on the first point.
        /// </summary>
        internal static void ShowAlarmPoint(GMO_Form form, List<fmTrackPoint> points, fmObject obj)
        {
            // The array is sized before the try block, so a null list throws to the caller instead
            // of going to OnError.
            fmTrackPoint[] apoints = new fmTrackPoint[points.Count];
            try
            {
                for (int i = 0; i < points.Count; i++)
                {
                    apoints[i] = points[i];
                }
                // With an empty list, an empty array is passed to ShowPoint, and then points[0]
                // throws an exception that the catch block reports.
                form.ShowPoint(obj.Uid, apoints, null);
                
                SetMapCenter(form,points[0].Lat, points[0].Lon);
            
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// Places a single labelled point at the given coordinates and asks the form to repaint.
        /// </summary>
        internal static void ShowUserPoint(GMO_Form form, string text, ovUserPointType pointType, bool forever, double lat, double lon)
        {
            try
            {

                // The coordinate pair is ordered longitude then latitude, matching the x/y order
                // that setGeoCenter also uses.
                double[] xy = new double[2];
                xy[0] = lon;
                xy[1] = lat;
                form.ShowAlarmPoint(forever, xy, text);
                form.Invalidate();
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        internal static ovAZTrack getTraceSlice(GMO_Form form, long obj_id, int x, int y)
        {
            return null;
        }

        internal static void clearTraceSlice(GMO_Form gMO_Form, long obj_id)
        {
            try
            {
                
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// For each checkpoint, copies the geographic Lon/Lat of the first point of its UserPoint
        /// into MapLon/MapLat. For example, Lon 30.5 and Lat 50.4 become MapLon 30.5 and MapLat
        /// 50.4. There is no try/catch, so a checkpoint with an empty Points list throws to the
        /// caller.
        /// </summary>
        internal static void ShowCheckFeature(GMO_Form gMO_Form, fmCheckPointFeature feat)
        {
            for (int i = 0; i < feat.Points.Count; i++)
            {
                double x = feat.Points[i].UserPoint.Points[0].Lon;
                double y = feat.Points[i].UserPoint.Points[0].Lat;
               
                feat.Points[i].UserPoint.Points[0].MapLat = y;
                feat.Points[i].UserPoint.Points[0].MapLon = x;
            }
        }

        internal static void ClearCheckFeature(GMO_Form gMO_Form)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }

        /// <summary>
        /// Saves an image of the map to fileName and returns the form's success flag.
        /// </summary>
        internal static bool GetMapPrintImage(GMO_Form gMO_Form, string fileName)
        {
            bool result = false;

            // Refresh repaints the form at once and DoEvents handles any remaining queued
            // messages, so the captured image reflects the latest drawing. Both calls sit outside
            // the try block.
            gMO_Form.Refresh();
            System.Windows.Forms.Application.DoEvents();

            try
            {
                result = gMO_Form.GetMapPrintImage(fileName);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
                result = false;
                try
                {
                    // Removes any partly written file after a failure. Errors from the delete are
                    // ignored so that false is still returned.
                    System.IO.File.Delete(fileName);
                }
                catch { }
            }

            return result;
        }

        /// <summary>
        /// Returns the ids of the alarm zones the form reports for the given flag. If the call
        /// throws, an empty list is returned.
        /// </summary>
        internal static List<long> GetCurrentAlarmsFeaturesId(GMO_Form gMO_Form, fmAlarmFeatureEnum Flag)
        {

            List<long> features = new List<long>();
            try
            {
                features = gMO_Form.GetAlarmZones(Flag);
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
            return features;
        }

        /// <summary>
        /// Returns the ids of the traces drawn on the form, or an empty list if the call throws.
        /// </summary>
        internal static List<long> GetCurrentAlarmsTracesId(GMO_Form gMO_Form)
        {
            List<long> features = new List<long>();
            try
            {
                features = gMO_Form.GetTraces();
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
            return features;
        }

        internal static void addTaskWay(GMO_Form gMO_Form, fmTaskWay way)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }

        }

        internal static void clearTaskWay(GMO_Form gMO_Form)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }

        }

        public static void showSensorActivity(GMO_Form form, List<List<fmTrackPoint>> pak, fmObject obj)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            
            }
        }

        public static void clearSensorActivity(GMO_Form form)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);

            }
        }

        public static void showBusRoute(GMO_Form form, fmRouteClass route)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);

            }
        }

        public static void clearBusRoute(GMO_Form form)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);

            }
        }


        public static void DeleteUsersPoints(GMO_Form form)
        {
            try
            {
            }
            catch (Exception error)
            {
                MainForm.OnError(error, true);
            }
        }
    }
   
    /// <summary>
    /// Per-form trace state: which object Uids have routes drawn, whether traces are shown, event
    /// points, a trace length and the id of the observed object. GMO_Class reads and writes it
    /// through form.TraceInfo.
    /// </summary>
    public class TraceInfoClass
    {
        /// <summary>
        /// Starts with empty lists, no trace shown and an observed id of -1. TraceLength is not set
        /// here, so it starts at 0.
        /// </summary>
        public TraceInfoClass()
        {
           ObjectsId =  new List<long>();
           ObservableObjectId = -1;
           ShowTrace = false;
           Events = new List<fmTrackPoint>();
        }

        /// <summary>
        /// Backing list for ObjectsId. Its setter accepts any list, including null, which the
        /// Contains calls in PaintTrace and ClearTrace would then throw on.
        /// </summary>
        private List<long> _objectsId;

        public List<long> ObjectsId
        {
            get { return _objectsId; }
            set { _objectsId = value; }
        }
        private bool _showTrace;

        public bool ShowTrace
        {
            get { return _showTrace; }
            set { _showTrace = value; }
        }
        private List<fmTrackPoint> _events;

        public List<fmTrackPoint> Events
        {
            get { return _events; }
            set { _events = value; }
        }
        private double _traceLength;

        public double TraceLength
        {
            get { return _traceLength; }
            set { _traceLength = value; }
        }

        private long _observableObjectId;

        public long ObservableObjectId
        {
            get { return _observableObjectId; }
            set { _observableObjectId = value; }
        }
    }
}
