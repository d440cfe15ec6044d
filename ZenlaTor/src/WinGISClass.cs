/*
 * Static helpers that drive the MapWinGIS control on a WinGISForm: opening, reordering, removing
 * and saving the shapefile layers listed in its WinGisMapClass, switching cursor modes, moving the
 * view, and passing vehicles, tracks, zones, points and routes to its overlay canvas. Layers are
 * matched by name across CurrentMap.Layers, the control and the layers tree's node Tags, so added
 * layers get unique names. Lon/lat values pass through ToMap into layer 0's projection before
 * reaching the canvas or the extents. Canvas calls are usually followed by Redraw, and many
 * methods report exceptions through MainForm.OnError instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MapWinGIS;
using MapWinGeoProc;
using gisOverlay;
using FM_Library;
using LanviNo;

namespace ZenlaTor
{
    /// <summary>
    /// Операции с картой WinGIS (WinGISForm): слои shape, файл карты .fm2 и холст gisCanva.
    /// </summary>
    public static class WinGISClass
    {
        /// <summary>
        /// Proj4 definition of the geographic system every incoming lon/lat is taken to be in;
        /// ToMap projects from it.
        /// </summary>
        const string WGS84 = "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs";

        #region Карта и слои

        /// <summary>
        /// Opens every layer of the map, bottom first, and shows the saved area (or the whole map).
        /// </summary>
        public static void LoadMap(WinGISForm form, WinGisMapClass map)
        {
            // DoEvents lets the splash paint before the loop below keeps the UI thread busy
            // opening files.
            form.splash.Show();
            Application.DoEvents();
            try
            {
                foreach (WinGisLayerClass l in map.Layers)
                {
                    Shapefile sf = new Shapefile();
                    // A layer whose file will not open is reported and skipped, so the control can
                    // hold fewer layers than the map lists.
                    if (!sf.Open(l.LayerPath, null))
                    {
                        MessageBox.Show("Не удалось открыть слой " + l.LayerPath);
                        continue;
                    }
                    // The control's layer name is set to the map's layer name because
                    // ReorderLayers and DeleteLayer find layers by that name.
                    int h = form.MainMap.AddLayer(sf, l.LayerParams.Visible);
                    form.MainMap.set_LayerName(h, l.LayerName);
                }
                // Saved bounds are used only when they form a real rectangle; a map never saved
                // keeps zero bounds and falls back to the union of all layers.
                if (map.xMax > map.xMin && map.yMax > map.yMin)
                {
                    Extents e = new Extents();
                    e.SetBounds(map.xMin, map.yMin, 0, map.xMax, map.yMax, 0);
                    form.MainMap.Extents = e;
                }
                else ShowAllMap(form);
            }
            finally
            {
                // In finally so the topmost splash is hidden even if opening a layer throws.
                form.splash.Hide();
            }
        }

        /// <summary>
        /// Слои карты в дереве, верхний первым; Tag узла - имя слоя.
        /// </summary>
        public static void FillLayersTree(WinGISForm form, TreeView tree)
        {
            // Walking CurrentMap.Layers backwards puts the last layer first in the tree; for [A,
            // B, C] the tree reads C, B, A.
            tree.Nodes.Clear();
            for (int i = form.CurrentMap.Layers.Count - 1; i >= 0; i--)
            {
                TreeNode n = new TreeNode(form.CurrentMap.Layers[i].LayerName);
                n.Tag = form.CurrentMap.Layers[i].LayerName;
                tree.Nodes.Add(n);
            }
        }

        /// <summary>
        /// Puts the map's layers back on the control in the order of CurrentMap.Layers, keeping
        /// the opened shapefiles.
        /// </summary>
        static void ReorderLayers(WinGISForm form)
        {
            // Layer objects keyed by name; if two layers share a name, the later one overwrites
            // the earlier here.
            Dictionary<string, object> objs = new Dictionary<string, object>();
            // Always takes position 0, because removing a layer shifts the rest down, until the
            // control is empty.
            while (form.MainMap.NumLayers > 0)
            {
                int h = form.MainMap.get_LayerHandle(0);
                objs[form.MainMap.get_LayerName(h)] = form.MainMap.get_GetObject(h);
                form.MainMap.RemoveLayer(h);
            }
            // Re-adding in list order rebuilds the drawing order from CurrentMap.Layers, reusing
            // the opened shapefiles instead of reading the files again.
            foreach (WinGisLayerClass l in form.CurrentMap.Layers)
            {
                // A listed layer with no object on the control, e.g. one that failed to open in
                // LoadMap, is skipped.
                if (!objs.ContainsKey(l.LayerName)) continue;
                int h = form.MainMap.AddLayer(objs[l.LayerName], l.LayerParams.Visible);
                form.MainMap.set_LayerName(h, l.LayerName);
            }
            // Calls the form's extents handler by hand so whatever it keeps in step with the view
            // is refreshed after the rebuild.
            form.MainMap_ExtentsChanged(form.MainMap, EventArgs.Empty);
        }

        public static void LoadLayerFromFile(WinGISForm form, TreeView tree)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Shape-файлы (*.shp)|*.shp";
            // Cancelling the dialog leaves the map and the tree untouched.
            if (dlg.ShowDialog() != DialogResult.OK) return;
            Shapefile sf = new Shapefile();
            if (!sf.Open(dlg.FileName, null))
            {
                MessageBox.Show("Не удалось открыть слой " + dlg.FileName);
                return;
            }
            string name = Path.GetFileNameWithoutExtension(dlg.FileName);
            // A second layer of the same name gets a number, since layers are found by name.
            string baseName = name;
            // Numbering starts at 2: a second roads.shp becomes "roads 2", a third "roads 3".
            for (int i = 2; form.CurrentMap.MapLayers.ContainsKey(name); i++) name = baseName + " " + i;
            WinGisLayerClass l = new WinGisLayerClass();
            l.LayerName = name;
            l.LayerPath = dlg.FileName;
            // The layer goes into the map description first, then onto the control, so both hold
            // the same name.
            form.CurrentMap.AddLayer(l);
            // Checked before adding: only the first layer on an empty control sets the view to the
            // whole map; later layers keep the current view.
            bool first = form.MainMap.NumLayers == 0;
            int h = form.MainMap.AddLayer(sf, true);
            form.MainMap.set_LayerName(h, name);
            if (first) ShowAllMap(form);
            form.MainMap_ExtentsChanged(form.MainMap, EventArgs.Empty);
            FillLayersTree(form, tree);
        }

        static string SelectedLayer(TreeView tree)
        {
            // Null when nothing is selected; otherwise the layer name stored in the node's Tag by
            // FillLayersTree.
            if (tree.SelectedNode == null) return null;
            return (string)tree.SelectedNode.Tag;
        }

        public static void DeleteLayer(WinGISForm form, TreeView tree)
        {
            string name = SelectedLayer(tree);
            if (name == null) return;
            // Removes only the first control layer with that name and stops, since RemoveLayer
            // shifts the positions that follow.
            for (int i = 0; i < form.MainMap.NumLayers; i++)
            {
                int h = form.MainMap.get_LayerHandle(i);
                if (form.MainMap.get_LayerName(h) == name)
                {
                    form.MainMap.RemoveLayer(h);
                    break;
                }
            }
            // Also removed from the map description, so SaveMap and ReorderLayers no longer see
            // it.
            form.CurrentMap.RemoveLayer(name);
            form.MainMap.Redraw();
            FillLayersTree(form, tree);
        }

        static void MoveLayer(WinGISForm form, TreeView tree, int step)
        {
            string name = SelectedLayer(tree);
            if (name == null) return;
            List<WinGisLayerClass> ls = form.CurrentMap.Layers;
            // Swaps the selected layer with its neighbour in CurrentMap.Layers; step +1 moves it
            // toward the end of the list.
            int i = ls.FindIndex(l => l.LayerName == name);
            int j = i + step;
            // Does nothing when the name is not in the list (i = -1) or the neighbour would fall
            // outside it, e.g. moving the last layer further up.
            if (i < 0 || j < 0 || j >= ls.Count) return;
            // Example: [A, B, C] with B selected and step +1 becomes [A, C, B]; the control and
            // the tree are then rebuilt from this list.
            WinGisLayerClass t = ls[i]; ls[i] = ls[j]; ls[j] = t;
            ReorderLayers(form);
            FillLayersTree(form, tree);
            // The tree was rebuilt, so the moved layer's node is found again by Tag and
            // reselected, letting repeated moves continue.
            foreach (TreeNode n in tree.Nodes)
                if ((string)n.Tag == name) tree.SelectedNode = n;
        }

        /// <summary>
        /// Слой выше (ближе к верху карты).
        /// </summary>
        public static void MoveUpLayer(WinGISForm form, TreeView tree)
        {
            // +1 means later in CurrentMap.Layers, which FillLayersTree shows higher in the tree.
            MoveLayer(form, tree, 1);
        }

        public static void MoveDownLayer(WinGISForm form, TreeView tree)
        {
            // -1 moves the layer one place toward the start of the list, lower in the tree.
            MoveLayer(form, tree, -1);
        }

        /// <summary>
        /// Saves the layers and the visible area to MapPath, or to a file the user picks when
        /// SaveAs is set or the map has never been saved.
        /// </summary>
        public static void SaveMap(WinGISForm form, bool SaveAs)
        {
            string path = form.CurrentMap.MapPath;
            // A dialog is shown for Save As or when the map has no path yet; cancelling it saves
            // nothing.
            if (SaveAs || string.IsNullOrEmpty(path))
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Карты (*.fm2)|*.fm2";
                dlg.DefaultExt = "fm2";
                if (dlg.ShowDialog() != DialogResult.OK) return;
                path = dlg.FileName;
            }
            // The current view is copied into the map before serializing, so LoadMap can reopen at
            // the same area.
            Extents e = (Extents)form.MainMap.Extents;
            form.CurrentMap.xMin = e.xMin;
            form.CurrentMap.yMin = e.yMin;
            form.CurrentMap.xMax = e.xMax;
            form.CurrentMap.yMax = e.yMax;
            form.CurrentMap.Serialize(path);
            // The window caption shows the saved file's name without its extension.
            form.Text = Path.GetFileNameWithoutExtension(path);
        }

        #endregion

        #region Перемещение карты

        public static void ZoomIn(WinGISForm form)
        {
            // The control handles mouse input according to CursorMode; CurrentMapAction records
            // the same choice by name for the form. The other three tool methods follow this
            // pattern.
            form.MainMap.CursorMode = tkCursorMode.cmZoomIn;
            form.CurrentMapAction = "ZoomIn";
        }

        public static void ZoomOut(WinGISForm form)
        {
            form.MainMap.CursorMode = tkCursorMode.cmZoomOut;
            form.CurrentMapAction = "ZoomOut";
        }

        public static void Pan(WinGISForm form)
        {
            form.MainMap.CursorMode = tkCursorMode.cmPan;
            form.CurrentMapAction = "Pan";
        }

        public static void Select(WinGISForm form)
        {
            form.MainMap.CursorMode = tkCursorMode.cmSelection;
            form.CurrentMapAction = "Select";
        }

        /// <summary>
        /// The union of the layers' areas.
        /// </summary>
        public static void ShowAllMap(WinGISForm form)
        {
            try
            {
                // Stays null until a Shapefile layer with extents is found; other layer objects
                // are skipped.
                Extents all = null;
                for (int i = 0; i < form.MainMap.NumLayers; i++)
                {
                    Shapefile sf = form.MainMap.get_GetObject(form.MainMap.get_LayerHandle(i)) as Shapefile;
                    if (sf == null || sf.Extents == null) continue;
                    // The first layer's bounds start the union and each later one widens it, e.g.
                    // x 0..10 and x 5..20 give x 0..20; Z is always 0.
                    if (all == null)
                    {
                        all = new Extents();
                        all.SetBounds(sf.Extents.xMin, sf.Extents.yMin, 0, sf.Extents.xMax, sf.Extents.yMax, 0);
                    }
                    else all.SetBounds(Math.Min(all.xMin, sf.Extents.xMin), Math.Min(all.yMin, sf.Extents.yMin), 0,
                                       Math.Max(all.xMax, sf.Extents.xMax), Math.Max(all.yMax, sf.Extents.yMax), 0);
                }
                // With no usable layers the view is left as it was.
                if (all != null) form.MainMap.Extents = all;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Geographic coordinates to map units: the projection of layer 0 is the map's, as in
        /// WinGISForm; without one the map is in degrees.
        /// </summary>
        static void ToMap(WinGISForm form, ref double lon, ref double lat)
        {
            Shapefile sf = form.MainMap.get_GetObject(form.MainMap.get_LayerHandle(0)) as Shapefile;
            // Without a projection on layer 0 the values stay unchanged, as degrees.
            if (sf != null && sf.Projection != null)
                SpatialReference.ProjectPoint(ref lon, ref lat, WGS84, sf.Projection);
        }

        public static void SetMapCenter(WinGISForm form, double lat, double lon)
        {
            // Note the argument order: lat comes first, while x holds lon and y holds lat for the
            // projection.
            double x = lon, y = lat;
            ToMap(form, ref x, ref y);
            Extents e = (Extents)form.MainMap.Extents;
            // Half the width and height of the current view keep the zoom; e.g. a view of 0..100
            // by 0..50 centred on (30, 40) becomes -20..80 by 15..65.
            double w = (e.xMax - e.xMin) / 2, h = (e.yMax - e.yMin) / 2;
            Extents n = new Extents();
            n.SetBounds(x - w, y - h, 0, x + w, y + h, 0);
            form.MainMap.Extents = n;
        }

        #endregion

        #region Объекты

        public static void PaintObjects(WinGISForm form, fmObjectGroupsGroup Groups)
        {
            try
            {
                // Every object of every group is projected and handed to the canvas with its map
                // position.
                for (int i = 0; i < Groups.Groups.Count; i++)
                {
                    for (int j = 0; j < Groups.Groups[i].fmObjects.Count; j++)
                    {
                        fmObject o = Groups.Groups[i].fmObjects[j];
                        double x = o.Lon, y = o.Lat;
                        ToMap(form, ref x, ref y);
                        form.canva.ShowCar(o, x, y);
                        // The focused object is kept in the middle of the window.
                        if (o.Uid == form.ObservableObjectId && o.Lat != 0 && o.Lon != 0)
                            SetMapCenter(form, o.Lat, o.Lon);
                    }
                }
                // One Redraw after all groups rather than one per object.
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void PaintUserObjects(WinGISForm form, List<UserObjectClass> userObjects)
        {
            // No try block here, so an exception goes to the caller rather than to OnError.
            for (int i = 0; i < userObjects.Count; i++)
            {
                double x = userObjects[i].Points[0].Lon, y = userObjects[i].Points[0].Lat;
                ToMap(form, ref x, ref y);
                // Only the first point of each object is projected, and the map coordinates are
                // written back into the caller's objects before the canvas reads them.
                userObjects[i].Points[0].MapLat = y;
                userObjects[i].Points[0].MapLon = x;
            }
            form.canva.ShowUserObjects(userObjects);
            form.MainMap.Redraw();
        }

        public static void removeObject(WinGISForm form, long ObjUid)
        {
            try
            {
                // The removal methods pass false as the second OnError argument, unlike the
                // drawing methods.
                form.canva.RemoveCar(ObjUid);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        public static void removeAllObject(WinGISForm form)
        {
            try
            {
                form.canva.RemoveAllObjects();
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        public static double GeogrToMetric(double Lat1, double Lon1, double Lat2, double Lon2, double alt1, double alt2)
        {
            // The distance between two lon/lat points with altitudes comes from FM_Library's
            // CountDistanceClass; PaintTraceOnMap passes 0 for both altitudes.
            FM_Library.CountDistanceClass cd = new FM_Library.CountDistanceClass();
            return cd.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);
        }

        /// <summary>
        /// Трек по точкам; длина - как в IngitClass.PaintTrace.
        /// </summary>
        public static void PaintTraceOnMap(WinGISForm form, List<fmTrackPoint> TraceInfo, fmObject obj, Color LineColor)
        {
            // Created before the try so the Close after the handler runs whether or not building
            // fails.
            ProgressForm pf = new ProgressForm();
            try
            {
                // The form keeps the points and each drawn object's id once, which ClearTrace
                // later removes.
                form.TraceInfo.Events = TraceInfo;
                if (!form.TraceInfo.ObjectsId.Contains(obj.Uid))
                    form.TraceInfo.ObjectsId.Add(obj.Uid);
                // outPoints keeps every point; rows of gisPoints for skipped points stay 0, 0 as
                // the array was created.
                fmTrackPoint[] outPoints = new fmTrackPoint[TraceInfo.Count];
                double[,] gisPoints = new double[TraceInfo.Count, 2];
                pf.ProgressBar.Maximum = TraceInfo.Count;
                pf.ProgressBar.Value = 0;
                pf.Text = "Построение маршрута (Точек: " + TraceInfo.Count.ToString() + ")";
                // Shown non-modally with the map form as owner, so the loop below keeps running.
                pf.Show(form);
                double dist = 0;
                LanviNo.LanviNo scrut = new LanviNo.LanviNo();
                for (int i = 0; i < TraceInfo.Count; i++)
                {
                    // The view is centred on the first point before anything else, whatever its
                    // coordinates.
                    if (i == 0) SetMapCenter(form, TraceInfo[i].Lat, TraceInfo[i].Lon);
                    outPoints[i] = TraceInfo[i];
                    // A point at exactly 0, 0 marks missing coordinates: it is not projected, adds
                    // no distance and does not advance the progress bar.
                    if (TraceInfo[i].Lat == 0 && TraceInfo[i].Lon == 0) continue;
                    double x = TraceInfo[i].Lon, y = TraceInfo[i].Lat;
                    ToMap(form, ref x, ref y);
                    gisPoints[i, 0] = x;
                    gisPoints[i, 1] = y;
                    if (i < TraceInfo.Count - 1)
                    {
                        // Distance is either summed from coordinates of consecutive points or,
                        // with useSpeedforDist, estimated from speed and time in the decoded
                        // packets.
                        if (!obj.useSpeedforDist)
                        {
                            // A following point at 0, 0 adds no segment; the current one is
                            // already known to be non-zero.
                            if (TraceInfo[i + 1].Lat != 0 || TraceInfo[i + 1].Lon != 0)
                                dist += GeogrToMetric(TraceInfo[i].Lat, TraceInfo[i].Lon, TraceInfo[i + 1].Lat, TraceInfo[i + 1].Lon, 0, 0);
                        }
                        else
                        {
                            Terminal_Paket tp1 = null, tp2 = null;
                            // Both packets must decode and lie at most 600 s apart, else the
                            // segment adds nothing. Speed is taken as km/h: 36 km/h over 10 s
                            // gives 36 * 1000 / 3600 * 10 = 100 m, using the later packet's speed.
                            if (scrut.Razbor(TraceInfo[i].Packet, out tp1) && scrut.Razbor(TraceInfo[i + 1].Packet, out tp2)
                                && Math.Abs((tp2.Time - tp1.Time).TotalSeconds) <= 600)
                                dist += tp2.GPSData.Speed * 1000 / 3600 * Math.Abs((tp2.Time - tp1.Time).TotalSeconds);
                        }
                    }
                    pf.ProgressBar.Value += 1;
                    pf.Refresh();
                    // DoEvents lets the progress window repaint while this loop holds the UI
                    // thread.
                    Application.DoEvents();
                }
                // The total length is stored on the form and passed to the canvas together with
                // the route.
                form.TraceInfo.TraceLength = dist;
                form.canva.ShowRoute(obj.Uid, LineColor, outPoints, gisPoints, dist);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            // Runs after the catch, so the progress window closes even when an error was reported.
            pf.Close();
        }

        public static void ClearTrace(WinGISForm form, long ObjId)
        {
            try
            {
                // Clearing one object's trace turns ShowTrace off for the form, then drops that id
                // and its drawn route.
                form.TraceInfo.ShowTrace = false;
                if (form.TraceInfo.ObjectsId.Contains(ObjId))
                    form.TraceInfo.ObjectsId.Remove(ObjId);
                form.canva.DeleteRoute(ObjId);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static ovAZTrack getTraceSlice(WinGISForm form, long obj_id, int x, int y)
        {
            // x and y are passed through unchanged; the canvas does the lookup.
            return form.canva.GetAZTrackFromCanva(obj_id, x, y);
        }

        public static void clearTraceSlice(WinGISForm form, long obj_id)
        {
            form.canva.unShowAZTrackFromCanva(obj_id);
        }

        #endregion

        #region Зоны и траектории

        public static void PaintAlarmZone(WinGISForm form, fmAlarmFeature feat)
        {
            try
            {
                // The zone methods below share one pattern: a single canvas call given the zone or
                // its Uid, then Redraw, with errors sent to OnError.
                form.canva.AddAlarmZone(feat);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void PaintAgroZone(WinGISForm form, fmAgroZone feat)
        {
            try
            {
                form.canva.AddAgroZone(feat);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void closeAlarmFeature(WinGISForm form, fmAlarmFeature Feature)
        {
            try
            {
                form.canva.CloseAlarmZone(Feature.Uid);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void closeAgroZone(WinGISForm form, fmAgroZone Feature)
        {
            try
            {
                form.canva.CloseAgroZone(Feature.Uid);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearAlarmFeature(WinGISForm form, fmAlarmFeature Feature)
        {
            try
            {
                form.canva.DeleteAlarmZone(Feature.Uid);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearAgroZone(WinGISForm form, fmAgroZone Feature)
        {
            try
            {
                form.canva.DeleteAgroZone(Feature.Uid);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// The points are read by keys 0 to Count-1, as in IngitClass; only the map is redrawn.
        /// </summary>
        public static void PaintAlarmTrace(WinGISForm form, IDictionary<long, double> XPointCoord, IDictionary<long, double> YPointCoord, long TraceId, string TraceName)
        {
            try
            {
                // Both dictionaries need every key from 0 to Count-1; a missing key throws
                // KeyNotFoundException, which OnError reports.
                double[,] g = new double[XPointCoord.Count, 2];
                for (int i = 0; i < XPointCoord.Count; i++)
                {
                    g[i, 0] = XPointCoord[i];
                    g[i, 1] = YPointCoord[i];
                }
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ClearAlarmTrace(WinGISForm form, long TraceId, int Flag)
        {
            try
            {
                // Alarm traces and graphs share the canvas's trace store: both are cleared through
                // DeleteTrace, and PaintAlarmGraph adds through AddTrace.
                form.canva.DeleteTrace(TraceId);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void PaintAlarmGraph(WinGISForm form, fmAlarmFeature Alarm)
        {
            try
            {
                form.canva.AddTrace(Alarm);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ClearAlarmGraph(WinGISForm form, long GraphId)
        {
            try
            {
                form.canva.DeleteTrace(GraphId);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static List<long> GetCurrentAlarmsFeaturesId(WinGISForm form, fmAlarmFeatureEnum Flag)
        {
            List<long> result = new List<long>();
            try
            {
                // On failure the error is reported and the empty list created above is returned.
                result = form.canva.GetAlarmZones(Flag);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            return result;
        }

        public static List<long> GetCurrentAlarmsTracesId(WinGISForm form)
        {
            List<long> result = new List<long>();
            try
            {
                // Same pattern as above: an empty list after a reported failure.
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

        public static void SetObservableObject(WinGISForm form, long ObjectID, DateTime LastCoordTime, string IMEI)
        {
            try
            {
                // An id already observed changes nothing: its stored time and IMEI are not
                // updated.
                if (!form.ObservableObjects.Contains(ObjectID))
                {
                    form.ObservableObjects.Add(ObjectID);
                    form.ObservableObjectsInfo[ObjectID] = new ObservableClass(LastCoordTime, IMEI);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void SetFocusedObject(WinGISForm form, long ObjectID)
        {
            try
            {
                // PaintObjects keeps the object with this id centred on each repaint.
                form.ObservableObjectId = ObjectID;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void RemoveObservableObject(WinGISForm form, long ObjectID)
        {
            try
            {
                // The id is removed from both the list and the info collection, each only if
                // present.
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

        public static long GetObservableObject(WinGISForm form)
        {
            return form.ObservableObjectId;
        }

        #endregion

        #region Точки

        public static void ShowAlarmPoint(WinGISForm form, List<fmTrackPoint> points, fmObject obj)
        {
            fmTrackPoint[] _points = new fmTrackPoint[points.Count];
            double[,] gisPoints = new double[points.Count, 2];
            try
            {
                for (int i = 0; i < points.Count; i++)
                {
                    _points[i] = points[i];
                    double x = points[i].Lon, y = points[i].Lat;
                    ToMap(form, ref x, ref y);
                    gisPoints[i, 0] = x;
                    gisPoints[i, 1] = y;
                }
                // Each point is projected; the canvas receives the original points and their map
                // coordinates as parallel arrays.
                form.canva.ShowPoint(obj.Uid, _points, gisPoints);
                // The view then centres on the first point, so the list needs at least one point.
                SetMapCenter(form, points[0].Lat, points[0].Lon);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ShowUserPoint(WinGISForm form, string text, ovUserPointType pointType, bool forever, double lat, double lon)
        {
            try
            {
                double x = lon, y = lat;
                ToMap(form, ref x, ref y);
                double[] mapXY = new double[2] { x, y };
                // The canvas gets the geographic pair in lon, lat order and the projected pair in
                // x, y order.
                double[] latlon = new double[2] { lon, lat };
                form.canva.ShowUserPoint(pointType, forever, latlon, mapXY, text);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ClearUsersPoints(WinGISForm form)
        {
            try
            {
                form.canva.DeleteAllUserPoints();
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void ShowCheckFeature(WinGISForm form, fmCheckPointFeature feat)
        {
            // As in PaintUserObjects, only the first point of each check point's user object is
            // projected and stored back before the canvas draws them, and errors go to the caller.
            for (int i = 0; i < feat.Points.Count; i++)
            {
                double x = feat.Points[i].UserPoint.Points[0].Lon, y = feat.Points[i].UserPoint.Points[0].Lat;
                ToMap(form, ref x, ref y);
                feat.Points[i].UserPoint.Points[0].MapLat = y;
                feat.Points[i].UserPoint.Points[0].MapLon = x;
            }
            form.canva.ShowCheckPoints(feat);
            form.MainMap.Redraw();
        }

        public static void ClearCheckFeature(WinGISForm form)
        {
            try
            {
                form.canva.RemoveCheckPoints();
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #endregion

        /// <summary>
        /// Картинка видимого участка карты (с объектами) в файл fileName.
        /// </summary>
        public static bool GetMapPrintImage(WinGISForm form, string fileName)
        {
            try
            {
                // Width and height are at least 1 because a Bitmap cannot have a zero size, e.g.
                // when the control has shrunk to nothing.
                using (Bitmap bmp = new Bitmap(Math.Max(1, form.MainMap.Width), Math.Max(1, form.MainMap.Height)))
                {
                    form.MainMap.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                    bmp.Save(fileName);
                }
                // True only when drawing and saving both succeeded; any error is reported and
                // gives false.
                return true;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
                return false;
            }
        }

        #region Задания, маршруты, датчики

        public static void addTaskWay(WinGISForm form, fmTaskWay way)
        {
            try
            {
                // Task ways, sensor points and bus routes each take one canvas call followed by
                // Redraw.
                form.canva.AddTaskWay(way);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearTaskWay(WinGISForm form)
        {
            try
            {
                form.canva.RemoveTaskWay();
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void showSensorActivity(WinGISForm form, List<List<fmTrackPoint>> pak, fmObject obj)
        {
            try
            {
                // The nested point lists go to the canvas as they are, under the object's Uid.
                form.canva.ShowListPoints(obj.Uid, pak);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearSensorActivity(WinGISForm form)
        {
            try
            {
                form.canva.ClearShowPoint();
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void showBusRoute(WinGISForm form, fmRouteClass route)
        {
            try
            {
                // A new list joins forward and back stops, so both directions are projected
                // without changing the route's own lists; the stop objects themselves are shared
                // and updated.
                List<UserObjAndDriving> stops = new List<UserObjAndDriving>(route.stopList);
                stops.AddRange(route.backStopList);
                foreach (UserObjAndDriving s in stops)
                {
                    // Only each stop's first point gets map coordinates, written before
                    // AddBusRoute receives the route.
                    double x = s.uoc.Points[0].Lon, y = s.uoc.Points[0].Lat;
                    ToMap(form, ref x, ref y);
                    s.uoc.Points[0].MapLat = y;
                    s.uoc.Points[0].MapLon = x;
                }
                form.canva.AddBusRoute(route);
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void clearBusRoute(WinGISForm form)
        {
            try
            {
                // The bus route is removed from the canvas without an id.
                form.canva.RemoveBusRoute();
                form.MainMap.Redraw();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        #endregion
    }
}
