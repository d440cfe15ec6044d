/*
 * Keeps one tracked vehicle's route and draws the vehicle and its labels on the shared map canvas.
 * AppendRoutePoint grows the route in BOs. Each new point is linked to the previous one, gets its
 * leg and running distance, and joins a stop unit while its speed is below the vehicle's
 * threshold. DrawRouteLength later reads the running distance of the last point. Draw, DrawName,
 * DrawRouteLength and DrawAZendPoints paint onto canva.Xolst at ObjectBasePoint or the route's end
 * points, so those positions must already be set. IsSel and onScreen do hit and visibility tests,
 * and every public method catches its own exceptions and logs them through canva when canva is
 * set.
 */
using System;
using System.Drawing;

namespace gisOverlay
{
    /// <summary>
    /// A map object for one vehicle; it draws through the canva, ObjectBasePoint and Selected
    /// members it inherits from gnBaseObject.
    /// </summary>
    public class gnCar : gnBaseObject
    {
        public long id;
        /// <summary>
        /// Route points as gnRoutePoint instances, in the order they were appended; other members
        /// cast the elements back, so nothing else may be stored here.
        /// </summary>
        public System.Collections.ArrayList BOs;
        /// <summary>
        /// Outline colour for the route length box and the end-point labels.
        /// </summary>
        public Color RouteColor = Color.Green;
        /// <summary>
        /// Holds the vehicle's status, type, heading, position, name and thresholds. Nearly every
        /// member reads it, so while it is null those members throw, log and draw nothing.
        /// </summary>
        public FM_Library.fmObject CarInfo;
        /// <summary>
        /// Screen anchor for the route length box, which is drawn 7 or 20 pixels to its right
        /// depending on map scale.
        /// </summary>
        public Point RouteLengthPointScreen;
        public double[] RouteLengthPoint = new double[2];
        /// <summary>
        /// Stays -1 until DrawRouteLength overwrites it with the last point's running distance.
        /// </summary>
        public double RouteLength = -1.0f;
        public System.Collections.ArrayList Stops = new System.Collections.ArrayList();
        /// <summary>
        /// Start point of the route; DrawAZendPoints draws nothing while it is null.
        /// </summary>
        public gnRoutePoint Aend;
        /// <summary>
        /// End point of the route; while it is null, only the start label is drawn.
        /// </summary>
        public gnRoutePoint Zend;
        public gnRoutePointInfoVis VisInfo;

        /// <summary>
        /// Creates an empty route and parks the icon position at (-100,-100), outside the drawing
        /// area, until other code sets ObjectBasePoint.
        /// </summary>
        public gnCar()
        {
            BOs = new System.Collections.ArrayList();
            ObjectBasePoint = new Point(-100, -100);
        }

        /// <summary>
        /// Appends RP after the current last point, sets its back link and distances, and updates
        /// stop units. Call it once per point in time order, because each step compares RP only
        /// with BOs' last element. If anything outside the inner distance block throws, the error
        /// is logged and RP is not added, although its back link may already be set.
        /// </summary>
        public void AppendRoutePoint(gnRoutePoint RP)
        {
            try
            {
                // With an empty route, lastBORP stays null, which makes RP the first point
                // (running distance 0) and always starts a stop unit when RP is slow.
                gnRoutePoint lastBORP = null;

                if (BOs.Count > 0)
                {
                    lastBORP = (gnRoutePoint)BOs[BOs.Count - 1];
                }

                // Links RP back to its predecessor, or to null for the first point.
                RP.fromRoutePoint = lastBORP;
                // If the distance step fails, the inner catch only zeroes RP.distance, and RP is
                // still appended.
                try
                {
                    if (lastBORP != null)
                    {
                        // By default the leg length comes from the two coordinates; the speed
                        // branch instead estimates it from speed and elapsed time.
                        if (this.CarInfo.useSpeedforDist == false)
                            RP.distance = CountDistanceClass.Distance(RP.info.Lat, RP.info.Lon, lastBORP.info.Lat, lastBORP.info.Lon);
                        else //По времени и данным
                        {
                            // The elapsed time is taken as an absolute value, so points out of
                            // order still give a positive interval. If the gap is larger,
                            // RP.distance is left with whatever value it already held.
                            if (Math.Abs((RP.info.time - lastBORP.info.time).TotalSeconds) <= 600) //Если дельта времени не больше 10 мин.
                                RP.distance = RP.distance + RP.info.speed * 1000.0 / 3600.0 * Math.Abs((RP.info.time - lastBORP.info.time).TotalSeconds);
                        }

                        // The running distance carries forward from the predecessor; the first
                        // point starts at 0, which DrawRouteLength relies on.
                        RP.TotalDistance = lastBORP.TotalDistance + RP.distance;
                    }
                    else RP.TotalDistance = 0.0f;
                }
                catch { RP.distance = 0.0f; }

                // Marks RP as newly added; the flag is set only here.
                RP.newPoint = true;
                gnStopUnit stopUnit;
                // Stop grouping: consecutive points below CarInfo.correctSpeed share one
                // gnStopUnit. A is the time of its first slow point and B is the time of its
                // latest slow point.
                if (RP.Paket.GPSData.Speed < CarInfo.correctSpeed)
                {
                    if (lastBORP != null)
                    {
                        // Slowing down after a moving point opens a new stop unit that starts at
                        // RP's time. This check and the one below are mutually exclusive because
                        // they test opposite speed conditions.
                        if (lastBORP.Paket.GPSData.Speed >= CarInfo.correctSpeed)
                        {
                            stopUnit = new gnStopUnit();
                            stopUnit.A = RP.Paket.Time;
                            stopUnit.StopPoints.Add(RP);
                            RP.StopUnit = stopUnit;
                        }
                        // Continuing a stop extends the predecessor's unit to RP's time. A slow
                        // predecessor with no unit gives RP no unit at all.
                        if ((lastBORP.Paket.GPSData.Speed < CarInfo.correctSpeed) && (lastBORP.StopUnit != null))
                        {
                            lastBORP.StopUnit.StopPoints.Add(RP);
                            RP.StopUnit = lastBORP.StopUnit;
                            RP.StopUnit.B = RP.Paket.Time;
                            // A stop longer than 3 minutes is flagged as parking. Example: A at
                            // 10:00:00 and B at 10:03:30 give 3.5 minutes, so the flag is set.
                            if ((RP.StopUnit.B - RP.StopUnit.A).TotalMinutes > 3)
                                RP.StopUnit._parking = true;
                        }
                    }
                    else
                    {
                        // A slow first point always opens a stop unit.
                        stopUnit = new gnStopUnit();
                        stopUnit.A = RP.Paket.Time;
                        stopUnit.StopPoints.Add(RP);
                        RP.StopUnit = stopUnit;
                    }
                }
                else
                {
                    // Moving again after a stop closes the unit at the last slow point's time, not
                    // at RP's time, and then rechecks the 3 minute parking rule.
                    if ((lastBORP != null) && (lastBORP.Paket.GPSData.Speed < CarInfo.correctSpeed) && (lastBORP.StopUnit != null))
                    {
                        lastBORP.StopUnit.B = lastBORP.Paket.Time;
                        if ((lastBORP.StopUnit.B - lastBORP.StopUnit.A).TotalMinutes > 3)
                            lastBORP.StopUnit._parking = true;
                    }
                }
                // RP is appended only after every step above has succeeded.
                BOs.Add(RP);
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.AppendRoutePoint: " + ex.Message);
            }
        }

        /// <summary>
        /// Draws the vehicle icon chosen by CarInfo.Status and CarInfo.Type. At the smallest scale
        /// it draws a plain dot. At larger scales the icon is rotated to the heading and sized from
        /// canva.MapScale. Nothing is drawn when ShowOnMap is false, and a status not listed here
        /// draws no dot or car image.
        /// </summary>
        public override void Draw()
        {
            try
            {
                if (CarInfo.ShowOnMap)
                {
                    // At MapScale 1 or below, the 10 pixel dot is centred on ObjectBasePoint by
                    // the -5 offsets, with no rotation.
                    if (canva.MapScale <= 1)
                    {
                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_NotConnect) canva.Xolst.DrawImageUnscaled(resImages.tochka_gray_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.tochka_green_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.tochka_red_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                    }
                    else
                    {
                        // Moving the origin to the icon position and then rotating means every
                        // image below is drawn around (0,0), so the negative offsets centre it on
                        // the vehicle, turned to CarInfo.Direction in degrees.
                        canva.Xolst.TranslateTransform(ObjectBasePoint.X, ObjectBasePoint.Y);
                        canva.Xolst.RotateTransform((float)CarInfo.Direction);

                        // The same scale rule is used in DrawName. MapScale 2 gives 1, bumped to
                        // 2; MapScale 3 gives 2; MapScale 4 gives 3; anything that would fall
                        // below 1 becomes 1. MapScale 2 and 3 therefore draw the same icon size.
                        int scale = canva.MapScale - 1;
                        if (scale == 1) scale = 2;
                        if (scale < 1) scale = 1;
                        // The gray dot is the fallback image when the status matches none of the
                        // cases in a type switch.
                        Bitmap res = resImages.tochka_gray_10;
                        FM_Library.fmObjectTypeEnum objectType = CarInfo.Type;
                        // Type values 1 to 6 above OT_BortTruck (the other truck types) all draw with the truck icon. This
                        // relies on the enum order of fmObjectTypeEnum. The value OT_BortTruck itself
                        // gives an offset of 0 and keeps its own case.
                        int truckOffset = CarInfo.Type - FM_Library.fmObjectTypeEnum.OT_BortTruck;
                        if (truckOffset > 0 && truckOffset <= 6) objectType = FM_Library.fmObjectTypeEnum.OT_BortTruck;
                        switch (objectType)
                        {
                            // Car images ignore the computed scale and follow MapScale directly:
                            // half size at 2, two thirds at 3, and full size at 4 or more. The
                            // offsets always subtract half the drawn width and height, so the
                            // image stays centred on the origin.
                            case FM_Library.fmObjectTypeEnum.OT_Car:
                                {
                                    if (canva.MapScale == 2)
                                    {
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_NotConnect) canva.Xolst.DrawImage(resImages.Mazda_car_white, 0 - resImages.Mazda_car_white.Width / 4, 0 - resImages.Mazda_car_white.Height / 4, resImages.Mazda_car_white.Width / 2, resImages.Mazda_car_white.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Normal) canva.Xolst.DrawImage(resImages.Mazda_car_green, 0 - resImages.Mazda_car_green.Width / 4, 0 - resImages.Mazda_car_green.Height / 4, resImages.Mazda_car_green.Width / 2, resImages.Mazda_car_green.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Critical) canva.Xolst.DrawImage(resImages.Mazda_car_red, 0 - resImages.Mazda_car_red.Width / 4, 0 - resImages.Mazda_car_red.Height / 4, resImages.Mazda_car_red.Width / 2, resImages.Mazda_car_red.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Serious) canva.Xolst.DrawImage(resImages.Mazda_car_orange, 0 - resImages.Mazda_car_orange.Width / 4, 0 - resImages.Mazda_car_orange.Height / 4, resImages.Mazda_car_orange.Width / 2, resImages.Mazda_car_orange.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImage(resImages.Mazda_car_yellow, 0 - resImages.Mazda_car_yellow.Width / 4, 0 - resImages.Mazda_car_yellow.Height / 4, resImages.Mazda_car_yellow.Width / 2, resImages.Mazda_car_yellow.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Information) canva.Xolst.DrawImage(resImages.Mazda_car_blue, 0 - resImages.Mazda_car_blue.Width / 4, 0 - resImages.Mazda_car_blue.Height / 4, resImages.Mazda_car_blue.Width / 2, resImages.Mazda_car_blue.Height / 2);
                                    }

                                    if (canva.MapScale == 3)
                                    {
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_NotConnect) canva.Xolst.DrawImage(resImages.Mazda_car_white, 0 - resImages.Mazda_car_white.Width * 2 / 6, 0 - resImages.Mazda_car_white.Height * 2 / 6, resImages.Mazda_car_white.Width * 2 / 3, resImages.Mazda_car_white.Height * 2 / 3);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Normal) canva.Xolst.DrawImage(resImages.Mazda_car_green, 0 - resImages.Mazda_car_green.Width * 2 / 6, 0 - resImages.Mazda_car_green.Height * 2 / 6, resImages.Mazda_car_green.Width * 2 / 3, resImages.Mazda_car_green.Height * 2 / 3);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Critical) canva.Xolst.DrawImage(resImages.Mazda_car_red, 0 - resImages.Mazda_car_red.Width * 2 / 6, 0 - resImages.Mazda_car_red.Height * 2 / 6, resImages.Mazda_car_red.Width * 2 / 3, resImages.Mazda_car_red.Height * 2 / 3);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Serious) canva.Xolst.DrawImage(resImages.Mazda_car_orange, 0 - resImages.Mazda_car_orange.Width * 2 / 6, 0 - resImages.Mazda_car_orange.Height * 2 / 6, resImages.Mazda_car_orange.Width * 2 / 3, resImages.Mazda_car_orange.Height * 2 / 3);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImage(resImages.Mazda_car_yellow, 0 - resImages.Mazda_car_yellow.Width * 2 / 6, 0 - resImages.Mazda_car_yellow.Height * 2 / 6, resImages.Mazda_car_yellow.Width * 2 / 3, resImages.Mazda_car_yellow.Height * 2 / 3);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Information) canva.Xolst.DrawImage(resImages.Mazda_car_blue, 0 - resImages.Mazda_car_blue.Width * 2 / 6, 0 - resImages.Mazda_car_blue.Height * 2 / 6, resImages.Mazda_car_blue.Width * 2 / 3, resImages.Mazda_car_blue.Height * 2 / 3);
                                    }

                                    if (canva.MapScale >= 4)
                                    {
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_NotConnect) canva.Xolst.DrawImageUnscaled(resImages.Mazda_car_white, 0 - resImages.Mazda_car_white.Width / 2, 0 - resImages.Mazda_car_white.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.Mazda_car_green, 0 - resImages.Mazda_car_green.Width / 2, 0 - resImages.Mazda_car_green.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.Mazda_car_red, 0 - resImages.Mazda_car_red.Width / 2, 0 - resImages.Mazda_car_red.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.Mazda_car_orange, 0 - resImages.Mazda_car_orange.Width / 2, 0 - resImages.Mazda_car_orange.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.Mazda_car_yellow, 0 - resImages.Mazda_car_yellow.Width / 2, 0 - resImages.Mazda_car_yellow.Height / 2);
                                        if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.Mazda_car_blue, 0 - resImages.Mazda_car_blue.Width / 2, 0 - resImages.Mazda_car_blue.Height / 2);
                                    }
                                    break;
                                }
                            case FM_Library.fmObjectTypeEnum.OT_BortTruck:
                                {
                                    switch (CarInfo.Status)
                                    {
                                        case FM_Library.fmPriorityEnum.P_NotConnect:
                                            res = resImages.truck_white;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Normal:
                                            res = resImages.truck_green;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Critical:
                                            res = resImages.truck_red;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Serious:
                                            res = resImages.truck_orange;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_UnSerious:
                                            res = resImages.truck_yellow;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Information:
                                            res = resImages.truck_blue;
                                            break;
                                    }
                                    // Example at scale 2: the box is 15 by 38.25 pixels, placed at
                                    // (-7.5, -19.125), so it is centred on the rotated origin.
                                    // Bus, Gazel and train icons use the same box.
                                    canva.Xolst.DrawImage(res, 0 - scale * 5 * 0.75f, 0 - scale * (25.5f) * 0.75f / 2, scale * 10 * 0.75f, scale * (25.5f) * 0.75f);
                                    break;
                                }
                            case FM_Library.fmObjectTypeEnum.OT_Bus:
                                {
                                    switch (CarInfo.Status)
                                    {
                                        case FM_Library.fmPriorityEnum.P_NotConnect:
                                            res = resImages.bus_white;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Normal:
                                            res = resImages.bus_green;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Critical:
                                            res = resImages.bus_red;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Serious:
                                            res = resImages.bus_orange;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_UnSerious:
                                            res = resImages.bus_yellow;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Information:
                                            res = resImages.bus_blue;
                                            break;
                                    }
                                    canva.Xolst.DrawImage(res, 0 - scale * 5 * 0.75f, 0 - scale * (25.5f) * 0.75f / 2, scale * 10 * 0.75f, scale * (25.5f) * 0.75f);
                                    break;
                                }
                            case FM_Library.fmObjectTypeEnum.OT_Gazel:
                                {
                                    switch (CarInfo.Status)
                                    {
                                        case FM_Library.fmPriorityEnum.P_NotConnect:
                                            res = resImages.truck3_white;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Normal:
                                            res = resImages.truck3_green;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Critical:
                                            res = resImages.truck3_red;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Serious:
                                            res = resImages.truck3_orange;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_UnSerious:
                                            res = resImages.truck3_yellow;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Information:
                                            res = resImages.truck3_blue;
                                            break;
                                    }
                                    canva.Xolst.DrawImage(res, 0 - scale * 5 * 0.75f, 0 - scale * (25.5f) * 0.75f / 2, scale * 10 * 0.75f, scale * (25.5f) * 0.75f);
                                    break;
                                }
                            case FM_Library.fmObjectTypeEnum.OT_Tracker:
                                {
                                    switch (CarInfo.Status)
                                    {
                                        case FM_Library.fmPriorityEnum.P_NotConnect:
                                            res = resImages.people_white;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Normal:
                                            res = resImages.people_green;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Critical:
                                            res = resImages.people_red;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Serious:
                                            res = resImages.people_orange;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_UnSerious:
                                            res = resImages.people_yellow;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Information:
                                            res = resImages.people_blue;
                                            break;
                                    }
                                    // Resetting first cancels the rotation, so the person icon is
                                    // always upright and is placed in plain screen coordinates.
                                    canva.Xolst.ResetTransform();
                                    // The image is 6*scale wide and 16.2*scale tall, and its
                                    // bottom edge sits on ObjectBasePoint.Y. DrawName therefore
                                    // places the tracker's labels relative to the base point
                                    // instead of below a rotated icon.
                                    canva.Xolst.DrawImage(res, ObjectBasePoint.X - scale * 2, ObjectBasePoint.Y - scale * 2.7f * 6, scale * 6f, scale * 2.7f * 6);
                                    break;
                                }
                            case FM_Library.fmObjectTypeEnum.OT_Stationary:
                                {
                                    switch (CarInfo.Status)
                                    {
                                        case FM_Library.fmPriorityEnum.P_NotConnect:
                                            res = resImages.house_white;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Normal:
                                            res = resImages.house_green;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Critical:
                                            res = resImages.house_red;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Serious:
                                            res = resImages.house_orange;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_UnSerious:
                                            res = resImages.house_yellow;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Information:
                                            res = resImages.house_blue;
                                            break;
                                    }
                                    // The building icon is also drawn upright, in screen
                                    // coordinates.
                                    canva.Xolst.ResetTransform();
                                    // The icon is centred on ObjectBasePoint with a size of
                                    // 17.25*scale by 15*scale; at scale 2 that is 34.5 by 30
                                    // pixels.
                                    canva.Xolst.DrawImage(res, ObjectBasePoint.X - scale * 23 * 0.75f / 2, ObjectBasePoint.Y - scale * 20 * 0.75f / 2, scale * 23 * 0.75f, scale * 20 * 0.75f);
                                    break;
                                }
                            case FM_Library.fmObjectTypeEnum.OT_Train:
                                {
                                    switch (CarInfo.Status)
                                    {
                                        case FM_Library.fmPriorityEnum.P_NotConnect:
                                            res = resImages.train_white;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Normal:
                                            res = resImages.train_green;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Critical:
                                            res = resImages.train_red;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Serious:
                                            res = resImages.train_orange;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_UnSerious:
                                            res = resImages.train_yellow;
                                            break;
                                        case FM_Library.fmPriorityEnum.P_Information:
                                            res = resImages.train_blue;
                                            break;
                                    }
                                    canva.Xolst.DrawImage(res, 0 - scale * 5 * 0.75f, 0 - scale * (25.5f) * 0.75f / 2, scale * 10 * 0.75f, scale * (25.5f) * 0.75f);
                                    break;
                                }
                            default:
                                {
                                    // Any other type falls back to the status dot, centred on the
                                    // rotated origin.
                                    if (CarInfo.Status == FM_Library.fmPriorityEnum.P_NotConnect) canva.Xolst.DrawImageUnscaled(resImages.tochka_gray_10, -5, -5);
                                    if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.tochka_green_10, -5, -5);
                                    if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.tochka_red_10, -5, -5);
                                    if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_10, -5, -5);
                                    if (CarInfo.Status == FM_Library.fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_10, -5, -5);
                                    if (CarInfo.Status == FM_Library.fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_10, -5, -5);
                                    break;
                                }
                        }
                        // Removes the translate and rotate so later drawing on the shared Graphics
                        // is not offset or turned. For the tracker and stationary cases it has
                        // already been done, and repeating it has no effect.
                        canva.Xolst.ResetTransform();
                    }
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.Draw: " + ex.Message);
            }
        }

        /// <summary>
        /// Draws a lateness label when the vehicle has been silent too long, then a name box under
        /// the icon. The vertical placement uses the same scale rule as Draw so the text clears the
        /// rotated icon.
        /// </summary>
        public void DrawName()
        {
            try
            {
                if (this.CarInfo.ShowOnMap)
                {
                    String carName = this.CarInfo.Name;
                    String NA = "";
                    int naSec = 0;
                    // Only a last action time within 366 days of now counts. Anything older or
                    // further ahead leaves naSec at 0, which shows no lateness label. The
                    // subtraction from UTC now treats LastActionTime as UTC.
                    if (Math.Abs((DateTime.Now.ToUniversalTime() - this.CarInfo.LastActionTime).TotalDays) < 366)
                    {
                        naSec = (int)(DateTime.Now.ToUniversalTime() - this.CarInfo.LastActionTime).TotalSeconds;
                    }
                    // The label needs more than 120 s and more than PollTimeout*90 s of silence.
                    // Example: PollTimeout 10 gives a 900 s threshold, so 600 s of silence shows
                    // nothing. A negative naSec from a future time never passes.
                    if (naSec > 120)
                    {
                        if (naSec > (this.CarInfo.PollTimeout * 3 * 30))
                        {
                            if (naSec < 60 * 60)
                            {
                                // Under an hour, the label shows whole minutes only; 1500 s gives
                                // 25.
                                NA = NA + "N/A: " + (naSec / 60).ToString() + " мин.";
                            }
                            else
                            {
                                if (naSec < 24 * 60 * 60)
                                {
                                    // Example: 5400 s gives h = 1 and (5400-3600)/60 = 30 minutes.
                                    int h = naSec / (60 * 60);
                                    NA = NA + "N/A: " + h.ToString() + " ч. " + (((naSec - h * (60 * 60)) / 60)).ToString() + " мин.";
                                }
                                else
                                {                                   
                                    // From one day on, the label shows the local calendar date of
                                    // the last action instead of a duration.
                                    NA = NA + "N/A с: " + this.CarInfo.LastActionTime.ToLocalTime().ToString("dd.MM.yyyy");
                                }
                            }
                        }
                        
                    }

                    int scale = this.canva.MapScale - 1;
                    if (scale == 1) scale = 2;
                    if (scale < 1) scale = 1;

                    // Together the two terms give half the vertical extent of the 7.5*scale by
                    // 19.125*scale icon after rotation. Example at heading 0 and scale 2: 0 +
                    // 19.125, so the labels start about 19 pixels below the centre; at heading 90
                    // the result is 7.5.
                    double verticalOffset = Math.Abs(scale * 5 * 0.75 * Math.Sin(this.CarInfo.Direction * Math.PI / 180));
                    double horizontalOffset = Math.Abs((scale * (25.5f) * 0.75 * Math.Cos(this.CarInfo.Direction * Math.PI / 180)) / 2);
                    if (NA != "")
                    {                       
                        Font drawFont = new Font("MS Sans Serif", 7.0f);
                        SolidBrush drawBrush = new SolidBrush(Color.FromArgb(220, Color.Black));

                        int stringWidth = (int)canva.Xolst.MeasureString(NA, drawFont).Width;

                        int x = ObjectBasePoint.X - stringWidth / 2;
                        // The lateness box sits 10 pixels above the name box's row, horizontally
                        // centred on the icon by subtracting half the measured text width.
                        int y = ObjectBasePoint.Y + (int)(verticalOffset + horizontalOffset) - 10;
                        // The tracker icon rises above its base point, so its labels are placed
                        // just under that point instead of using the rotation offsets.
                        if (this.CarInfo.Type == FM_Library.fmObjectTypeEnum.OT_Tracker)
                        {
                            y = ObjectBasePoint.Y - 12;
                        }

                        int w = stringWidth;
                        int h = (int)canva.Xolst.MeasureString(NA, drawFont).Height;                        
                        // The layout rectangle is one pixel larger than the measured text so
                        // centred drawing does not clip it.
                        RectangleF rect = new RectangleF(x, y, w + 1, h + 1);

                        Pen p = new Pen(Color.FromArgb(220, Color.Black));
                        SolidBrush drawBgBrush = new SolidBrush(Color.FromArgb(170, Color.LightGray));
                        canva.Xolst.FillRectangle(drawBgBrush, x - 1, y, w + 2, h + 1);
                        canva.Xolst.DrawRectangle(p, x - 1, y, w + 2, h + 1);
                        StringFormat sfStringFormat = new StringFormat();
                        sfStringFormat.Alignment = StringAlignment.Center;
                        canva.Xolst.DrawString(NA, drawFont, drawBrush, rect, sfStringFormat);
                        // Each GDI object created for this label is released right after use,
                        // since this runs on every repaint.
                        drawFont.Dispose(); drawBrush.Dispose(); p.Dispose(); drawBgBrush.Dispose(); sfStringFormat.Dispose();
                    }

                    // At MapScale 2 or below the name uses a 7 point font; larger scales use 9
                    // point. The box geometry is otherwise the same.
                    if (canva.MapScale <= 2)
                    {
                        Font drawFont = new Font("MS Sans Serif", 7.0f);
                        SolidBrush drawBrush = new SolidBrush(Color.FromArgb(230, Color.Black));

                        int stringWidth = (int)canva.Xolst.MeasureString(carName, drawFont).Width;

                        int x = ObjectBasePoint.X - stringWidth / 2;
                        // The name box starts 3 pixels below the rotated icon's lower edge.
                        int y = ObjectBasePoint.Y + (int)(verticalOffset + horizontalOffset) + 3;
                        if (this.CarInfo.Type == FM_Library.fmObjectTypeEnum.OT_Tracker)
                        {
                            y = ObjectBasePoint.Y + 2;
                        }

                        int w = stringWidth;
                        int h = (int)canva.Xolst.MeasureString(carName, drawFont).Height;                                            
                        RectangleF rect =  new RectangleF(x, y, w + 1, h + 1);

                        Pen p = new Pen(Color.FromArgb(230, Color.Black));
                        SolidBrush drawBgBrush = new SolidBrush(Color.FromArgb(230, Color.White));
                        canva.Xolst.FillRectangle(drawBgBrush, x - 1, y, w + 2, h + 1);
                        canva.Xolst.DrawRectangle(p, x - 1, y, w + 2, h + 1);
                        StringFormat sfStringFormat = new StringFormat();
                        sfStringFormat.Alignment = StringAlignment.Center;
                        canva.Xolst.DrawString(carName, drawFont, drawBrush, rect, sfStringFormat);
                        drawFont.Dispose(); drawBrush.Dispose(); p.Dispose(); drawBgBrush.Dispose(); sfStringFormat.Dispose();
                    }
                    else
                    {
                        Font drawFont = new Font("MS Sans Serif", 9.0f);
                        SolidBrush drawBrush = new SolidBrush(Color.FromArgb(230, Color.Black));

                        int stringWidth = (int)canva.Xolst.MeasureString(carName, drawFont).Width;

                        int x = ObjectBasePoint.X - stringWidth / 2;
                        int y = ObjectBasePoint.Y + (int)(verticalOffset + horizontalOffset) + 3;
                        if (this.CarInfo.Type == FM_Library.fmObjectTypeEnum.OT_Tracker)
                        {
                            y = ObjectBasePoint.Y + 2;
                        }

                        int w = stringWidth;
                        int h = (int)canva.Xolst.MeasureString(carName, drawFont).Height;                      
                        // The layout rectangle here gets 2 spare pixels to suit the larger font,
                        // while the drawn box still uses +2 and +1.
                        RectangleF rect = new RectangleF(x, y, (w + 2), (h + 2));

                        Pen p = new Pen(Color.FromArgb(230, Color.Black));
                        SolidBrush drawBgBrush = new SolidBrush(Color.FromArgb(230, Color.White));
                        canva.Xolst.FillRectangle(drawBgBrush, x - 1, y, w + 2, h + 1);
                        canva.Xolst.DrawRectangle(p, x - 1, y, w + 2, h + 1);
                        StringFormat sfStringFormat = new StringFormat();
                        sfStringFormat.Alignment = StringAlignment.Center;
                        canva.Xolst.DrawString(carName, drawFont, drawBrush, rect, sfStringFormat);
                        drawFont.Dispose(); drawBrush.Dispose(); p.Dispose(); drawBgBrush.Dispose(); sfStringFormat.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.DrawName: " + ex.Message);
            }
        }

        /// <summary>
        /// Draws the route's total length in a yellow box beside RouteLengthPointScreen and stores
        /// that total in RouteLength. With an empty BOs the index throws, which is logged, and
        /// nothing is drawn.
        /// </summary>
        public void DrawRouteLength()
        {
            try
            {
                string RouteLenght = "0 м.";
                // The last point's running distance is the whole route length, because
                // AppendRoutePoint accumulates it point by point.
                RouteLength = ((gnRoutePoint)BOs[BOs.Count - 1]).TotalDistance;
                if (RouteLength > 1000)
                {
                    // Above 1000 the value is shown in thousands: 12345 becomes 12.345, which the
                    // ###.# pattern formats as 12.3.
                    RouteLenght = (RouteLength / 1000.0).ToString("###.#") + " км";
                }
                else
                {
                    // Exactly 1000 or less stays in the smaller unit. The ###.# pattern has no
                    // zero placeholders, so 0, or anything that rounds to 0, formats as an empty
                    // string, leaving only the unit.
                    RouteLenght = RouteLength.ToString("###.#") + " м.";
                }
                // That empty-number result is 3 characters long and is replaced by an explicit
                // zero label. Every result that contains a number is longer than 3 characters.
                if (RouteLenght.Length <= 3) RouteLenght = "0 м.";


                // At the smallest scale the box uses a 7 point font and sits 7 pixels right of the
                // anchor; otherwise it uses a 9 point font and sits 20 pixels right, vertically
                // centred on the anchor in both cases.
                if (canva.MapScale <= 1)
                {
                    Font drawFont = new Font("MS Sans Serif", 7.0f);
                    SolidBrush drawBrush = new SolidBrush(Color.Black);
                    int w = (int)canva.Xolst.MeasureString(RouteLenght, drawFont).Width;
                    int h = (int)canva.Xolst.MeasureString(RouteLenght, drawFont).Height;
                    int x = RouteLengthPointScreen.X + 7;
                    int y = RouteLengthPointScreen.Y - h / 2;
                    int maxw = w;
                    RectangleF rect = new RectangleF(x, y, maxw + 1, h + 1);

                    Pen p = new Pen(RouteColor, 2.0f);
                    SolidBrush drawBgBrush = new SolidBrush(Color.Yellow);
                    canva.Xolst.FillRectangle(drawBgBrush, x - 1, y, maxw + 2, h + 1);
                    canva.Xolst.DrawRectangle(p, x - 1, y, maxw + 2, h + 1);

                    StringFormat sfStringFormat = new StringFormat();
                    sfStringFormat.Alignment = StringAlignment.Center;
                    canva.Xolst.DrawString(RouteLenght, drawFont, drawBrush, rect, sfStringFormat);
                    drawFont.Dispose(); drawBrush.Dispose(); p.Dispose(); drawBgBrush.Dispose(); sfStringFormat.Dispose();
                }
                else
                {
                    Font drawFont = new Font("MS Sans Serif", 9.0f);
                    SolidBrush drawBrush = new SolidBrush(Color.Black);
                    int w = (int)canva.Xolst.MeasureString(RouteLenght, drawFont).Width;
                    int h = (int)canva.Xolst.MeasureString(RouteLenght, drawFont).Height;
                    int x = RouteLengthPointScreen.X + 20;
                    int y = RouteLengthPointScreen.Y - h / 2;
                    int maxw = w;
                    RectangleF rect = new RectangleF(x, y, (maxw + 2), (h + 2));

                    Pen p = new Pen(RouteColor, 2.0f);
                    SolidBrush drawBgBrush = new SolidBrush(Color.Yellow);
                    canva.Xolst.FillRectangle(drawBgBrush, x - 1, y - 1, maxw + 2, h + 1);
                    canva.Xolst.DrawRectangle(p, x - 1, y - 1, maxw + 2, h + 1);

                    StringFormat sfStringFormat = new StringFormat();
                    sfStringFormat.Alignment = StringAlignment.Center;
                    canva.Xolst.DrawString(RouteLenght, drawFont, drawBrush, rect, sfStringFormat);
                    drawFont.Dispose(); drawBrush.Dispose(); p.Dispose(); drawBgBrush.Dispose(); sfStringFormat.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.DrawRouteLength: " + ex.Message);
            }
        }

        /// <summary>
        /// Labels the route's start and end points with boxes centred 10 pixels above their screen
        /// positions, outlined in RouteColor. Nothing is drawn without Aend; Zend is optional.
        /// </summary>
        public void DrawAZendPoints()
        {
            try
            {
                String tmpA = "Начало";
                String tmpZ = "Конец";
                if (Aend != null)
                {
                    bool Ziss;
                    // Every later use of Zend is guarded by this flag, so a missing end point only
                    // drops its own label.
                    if (Zend != null) Ziss = true; else Ziss = false;


                    Font drawFont = new Font("MS Sans Serif", 9.0f);
                    SolidBrush drawBrush = new SolidBrush(Color.Black);

                    int Awidth = (int)canva.Xolst.MeasureString(tmpA, drawFont).Width;
                    int Zwidth = (int)canva.Xolst.MeasureString(tmpZ, drawFont).Width;

                    int Aheight = (int)canva.Xolst.MeasureString(tmpA, drawFont).Height;

                    int Ax = Aend.ObjectBasePoint.X - Awidth / 2;
                    // Subtracting half the measured size centres the label horizontally; the extra
                    // -10 lifts it above the point's marker.
                    int Ay = Aend.ObjectBasePoint.Y - Aheight / 2 - 10;

                    int Zx = 0;
                    int Zy = 0;
                    if (Ziss) Zx = Zend.ObjectBasePoint.X - Zwidth / 2;
                    // The end label reuses the start label's height, since both use the same font.
                    if (Ziss) Zy = Zend.ObjectBasePoint.Y - Aheight / 2 - 10;

                    int Amax = Awidth;
                    int Zmax = Zwidth;
                    RectangleF Arect = new RectangleF(Ax, Ay, Amax + 1, Aheight + 1);
                    RectangleF Zrect = new RectangleF();
                    if (Ziss) Zrect = new RectangleF(Zx, Zy, Zmax + 1, Aheight + 1);

                    Pen p = new Pen(RouteColor, 2.0f);
                    SolidBrush drawBgBrush = new SolidBrush(Color.LightGray);
                    canva.Xolst.FillRectangle(drawBgBrush, Ax - 1, Ay, Amax + 2, Aheight + 1);
                    if (Ziss) canva.Xolst.FillRectangle(drawBgBrush, Zx - 1, Zy, Zmax + 2, Aheight + 1);
                    canva.Xolst.DrawRectangle(p, Ax - 1, Ay, Amax + 2, Aheight + 1);
                    if (Ziss) canva.Xolst.DrawRectangle(p, Zx - 1, Zy, Zmax + 2, Aheight + 1);

                    StringFormat sfStringFormat = new StringFormat();
                    sfStringFormat.Alignment = StringAlignment.Center;
                    canva.Xolst.DrawString(tmpA, drawFont, drawBrush, Arect, sfStringFormat);
                    if (Ziss) canva.Xolst.DrawString(tmpZ, drawFont, drawBrush, Zrect, sfStringFormat);
                    // All GDI objects are released in one place after both labels are drawn.
                    drawFont.Dispose(); drawBrush.Dispose(); p.Dispose(); drawBgBrush.Dispose(); sfStringFormat.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.DrawAZendPoints: " + ex.Message);
            }
        }

        /// <summary>
        /// Hit test for a click at (x, y). It sets Selected only when the vehicle is shown and
        /// visible, and returns false otherwise without touching Selected.
        /// </summary>
        public override bool IsSel(int x, int y)
        {
            try
            {
                if (CarInfo.ShowOnMap)
                {
                    // A vehicle outside the canvas bounds can never be picked, even if its stale
                    // ObjectBasePoint is near the click.
                    if (!onScreen()) return false;
                    // The hit box extends 10 pixels each way from ObjectBasePoint with strict
                    // bounds. The mix of & and && still requires all four conditions.
                    if ((x > ObjectBasePoint.X - 10) & (x < ObjectBasePoint.X + 10) && (y > ObjectBasePoint.Y - 10) & (y < ObjectBasePoint.Y + 10))
                    {
                        // Selected follows each test, so a miss clears an earlier selection.
                        Selected = true;
                        return true;
                    }
                    else
                    {
                        Selected = false;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.IsSel: " + ex.Message);
            }
            // Reached when the vehicle is hidden or an exception was logged.
            return false;
        }

        /// <summary>
        /// Visibility test in map coordinates: CarInfo's position must lie inside the canvas's
        /// longitude and latitude bounds, edges included. Latitude1 is the upper bound and
        /// Latitude2 the lower one.
        /// </summary>
        public override bool onScreen()
        {
            try
            {
                // Uses CarInfo's coordinates, not ObjectBasePoint, so this result does not depend
                // on screen positioning being up to date.
                if (canva.Longitude1 <= CarInfo.Lon && CarInfo.Lon <= canva.Longitude2 && canva.Latitude2 <= CarInfo.Lat && CarInfo.Lat <= canva.Latitude1)
                    return true;
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCar.onScreen: " + ex.Message);
            }
            // Outside the bounds, or when CarInfo or canva throws, the vehicle counts as not
            // visible.
            return false;
        }
    }
}
