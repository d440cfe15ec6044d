/*
 * Keeps the map layer's vehicles, user points and alarm points and paints them, together with the
 * zones, traces and selected route held by gemoov.canva. Geographic positions are projected to
 * absolute map pixels by gemoov.GMEL.convertPoint and stored in absLocation. Subtracting
 * ScreenBaseMapPoint then gives the screen-relative Location. Converts reprojects everything and
 * then calls Proceed. Proceed only re-derives Location from the stored absLocation and rebuilds
 * ObjSonScreen, so it is enough when only ScreenBaseMapPoint has moved. FMDraw reads Location,
 * size and ObjSonScreen, so it must run after them to paint current positions.
 */
namespace GMO
{
    using FM_Library;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Shared drawing state: the brushes and pens below are reused and recoloured across calls, so
    /// this layer should be drawn from one thread at a time.
    /// </summary>
    internal class FM_layer : Layer_base
    {
        /// <summary>
        /// Absolute map pixel that sits at the screen's top-left corner. Every Location is
        /// absLocation minus this point: for example, abs (1200, 800) with base (1000, 700) gives
        /// Location (200, 100).
        /// </summary>
        internal System.Drawing.Point ScreenBaseMapPoint = new System.Drawing.Point(0, 0);
        /// <summary>
        /// Objects found inside the view, rebuilt by Proceed and appended to by addCar and
        /// add_UserPoint. FMDraw walks it and chooses what to draw by comparing ToString() with
        /// full type names such as "GMO.Car", so it can hold cars, user points, track points and
        /// alarm points together.
        /// </summary>
        internal List<mapObject> ObjSonScreen = new List<mapObject>();
        /// <summary>
        /// Known vehicles, matched by obj.Uid through linear search in findCar and addCar.
        /// </summary>
        internal List<Car> Cars = new List<Car>();
        internal List<GMO_UserPoint> UserPoints = new List<GMO_UserPoint>();
        /// <summary>
        /// Alarm points are reprojected from their geo field by Converts and are listed on screen
        /// by Proceed when in view, without a ShowOnMap check.
        /// </summary>
        internal List<gnUserPoint> AlarmPoints = new List<gnUserPoint>();
        /// <summary>
        /// Owner that supplies the projection (GMEL), the degrees-per-step resolution (ResXY), the
        /// time window (Next_Start, Next_End), the bOnlyRout switch and the canva with zones,
        /// traces and the selected route.
        /// </summary>
        internal GMO gemoov;
        /// <summary>
        /// Alpha 220 of 255 leaves these fills slightly see-through over the map.
        /// </summary>
        private SolidBrush BrushBlackA = new SolidBrush(Color.FromArgb(220, Color.Black));
        private SolidBrush BrushWhiteA = new SolidBrush(Color.FromArgb(220, Color.White));
        private SolidBrush BrushBlueA = new SolidBrush(Color.FromArgb(220, Color.Blue));
        private SolidBrush BrushSteelBlueA = new SolidBrush(Color.FromArgb(220, Color.SteelBlue));
        private SolidBrush BrushLightGrayA = new SolidBrush(Color.FromArgb(170, Color.LightGray));
        private SolidBrush BrushAquamarine = new SolidBrush(Color.Aquamarine);
        private SolidBrush BrushDodgerBlueA = new SolidBrush(Color.FromArgb(100, Color.DodgerBlue));
        /// <summary>
        /// Recoloured per dot by the track and route marker passes, so its colour at any moment is
        /// whatever the last dot used.
        /// </summary>
        private SolidBrush BrushCarTracePoint = new SolidBrush(Color.Green);
        /// <summary>
        /// These two label brushes are recoloured for each car's name plate by status: the first
        /// fills the background and the second colours the text.
        /// </summary>
        private SolidBrush BrushBlackForCar = new SolidBrush(Color.FromArgb(220, Color.Black));
        private SolidBrush BrushWhiteForCar = new SolidBrush(Color.FromArgb(220, Color.White));
        /// <summary>
        /// BrushArrow and PenArrow are recoloured and resized by DrawArrow and DrawStopLitle on
        /// every call.
        /// </summary>
        private SolidBrush BrushArrow = new SolidBrush(Color.Green);
        private Pen PenBlackA = new Pen(Color.FromArgb(220, Color.Black));
        private Pen PenBlueA = new Pen(Color.FromArgb(220, Color.Blue));
        private Pen PenWhite2 = new Pen(Color.White, 2f);
        private Pen PenCarTrace = new Pen(Color.Blue);
        private Pen PenGrayA = new Pen(Color.FromArgb(128, Color.Gray));
        private Pen PenTomatoA = new Pen(Color.FromArgb(128, Color.Tomato));
        private Pen PenArrow = new Pen(Color.DarkGreen);
        /// <summary>
        /// Reused outline buffer for DrawArrow: five vertices, with the last equal to the first so
        /// the outline closes.
        /// </summary>
        private Point[] ArrowPoints = new Point[5];

        /// <summary>
        /// Only stores the owner; all lists start empty and ScreenBaseMapPoint starts at (0, 0).
        /// </summary>
        internal FM_layer(GMO _canva)
        {
            this.gemoov = _canva;
        }

        /// <summary>
        /// Returns the first car whose obj.Uid matches, or null when none does; the cost grows with
        /// the number of cars.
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
        /// Inserts or refreshes a car by Uid and updates its on-screen membership. When a car with
        /// that Uid already exists, the stored car and its stored obj are kept, and the passed obj
        /// serves only for the lookup. Position is always recomputed from car.obj.Lon and Lat. The
        /// car is returned in every branch, whether it is visible or not.
        /// </summary>
        internal Car addCar(fmObject obj)
        {
            Car car = null;
            foreach (Car knownCar in this.Cars)
            {
                if (knownCar.obj.Uid == obj.Uid)
                {
                    car = knownCar;
                    break;
                }
            }
            // A new car takes a reference to the owner's canva.
            if (car == null)
            {
                car = new Car();
                car.obj = obj;
                car.canva = this.gemoov.canva;
                this.Cars.Add(car);
            }
            // Hidden cars skip projection entirely and are only taken off the screen list at the
            // end.
            if (car.obj.ShowOnMap)
            {
                // GeoPoint is built in (lon, lat) order here and in every other call in this
                // layer.
                car.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(car.obj.Lon, car.obj.Lat));
                if (this.inScreen(car.absLocation))
                {
                    car.Location.X = car.absLocation.X - this.ScreenBaseMapPoint.X;
                    car.Location.Y = car.absLocation.Y - this.ScreenBaseMapPoint.Y;
                    // Scans the screen list for a car with the same Uid so that repeated updates
                    // do not add the car twice.
                    foreach (mapObject listedObject in this.ObjSonScreen)
                    {
                        // The string compare on ToString() picks out cars among the mixed objects
                        // in the list before the cast.
                        if (listedObject.ToString() == "GMO.Car")
                        {
                            Car listedCar = (Car)listedObject;
                            if (listedCar.obj.Uid == car.obj.Uid)
                            {
                                return car;
                            }
                        }
                    }
                    this.ObjSonScreen.Add(car);
                    return car;
                }
                // A car that moved out of view is dropped so FMDraw stops drawing its icon and
                // label.
                if (this.ObjSonScreen.Contains(car))
                {
                    this.ObjSonScreen.Remove(car);
                }
                return car;
            }
            if (this.ObjSonScreen.Contains(car))
            {
                this.ObjSonScreen.Remove(car);
            }
            return car;
        }

        /// <summary>
        /// Empties every track list first, then the car list and the screen list. Any exception is
        /// swallowed, and if one is thrown part way through, the remaining clears do not run.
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
        /// Inserts or refreshes a user point by Uid. Its position comes from obj.Points[0], so
        /// Points must not be empty. Unlike addCar, absLocation is recomputed even when the point
        /// is hidden, and a point that leaves the view or is hidden is not removed from
        /// ObjSonScreen here; the next Proceed rebuilds that list.
        /// </summary>
        internal GMO_UserPoint add_UserPoint(UserObjectClass obj)
        {
            GMO_UserPoint userPoint = null;
            foreach (GMO_UserPoint knownPoint in this.UserPoints)
            {
                if (knownPoint.obj.Uid == obj.Uid)
                {
                    userPoint = knownPoint;
                    break;
                }
            }
            if (userPoint == null)
            {
                userPoint = new GMO_UserPoint();
                userPoint.obj = obj;
                this.UserPoints.Add(userPoint);
            }
            userPoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(userPoint.obj.Points[0].Lon, userPoint.obj.Points[0].Lat));
            // Location is only refreshed for a visible, in-view point; otherwise it keeps its
            // earlier screen value.
            if (userPoint.obj.ShowOnMap && this.inScreen(userPoint.absLocation))
            {
                userPoint.Location.X = userPoint.absLocation.X - this.ScreenBaseMapPoint.X;
                userPoint.Location.Y = userPoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                // Duplicate check by Uid, as in addCar, so that one user point appears only once
                // in the screen list.
                foreach (mapObject listedObject in this.ObjSonScreen)
                {
                    if (listedObject.ToString() == "GMO.GMO_UserPoint")
                    {
                        GMO_UserPoint listedPoint = (GMO_UserPoint)listedObject;
                        if (listedPoint.obj.Uid == userPoint.obj.Uid)
                        {
                            return userPoint;
                        }
                    }
                }
                this.ObjSonScreen.Add(userPoint);
            }
            return userPoint;
        }

        /// <summary>
        /// Rebuilds ObjSonScreen from scratch in this order: cars and their track points, selected
        /// route points, user points, then alarm points. Zone and trace vertices get fresh Location
        /// values but are not listed, because FMDraw draws them straight from their own
        /// collections.
        /// </summary>
        internal void Proceed()
        {
            // Clearing first makes the list reflect only the current ScreenBaseMapPoint; nothing
            // from a previous view survives.
            this.ObjSonScreen.Clear();
            foreach (Car car in this.Cars)
            {
                // Location is updated for every car, in view or not, so off-screen cars still hold
                // current screen coordinates.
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
                // Track points are listed one by one when in view, based only on ShowOnMap, even
                // when the car itself is outside the screen.
                if (car.obj.ShowOnMap && (car.TrackList.Count > 0))
                {
                    foreach (TrackPoint trackPoint in car.TrackList)
                    {
                        trackPoint.Location.X = trackPoint.absLocation.X - this.ScreenBaseMapPoint.X;
                        trackPoint.Location.Y = trackPoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                        if (this.inScreen(trackPoint.absLocation))
                        {
                            this.ObjSonScreen.Add(trackPoint);
                        }
                    }
                }
            }
            // The selected route is optional; route points without GPSData are neither positioned
            // nor listed, matching Converts.
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                foreach (TrackPoint routePoint in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (routePoint.tp.GPSData != null)
                    {
                        routePoint.Location.X = routePoint.absLocation.X - this.ScreenBaseMapPoint.X;
                        routePoint.Location.Y = routePoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                        if (this.inScreen(routePoint.absLocation))
                        {
                            this.ObjSonScreen.Add(routePoint);
                        }
                    }
                }
            }
            foreach (GMO_UserPoint userPoint in this.UserPoints)
            {
                // User points get a new Location only when shown and in view; others keep their
                // old value.
                if (userPoint.obj.ShowOnMap && this.inScreen(userPoint.absLocation))
                {
                    userPoint.Location.X = userPoint.absLocation.X - this.ScreenBaseMapPoint.X;
                    userPoint.Location.Y = userPoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                    this.ObjSonScreen.Add(userPoint);
                }
            }
            // Both the zone anchor (its bounding-box corner from Converts) and each vertex are
            // shifted, so the zone's own Show call can use either.
            foreach (gnAlarmZone alarmZone in this.gemoov.canva.AlarmZones.AlarmZones)
            {
                alarmZone.Location.X = alarmZone.absLocation.X - this.ScreenBaseMapPoint.X;
                alarmZone.Location.Y = alarmZone.absLocation.Y - this.ScreenBaseMapPoint.Y;
                foreach (mapObject zonePoint in alarmZone.points)
                {
                    zonePoint.Location.X = zonePoint.absLocation.X - this.ScreenBaseMapPoint.X;
                    zonePoint.Location.Y = zonePoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                }
            }
            foreach (gnAgroZone agroZone in this.gemoov.canva.AgroZones.AgroZones)
            {
                agroZone.Location.X = agroZone.absLocation.X - this.ScreenBaseMapPoint.X;
                agroZone.Location.Y = agroZone.absLocation.Y - this.ScreenBaseMapPoint.Y;
                foreach (mapObject zonePoint in agroZone.points)
                {
                    zonePoint.Location.X = zonePoint.absLocation.X - this.ScreenBaseMapPoint.X;
                    zonePoint.Location.Y = zonePoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                }
            }
            foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
            {
                foreach (mapObject tracePoint in trace.points)
                {
                    tracePoint.Location.X = tracePoint.absLocation.X - this.ScreenBaseMapPoint.X;
                    tracePoint.Location.Y = tracePoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                }
            }
            // Alarm points go on the list whenever they fall in view; no ShowOnMap flag is checked
            // for them.
            foreach (gnUserPoint alarmPoint in this.AlarmPoints)
            {
                if (this.inScreen(alarmPoint.absLocation))
                {
                    alarmPoint.Location.X = alarmPoint.absLocation.X - this.ScreenBaseMapPoint.X;
                    alarmPoint.Location.Y = alarmPoint.absLocation.Y - this.ScreenBaseMapPoint.Y;
                    this.ObjSonScreen.Add(alarmPoint);
                }
            }
        }

        /// <summary>
        /// Reprojects geographic positions to absolute pixels, for example after a zoom change, and
        /// then calls Proceed. Cars are always reprojected. Their track points are reprojected only
        /// when they pass the same display test that FMDraw uses for tracks. When bOnlyRout is set,
        /// user points, alarm points, zones and traces keep the absLocation they already had.
        /// </summary>
        internal void Converts()
        {
            foreach (Car car in this.Cars)
            {
                car.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(car.obj.Lon, car.obj.Lat));
                // Display test: ShowOnMap and at least one track point, and either Time2 equals
                // Time1 and the current UTC time equals Time2 to the tick, or
                // TimeClass.isInInterval accepts the car's TimeStart and TimeEnd against
                // Next_Start and Next_End. The same expression appears several times in FMDraw,
                // and all copies must stay in step or tracks are drawn from stale absolute
                // positions.
                if ((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End)))
                {
                    foreach (TrackPoint trackPoint in car.TrackList)
                    {
                        trackPoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(trackPoint.obj.Lon, trackPoint.obj.Lat));
                    }
                }
            }
            // Only route points with GPSData are reprojected; Proceed and the marker pass in
            // FMDraw skip the same points.
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                foreach (TrackPoint routePoint in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (routePoint.tp.GPSData != null)
                    {
                        routePoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(routePoint.obj.Lon, routePoint.obj.Lat));
                    }
                }
            }
            if (!this.gemoov.bOnlyRout)
            {
                foreach (GMO_UserPoint userPoint in this.UserPoints)
                {
                    // As in add_UserPoint, only the first entry of Points gives a user point its
                    // position.
                    userPoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(userPoint.obj.Points[0].Lon, userPoint.obj.Points[0].Lat));
                }
                foreach (gnUserPoint alarmPoint in this.AlarmPoints)
                {
                    alarmPoint.absLocation = this.gemoov.GMEL.convertPoint(alarmPoint.geo);
                }
                foreach (gnAlarmZone alarmZone in this.gemoov.canva.AlarmZones.AlarmZones)
                {
                    // Bounding box of the zone: absLocation becomes the minimum corner, starting
                    // from int.MaxValue, and p the maximum corner, starting from int.MinValue.
                    // Vertices at (10, 40) and (30, 20) give absLocation (10, 20) and size (20,
                    // 20). With no vertices, absLocation keeps its previous value and the size is
                    // computed from the untouched int.MinValue corner.
                    if (alarmZone.points.Count > 0)
                    {
                        alarmZone.absLocation = new Point(0x7fffffff, 0x7fffffff);
                    }
                    Point p = new Point(-2147483648, -2147483648);
                    foreach (mapObject zonePoint in alarmZone.points)
                    {
                        // Each vertex is projected from its own geoPoint, and its absolute
                        // position is then folded into the running minimum and maximum.
                        zonePoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(zonePoint.geoPoint.Lon, zonePoint.geoPoint.Lat));
                        if (zonePoint.absLocation.X < alarmZone.absLocation.X)
                        {
                            alarmZone.absLocation.X = zonePoint.absLocation.X;
                        }
                        if (zonePoint.absLocation.Y < alarmZone.absLocation.Y)
                        {
                            alarmZone.absLocation.Y = zonePoint.absLocation.Y;
                        }
                        if (zonePoint.absLocation.X > p.X)
                        {
                            p.X = zonePoint.absLocation.X;
                        }
                        if (zonePoint.absLocation.Y > p.Y)
                        {
                            p.Y = zonePoint.absLocation.Y;
                        }
                    }
                    // Width and height are max minus min, so a zone whose vertices share one
                    // coordinate gets a zero size on that axis.
                    alarmZone.size = new Size(p.X - alarmZone.absLocation.X, p.Y - alarmZone.absLocation.Y);
                }
                // Same bounding-box pass as for alarm zones, applied to agro zones.
                foreach (gnAgroZone agroZone in this.gemoov.canva.AgroZones.AgroZones)
                {
                    if (agroZone.points.Count > 0)
                    {
                        agroZone.absLocation = new Point(0x7fffffff, 0x7fffffff);
                    }
                    Point p = new Point(-2147483648, -2147483648);
                    foreach (mapObject zonePoint in agroZone.points)
                    {
                        zonePoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(zonePoint.geoPoint.Lon, zonePoint.geoPoint.Lat));
                        if (zonePoint.absLocation.X < agroZone.absLocation.X)
                        {
                            agroZone.absLocation.X = zonePoint.absLocation.X;
                        }
                        if (zonePoint.absLocation.Y < agroZone.absLocation.Y)
                        {
                            agroZone.absLocation.Y = zonePoint.absLocation.Y;
                        }
                        if (zonePoint.absLocation.X > p.X)
                        {
                            p.X = zonePoint.absLocation.X;
                        }
                        if (zonePoint.absLocation.Y > p.Y)
                        {
                            p.Y = zonePoint.absLocation.Y;
                        }
                    }
                    agroZone.size = new Size(p.X - agroZone.absLocation.X, p.Y - agroZone.absLocation.Y);
                }
                // Traces have no bounding box; only their vertices are reprojected.
                foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
                {
                    foreach (mapObject tracePoint in trace.points)
                    {
                        tracePoint.absLocation = this.gemoov.GMEL.convertPoint(new GeoPoint(tracePoint.geoPoint.Lon, tracePoint.geoPoint.Lat));
                    }
                }
            }
            // Proceed must follow the reprojection so that Location and ObjSonScreen match the new
            // absolute positions.
            this.Proceed();
        }

        /// <summary>
        /// Paints the layer in a fixed order, and later layers cover earlier ones. Unless bOnlyRout
        /// is set, it draws zones, traces, user-point radii, icons and labels, then car tracks. It
        /// then draws the selected route, the track and route markers, car icons with name and
        /// offline plates, parking durations and start or end labels, distance plates, alarm points
        /// and finally each car's current-point marker. It relies on Location, size and
        /// ObjSonScreen from Proceed.
        /// </summary>
        internal void FMDraw(Graphics Gr, Rectangle rect, bool fast)
        {
            float currentZoom = this.gemoov.GMEL.currentZoom;
            // Scale factor z = 0.0034·zoom² + 0.00049·zoom, clamped to at least 0.6. Zoom 10 gives
            // 0.345 and is clamped to 0.6; zoom 15 gives about 0.772; zoom 18 gives about 1.110.
            // The clamp holds for every zoom below about 13.2.
            currentZoom = ((0.0034f * currentZoom) * currentZoom) + (0.00049f * currentZoom);
            if (currentZoom < 0.6f)
            {
                currentZoom = 0.6f;
            }
            // Font sizes are 9·z and 12·z, truncated. At z = 0.6 they come out as 5 and 7, which
            // fall below the floors and become 7 and 8; at z ≈ 1.11 they are 9 and 13.
            int smallFontSize = (int)(9f * currentZoom);
            int largeFontSize = (int)(12f * currentZoom);
            if (smallFontSize < 8)
            {
                smallFontSize = 7;
            }
            if (largeFontSize < 9)
            {
                largeFontSize = 8;
            }
            // Both fonts are created fresh on each call from the computed sizes.
            Font smallFont = new Font(FontFamily.GenericSansSerif, (float)smallFontSize);
            Font largeFont = new Font("MS Sans Serif", (float)largeFontSize);
            // Anti-aliasing is switched on for the whole paint and set back to Default at the end.
            Gr.SmoothingMode = SmoothingMode.AntiAlias;
            // bOnlyRout suppresses zones, traces, user points and car tracks here, and car icons
            // and most labels further down.
            if (!this.gemoov.bOnlyRout)
            {
                foreach (gnAlarmZone alarmZone in this.gemoov.canva.AlarmZones.AlarmZones)
                {
                    alarmZone.Show(Gr, currentZoom);
                }
                foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
                {
                    trace.Show(Gr, currentZoom);
                }
                // First pass over the screen list: hovered user points with a positive radius get
                // a translucent filled ellipse, drawn before any icons so the icons sit on top of
                // it.
                foreach (mapObject screenObject in this.ObjSonScreen)
                {
                    if (screenObject.ToString() == "GMO.GMO_UserPoint")
                    {
                        GMO_UserPoint userPoint = (GMO_UserPoint)screenObject;
                        if (userPoint.isHover && (userPoint.obj.Radius > 0.0))
                        {
                            // getRadius returns separate horizontal and vertical half-axes,
                            // because distance per step differs between longitude and latitude, so
                            // the circle on the ground becomes an ellipse on screen.
                            int[] halfAxes = this.getRadius(userPoint.obj.Points[0].Lon, userPoint.obj.Points[0].Lat, userPoint.obj.Radius);
                            Gr.FillEllipse(this.BrushDodgerBlueA, userPoint.Location.X - halfAxes[0], userPoint.Location.Y - halfAxes[1], halfAxes[0] * 2, halfAxes[1] * 2);
                        }
                    }
                }
                foreach (mapObject screenObject in this.ObjSonScreen)
                {
                    if (screenObject.ToString() == "GMO.GMO_UserPoint")
                    {
                        GMO_UserPoint userPoint = (GMO_UserPoint)screenObject;
                        // Only UO_Point entries are drawn here; polygon, line and unknown types,
                        // and any other value, draw nothing in this pass.
                        switch (userPoint.obj.Type)
                        {
                            case UserObjectType.UO_Polygon:
                            case UserObjectType.UO_Unknown:
                            case UserObjectType.UO_Line:
                                break;

                            case UserObjectType.UO_Point:
                                if (userPoint.obj.Icon != null)
                                {
                                    // A custom icon is scaled by z and centred on the point; its
                                    // scaled size is stored in size, which positions the name
                                    // plate below.
                                    float width = userPoint.obj.Icon.Width * currentZoom;
                                    float height = userPoint.obj.Icon.Height * currentZoom;
                                    Gr.DrawImage(userPoint.obj.Icon.ToBitmap(), userPoint.Location.X - (width / 2f), userPoint.Location.Y - (height / 2f), width, height);
                                    userPoint.size = new Size((int)width, (int)height);
                                }
                                else
                                {
                                    // Without an icon a fallback dot is drawn at twice its bitmap
                                    // size times z, and size records that drawn size.
                                    Gr.DrawImage(GMOres.tochka_gray_10, userPoint.Location.X - currentZoom, userPoint.Location.Y - currentZoom, (GMOres.tochka_gray_10.Width * currentZoom) * 2f, (GMOres.tochka_gray_10.Height * currentZoom) * 2f);
                                    userPoint.size = new Size((int)((GMOres.tochka_gray_10.Width * currentZoom) * 2f), (int)((GMOres.tochka_gray_10.Height * currentZoom) * 2f));
                                }
                                // Names are drawn only when non-empty and when the raw GMEL zoom
                                // is above 11; the plate is centred horizontally and starts half
                                // the icon height below the point.
                                if ((userPoint.obj.Name != "") && (this.gemoov.GMEL.currentZoom > 11f))
                                {
                                    string s = userPoint.obj.Name;
                                    float width = Gr.MeasureString(s, smallFont).Width;
                                    float height = Gr.MeasureString(s, smallFont).Height;
                                    float x = userPoint.Location.X - (width / 2f);
                                    float y = userPoint.Location.Y + (userPoint.size.Height / 2f);
                                    // The plate pads the text by 1 pixel on each side and 1 at the
                                    // bottom, and the 2-pixel white frame is half a pixel taller;
                                    // the text is drawn 1 pixel down inside it.
                                    Gr.FillRectangle(this.BrushAquamarine, x - 1f, y, width + 2f, height + 1f);
                                    Gr.DrawRectangle(this.PenWhite2, x - 1f, y, width + 2f, height + 1.5f);
                                    Gr.DrawString(s, smallFont, this.BrushBlackA, x, y + 1f);
                                }
                                break;
                        }
                    }
                }
                foreach (gnAlarmZone alarmZone in this.gemoov.canva.AlarmZones.AlarmZones)
                {
                    alarmZone.Show(Gr, currentZoom);
                }
                // Agro zones are drawn only in this pass, after the user points and before the car
                // tracks.
                foreach (gnAgroZone agroZone in this.gemoov.canva.AgroZones.AgroZones)
                {
                    agroZone.Show(Gr, currentZoom);
                }
                foreach (gnTrace trace in this.gemoov.canva.Traces.Traces)
                {
                    trace.Show(Gr, currentZoom);
                }
                // Car tracks are drawn for cars passing the display test from Converts, in the
                // car's RouteColor at 3·z width.
                foreach (Car car in this.Cars)
                {
                    if ((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End)))
                    {
                        this.PenCarTrace.Color = car.RouteColor;
                        this.PenCarTrace.Width = currentZoom * 3f;
                        // lastDrawnPoint is the last vertex actually drawn to. Segments shorter than two
                        // pixels of resolution are skipped and merged into the next long one,
                        // which thins dense tracks.
                        TrackPoint lastDrawnPoint = car.TrackList[0];
                        foreach (TrackPoint trackPoint in car.TrackList)
                        {
                            // Only points with a fromTrackPoint can end a segment. A point without
                            // one is neither drawn to nor made the new start, and isLongLineGeo
                            // measures the gap in degrees against ResXY.
                            if (trackPoint.fromTrackPoint != null)
                            {
                                if (this.isLongLineGeo(lastDrawnPoint.obj.Lon, lastDrawnPoint.obj.Lat, trackPoint.obj.Lon, trackPoint.obj.Lat))
                                {
                                    Gr.DrawLine(this.PenCarTrace, trackPoint.Location, lastDrawnPoint.Location);
                                    lastDrawnPoint = trackPoint;
                                }
                            }
                        }
                    }
                }
            }
            // The selected route is drawn twice: first a 7·z grey underlay with round caps, then a
            // 3·z tomato line on top. points must hold at least one entry, because points[0] is
            // read as the starting vertex.
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                this.PenGrayA.Width = currentZoom * 7f;
                this.PenGrayA.EndCap = LineCap.Round;
                this.PenGrayA.StartCap = LineCap.Round;
                TrackPoint lastDrawnPoint = this.gemoov.canva.SelectedRoutePoints.points[0];
                foreach (TrackPoint routePoint in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (routePoint.fromTrackPoint != null)
                    {
                        if (this.isLongLineGeo(lastDrawnPoint.obj.Lon, lastDrawnPoint.obj.Lat, routePoint.obj.Lon, routePoint.obj.Lat))
                        {
                            // Each segment is drawn in its own DrawLine call, so every segment of
                            // the top line gets its own arrowhead.
                            Gr.DrawLine(this.PenGrayA, lastDrawnPoint.Location, routePoint.Location);
                            lastDrawnPoint = routePoint;
                        }
                    }
                }
                this.PenTomatoA.Width = currentZoom * 3f;
                this.PenTomatoA.EndCap = LineCap.ArrowAnchor;
                // The start vertex is reset so that the second pass thins the route exactly as the
                // first did.
                lastDrawnPoint = this.gemoov.canva.SelectedRoutePoints.points[0];
                foreach (TrackPoint routePoint in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (routePoint.fromTrackPoint != null)
                    {
                        if (this.isLongLineGeo(lastDrawnPoint.obj.Lon, lastDrawnPoint.obj.Lat, routePoint.obj.Lon, routePoint.obj.Lat))
                        {
                            Gr.DrawLine(this.PenTomatoA, lastDrawnPoint.Location, routePoint.Location);
                            lastDrawnPoint = routePoint;
                        }
                    }
                }
            }
            // Marker box for track points: 20·z by 15·z, so at z = 1 this is 20 by 15 pixels.
            float markerWidth = 20f * currentZoom;
            float markerHeight = 15f * currentZoom;
            // One marker per track point of each displayed car. Slow points, with Speed below
            // correctSpeed, get parking icons or stop circles, and fast points get arrows or small
            // dots. Points more than 25 screen pixels from the last marked point always get a full
            // marker and become the new reference. Points closer than that get a full marker only
            // when slow, and a dot only when they are fast and their status is not P_Normal.
            foreach (Car car in this.Cars)
            {
                if ((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End)))
                {
                    TrackPoint lastMarkedPoint = car.TrackList[0];
                    foreach (TrackPoint trackPoint in car.TrackList)
                    {
                        // A default hit box of markerHeight square is stored and replaced for the
                        // small dots below.
                        trackPoint.size = new Size((int)markerHeight, (int)markerHeight);
                        if (trackPoint.fromTrackPoint != null)
                        {
                            double dist = 0.0;
                            // This test is in screen pixels, unlike the degree-based test used for
                            // lines. For example, (0, 0) to (20, 20) is about 28.3 pixels, which
                            // exceeds 25, so that point counts as long.
                            if (this.isLongLine(trackPoint.Location, lastMarkedPoint.Location, ref dist))
                            {
                                // A speed exactly equal to correctSpeed counts as moving and gets
                                // an arrow.
                                if (trackPoint.tp.GPSData.Speed < car.obj.correctSpeed)
                                {
                                    // StopUnit is dereferenced without a null check here, so every
                                    // slow track point that has a fromTrackPoint needs one.
                                    if (trackPoint.StopUnit.isParking())
                                    {
                                        // The parking image colour follows the status. A status
                                        // outside these five, such as P_NotConnect, draws no
                                        // image. The image is square, markerWidth on both sides,
                                        // and centred.
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Normal)
                                        {
                                            Gr.DrawImage(GMOres.parking_green, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Critical)
                                        {
                                            Gr.DrawImage(GMOres.parking_red, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Serious)
                                        {
                                            Gr.DrawImage(GMOres.parking_orange, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_UnSerious)
                                        {
                                            Gr.DrawImage(GMOres.parking_yellow, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Information)
                                        {
                                            Gr.DrawImage(GMOres.parking_blue, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                    }
                                    else
                                    {
                                        this.DrawStopLitle(Gr, trackPoint.obj.Status, trackPoint.Location, currentZoom);
                                    }
                                }
                                else
                                {
                                    // The polygon arrow is rotated by the GPS heading in degrees.
                                    this.DrawArrow(Gr, trackPoint.obj.Status, trackPoint.Location, trackPoint.tp.GPSData.Direction, currentZoom);
                                }
                                // Only long-gap points move the reference, so a run of close
                                // points is measured against the same earlier point.
                                lastMarkedPoint = trackPoint;
                            }
                            else
                            {
                                if (trackPoint.tp.GPSData.Speed < car.obj.correctSpeed)
                                {
                                    if (trackPoint.StopUnit.isParking())
                                    {
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Normal)
                                        {
                                            Gr.DrawImage(GMOres.parking_green, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Critical)
                                        {
                                            Gr.DrawImage(GMOres.parking_red, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Serious)
                                        {
                                            Gr.DrawImage(GMOres.parking_orange, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_UnSerious)
                                        {
                                            Gr.DrawImage(GMOres.parking_yellow, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Information)
                                        {
                                            Gr.DrawImage(GMOres.parking_blue, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                        }
                                    }
                                    else
                                    {
                                        this.DrawStopLitle(Gr, trackPoint.obj.Status, trackPoint.Location, currentZoom);
                                    }
                                }
                                else if (!(trackPoint.obj.Status == fmPriorityEnum.P_Normal))
                                {
                                    // Colour starts from the car's route colour and is replaced
                                    // for the four listed statuses; any other non-normal status,
                                    // such as P_NotConnect, keeps the route colour.
                                    Color routeColor = car.RouteColor;
                                    if (!(trackPoint.obj.Status == fmPriorityEnum.P_Normal))
                                    {
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Critical)
                                        {
                                            routeColor = Color.Red;
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Serious)
                                        {
                                            routeColor = Color.Orange;
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_UnSerious)
                                        {
                                            routeColor = Color.Yellow;
                                        }
                                        if (trackPoint.obj.Status == fmPriorityEnum.P_Information)
                                        {
                                            routeColor = Color.Blue;
                                        }
                                        this.BrushCarTracePoint.Color = routeColor;
                                        // Dot of diameter 3·z centred on the point, with a
                                        // matching hit box.
                                        Gr.FillEllipse(this.BrushCarTracePoint, trackPoint.Location.X - (1.5f * currentZoom), trackPoint.Location.Y - (1.5f * currentZoom), 3f * currentZoom, 3f * currentZoom);
                                        trackPoint.size = new Size((int)(3f * currentZoom), (int)(3f * currentZoom));
                                    }
                                    else
                                    {
                                        trackPoint.size = new Size((int)(1f * currentZoom), (int)(1f * currentZoom));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Points without fromTrackPoint use bitmap markers. When slow they
                            // always get a parking image, with no StopUnit check.
                            if (trackPoint.tp.GPSData.Speed < car.obj.correctSpeed)
                            {
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Normal)
                                {
                                    Gr.DrawImage(GMOres.parking_green, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Critical)
                                {
                                    Gr.DrawImage(GMOres.parking_red, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Serious)
                                {
                                    Gr.DrawImage(GMOres.parking_orange, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_UnSerious)
                                {
                                    Gr.DrawImage(GMOres.parking_yellow, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Information)
                                {
                                    Gr.DrawImage(GMOres.parking_blue, trackPoint.Location.X - (markerWidth / 2f), trackPoint.Location.Y - (markerWidth / 2f), markerWidth, markerWidth);
                                }
                            }
                            else
                            {
                                // The bitmap arrow is drawn in a frame translated to the point and
                                // rotated by the heading. It is drawn markerHeight wide and
                                // markerWidth tall, so its long side lies along the heading.
                                // ResetTransform then clears the whole transform on Gr.
                                Gr.TranslateTransform((float)trackPoint.Location.X, (float)trackPoint.Location.Y);
                                Gr.RotateTransform((float)trackPoint.tp.GPSData.Direction);
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Normal)
                                {
                                    Gr.DrawImage(GMOres.arrow_green, -markerHeight / 2f, -markerWidth / 2f, markerHeight, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Critical)
                                {
                                    Gr.DrawImage(GMOres.arrow_red, -markerHeight / 2f, -markerWidth / 2f, markerHeight, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Serious)
                                {
                                    Gr.DrawImage(GMOres.arrow_orange, -markerHeight / 2f, -markerWidth / 2f, markerHeight, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_UnSerious)
                                {
                                    Gr.DrawImage(GMOres.arrow_yellow, -markerHeight / 2f, -markerWidth / 2f, markerHeight, markerWidth);
                                }
                                if (trackPoint.obj.Status == fmPriorityEnum.P_Information)
                                {
                                    Gr.DrawImage(GMOres.arrow_blue, -markerHeight / 2f, -markerWidth / 2f, markerHeight, markerWidth);
                                }
                                Gr.ResetTransform();
                            }
                        }
                    }
                }
            }
            markerWidth = 20f * currentZoom;
            markerHeight = 15f * currentZoom;
            // Markers for the selected route. A point more than 25 pixels from the last marked
            // one, or without a fromTrackPoint, gets a stop circle. A closer point gets a 3·z dot
            // coloured by status, or nothing but a 1·z hit box when its status is P_Normal. Points
            // without GPSData are skipped entirely.
            if (this.gemoov.canva.SelectedRoutePoints != null)
            {
                TrackPoint lastMarkedPoint = this.gemoov.canva.SelectedRoutePoints.points[0];
                foreach (TrackPoint routePoint in this.gemoov.canva.SelectedRoutePoints.points)
                {
                    if (routePoint.tp.GPSData != null)
                    {
                        routePoint.size = new Size((int)markerWidth, (int)markerWidth);
                        if (routePoint.fromTrackPoint != null)
                        {
                            double dist = 0.0;
                            if (this.isLongLine(routePoint.Location, lastMarkedPoint.Location, ref dist))
                            {
                                this.DrawStopLitle(Gr, routePoint.obj.Status, routePoint.Location, currentZoom);
                                lastMarkedPoint = routePoint;
                            }
                            else
                            {
                                // Firebrick stays for any non-normal status not listed below.
                                Color dotColor = Color.Firebrick;
                                if (!(routePoint.obj.Status == fmPriorityEnum.P_Normal))
                                {
                                    if (routePoint.obj.Status == fmPriorityEnum.P_Critical)
                                    {
                                        dotColor = Color.Red;
                                    }
                                    if (routePoint.obj.Status == fmPriorityEnum.P_Serious)
                                    {
                                        dotColor = Color.Orange;
                                    }
                                    if (routePoint.obj.Status == fmPriorityEnum.P_UnSerious)
                                    {
                                        dotColor = Color.Yellow;
                                    }
                                    if (routePoint.obj.Status == fmPriorityEnum.P_Information)
                                    {
                                        dotColor = Color.Blue;
                                    }
                                    this.BrushCarTracePoint.Color = dotColor;
                                    Gr.FillEllipse(this.BrushCarTracePoint, routePoint.Location.X - (1.5f * currentZoom), routePoint.Location.Y - (1.5f * currentZoom), 3f * currentZoom, 3f * currentZoom);
                                    routePoint.size = new Size((int)(3f * currentZoom), (int)(3f * currentZoom));
                                }
                                else
                                {
                                    routePoint.size = new Size((int)(1f * currentZoom), (int)(1f * currentZoom));
                                }
                            }
                        }
                        else
                        {
                            this.DrawStopLitle(Gr, routePoint.obj.Status, routePoint.Location, currentZoom);
                        }
                    }
                }
            }
            // Car icons and their labels, drawn only for cars that Proceed or addCar put in the
            // screen list.
            if (!this.gemoov.bOnlyRout)
            {
                float iconWidth = 25f;
                float iconHeight = 40f;
                foreach (mapObject screenObject in this.ObjSonScreen)
                {
                    if (screenObject.ToString() == "GMO.Car")
                    {
                        Car car = (Car)screenObject;
                        // Icons are drawn in a frame translated to the car position. Most types
                        // are also rotated by the heading plus the map's own rotation. OT_General and
                        // OT_Stationary are not rotated.
                        Gr.TranslateTransform((float)screenObject.Location.X, (float)screenObject.Location.Y);
                        switch (car.obj.Type)
                        {
                            case fmObjectTypeEnum.OT_Car:
                                // The rotation adds GMEL.getRotate() to the heading so the icon
                                // keeps its bearing on a rotated map.
                                Gr.RotateTransform((float)(car.obj.Direction + this.gemoov.GMEL.getRotate()));
                                iconWidth = GMOres.car.Width * currentZoom;
                                iconHeight = GMOres.car.Height * currentZoom;
                                Gr.DrawImage(GMOres.car, -iconWidth / 2f, -iconHeight / 2f, iconWidth, iconHeight);
                                break;

                            // All truck-like types share one icon.
                            case fmObjectTypeEnum.OT_AutoTruck:
                            case fmObjectTypeEnum.OT_Combain:
                            case fmObjectTypeEnum.OT_SpecTruck:
                            case fmObjectTypeEnum.OT_FurgonTruck:
                            case fmObjectTypeEnum.OT_BortTruck:
                            case fmObjectTypeEnum.OT_TraktorTruck:
                            case fmObjectTypeEnum.OT_EvacuatTruck:
                                Gr.RotateTransform((float)(car.obj.Direction + this.gemoov.GMEL.getRotate()));
                                iconWidth = GMOres.truck2.Width * currentZoom;
                                iconHeight = GMOres.truck2.Height * currentZoom;
                                Gr.DrawImage(GMOres.truck2, -iconWidth / 2f, -iconHeight / 2f, iconWidth, iconHeight);
                                break;

                            case fmObjectTypeEnum.OT_Gazel:
                                Gr.RotateTransform((float)(car.obj.Direction + this.gemoov.GMEL.getRotate()));
                                iconWidth = GMOres.my_pxl3.Width * currentZoom;
                                iconHeight = GMOres.my_pxl3.Height * currentZoom;
                                Gr.DrawImage(GMOres.my_pxl3, -iconWidth / 2f, -iconHeight / 2f, iconWidth, iconHeight);
                                break;

                            case fmObjectTypeEnum.OT_Tracker:
                                Gr.RotateTransform((float)(car.obj.Direction + this.gemoov.GMEL.getRotate()));
                                iconWidth = GMOres.truck3_blue.Width * currentZoom;
                                iconHeight = GMOres.truck3_blue.Height * currentZoom;
                                Gr.DrawImage(GMOres.truck3_blue, -iconWidth / 2f, -iconHeight / 2f, iconWidth, iconHeight);
                                break;

                            case fmObjectTypeEnum.OT_General:
                                iconWidth = GMOres.my_pxl7.Width * currentZoom;
                                iconHeight = GMOres.my_pxl7.Height * currentZoom;
                                // OT_General and the default icon are anchored at their bottom centre,
                                // so the image sits above the point like a pin. The other types
                                // are centred.
                                Gr.DrawImage(GMOres.my_pxl7, -iconWidth / 2f, -iconHeight, iconWidth, iconHeight);
                                break;

                            case fmObjectTypeEnum.OT_Stationary:
                                iconWidth = GMOres.house_blue.Width * currentZoom;
                                iconHeight = GMOres.house_blue.Height * currentZoom;
                                Gr.DrawImage(GMOres.house_blue, -iconWidth / 2f, -iconHeight / 2f, iconWidth, iconHeight);
                                break;

                            case fmObjectTypeEnum.OT_Unknown:
                                Gr.RotateTransform((float)(car.obj.Direction + this.gemoov.GMEL.getRotate()));
                                iconWidth = GMOres.my_pxl6.Width * currentZoom;
                                iconHeight = GMOres.my_pxl6.Height * currentZoom;
                                Gr.DrawImage(GMOres.my_pxl6, -iconWidth / 2f, -iconHeight / 2f, iconWidth, iconHeight);
                                break;

                            default:
                                iconWidth = GMOres.Mazda_car_white.Width * currentZoom;
                                iconHeight = GMOres.Mazda_car_white.Height * currentZoom;
                                Gr.DrawImage(GMOres.Mazda_car_white, -iconWidth / 2f, -iconHeight, iconWidth, iconHeight);
                                break;
                        }
                        // Resets the frame so that the labels below are drawn in plain screen
                        // coordinates.
                        Gr.ResetTransform();
                        // Bounding box of the icon rotated by Direction: width is |h·sin θ| +
                        // |w·cos θ| and height is |h·cos θ| + |w·sin θ|. With w = 20, h = 40 and θ
                        // = 90°, the box is 40 by 20. The map rotation is not included, and the
                        // same formula is applied to the unrotated types.
                        double boundsWidth = (Math.Abs(iconHeight * Math.Sin((car.obj.Direction * 3.1415926535897931) / 180.0)) + Math.Abs(iconWidth * Math.Cos((car.obj.Direction * 3.1415926535897931) / 180.0)));
                        double boundsHeight = (Math.Abs(iconHeight * Math.Cos((car.obj.Direction * 3.1415926535897931) / 180.0)) + Math.Abs(iconWidth * Math.Sin((car.obj.Direction * 3.1415926535897931) / 180.0)));
                        // The box is stored as the car's size, which places the name plate below
                        // the icon and can serve for hit-testing.
                        car.size = new Size((int)boundsWidth, (int)boundsHeight);
                        // Name and offline plates appear only when the raw GMEL zoom is above 11.
                        if (this.gemoov.GMEL.currentZoom > 11f)
                        {
                            string carName = car.obj.Name;
                            string offlineText = "";
                            float labelWidth = 0f;
                            float labelHeight = 0f;
                            float labelX = 0f;
                            float labelY = 0f;
                            int offlineSeconds = 0;
                            // Times more than a year apart are treated as invalid and leave offlineSeconds
                            // at 0, so no offline label is shown for them.
                            if (Math.Abs((DateTime.Now.ToUniversalTime() - car.obj.LastActionTime).TotalDays) < 366.0)
                            {
                                offlineSeconds = (int)(DateTime.Now.ToUniversalTime() - car.obj.LastActionTime).TotalSeconds;
                            }
                            // A car counts as offline after more than 120 seconds and more than
                            // PollTimeout·90 seconds. With PollTimeout 2, the limit is 180 s, and
                            // 200 s shows "N/A: 3 мин.". Up to an hour the text gives minutes; up
                            // to a day it gives hours and minutes, so 5000 s becomes "1 ч. 23
                            // мин."; beyond that it gives the last action date in local time.
                            if ((offlineSeconds > 0x78) && (offlineSeconds > (((car.obj.PollTimeout * 3) * 30))))
                            {
                                if (offlineSeconds < 0xe10)
                                {
                                    offlineText = offlineText + "N/A: " + (offlineSeconds / 60) + " мин.";
                                }
                                else if (offlineSeconds < 0x15180)
                                {
                                    int hours = offlineSeconds / 0xe10;
                                    offlineText = offlineText + "N/A: " + hours + " ч. " + ((offlineSeconds - (hours * 0xe10)) / 60) + " мин.";
                                }
                                else
                                {
                                    offlineText = offlineText + "N/A с: " + car.obj.LastActionTime.ToLocalTime().ToString("dd.MM.yyyy");
                                }
                            }
                            // The label brushes are shared fields. P_Serious and P_UnSerious change only
                            // the background, so the text colour carries over from whichever car
                            // was labelled before.
                            switch (car.obj.Status)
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
                            // The name plate is centred horizontally and starts half the rotated
                            // box height below the car.
                            labelWidth = Gr.MeasureString(carName, largeFont).Width;
                            labelHeight = Gr.MeasureString(carName, largeFont).Height;
                            labelX = screenObject.Location.X - (labelWidth / 2f);
                            labelY = screenObject.Location.Y + (screenObject.size.Height / 2f);
                            // OT_General icons are drawn above the point, so their label starts just
                            // below the point instead of below half the icon height.
                            if (car.obj.Type == fmObjectTypeEnum.OT_General)
                            {
                                labelY = screenObject.Location.Y + 2f;
                            }
                            // The plate pads by 1 pixel, with a translucent black frame, and the
                            // text sits 1 pixel down.
                            Gr.FillRectangle(this.BrushBlackForCar, labelX - 1f, labelY, labelWidth + 2f, labelHeight + 1f);
                            Gr.DrawRectangle(this.PenBlackA, labelX - 1f, labelY, labelWidth + 2f, labelHeight + 1.5f);
                            Gr.DrawString(carName, largeFont, this.BrushWhiteForCar, labelX, labelY + 1f);
                            // The offline plate goes 2 pixels below the name plate, or 12 pixels
                            // above the point for OT_General, in the small font on light grey.
                            if (offlineText != "")
                            {
                                labelY += (labelHeight + 2f);
                                labelWidth = Gr.MeasureString(offlineText, smallFont).Width;
                                labelHeight = Gr.MeasureString(offlineText, smallFont).Height;
                                labelX = screenObject.Location.X - (labelWidth / 2f);
                                if (car.obj.Type == fmObjectTypeEnum.OT_General)
                                {
                                    labelY = screenObject.Location.Y - 12f;
                                }
                                Gr.FillRectangle(this.BrushLightGrayA, labelX - 1f, labelY, labelWidth + 2f, labelHeight + 1f);
                                Gr.DrawRectangle(this.PenBlackA, labelX - 1f, labelY, labelWidth + 2f, labelHeight + 1.5f);
                                Gr.DrawString(offlineText, smallFont, this.BrushBlackA, labelX, labelY + 1f);
                            }
                        }
                    }
                }
            }
            // Parking durations and start or end labels. With the trailing !bOnlyRout, the
            // condition reduces to: bOnlyRout off, a non-empty track, and either the display test
            // from Converts or isRoute.
            foreach (Car car in this.Cars)
            {
                if ((((car.TrackList.Count != 0) && (!this.gemoov.bOnlyRout || car.isRoute)) && (((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End))) || car.isRoute)) && !this.gemoov.bOnlyRout)
                {
                    foreach (TrackPoint trackPoint in car.TrackList)
                    {
                        try
                        {
                            // Only the first stop point of a parking StopUnit is labelled, and
                            // only above zoom 11. Each point has its own try, so one failing point
                            // skips just its own label.
                            if ((trackPoint.StopUnit != null) && trackPoint.StopUnit.isParking() && ((trackPoint.StopUnit.StopPoints[0] == trackPoint) && (this.gemoov.GMEL.currentZoom > 11f)))
                            {
                                // The duration text is the difference B minus A, formatted by its
                                // own ToString.
                                string s = (trackPoint.StopUnit.B - trackPoint.StopUnit.A).ToString();
                                float width = Gr.MeasureString(s, smallFont).Width;
                                float height = Gr.MeasureString(s, smallFont).Height;
                                float x = trackPoint.Location.X - (width / 2f);
                                // The plate sits below the marker: half the text height plus half
                                // the point's stored height under its centre.
                                float y = (trackPoint.Location.Y + (height / 2f)) + (trackPoint.size.Height / 2);
                                RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                                Gr.FillRectangle(this.BrushSteelBlueA, x - 1f, y, width + 2f, height + 1f);
                                Gr.DrawRectangle(this.PenBlueA, x - 1f, y, width + 2f, height + 1f);
                                Gr.DrawString(s, smallFont, this.BrushWhiteA, layoutRectangle);
                            }
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        // The "Начало" and "Конец" plates for Aend and Zend sit to the right of
                        // the point by its stored width, vertically centred, and are framed in the
                        // route colour.
                        if (car.Aend != null)
                        {
                            string s = "Начало";
                            float width = Gr.MeasureString(s, smallFont).Width;
                            float height = Gr.MeasureString(s, smallFont).Height;
                            float x = car.Aend.Location.X + car.Aend.size.Width;
                            float y = car.Aend.Location.Y - (height / 2f);
                            RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                            Gr.FillRectangle(this.BrushLightGrayA, x - 1f, y, width + 2f, height + 1f);
                            Pen framePen = new Pen(car.RouteColor, 2f);
                            Gr.DrawRectangle(framePen, x - 1f, y, width + 2f, height + 1f);
                            Gr.DrawString(s, smallFont, this.BrushBlackA, layoutRectangle);
                        }
                        if (car.Zend != null)
                        {
                            string s = "Конец";
                            float width = Gr.MeasureString(s, smallFont).Width;
                            float height = Gr.MeasureString(s, smallFont).Height;
                            float x = car.Zend.Location.X + car.Zend.size.Width;
                            float y = car.Zend.Location.Y - (height / 2f);
                            RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                            Gr.FillRectangle(this.BrushLightGrayA, x - 1f, y, width + 2f, height + 1f);
                            Pen framePen = new Pen(car.RouteColor, 2f);
                            Gr.DrawRectangle(framePen, x - 1f, y, width + 2f, height + 1f);
                            Gr.DrawString(s, smallFont, this.BrushBlackA, layoutRectangle);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Distance plate for each car that passes the same test as above and also has Tm.isUse
            // set and a positive TotalDistance.
            if (!this.gemoov.bOnlyRout)
            {
                foreach (Car car in this.Cars)
                {
                    if (((car.TrackList.Count != 0) && (!this.gemoov.bOnlyRout || car.isRoute)) && ((((((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End))) || car.isRoute) && car.Tm.isUse) && (car.TotalDistance > 0.0))))
                    {
                        try
                        {
                            string s = "0 м.";
                            // The shown figure is the last track point's TotalDistance. Values
                            // above 1000 are shown in km with format "###.#", so 1534.2 becomes
                            // "1.5 км" and 250.46 becomes "250.5 м.".
                            double totalDistance = car.TrackList[car.TrackList.Count - 1].TotalDistance;
                            if (totalDistance > 1000.0)
                            {
                                s = (totalDistance / 1000.0).ToString("###.#") + " км";
                            }
                            else
                            {
                                s = totalDistance.ToString("###.#") + " м.";
                            }
                            // "###.#" gives an empty string for a value that rounds to zero, such
                            // as 0.04, leaving just " м." of length 3, which is replaced with "0
                            // м.".
                            if (s.Length <= 3)
                            {
                                s = "0 м.";
                            }
                            float width = Gr.MeasureString(s, largeFont).Width;
                            float height = Gr.MeasureString(s, largeFont).Height;
                            // The yellow plate is centred above the last track point, raised by
                            // the text height plus half the point's stored height, and the text is
                            // centred in it.
                            float x = car.TrackList[car.TrackList.Count - 1].Location.X - (width / 2f);
                            float y = (car.TrackList[car.TrackList.Count - 1].Location.Y - height) - (car.TrackList[car.TrackList.Count - 1].size.Height / 2);
                            RectangleF layoutRectangle = new RectangleF(x, y, width + 1f, height + 1f);
                            Pen framePen = new Pen(car.RouteColor, 2f);
                            SolidBrush plateBrush = new SolidBrush(Color.Yellow);
                            Gr.FillRectangle(plateBrush, x - 1f, y, width + 2f, height + 1f);
                            Gr.DrawRectangle(framePen, x - 1f, y, width + 2f, height + 1f);
                            StringFormat format = new StringFormat();
                            format.Alignment = StringAlignment.Center;
                            Gr.DrawString(s, largeFont, this.BrushBlackA, layoutRectangle, format);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Alarm points from the screen list get a red circle of 16·z and their text on an
            // aquamarine plate.
            foreach (mapObject screenObject in this.ObjSonScreen)
            {
                SolidBrush brush2 = new SolidBrush(Color.Aquamarine);
                Pen framePen = new Pen(Color.White, 2f);
                if (screenObject.ToString() == "GMO.gnUserPoint")
                {
                    gnUserPoint alarmPoint = (gnUserPoint)screenObject;
                    Gr.DrawImage(GMOres.circle_red, alarmPoint.Location.X - (8f * currentZoom), alarmPoint.Location.Y - (8f * currentZoom), 16f * currentZoom, 16f * currentZoom);
                    // The label font is a fixed 10 point, so unlike other labels it does not scale
                    // with zoom.
                    Font alarmFont = new Font("MS Sans Serif", 10f);
                    SolidBrush textBrush = new SolidBrush(Color.Black);
                    int width = (int)Gr.MeasureString(alarmPoint.text, alarmFont).Width;
                    int height = (int)Gr.MeasureString(alarmPoint.text, alarmFont).Height;
                    int x = alarmPoint.Location.X - (width / 2);
                    // The plate starts half the text height plus 5 pixels below the point, and is
                    // padded by 5 pixels in width and height.
                    int y = (alarmPoint.Location.Y + (height / 2)) + 5;
                    int plateWidth = width + 5;
                    int plateHeight = height + 5;
                    RectangleF layoutRectangle = new RectangleF((float)x, (float)y, (float)(plateWidth + 1), (float)(plateHeight + 1));
                    SolidBrush plateBrush = new SolidBrush(Color.Aquamarine);
                    Gr.FillRectangle(plateBrush, x - 1, y, plateWidth + 2, plateHeight + 1);
                    Gr.DrawRectangle(framePen, x - 1, y, plateWidth + 2, plateHeight + 1);
                    StringFormat format = new StringFormat();
                    Gr.DrawString(alarmPoint.text, alarmFont, textBrush, layoutRectangle, format);
                }
            }
            // Current-position marker: the point_route bitmap at 1.5·z, anchored at its bottom
            // centre so it stands above the track point at CurrentPoint. CurrentPoint must be a
            // valid index into TrackList.
            markerWidth = (GMO_UI_res.point_route.Width * currentZoom) * 1.5f;
            markerHeight = (GMO_UI_res.point_route.Height * currentZoom) * 1.5f;
            foreach (Car car in this.Cars)
            {
                // The marker is drawn when bOnlyRout is off and the track is non-empty, for cars
                // passing the display test or marked isRoute.
                if (((((car.obj.ShowOnMap && (car.TrackList.Count > 0)) && ((((car.Time2 - car.Time1).TotalSeconds == 0.0) && (DateTime.Now.ToUniversalTime() == car.Time2)) || TimeClass.isInInterval(car.obj.TimeStart, car.obj.TimeEnd, this.gemoov.Next_Start, this.gemoov.Next_End))) || car.isRoute) && !this.gemoov.bOnlyRout) && (car.TrackList.Count > 0))
                {
                    Gr.TranslateTransform((float)car.TrackList[car.CurrentPoint].Location.X, (float)car.TrackList[car.CurrentPoint].Location.Y);
                    Gr.DrawImage(GMO_UI_res.point_route, -markerWidth / 2f, -markerHeight, markerWidth, markerHeight);
                    Gr.ResetTransform();
                }
            }
            // Restores the smoothing mode that was set at the start of this method.
            Gr.SmoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Draws a filled arrow, coloured by priority, rotated to the heading and scaled by z.
        /// </summary>
        private void DrawArrow(Graphics Gr, fmPriorityEnum prior, Point point, double direction, float z)
        {
            // Green/DarkGreen stays for P_Normal and for any priority not listed below, such as
            // P_NotConnect.
            Color fillColor = Color.Green;
            Color outlineColor = Color.DarkGreen;
            if (prior == fmPriorityEnum.P_Normal)
            {
                fillColor = Color.Green;
                outlineColor = Color.DarkGreen;
            }
            if (prior == fmPriorityEnum.P_Critical)
            {
                fillColor = Color.Red;
                outlineColor = Color.DarkRed;
            }
            if (prior == fmPriorityEnum.P_Serious)
            {
                fillColor = Color.Orange;
                outlineColor = Color.DarkOrange;
            }
            if (prior == fmPriorityEnum.P_UnSerious)
            {
                fillColor = Color.Yellow;
                outlineColor = Color.Orange;
            }
            if (prior == fmPriorityEnum.P_Information)
            {
                fillColor = Color.Blue;
                outlineColor = Color.DarkBlue;
            }
            // Arrow outline in local coordinates, pointing up (negative Y): tip (0, −8z), right
            // corner (6z, 8z), notch (0, 5z), left corner (−6z, 8z), then back to the tip. At z =
            // 1 this is 12 by 16 pixels. The int casts truncate, so at z = 0.6 the tip is at −4,
            // not −4.8.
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
            // Translating and then rotating turns the arrow about the point itself; a positive
            // direction turns it clockwise in screen coordinates.
            Gr.TranslateTransform((float)point.X, (float)point.Y);
            Gr.RotateTransform((float)direction);
            this.BrushArrow.Color = fillColor;
            this.PenArrow.Color = outlineColor;
            this.PenArrow.Width = 2f * z;
            Gr.FillPolygon(this.BrushArrow, this.ArrowPoints);
            // DrawLines follows all five vertices, and since the last repeats the first the
            // outline closes; the pen width is 2·z.
            Gr.DrawLines(this.PenArrow, this.ArrowPoints);
            // ResetTransform clears the whole transform on Gr, not only the rotation added here.
            Gr.ResetTransform();
        }

        /// <summary>
        /// Draws a stop circle with the same priority palette as DrawArrow: diameter 10·z centred
        /// on the point, outline 2·z, with no transform.
        /// </summary>
        private void DrawStopLitle(Graphics Gr, fmPriorityEnum prior, Point point, float z)
        {
            Color fillColor = Color.Green;
            Color outlineColor = Color.DarkGreen;
            if (prior == fmPriorityEnum.P_Normal)
            {
                fillColor = Color.Green;
                outlineColor = Color.DarkGreen;
            }
            if (prior == fmPriorityEnum.P_Critical)
            {
                fillColor = Color.Red;
                outlineColor = Color.DarkRed;
            }
            if (prior == fmPriorityEnum.P_Serious)
            {
                fillColor = Color.Orange;
                outlineColor = Color.DarkOrange;
            }
            if (prior == fmPriorityEnum.P_UnSerious)
            {
                fillColor = Color.Yellow;
                outlineColor = Color.Orange;
            }
            if (prior == fmPriorityEnum.P_Information)
            {
                fillColor = Color.Blue;
                outlineColor = Color.DarkBlue;
            }
            this.BrushArrow.Color = fillColor;
            this.PenArrow.Color = outlineColor;
            this.PenArrow.Width = 2f * z;
            float diameter = 10f * z;
            Gr.FillEllipse(this.BrushArrow, point.X - (diameter / 2f), point.Y - (diameter / 2f), diameter, diameter);
            Gr.DrawEllipse(this.PenArrow, point.X - (diameter / 2f), point.Y - (diameter / 2f), diameter, diameter);
        }

        /// <summary>
        /// Strict comparisons, so a point exactly on an edge counts as outside. With base (1000,
        /// 700) and MaxSizeMap 800 by 600, X must lie strictly between 1000 and 1800, and Y
        /// strictly between 700 and 1300.
        /// </summary>
        internal bool inScreen(Point p)
        {
            if (((p.X > this.ScreenBaseMapPoint.X) && (p.X < (this.ScreenBaseMapPoint.X + this.MaxSizeMap.Width))) && ((p.Y > this.ScreenBaseMapPoint.Y) && (p.Y < (this.ScreenBaseMapPoint.Y + this.MaxSizeMap.Height))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a ground radius into pixel half-axes for the hover ellipse. The distance
        /// covered by 100 steps of ResXY along one axis, divided by 100, gives the distance per
        /// step, and the radius divided by that gives the half-axis. For example, 2.5 per step and
        /// radius 100 give 40. Zero spacing yields 0, and any exception returns {0, 0}.
        /// </summary>
        private int[] getRadius(double lon, double lat, double radius)
        {
            try
            {
                int[] halfAxes = new int[2];
                // Longitude step: the horizontal half-axis comes from moving lon by 100 resolution
                // steps at a fixed latitude.
                double metresPerPixelX = Math.Abs(new CountDistanceClass().Distance(lat, lon, lat, lon + (this.gemoov.ResXY.Lon * 100.0), 0, 0) / 100.0);
                if (metresPerPixelX == 0.0)
                {
                    halfAxes[0] = 0;
                }
                else
                {
                    halfAxes[0] = (int)(radius / metresPerPixelX);
                }
                // Latitude step: measured separately because the per-step distance differs between
                // the two axes.
                double metresPerPixelY = Math.Abs(new CountDistanceClass().Distance(lat, lon, lat + (this.gemoov.ResXY.Lat * 100.0), lon, 0, 0) / 100.0);
                if (metresPerPixelY == 0.0)
                {
                    halfAxes[1] = 0;
                }
                else
                {
                    halfAxes[1] = (int)(radius / metresPerPixelY);
                }
                return halfAxes;
            }
            catch (Exception)
            {
                return new int[2];
            }
        }

        /// <summary>
        /// Screen-space gap test used for markers: Euclidean pixel distance, returned through Dist,
        /// compared with 25. (3, 4) away gives 5, not long; (20, 20) away gives about 28.3, long.
        /// </summary>
        private bool isLongLine(Point p1, Point p2, ref double Dist)
        {
            Dist = Math.Sqrt((double)(((p1.X - p2.X) * (p1.X - p2.X)) + ((p1.Y - p2.Y) * (p1.Y - p2.Y))));
            if (Dist > 25.0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Degree-space gap test used for lines, with x as longitude and y as latitude. It is true
        /// when either difference exceeds twice that axis's ResXY. With ResXY.Lon at 0.0001, a
        /// longitude gap of 0.00025 is long.
        /// </summary>
        private bool isLongLineGeo(double x1, double y1, double x2, double y2)
        {
            if (Math.Abs(x1 - x2) > (this.gemoov.ResXY.Lon * 2.0))
            {
                return true;
            }
            if (Math.Abs(y1 - y2) > (this.gemoov.ResXY.Lat * 2.0))
            {
                return true;
            }
            return false;
        }
    }
}
