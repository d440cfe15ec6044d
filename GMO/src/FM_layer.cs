namespace GMO
{
    using FM_Library;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    internal class FM_layer : Layer_base
    {
        internal System.Drawing.Point ScreenBaseMapPoint = new System.Drawing.Point(0, 0);
        internal List<mapObject> ObjSonScreen = new List<mapObject>();
        internal List<Car> Cars = new List<Car>();
        internal List<GMO_UserPoint> UserPoints = new List<GMO_UserPoint>();
        internal List<gnUserPoint> AlarmPoints = new List<gnUserPoint>();
        internal GMO gemoov;
        private SolidBrush BrushBlackA = new SolidBrush(Color.FromArgb(220, Color.Black));
        private SolidBrush BrushWhiteA = new SolidBrush(Color.FromArgb(220, Color.White));
        private SolidBrush BrushBlueA = new SolidBrush(Color.FromArgb(220, Color.Blue));
        private SolidBrush BrushSteelBlueA = new SolidBrush(Color.FromArgb(220, Color.SteelBlue));
        private SolidBrush BrushLightGrayA = new SolidBrush(Color.FromArgb(170, Color.LightGray));
        private SolidBrush BrushAquamarine = new SolidBrush(Color.Aquamarine);
        private SolidBrush BrushDodgerBlueA = new SolidBrush(Color.FromArgb(100, Color.DodgerBlue));
        private SolidBrush BrushCarTracePoint = new SolidBrush(Color.Green);
        private SolidBrush BrushBlackForCar = new SolidBrush(Color.FromArgb(220, Color.Black));
        private SolidBrush BrushWhiteForCar = new SolidBrush(Color.FromArgb(220, Color.White));
        private SolidBrush BrushArrow = new SolidBrush(Color.Green);
        private Pen PenBlackA = new Pen(Color.FromArgb(220, Color.Black));
        private Pen PenBlueA = new Pen(Color.FromArgb(220, Color.Blue));
        private Pen PenWhite2 = new Pen(Color.White, 2f);
        private Pen PenCarTrace = new Pen(Color.Blue);
        private Pen PenGrayA = new Pen(Color.FromArgb(128, Color.Gray));
        private Pen PenTomatoA = new Pen(Color.FromArgb(128, Color.Tomato));
        private Pen PenArrow = new Pen(Color.DarkGreen);
        private Point[] ArrowPoints = new Point[5];

        internal FM_layer(GMO _canva)
        {
            this.gemoov = _canva;
        }

        /// <summary>
        /// Linear search by Uid. Returns null when no car matches.
        /// </summary>
        internal Car findCar(long uid)
        {
            foreach (Car car in this.Cars)
            {
                if (car.obj.Uid == uid)
                {
                    return car;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a car, or finds an existing one by Uid, then reprojects it and brings it into or
        /// out of the visible list. The same Car instance is kept for a Uid so that its track
        /// survives updates.
        /// </summary>
        internal Car addCar(fmObject obj)
        {
            Car o = null;
            foreach (Car car2 in this.Cars)
            {
                if (car2.obj.Uid == obj.Uid)
                {
                    o = car2;
                    break;
                }
            }
            if (o == null)
            {
                o = new Car();
                o.obj = obj;
                o.canva = this.gemoov.canva;
                this.Cars.Add(o);
            }
            if (o.obj.ShowOnMap)
            {
                // absLocation is in whole-map pixels. Location is relative to the screen origin
                // ScreenBaseMapPoint.
                o.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(o.obj.Lon, o.obj.Lat));
                if (this.inScreen(o.absLocation))
                {
                    o.Location.X = o.absLocation.X - this.ScreenBaseMapPoint.X;
                    o.Location.Y = o.absLocation.Y - this.ScreenBaseMapPoint.Y;
                    // Checks by Uid so that a car already listed is not added a second time.
                    foreach (mapObject obj3 in this.ObjSonScreen)
                    {
                        if (obj3.ToString() == "GMO.Car")
                        {
                            Car car3 = (Car)obj3;
                            if (car3.obj.Uid == o.obj.Uid)
                            {
                                return o;
                            }
                        }
                    }
                    this.ObjSonScreen.Add(o);
                    return o;
                }
                // Cars that move off screen or are hidden are removed, so ObjSonScreen holds only
                // drawable objects.
                if (this.ObjSonScreen.Contains(o))
                {
                    this.ObjSonScreen.Remove(o);
                }
                return o;
            }
            if (this.ObjSonScreen.Contains(o))
            {
                this.ObjSonScreen.Remove(o);
            }
            return o;
        }

        /// <summary>
        /// Clears tracks before dropping the cars. Errors are swallowed so that a reset never
        /// throws.
        /// </summary>
        public void removeAllCars()
        {
            try
            {
                for (int i = 0; i < this.Cars.Count; i++)
                {
                    this.Cars[i].TrackList.Clear();
                }
                this.Cars.Clear();
                this.ObjSonScreen.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Upsert by Uid like addCar. Only Points[0] is projected, so obj.Points must not be empty.
        /// </summary>
        internal GMO_UserPoint add_UserPoint(UserObjectClass obj)
        {
            GMO_UserPoint point = null;
            foreach (GMO_UserPoint point2 in this.UserPoints)
            {
                if (point2.obj.Uid == obj.Uid)
                {
                    point = point2;
                    break;
                }
            }
            if (point == null)
            {
                point = new GMO_UserPoint();
                point.obj = obj;
                this.UserPoints.Add(point);
            }
            point.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(point.obj.Points[0].Lon, point.obj.Points[0].Lat));
            // Unlike addCar, a user point that leaves the screen is not removed here. Proceed
            // rebuilds the list on the next pass.
            if (point.obj.ShowOnMap && this.inScreen(point.absLocation))
            {
                point.Location.X = point.absLocation.X - this.ScreenBaseMapPoint.X;
                point.Location.Y = point.absLocation.Y - this.ScreenBaseMapPoint.Y;
                foreach (mapObject obj3 in this.ObjSonScreen)
                {
                    if (obj3.ToString() == "GMO.GMO_UserPoint")
                    {
                        GMO_UserPoint point3 = (GMO_UserPoint)obj3;
                        if (point3.obj.Uid == point.obj.Uid)
                        {
                            return point;
                        }
                    }
                }
                this.ObjSonScreen.Add(point);
            }
            return point;
        }

        /// <summary>
        /// Rebuilds ObjSonScreen from scratch using the current screen origin. It expects
        /// absLocation to be up to date, which Converts ensures. Zones and traces only get screen
        /// coordinates here; they are not added to the list.
        /// </summary>
        internal void Proceed()
        {
            this.ObjSonScreen.Clear();
            foreach (Car car in this.Cars)
            {
                car.Location.X = car.absLocation.X - this.ScreenBaseMapPoint.X;
                car.Location.Y = car.absLocation.Y - this.ScreenBaseMapPoint.Y;
                if (car.obj.ShowOnMap && this.inScreen(car.absLocation))
                {
                    this.ObjSonScreen.Add(car);
                }
                else if (this.ObjSonScreen.Contains(car))
                {
                    this.ObjSonScreen.Remove(car);
                }
                if (car.obj.ShowOnMap && (car.TrackList.Count > 0))
                {
                    foreach (TrackPoint point in car.TrackList)
                    {
                        point.Location.X = point.absLocation.X - this.ScreenBaseMapPoint.X;
                        point.Location.Y = point.absLocation.Y - this.ScreenBaseMapPoint.Y;
                        if (this.inScreen(point.absLocation))
                        {
                            this.ObjSonScreen.Add(point);
                        }
                    }
                }
            }
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                foreach (TrackPoint point2 in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    // Route points without GPS data get no screen position and are not hit-tested.
                    if (point2.tp.GPSData != null)
                    {
                        point2.Location.X = point2.absLocation.X - this.ScreenBaseMapPoint.X;
                        point2.Location.Y = point2.absLocation.Y - this.ScreenBaseMapPoint.Y;
                        if (this.inScreen(point2.absLocation))
                        {
                            this.ObjSonScreen.Add(point2);
                        }
                    }
                }
            }
            foreach (GMO_UserPoint point3 in this.UserPoints)
            {
                if (point3.obj.ShowOnMap && this.inScreen(point3.absLocation))
                {
                    point3.Location.X = point3.absLocation.X - this.ScreenBaseMapPoint.X;
                    point3.Location.Y = point3.absLocation.Y - this.ScreenBaseMapPoint.Y;
                    this.ObjSonScreen.Add(point3);
                }
            }
            foreach (gnAlarmZone zone in this.gemoov.canva.AlarmZones.AlarmZones)
            {
                zone.Location.X = zone.absLocation.X - this.ScreenBaseMapPoint.X;
                zone.Location.Y = zone.absLocation.Y - this.ScreenBaseMapPoint.Y;
                foreach (mapObject obj2 in zone.points)
                {
                    obj2.Location.X = obj2.absLocation.X - this.ScreenBaseMapPoint.X;
                    obj2.Location.Y = obj2.absLocation.Y - this.ScreenBaseMapPoint.Y;
                }
            }
            foreach (gnAgroZone zone2 in this.gemoov.canva.AgroZones.AgroZones)
            {
                zone2.Location.X = zone2.absLocation.X - this.ScreenBaseMapPoint.X;
                zone2.Location.Y = zone2.absLocation.Y - this.ScreenBaseMapPoint.Y;
                foreach (mapObject obj3 in zone2.points)
                {
                    obj3.Location.X = obj3.absLocation.X - this.ScreenBaseMapPoint.X;
                    obj3.Location.Y = obj3.absLocation.Y - this.ScreenBaseMapPoint.Y;
                }
            }
            foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
            {
                foreach (mapObject obj4 in trace.points)
                {
                    obj4.Location.X = obj4.absLocation.X - this.ScreenBaseMapPoint.X;
                    obj4.Location.Y = obj4.absLocation.Y - this.ScreenBaseMapPoint.Y;
                }
            }
            foreach (gnUserPoint point4 in this.AlarmPoints)
            {
                if (this.inScreen(point4.absLocation))
                {
                    point4.Location.X = point4.absLocation.X - this.ScreenBaseMapPoint.X;
                    point4.Location.Y = point4.absLocation.Y - this.ScreenBaseMapPoint.Y;
                    this.ObjSonScreen.Add(point4);
                }
            }
        }

        /// <summary>
        /// Reprojects everything from geographic to map pixels, which is needed after a zoom or
        /// projection change, then calls Proceed to recompute screen positions.
        /// </summary>
        internal void Converts()
        {
            foreach (Car car in this.Cars)
            {
                car.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(car.obj.Lon, car.obj.Lat));
                // Only tracks that pass the same visibility test FMDraw uses are reprojected,
                // which saves work on hidden tracks.
                if ((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End)))
                {
                    foreach (TrackPoint point in car.TrackList)
                    {
                        point.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(point.obj.Lon, point.obj.Lat));
                    }
                }
            }
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                foreach (TrackPoint point2 in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (point2.tp.GPSData != null)
                    {
                        point2.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(point2.obj.Lon, point2.obj.Lat));
                    }
                }
            }
            // In route-only mode user points, alarm points, zones and traces keep their old
            // projection.
            if (!this.gemoov.bOnlyRout)
            {
                foreach (GMO_UserPoint point3 in this.UserPoints)
                {
                    point3.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(point3.obj.Points[0].Lon, point3.obj.Points[0].Lat));
                }
                foreach (gnUserPoint point4 in this.AlarmPoints)
                {
                    point4.absLocation = this.gemoov.GMEL.convertPoint(point4.geo);
                }
                foreach (gnAlarmZone zone in this.gemoov.canva.AlarmZones.AlarmZones)
                {
                    if (zone.points.Count > 0)
                    {
                        // Starts the minimum at int.MaxValue and the maximum at int.MinValue for
                        // the bounding box. An empty zone keeps its previous absLocation, and its
                        // size comes out as a large wrapped difference.
                        zone.absLocation = new Point(0x7fffffff, 0x7fffffff);
                    }
                    Point p = new Point(-2147483648, -2147483648);
                    foreach (mapObject obj2 in zone.points)
                    {
                        obj2.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(obj2.geoPoint.Lon, obj2.geoPoint.Lat));
                        if (obj2.absLocation.X < zone.absLocation.X)
                        {
                            zone.absLocation.X = obj2.absLocation.X;
                        }
                        if (obj2.absLocation.Y < zone.absLocation.Y)
                        {
                            zone.absLocation.Y = obj2.absLocation.Y;
                        }
                        if (obj2.absLocation.X > p.X)
                        {
                            p.X = obj2.absLocation.X;
                        }
                        if (obj2.absLocation.Y > p.Y)
                        {
                            p.Y = obj2.absLocation.Y;
                        }
                    }
                    // size is the width and height of the zone's pixel bounding box, from the
                    // top-left corner absLocation to the bottom-right corner p.
                    zone.size = new Size(p.X - zone.absLocation.X, p.Y - zone.absLocation.Y);
                }
                foreach (gnAgroZone zone2 in this.gemoov.canva.AgroZones.AgroZones)
                {
                    if (zone2.points.Count > 0)
                    {
                        zone2.absLocation = new Point(0x7fffffff, 0x7fffffff);
                    }
                    Point p = new Point(-2147483648, -2147483648);
                    foreach (mapObject obj3 in zone2.points)
                    {
                        obj3.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(obj3.geoPoint.Lon, obj3.geoPoint.Lat));
                        if (obj3.absLocation.X < zone2.absLocation.X)
                        {
                            zone2.absLocation.X = obj3.absLocation.X;
                        }
                        if (obj3.absLocation.Y < zone2.absLocation.Y)
                        {
                            zone2.absLocation.Y = obj3.absLocation.Y;
                        }
                        if (obj3.absLocation.X > p.X)
                        {
                            p.X = obj3.absLocation.X;
                        }
                        if (obj3.absLocation.Y > p.Y)
                        {
                            p.Y = obj3.absLocation.Y;
                        }
                    }
                    zone2.size = new Size(p.X - zone2.absLocation.X, p.Y - zone2.absLocation.Y);
                }
                foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
                {
                    foreach (mapObject obj4 in trace.points)
                    {
                        obj4.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(obj4.geoPoint.Lon, obj4.geoPoint.Lat));
                    }
                }
            }
            // Must come after the projection step, because Proceed derives screen positions from
            // the new absLocation values.
            this.Proceed();
        }

        internal void FMDraw(Graphics Gr, Rectangle rect, bool fast)
        {
            float currentZoom = this.gemoov.GMEL.currentZoom;
            // Maps the map zoom level to a drawing scale with 0.0034·z² + 0.00049·z. Zoom 15 gives
            // about 0.77 and zoom 18 gives about 1.11. Below roughly zoom 13 the result is clamped
            // to 0.6, so icons never shrink below 60%.
            currentZoom = ((0.0034f * currentZoom) * currentZoom) + (0.00049f * currentZoom);
            if (currentZoom < 0.6f)
            {
                currentZoom = 0.6f;
            }
            // Font sizes scale with zoom. Anything under 8 or 9 points is forced down to 7 or 8,
            // so small zooms get a fixed minimum size instead of a fractional one.
            int a = (int)(9f * currentZoom);
            int b = (int)(12f * currentZoom);
            if (a < 8)
            {
                a = 7;
            }
            if (b < 9)
            {
                b = 8;
            }
            // These fonts are created on every paint and never disposed.
            Font font = new Font(FontFamily.GenericSansSerif, (float)a);
            Font font2 = new Font("MS Sans Serif", (float)b);
            Gr.SmoothingMode = SmoothingMode.AntiAlias;
            if (!this.gemoov.bOnlyRout)
            {
                foreach (gnAlarmZone zone in this.gemoov.canva.AlarmZones.AlarmZones)
                {
                    zone.Show(Gr, currentZoom);
                }
                foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
                {
                    trace.Show(Gr, currentZoom);
                }
                // Hover radii are drawn first, in a separate pass, so that every user-point icon
                // painted later sits on top of any translucent circle.
                foreach (mapObject obj2 in this.ObjSonScreen)
                {
                    if (obj2.ToString() == "GMO.GMO_UserPoint")
                    {
                        GMO_UserPoint point = (GMO_UserPoint)obj2;
                        if (point.isHover && (point.obj.Radius > 0.0))
                        {
                            int[] numArray = this.getRadius(point.obj.Points[0].Lon, point.obj.Points[0].Lat, point.obj.Radius);
                            // The ellipse is centred on the point, using the half-axes from
                            // getRadius.
                            Gr.FillEllipse(this.BrushDodgerBlueA, (int)(point.Location.X - numArray[0]), (int)(point.Location.Y - numArray[1]), (int)(numArray[0] * 2), (int)(numArray[1] * 2));
                        }
                    }
                }
                foreach (mapObject obj3 in this.ObjSonScreen)
                {
                    if (obj3.ToString() == "GMO.GMO_UserPoint")
                    {
                        GMO_UserPoint point2 = (GMO_UserPoint)obj3;
                        // Building, Trafic and Line types draw nothing here. Only Point types get
                        // an icon and a label.
                        switch (point2.obj.Type)
                        {
                            case UserObjectType.UO_Polygon:
                            case UserObjectType.UO_Unknown:
                            case UserObjectType.UO_Line:
                                break;

                            case UserObjectType.UO_Point:
                                if (point2.obj.Icon != null)
                                {
                                    float width = point2.obj.Icon.Width * currentZoom;
                                    float height = point2.obj.Icon.Height * currentZoom;
                                    // Icons are scaled by the zoom factor and centred. size
                                    // records the drawn extent, which the label below uses to sit
                                    // under the icon.
                                    Gr.DrawImage(point2.obj.Icon.ToBitmap(), point2.Location.X - (width / 2f), point2.Location.Y - (height / 2f), width, height);
                                    point2.size = new Size((int)width, (int)height);
                                }
                                else
                                {
                                    // Without an icon a gray dot is drawn at twice the scaled
                                    // size. It is offset only by currentZoom, not by half its
                                    // size, so it is not centred on the point.
                                    Gr.DrawImage(GMOres.tochka_gray_10, point2.Location.X - currentZoom, point2.Location.Y - currentZoom, (GMOres.tochka_gray_10.Width * currentZoom) * 2f, (GMOres.tochka_gray_10.Height * currentZoom) * 2f);
                                    point2.size = new Size((int)((GMOres.tochka_gray_10.Width * currentZoom) * 2f), (int)((GMOres.tochka_gray_10.Height * currentZoom) * 2f));
                                }
                                // Names appear only above map zoom 11, which keeps low zooms from
                                // filling up with overlapping text.
                                if ((point2.obj.Name != "") && (this.gemoov.GMEL.currentZoom > 11f))
                                {
                                    string s = point2.obj.Name;
                                    float width = Gr.MeasureString(s, font).Width;
                                    float num7 = Gr.MeasureString(s, font).Height;
                                    float x = point2.Location.X - (width / 2f);
                                    float y = point2.Location.Y + (point2.size.Height / 2f);
                                    Gr.FillRectangle(this.BrushAquamarine, x - 1f, y, width + 2f, num7 + 1f);
                                    Gr.DrawRectangle(this.PenWhite2, x - 1f, y, width + 2f, num7 + 1.5f);
                                    Gr.DrawString(s, font, this.BrushBlackA, x, y + 1f);
                                }
                                break;
                        }
                    }
                }
                foreach (gnAlarmZone zone2 in this.gemoov.canva.AlarmZones.AlarmZones)
                {
                    zone2.Show(Gr, currentZoom);
                }
                foreach (gnAgroZone zone3 in this.gemoov.canva.AgroZones.AgroZones)
                {
                    zone3.Show(Gr, currentZoom);
                }
                foreach (gnTrace trace2 in this.gemoov.canva.Traces.Traces)
                {
                    trace2.Show(Gr, currentZoom);
                }
                foreach (Car car in this.Cars)
                {
                    // A car's track is drawn only when it is shown and has points, and either its
                    // Time1/Time2 window is zero-length and Time2 equals the current UTC time, or
                    // its TimeStart–TimeEnd overlaps the Next_Start–Next_End window. The same test
                    // appears in Converts and in the later passes, so the conditions must stay in
                    // step.
                    if ((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End)))
                    {
                        this.PenCarTrace.Color = car.RouteColor;
                        this.PenCarTrace.Width = currentZoom * 3f;
                        // point3 is the last vertex actually drawn to. Segments shorter than two
                        // pixels of resolution are skipped and merged into the next long one,
                        // which thins dense tracks.
                        TrackPoint point3 = car.TrackList[0];
                        foreach (TrackPoint point4 in car.TrackList)
                        {
                            // A null fromTrackPoint marks the first point of a track, which has no
                            // segment leading into it.
                            if (point4.fromTrackPoint != null)
                            {
                                if (this.isLongLineGeo(point3.obj.Lon, point3.obj.Lat, point4.obj.Lon, point4.obj.Lat))
                                {
                                    Gr.DrawLine(this.PenCarTrace, point4.Location, point3.Location);
                                    point3 = point4;
                                }
                            }
                        }
                    }
                }
            }
            // The selected route is stroked twice: first a wide, round-capped gray band, then a
            // thinner tomato line with arrow caps on top. Swapping the two passes would hide the
            // arrows.
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                this.PenGrayA.Width = currentZoom * 7f;
                this.PenGrayA.EndCap = LineCap.Round;
                this.PenGrayA.StartCap = LineCap.Round;
                // points[0] is read without a count check, so SelectedRoutePoints must be
                // non-empty whenever it is set.
                TrackPoint point5 = this.gemoov.canva.SelectedRoutePoints.points[0];
                foreach (TrackPoint point6 in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (point6.fromTrackPoint != null)
                    {
                        if (this.isLongLineGeo(point5.obj.Lon, point5.obj.Lat, point6.obj.Lon, point6.obj.Lat))
                        {
                            Gr.DrawLine(this.PenGrayA, point5.Location, point6.Location);
                            point5 = point6;
                        }
                    }
                }
                this.PenTomatoA.Width = currentZoom * 3f;
                this.PenTomatoA.EndCap = LineCap.ArrowAnchor;
                point5 = this.gemoov.canva.SelectedRoutePoints.points[0];
                foreach (TrackPoint point7 in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (point7.fromTrackPoint != null)
                    {
                        if (this.isLongLineGeo(point5.obj.Lon, point5.obj.Lat, point7.obj.Lon, point7.obj.Lat))
                        {
                            Gr.DrawLine(this.PenTomatoA, point5.Location, point7.Location);
                            point5 = point7;
                        }
                    }
                }
            }
            float width2 = 20f * currentZoom;
            float height2 = 15f * currentZoom;
            foreach (Car car2 in this.Cars)
            {
                if ((car2.obj.ShowOnMap && (car2.TrackList.Count > 0)) && ((((car2.Time2 - car2.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car2.Time2)) || TimeClass.isInInterval(car2.obj.TimeStart, car2.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End)))
                {
                    TrackPoint point9 = car2.TrackList[0];
                    foreach (TrackPoint point10 in car2.TrackList)
                    {
                        // Default hit size for a track point. Later branches overwrite it for
                        // small dots.
                        point10.size = new Size((int)height2, (int)height2);
                        if (point10.fromTrackPoint != null)
                        {
                            double dist = 0.0;
                            // A point more than 25 pixels from the last marked point gets a full
                            // marker: a parking icon, a stop circle or a heading arrow. Closer
                            // points get only a small dot, and the reference point moves only when
                            // a full marker is drawn, so markers stay at least 25 pixels apart.
                            if (this.isLongLine(point10.Location, point9.Location, ref dist))
                            {
                                // Speed below the car's correctSpeed counts as standing. Among
                                // standing points, parking units get a priority-coloured P icon
                                // and other stops get a small circle.
                                if (point10.tp.GPSData.Speed < car2.obj.correctSpeed)
                                {
                                    if (point10.StopUnit.isParking())
                                    {
                                        if (point10.obj.Status == fmPriorityEnum.P_Normal)
                                        {
                                            Gr.DrawImage(GMOres.parking_green, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Critical)
                                        {
                                            Gr.DrawImage(GMOres.parking_red, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Serious)
                                        {
                                            Gr.DrawImage(GMOres.parking_orange, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_UnSerious)
                                        {
                                            Gr.DrawImage(GMOres.parking_yellow, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Information)
                                        {
                                            Gr.DrawImage(GMOres.parking_blue, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                    }
                                    else
                                    {
                                        this.DrawStopLitle(Gr, point10.obj.Status, point10.Location, currentZoom);
                                    }
                                }
                                else
                                {
                                    this.DrawArrow(Gr, point10.obj.Status, point10.Location, point10.tp.GPSData.Direction, currentZoom);
                                }
                                point9 = point10;
                            }
                            else
                            {
                                if (point10.tp.GPSData.Speed < car2.obj.correctSpeed)
                                {
                                    if (point10.StopUnit.isParking())
                                    {
                                        if (point10.obj.Status == fmPriorityEnum.P_Normal)
                                        {
                                            Gr.DrawImage(GMOres.parking_green, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Critical)
                                        {
                                            Gr.DrawImage(GMOres.parking_red, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Serious)
                                        {
                                            Gr.DrawImage(GMOres.parking_orange, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_UnSerious)
                                        {
                                            Gr.DrawImage(GMOres.parking_yellow, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Information)
                                        {
                                            Gr.DrawImage(GMOres.parking_blue, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                        }
                                    }
                                    else
                                    {
                                        this.DrawStopLitle(Gr, point10.obj.Status, point10.Location, currentZoom);
                                    }
                                }
                                else if (!(point10.obj.Status == fmPriorityEnum.P_Normal))
                                {
                                    Color routeColor = car2.RouteColor;
                                    if (!(point10.obj.Status == fmPriorityEnum.P_Normal))
                                    {
                                        if (point10.obj.Status == fmPriorityEnum.P_Critical)
                                        {
                                            routeColor = Color.Red;
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Serious)
                                        {
                                            routeColor = Color.Orange;
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_UnSerious)
                                        {
                                            routeColor = Color.Yellow;
                                        }
                                        if (point10.obj.Status == fmPriorityEnum.P_Information)
                                        {
                                            routeColor = Color.Blue;
                                        }
                                        this.BrushCarTracePoint.Color = routeColor;
                                        Gr.FillEllipse(this.BrushCarTracePoint, point10.Location.X - (1.5f * currentZoom), point10.Location.Y - (1.5f * currentZoom), 3f * currentZoom, 3f * currentZoom);
                                        point10.size = new Size((int)(3f * currentZoom), (int)(3f * currentZoom));
                                    }
                                    else
                                    {
                                        point10.size = new Size((int)(1f * currentZoom), (int)(1f * currentZoom));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The first track point, which has no predecessor, always gets a full
                            // marker. A standing start gets a parking icon; a moving start gets an
                            // arrow image rotated to its heading.
                            if (point10.tp.GPSData.Speed < car2.obj.correctSpeed)
                            {
                                if (point10.obj.Status == fmPriorityEnum.P_Normal)
                                {
                                    Gr.DrawImage(GMOres.parking_green, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_Critical)
                                {
                                    Gr.DrawImage(GMOres.parking_red, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_Serious)
                                {
                                    Gr.DrawImage(GMOres.parking_orange, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_UnSerious)
                                {
                                    Gr.DrawImage(GMOres.parking_yellow, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_Information)
                                {
                                    Gr.DrawImage(GMOres.parking_blue, point10.Location.X - (width2 / 2f), point10.Location.Y - (width2 / 2f), width2, width2);
                                }
                            }
                            else
                            {
                                // Translate, then rotate, so the arrow image turns about the
                                // point. ResetTransform afterwards keeps the rotation from
                                // affecting later drawing.
                                Gr.TranslateTransform((float)point10.Location.X, (float)point10.Location.Y);
                                Gr.RotateTransform((float)point10.tp.GPSData.Direction);
                                if (point10.obj.Status == fmPriorityEnum.P_Normal)
                                {
                                    Gr.DrawImage(GMOres.arrow_green, (float)(-height2 / 2f), (float)(-width2 / 2f), height2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_Critical)
                                {
                                    Gr.DrawImage(GMOres.arrow_red, (float)(-height2 / 2f), (float)(-width2 / 2f), height2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_Serious)
                                {
                                    Gr.DrawImage(GMOres.arrow_orange, (float)(-height2 / 2f), (float)(-width2 / 2f), height2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_UnSerious)
                                {
                                    Gr.DrawImage(GMOres.arrow_yellow, (float)(-height2 / 2f), (float)(-width2 / 2f), height2, width2);
                                }
                                if (point10.obj.Status == fmPriorityEnum.P_Information)
                                {
                                    Gr.DrawImage(GMOres.arrow_blue, (float)(-height2 / 2f), (float)(-width2 / 2f), height2, width2);
                                }
                                Gr.ResetTransform();
                            }
                        }
                    }
                }
            }
            width2 = 20f * currentZoom;
            height2 = 15f * currentZoom;
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                TrackPoint point11 = this.gemoov.canva.SelectedRoutePoints.points[0];
                foreach (TrackPoint point12 in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (point12.tp.GPSData != null)
                    {
                        point12.size = new Size((int)width2, (int)width2);
                        if (point12.fromTrackPoint != null)
                        {
                            double num13 = 0.0;
                            // For the selected route every spaced-out point, and the first point,
                            // gets a stop circle whatever its speed. Close points get the small
                            // priority dot in Firebrick or a priority colour.
                            if (this.isLongLine(point12.Location, point11.Location, ref num13))
                            {
                                this.DrawStopLitle(Gr, point12.obj.Status, point12.Location, currentZoom);
                                point11 = point12;
                            }
                            else
                            {
                                Color firebrick = Color.Firebrick;
                                if (!(point12.obj.Status == fmPriorityEnum.P_Normal))
                                {
                                    if (point12.obj.Status == fmPriorityEnum.P_Critical)
                                    {
                                        firebrick = Color.Red;
                                    }
                                    if (point12.obj.Status == fmPriorityEnum.P_Serious)
                                    {
                                        firebrick = Color.Orange;
                                    }
                                    if (point12.obj.Status == fmPriorityEnum.P_UnSerious)
                                    {
                                        firebrick = Color.Yellow;
                                    }
                                    if (point12.obj.Status == fmPriorityEnum.P_Information)
                                    {
                                        firebrick = Color.Blue;
                                    }
                                    this.BrushCarTracePoint.Color = firebrick;
                                    Gr.FillEllipse(this.BrushCarTracePoint, point12.Location.X - (1.5f * currentZoom), point12.Location.Y - (1.5f * currentZoom), 3f * currentZoom, 3f * currentZoom);
                                    point12.size = new Size((int)(3f * currentZoom), (int)(3f * currentZoom));
                                }
                                else
                                {
                                    point12.size = new Size((int)(1f * currentZoom), (int)(1f * currentZoom));
                                }
                            }
                        }
                        else
                        {
                            this.DrawStopLitle(Gr, point12.obj.Status, point12.Location, currentZoom);
                        }
                    }
                }
            }
            if (!this.gemoov.bOnlyRout)
            {
                float num14 = 25f;
                float num15 = 40f;
                foreach (mapObject obj5 in this.ObjSonScreen)
                {
                    if (obj5.ToString() == "GMO.Car")
                    {
                        Car car3 = (Car)obj5;
                        // Icons are drawn in a frame translated to the car position. Most types
                        // are also rotated by the heading plus the map's own rotation. OT_General and
                        // OT_Stationary are not rotated.
                        Gr.TranslateTransform((float)obj5.Location.X, (float)obj5.Location.Y);
                        switch (car3.obj.Type)
                        {
                            case fmObjectTypeEnum.OT_Car:
                                Gr.RotateTransform((float)(car3.obj.Direction + this.gemoov.GMEL.getRotate()));
                                num14 = GMOres.car.Width * currentZoom;
                                num15 = GMOres.car.Height * currentZoom;
                                Gr.DrawImage(GMOres.car, (float)(-num14 / 2f), (float)(-num15 / 2f), num14, num15);
                                break;

                            case fmObjectTypeEnum.OT_AutoTruck:
                            case fmObjectTypeEnum.OT_Combain:
                            case fmObjectTypeEnum.OT_SpecTruck:
                            case fmObjectTypeEnum.OT_FurgonTruck:
                            case fmObjectTypeEnum.OT_BortTruck:
                            case fmObjectTypeEnum.OT_TraktorTruck:
                            case fmObjectTypeEnum.OT_EvacuatTruck:
                                Gr.RotateTransform((float)(car3.obj.Direction + this.gemoov.GMEL.getRotate()));
                                num14 = GMOres.truck2.Width * currentZoom;
                                num15 = GMOres.truck2.Height * currentZoom;
                                Gr.DrawImage(GMOres.truck2, (float)(-num14 / 2f), (float)(-num15 / 2f), num14, num15);
                                break;

                            case fmObjectTypeEnum.OT_Gazel:
                                Gr.RotateTransform((float)(car3.obj.Direction + this.gemoov.GMEL.getRotate()));
                                num14 = GMOres.my_pxl3.Width * currentZoom;
                                num15 = GMOres.my_pxl3.Height * currentZoom;
                                Gr.DrawImage(GMOres.my_pxl3, (float)(-num14 / 2f), (float)(-num15 / 2f), num14, num15);
                                break;

                            case fmObjectTypeEnum.OT_Tracker:
                                Gr.RotateTransform((float)(car3.obj.Direction + this.gemoov.GMEL.getRotate()));
                                num14 = GMOres.truck3_blue.Width * currentZoom;
                                num15 = GMOres.truck3_blue.Height * currentZoom;
                                Gr.DrawImage(GMOres.truck3_blue, (float)(-num14 / 2f), (float)(-num15 / 2f), num14, num15);
                                break;

                            case fmObjectTypeEnum.OT_General:
                                num14 = GMOres.my_pxl7.Width * currentZoom;
                                num15 = GMOres.my_pxl7.Height * currentZoom;
                                // OT_General and the default icon are anchored at their bottom centre,
                                // so the image sits above the point like a pin. The other types
                                // are centred.
                                Gr.DrawImage(GMOres.my_pxl7, (float)(-num14 / 2f), (float)-num15, num14, num15);
                                break;

                            case fmObjectTypeEnum.OT_Stationary:
                                num14 = GMOres.house_blue.Width * currentZoom;
                                num15 = GMOres.house_blue.Height * currentZoom;
                                Gr.DrawImage(GMOres.house_blue, (float)(-num14 / 2f), (float)(-num15 / 2f), num14, num15);
                                break;

                            case fmObjectTypeEnum.OT_Unknown:
                                Gr.RotateTransform((float)(car3.obj.Direction + this.gemoov.GMEL.getRotate()));
                                num14 = GMOres.my_pxl6.Width * currentZoom;
                                num15 = GMOres.my_pxl6.Height * currentZoom;
                                Gr.DrawImage(GMOres.my_pxl6, (float)(-num14 / 2f), (float)(-num15 / 2f), num14, num15);
                                break;

                            default:
                                num14 = GMOres.Mazda_car_white.Width * currentZoom;
                                num15 = GMOres.Mazda_car_white.Height * currentZoom;
                                Gr.DrawImage(GMOres.Mazda_car_white, (float)(-num14 / 2f), (float)-num15, num14, num15);
                                break;
                        }
                        Gr.ResetTransform();
                        // Size of the icon's axis-aligned bounding box after rotation by
                        // Direction: |h·sin θ|+|w·cos θ| wide and |h·cos θ|+|w·sin θ| high. For a
                        // 20×40 icon at 90° this gives 40×20. It uses Direction alone, without the
                        // map rotation.
                        double num10 = (Math.Abs((double)(num15 * Math.Sin((car3.obj.Direction * 3.1415926535897931) / 180.0))) + Math.Abs((double)(num14 * Math.Cos((car3.obj.Direction * 3.1415926535897931) / 180.0))));
                        double num11 = (Math.Abs((double)(num15 * Math.Cos((car3.obj.Direction * 3.1415926535897931) / 180.0))) + Math.Abs((double)(num14 * Math.Sin((car3.obj.Direction * 3.1415926535897931) / 180.0))));
                        car3.size = new Size((int)num10, (int)num11);
                        if (this.gemoov.GMEL.currentZoom > 11f)
                        {
                            string str2 = car3.obj.Name;
                            string s = "";
                            float num16 = 0f;
                            float num17 = 0f;
                            float num18 = 0f;
                            float num19 = 0f;
                            int num12 = 0;
                            // Times more than a year apart are treated as invalid and leave num12
                            // at 0, so no offline label is shown for them.
                            if (Math.Abs((double)(DateTime.Now.ToUniversalTime() - car3.obj.LastActionTime).TotalDays) < 366.0)
                            {
                                num12 = (int)(DateTime.Now.ToUniversalTime() - car3.obj.LastActionTime).TotalSeconds;
                            }
                            // "N/A" is shown only after more than 120 s offline and more than 90
                            // times PollTimeout in seconds. Under an hour it shows minutes, under
                            // a day hours and minutes, and after that the date of the last
                            // activity. Example: 5000 s gives "1 ч. 23 мин.".
                            if ((num12 > 0x78) && (num12 > (((car3.obj.PollTimeout * 3) * 30))))
                            {
                                if (num12 < 0xe10)
                                {
                                    s = s + "N/A: " + (num12 / 60) + " мин.";
                                }
                                else if (num12 < 0x15180)
                                {
                                    int num13 = num12 / 0xe10;
                                    s = s + "N/A: " + num13 + " ч. " + ((num12 - (num13 * 0xe10)) / 60) + " мин.";
                                }
                                else
                                {
                                    s = s + "N/A с: " + car3.obj.LastActionTime.ToLocalTime().ToString("dd.MM.yyyy");
                                }
                            }
                            // The label brushes are shared fields. P_Serious and P_UnSerious change only
                            // the background, so the text colour carries over from whichever car
                            // was labelled before.
                            switch (car3.obj.Status)
                            {
                                case fmPriorityEnum.P_NotConnect:
                                    this.BrushBlackForCar.Color = Color.FromArgb(200, Color.LightGray);
                                    this.BrushWhiteForCar.Color = Color.FromArgb(220, Color.Black);
                                    break;

                                case fmPriorityEnum.P_Normal:
                                    this.BrushBlackForCar.Color = Color.FromArgb(200, Color.Green);
                                    this.BrushWhiteForCar.Color = Color.FromArgb(220, Color.White);
                                    break;

                                case fmPriorityEnum.P_Critical:
                                    this.BrushBlackForCar.Color = Color.FromArgb(200, Color.Red);
                                    this.BrushWhiteForCar.Color = Color.FromArgb(220, Color.White);
                                    break;

                                case fmPriorityEnum.P_Serious:
                                    this.BrushBlackForCar.Color = Color.FromArgb(200, Color.Orange);
                                    break;

                                case fmPriorityEnum.P_UnSerious:
                                    this.BrushBlackForCar.Color = Color.FromArgb(200, Color.Yellow);
                                    break;

                                case fmPriorityEnum.P_Information:
                                    this.BrushBlackForCar.Color = Color.FromArgb(200, Color.Blue);
                                    this.BrushWhiteForCar.Color = Color.FromArgb(220, Color.White);
                                    break;
                            }
                            num16 = Gr.MeasureString(str2, font2).Width;
                            num17 = Gr.MeasureString(str2, font2).Height;
                            num18 = obj5.Location.X - (num16 / 2f);
                            num19 = obj5.Location.Y + (obj5.size.Height / 2f);
                            // OT_General icons are drawn above the point, so their label starts just
                            // below the point instead of below half the icon height.
                            if (car3.obj.Type == fmObjectTypeEnum.OT_General)
                            {
                                num19 = obj5.Location.Y + 2f;
                            }
                            Gr.FillRectangle(this.BrushBlackForCar, num18 - 1f, num19, num16 + 2f, num17 + 1f);
                            Gr.DrawRectangle(this.PenBlackA, num18 - 1f, num19, num16 + 2f, num17 + 1.5f);
                            Gr.DrawString(str2, font2, this.BrushWhiteForCar, num18, num19 + 1f);
                            if (s != "")
                            {
                                // The offline line is stacked under the name plate with a 2-pixel
                                // gap.
                                num19 += (num17 + 2f);
                                num16 = Gr.MeasureString(s, font).Width;
                                num17 = Gr.MeasureString(s, font).Height;
                                num18 = obj5.Location.X - (num16 / 2f);
                                if (car3.obj.Type == fmObjectTypeEnum.OT_General)
                                {
                                    num19 = obj5.Location.Y - 12f;
                                }
                                Gr.FillRectangle(this.BrushLightGrayA, num18 - 1f, (float)num19, (float)(num16 + 2f), num17 + 1f);
                                Gr.DrawRectangle(this.PenBlackA, num18 - 1f, (float)num19, (float)(num16 + 2f), num17 + 1.5f);
                                Gr.DrawString(s, font, this.BrushBlackA, num18, num19 + 1f);
                            }
                        }
                    }
                }
            }
            foreach (Car car4 in this.Cars)
            {
                // Parking durations and route start/end tags are drawn for tracked cars, or cars
                // marked isRoute, and only when not in route-only mode.
                if ((((car4.TrackList.Count != 0) && (!this.gemoov.bOnlyRout || car4.isRoute)) && (((car4.obj.ShowOnMap && (car4.TrackList.Count > 0)) && ((((car4.Time2 - car4.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car4.Time2)) || TimeClass.isInInterval(car4.obj.TimeStart, car4.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End))) || car4.isRoute)) && !this.gemoov.bOnlyRout)
                {
                    foreach (TrackPoint point13 in car4.TrackList)
                    {
                        try
                        {
                            // A parking unit is labelled once, on its first stop point, with the
                            // B−A interval. Any exception from a malformed unit is swallowed for
                            // that point only.
                            if ((point13.StopUnit != null) && point13.StopUnit.isParking() && ((point13.StopUnit.StopPoints[0] == point13) && (this.gemoov.GMEL.currentZoom > 11f)))
                            {
                                string s = (point13.StopUnit.B - point13.StopUnit.A).ToString();
                                float width = Gr.MeasureString(s, font).Width;
                                float height = Gr.MeasureString(s, font).Height;
                                float x = point13.Location.X - (width / 2f);
                                float y = (point13.Location.Y + (height / 2f)) + (point13.size.Height / 2);
                                RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                                Gr.FillRectangle(this.BrushSteelBlueA, x - 1f, y, width + 2f, height + 1f);
                                Gr.DrawRectangle(this.PenBlueA, x - 1f, y, width + 2f, height + 1f);
                                Gr.DrawString(s, font, this.BrushWhiteA, layoutRectangle);
                            }
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        if (car4.Aend != null)
                        {
                            string s = "Начало";
                            float width = Gr.MeasureString(s, font).Width;
                            float height = Gr.MeasureString(s, font).Height;
                            // The "Начало" and "Конец" tags sit to the right of the Aend and Zend
                            // markers, offset by the width the marker last drew at.
                            float x = car4.Aend.Location.X + car4.Aend.size.Width;
                            float y = car4.Aend.Location.Y - (height / 2f);
                            RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                            Gr.FillRectangle(this.BrushLightGrayA, x - 1f, y, width + 2f, height + 1f);
                            Pen pen = new Pen(car4.RouteColor, 2f);
                            Gr.DrawRectangle(pen, x - 1f, y, width + 2f, height + 1f);
                            Gr.DrawString(s, font, this.BrushBlackA, layoutRectangle);
                        }
                        if (car4.Zend != null)
                        {
                            string s = "Конец";
                            float width = Gr.MeasureString(s, font).Width;
                            float height = Gr.MeasureString(s, font).Height;
                            float x = car4.Zend.Location.X + car4.Zend.size.Width;
                            float y = car4.Zend.Location.Y - (height / 2f);
                            RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                            Gr.FillRectangle(this.BrushLightGrayA, x - 1f, y, width + 2f, height + 1f);
                            Pen pen2 = new Pen(car4.RouteColor, 2f);
                            Gr.DrawRectangle(pen2, x - 1f, y, width + 2f, height + 1f);
                            Gr.DrawString(s, font, this.BrushBlackA, layoutRectangle);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            if (!this.gemoov.bOnlyRout)
            {
                foreach (Car car5 in this.Cars)
                {
                    // The distance plate appears only when Tm.isUse is set and the car has
                    // travelled some distance. It shows the TotalDistance of the last track point,
                    // placed above that point.
                    if (((car5.TrackList.Count != 0) && (!this.gemoov.bOnlyRout || car5.isRoute)) && ((((((car5.obj.ShowOnMap && (car5.TrackList.Count > 0)) && ((((car5.Time2 - car5.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car5.Time2)) || TimeClass.isInInterval(car5.obj.TimeStart, car5.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End))) || car5.isRoute) && car5.Tm.isUse) && (car5.TotalDistance > 0.0))))
                    {
                        try
                        {
                            string s = "0 м.";
                            double totalDistance = car5.TrackList[car5.TrackList.Count - 1].TotalDistance;
                            if (totalDistance > 1000.0)
                            {
                                // "###.#" prints nothing for zero digits; very small values can
                                // produce short strings such as ".5 м.". The Length ≤ 3 check
                                // replaces these with "0 м.".
                                s = (totalDistance / 1000.0).ToString("###.#") + " км";
                            }
                            else
                            {
                                s = totalDistance.ToString("###.#") + " м.";
                            }
                            if (s.Length <= 3)
                            {
                                s = "0 м.";
                            }
                            float width = Gr.MeasureString(s, font2).Width;
                            float height = Gr.MeasureString(s, font2).Height;
                            float x = car5.TrackList[car5.TrackList.Count - 1].Location.X - (width / 2f);
                            float y = (car5.TrackList[car5.TrackList.Count - 1].Location.Y - height) - (car5.TrackList[car5.TrackList.Count - 1].size.Height / 2);
                            RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                            Pen pen3 = new Pen(car5.RouteColor, 2f);
                            SolidBrush brush = new SolidBrush(Color.Yellow);
                            Gr.FillRectangle(brush, x - 1f, y, width + 2f, height + 1f);
                            Gr.DrawRectangle(pen3, x - 1f, y, width + 2f, height + 1f);
                            StringFormat format = new StringFormat();
                            format.Alignment = StringAlignment.Center;
                            Gr.DrawString(s, font2, this.BrushBlackA, layoutRectangle, format);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Alarm points are drawn last, above everything else, as a red circle with a text
            // plate. A fixed 10 pt font is used, independent of zoom.
            foreach (mapObject obj6 in this.ObjSonScreen)
            {
                SolidBrush brush2 = new SolidBrush(Color.Aquamarine);
                Pen pen4 = new Pen(Color.White, 2f);
                if (obj6.ToString() == "GMO.gnUserPoint")
                {
                    gnUserPoint point14 = (gnUserPoint)obj6;
                    Gr.DrawImage(GMOres.circle_red, (float)(point14.Location.X - (8f * currentZoom)), (float)(point14.Location.Y - (8f * currentZoom)), (float)(16f * currentZoom), (float)(16f * currentZoom));
                    Font font3 = new Font("MS Sans Serif", 10f);
                    SolidBrush brush3 = new SolidBrush(Color.Black);
                    int width = (int)Gr.MeasureString(point14.text, font3).Width;
                    int height = (int)Gr.MeasureString(point14.text, font3).Height;
                    int num22 = point14.Location.X - (width / 2);
                    int num23 = (point14.Location.Y + (height / 2)) + 5;
                    int num20 = width + 5;
                    int num21 = height + 5;
                    RectangleF layoutRectangle = new RectangleF((float)num22, (float)num23, (float)(num20 + 1), (float)(num21 + 1));
                    SolidBrush brush4 = new SolidBrush(Color.Aquamarine);
                    Gr.FillRectangle(brush4, num22 - 1, num23, (int)(num20 + 2), num21 + 1);
                    Gr.DrawRectangle(pen4, num22 - 1, num23, (int)(num20 + 2), num21 + 1);
                    StringFormat format2 = new StringFormat();
                    Gr.DrawString(point14.text, font3, brush3, layoutRectangle, format2);
                }
            }
            width2 = (GMO_UI_res.point_route.Width * currentZoom) * 1.5f;
            height2 = (GMO_UI_res.point_route.Height * currentZoom) * 1.5f;
            foreach (Car car6 in this.Cars)
            {
                if (((((car6.obj.ShowOnMap && (car6.TrackList.Count > 0)) && ((((car6.Time2 - car6.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car6.Time2)) || TimeClass.isInInterval(car6.obj.TimeStart, car6.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End))) || car6.isRoute) && !this.gemoov.bOnlyRout) && (car6.TrackList.Count > 0))
                {
                    // CurrentPoint indexes TrackList without bounds checking, so it must stay
                    // below TrackList.Count. The marker image is anchored at its bottom centre.
                    Gr.TranslateTransform((float)car6.TrackList[car6.CurrentPoint].Location.X, (float)car6.TrackList[car6.CurrentPoint].Location.Y);
                    Gr.DrawImage(GMO_UI_res.point_route, (float)(-width2 / 2f), (float)-height2, width2, height2);
                    Gr.ResetTransform();
                }
            }
            // Restores the default smoothing so that anti-aliasing does not carry over into other
            // layers drawn on the same Graphics.
            Gr.SmoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Draws a filled heading arrow at a screen point, coloured by priority. Direction is in
        /// degrees, clockwise, matching RotateTransform.
        /// </summary>
        private void DrawArrow(Graphics Gr, fmPriorityEnum prior, Point point, double direction, float z)
        {
            // Green/DarkGreen stays for P_Normal and for any priority not listed below, such as
            // P_NotConnect.
            Color green = Color.Green;
            Color darkGreen = Color.DarkGreen;
            if (prior == fmPriorityEnum.P_Normal)
            {
                green = Color.Green;
                darkGreen = Color.DarkGreen;
            }
            if (prior == fmPriorityEnum.P_Critical)
            {
                green = Color.Red;
                darkGreen = Color.DarkRed;
            }
            if (prior == fmPriorityEnum.P_Serious)
            {
                green = Color.Orange;
                darkGreen = Color.DarkOrange;
            }
            if (prior == fmPriorityEnum.P_UnSerious)
            {
                green = Color.Yellow;
                darkGreen = Color.Orange;
            }
            if (prior == fmPriorityEnum.P_Information)
            {
                green = Color.Blue;
                darkGreen = Color.DarkBlue;
            }
            // The arrow is built in local coordinates pointing up, with its tip at -8z and a notch
            // at +5z. The last point repeats the first so that DrawLines closes the outline. The
            // shared array is overwritten on every call, so this layer must not draw from two
            // threads at once.
            this.ArrowPoints[0].X = 0;
            this.ArrowPoints[0].Y = (int)(-8f * z);
            this.ArrowPoints[1].X = (int)(6f * z);
            this.ArrowPoints[1].Y = (int)(8f * z);
            this.ArrowPoints[2].X = 0;
            this.ArrowPoints[2].Y = (int)(5f * z);
            this.ArrowPoints[3].X = (int)(-6f * z);
            this.ArrowPoints[3].Y = (int)(8f * z);
            this.ArrowPoints[4].X = 0;
            this.ArrowPoints[4].Y = (int)(-8f * z);
            // Translate, then rotate, then ResetTransform: the arrow turns about its own centre.
            // Reset discards any transform the caller had set on Gr, not just this one.
            Gr.TranslateTransform((float)point.X, (float)point.Y);
            Gr.RotateTransform((float)direction);
            this.BrushArrow.Color = green;
            this.PenArrow.Color = darkGreen;
            this.PenArrow.Width = 2f * z;
            Gr.FillPolygon(this.BrushArrow, this.ArrowPoints);
            Gr.DrawLines(this.PenArrow, this.ArrowPoints);
            Gr.ResetTransform();
        }

        /// <summary>
        /// Draws a small filled circle of diameter 10·z for a short stop, coloured by priority the
        /// same way as DrawArrow.
        /// </summary>
        private void DrawStopLitle(Graphics Gr, fmPriorityEnum prior, Point point, float z)
        {
            Color green = Color.Green;
            Color darkGreen = Color.DarkGreen;
            if (prior == fmPriorityEnum.P_Normal)
            {
                green = Color.Green;
                darkGreen = Color.DarkGreen;
            }
            if (prior == fmPriorityEnum.P_Critical)
            {
                green = Color.Red;
                darkGreen = Color.DarkRed;
            }
            if (prior == fmPriorityEnum.P_Serious)
            {
                green = Color.Orange;
                darkGreen = Color.DarkOrange;
            }
            if (prior == fmPriorityEnum.P_UnSerious)
            {
                green = Color.Yellow;
                darkGreen = Color.Orange;
            }
            if (prior == fmPriorityEnum.P_Information)
            {
                green = Color.Blue;
                darkGreen = Color.DarkBlue;
            }
            // BrushArrow and PenArrow are shared with DrawArrow and recoloured on every call, so
            // their colour after a call reflects the last marker drawn.
            this.BrushArrow.Color = green;
            this.PenArrow.Color = darkGreen;
            this.PenArrow.Width = 2f * z;
            float num = 10f * z;
            Gr.FillEllipse(this.BrushArrow, point.X - (num / 2f), point.Y - (num / 2f), num, num);
            Gr.DrawEllipse(this.PenArrow, point.X - (num / 2f), point.Y - (num / 2f), num, num);
        }

        internal bool inScreen(Point p)
        {
            // Strict comparisons on both sides: a point lying exactly on the left or top screen
            // edge, or exactly at base plus MaxSizeMap, counts as off screen and is neither added
            // to ObjSonScreen nor drawn as an on-screen object.
            if (((p.X > this.ScreenBaseMapPoint.X) && (p.X < (this.ScreenBaseMapPoint.X + this.MaxSizeMap.Width))) && ((p.Y > this.ScreenBaseMapPoint.Y) && (p.Y < (this.ScreenBaseMapPoint.Y + this.MaxSizeMap.Height))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a radius in metres around lon/lat into pixel half-axes, with [0] for X and [1]
        /// for Y. The result always has two elements.
        /// </summary>
        private int[] getRadius(double lon, double lat, double radius)
        {
            try
            {
                int[] numArray = new int[2];
                // Metres covered by one pixel along longitude, averaged over a 100-pixel step so
                // that rounding in Distance matters less. Dividing the radius in metres by this
                // gives the half-width in pixels.
                double num = Math.Abs((double)(new CountDistanceClass().Distance(lat, lon, lat, lon + (this.gemoov.ResXY.Lon * 100.0), 0, 0) / 100.0));
                // A zero metres-per-pixel value would make the division infinite, so the radius
                // collapses to 0 instead.
                if (num == 0.0)
                {
                    numArray[0] = 0;
                }
                else
                {
                    numArray[0] = (int)(radius / num);
                }
                // The same measurement along latitude. X and Y can differ because a degree of
                // longitude shrinks away from the equator, so the hover circle is drawn as an
                // ellipse.
                double num2 = Math.Abs((double)(new CountDistanceClass().Distance(lat, lon, lat + (this.gemoov.ResXY.Lat * 100.0), lon, 0, 0) / 100.0));
                if (num2 == 0.0)
                {
                    numArray[1] = 0;
                }
                else
                {
                    numArray[1] = (int)(radius / num2);
                }
                return numArray;
            }
            catch (Exception)
            {
                // Any failure in the distance calculation yields {0,0}, which draws an empty
                // ellipse rather than breaking the paint.
                return new int[2];
            }
        }

        /// <summary>
        /// Returns true when two screen points are more than 25 pixels apart. Dist is always
        /// written, even when the result is false.
        /// </summary>
        private bool isLongLine(Point p1, Point p2, ref double Dist)
        {
            // Distance is in screen pixels between already projected Location values, so the same
            // two track points can be "long" at a high zoom and "short" at a low zoom. Example:
            // points at (0,0) and (20,20) give about 28.3, which is over 25, so the answer is
            // true.
            Dist = Math.Sqrt((double)(((p1.X - p2.X) * (p1.X - p2.X)) + ((p1.Y - p2.Y) * (p1.Y - p2.Y))));
            if (Dist > 25.0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Geographic counterpart of isLongLine: true when longitude or latitude differ by more
        /// than twice the map's per-pixel resolution in ResXY. With ResXY.Lon of 0.0001, a
        /// longitude step of 0.0003 counts as long and 0.0002 does not.
        /// </summary>
        private bool isLongLineGeo(double x1, double y1, double x2, double y2)
        {
            if (Math.Abs((double)(x1 - x2)) > (this.gemoov.ResXY.Lon * 2.0))
            {
                return true;
            }
            if (Math.Abs((double)(y1 - y2)) > (this.gemoov.ResXY.Lat * 2.0))
            {
                return true;
            }
            return false;
        }
    }
}
