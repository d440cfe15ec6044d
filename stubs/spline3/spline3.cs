// Stand-in for the ALGLIB 2.x "spline3" unit (global class spline3) that the sensor classes use
// to turn raw readings into calibrated values, plus alglib.isos.ispointsononeside used by the
// client's distance/area form. The Akima spline itself is MathNet.Numerics'
// CubicSpline.InterpolateAkimaSorted.
using System;
using System.Runtime.CompilerServices;
using MathNet.Numerics.Interpolation;

public class spline3
{
    // Built splines, keyed by the coefficient array handed back to the caller.
    private static readonly ConditionalWeakTable<double[], CubicSpline> built =
        new ConditionalWeakTable<double[], CubicSpline>();

    /// <summary>
    /// Builds an Akima spline through the first n points (x[i], y[i]); the points need not be
    /// sorted. c receives the sorted points: c[0] = n, then n abscissas, then n ordinates.
    /// </summary>
    public static void buildakimaspline(double[] x, double[] y, int n, ref double[] c)
    {
        if (n < 5)
            throw new ArgumentException("Akima spline needs at least 5 points", "n");
        double[] xs = new double[n];
        double[] ys = new double[n];
        Array.Copy(x, xs, n);
        Array.Copy(y, ys, n);
        Array.Sort(xs, ys);

        c = new double[1 + 2 * n];
        c[0] = n;
        Array.Copy(xs, 0, c, 1, n);
        Array.Copy(ys, 0, c, 1 + n, n);
    }

    /// <summary>
    /// Value of the spline packed in c at x; outside the points the end pieces are extended.
    /// </summary>
    public static double splineinterpolation(ref double[] c, double x)
    {
        CubicSpline s = built.GetValue(c, k =>
        {
            int n = (int)k[0];
            double[] xs = new double[n];
            double[] ys = new double[n];
            Array.Copy(k, 1, xs, 0, n);
            Array.Copy(k, 1 + n, ys, 0, n);
            return CubicSpline.InterpolateAkimaSorted(xs, ys);
        });
        return s.Interpolate(x);
    }
}

namespace alglib
{
    public class isos
    {
        /// <summary>
        /// True when the points (x1, y1) and (x2, y2) lie on the same side of the line through
        /// (x3, y3) and (x4, y4); a point on the line counts as either side.
        /// </summary>
        public static bool ispointsononeside(double x1, double y1, double x2, double y2,
                                             double x3, double y3, double x4, double y4)
        {
            double s1 = (x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3);
            double s2 = (x4 - x3) * (y2 - y3) - (y4 - y3) * (x2 - x3);
            return s1 * s2 >= 0;
        }
    }
}
