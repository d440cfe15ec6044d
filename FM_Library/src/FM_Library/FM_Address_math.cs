using System;

namespace FM_Library
{
    /// <summary>
    /// Геометрия для адресов и маршрутов
    /// </summary>
    public static class FM_Address_math
    {
        /// <summary>
        /// Расстояние в метрах от точки (x, y) до отрезка (x1, y1)-(x2, y2); x - долгота, y - широта в градусах.
        /// Считается на плоскости, касательной к Земле в точке (x, y).
        /// </summary>
        public static double GetDistToSegment(double x, double y, double x1, double y1, double x2, double y2)
        {
            const double R = 6371000.0;
            double kx = Math.PI / 180.0 * R * Math.Cos(y * Math.PI / 180.0);
            double ky = Math.PI / 180.0 * R;
            double ax = (x1 - x) * kx, ay = (y1 - y) * ky;
            double bx = (x2 - x) * kx, by = (y2 - y) * ky;
            double dx = bx - ax, dy = by - ay;
            double len2 = dx * dx + dy * dy;
            double t = 0;
            if (len2 > 0)
                t = Math.Max(0, Math.Min(1, -(ax * dx + ay * dy) / len2));
            double px = ax + t * dx, py = ay + t * dy;
            return Math.Sqrt(px * px + py * py);
        }
    }
}
