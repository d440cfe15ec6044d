/*
 * Returns the distance in metres between two latitude/longitude points given in degrees. Each
 * point becomes Earth-centred Cartesian coordinates on an ellipsoid at zero height, and the
 * straight chord between them is turned into an arc on a sphere.
 */
using System;
namespace gisOverlay
{
    public static class CountDistanceClass
    {

        public static double Distance(double Latitude1, double Longitude1, double Latitude2, double Longitude2)
        {
            try
            {
                // RadToGr holds π, so value·RadToGr/180 converts degrees to radians.
                double RadToGr = 3.14159265358979;
                // e2 is built as 2f − f² from the flattening constant, giving the squared
                // eccentricity used for the curvature radius e1 below.
                double aeq = 6378137, e2 = 0.00335281066474748 * 2 - 0.00335281066474748 * 0.00335281066474748;

                double cl1 = Math.Sin(Latitude1 * RadToGr / 180);
                double cl2 = Math.Cos(Latitude1 * RadToGr / 180);
                double sb1 = Math.Sin(Longitude1 * RadToGr / 180);
                double cb1 = Math.Cos(Longitude1 * RadToGr / 180);
                double e1 = aeq / Math.Sqrt(1 - e2 * cl1 * cl1);
                double x1 = e1 * cl2 * cb1;
                double y1 = e1 * cl2 * sb1;
                double z1 = (1 - e2) * e1 * cl1;

                double cl22 = Math.Sin(Latitude2 * RadToGr / 180);
                double cl21 = Math.Cos(Latitude2 * RadToGr / 180);

                double sb22 = Math.Sin(Longitude2 * RadToGr / 180);
                double cb22 = Math.Cos(Longitude2 * RadToGr / 180);
                double e22 = aeq / Math.Sqrt(1 - e2 * cl22 * cl22);
                double x2 = e22 * cl21 * cb22;
                double y2 = e22 * cl21 * sb22;
                double z2 = (1 - e2) * e22 * cl22;

                double rd = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2) + (z1 - z2) * (z1 - z2));
                // The first point's curvature radius serves as the sphere radius, so arc =
                // 2·r·asin(chord/2r); identical points give a chord of 0 and a result of 0.
                double r0 = e1;
                return 2 * r0 * Math.Asin(0.5 * rd / r0);
            }
            catch { return 0; }

        }
    }
}
