/*
 * Converts between longitude/latitude and global pixel coordinates on a map of 256-pixel tiles
 * whose width doubles with each GM_ZoomLevel step. All scales come from that one field through
 * NumTiles, BitmapSize and BitmapOrigo, so it must stay the same between a conversion and its
 * inverse. X is linear with a per-zoom Delta correction, and Y is spherical Mercator, with
 * ellipsoidal variants in toYyandex and fromYyandex. Each method passes any exception to
 * logg.errorr and returns a fixed fallback.
 */
using System;

using System.Xml.Serialization;
using System.Windows.Forms;

namespace GMO
{
    public class GM_math
    {
        public int GM_ZoomLevel = 12; //соответствующий уровень зума (0-18)
        double Pi = 3.1415926535;
        double E = 2.7182818284;
        /// <summary>
        /// Per-zoom value added to pixels per degree of longitude, read through Delta at index
        /// GM_ZoomLevel; its 21 entries cover zooms 0 to 20.
        /// </summary>
        private double[] _Delta = new double[21];

        public GM_math()
        {
            _Delta[0] = 0;
            _Delta[1] = 0.65;
            _Delta[2] = 0.47;
            _Delta[3] = 0.89;
            _Delta[4] = 0.7;
            _Delta[5] = 0.37;
            _Delta[6] = 0.75;
            _Delta[7] = 0.51;
            _Delta[8] = 0;
            _Delta[9] = 0.04;
            _Delta[10] = 0.09;
            _Delta[11] = 0.19;
            _Delta[12] = 0.36;
            _Delta[13] = 0.71;
            _Delta[14] = 0.43;
            _Delta[15] = 0.85;
            _Delta[16] = 0.68;
            _Delta[17] = 0.37;
            _Delta[18] = 0.68;
            _Delta[19] = 0.5;
            _Delta[20] = 0.85;
        }

        public int NumTiles()
        {
            try
            {
                // At zoom 0 Math.Pow gives 0.5, which the cast truncates to 0, so the check gives
                // zooms 0 and 1 one tile each; zoom 12 gives 2048.
                int i = (int)Math.Pow(2, GM_ZoomLevel - 1);
                if (i < 1) i = 1;
                return i;
            }
            catch (Exception e)
            {
                logg.errorr("NumTiles", e);
                return 1;
            }
        }

        private int BitmapSize()
        {
            try
            {
                return NumTiles() * 256;
            }
            catch (Exception e)
            {
                logg.errorr("BitmapSize", e);
                return 256;
            }
        }

        public int BitmapOrigo()
        {
            try
            {
                return BitmapSize() / 2;
            }
            catch (Exception e)
            {
                logg.errorr("BitmapOrigo", e);
                return 128;
            }
        }

        private double PixelsPerLonDegree()
        {
            try
            {
                // Integer division happens before the result becomes double: at zoom 12, 524288 /
                // 360 yields 1456 rather than about 1456.36.
                return BitmapSize() / 360;
            }
            catch (Exception e)
            {
                logg.errorr("PixelsPerLonDegree", e);
                return 1;
            }
        }

        private double PixelsPerLonRadian()
        {
            try
            {
                return BitmapSize() / (2 * Pi);
            }
            catch (Exception e)
            {
                logg.errorr("PixelsPerLonRadian", e);
                return 1;
            }
        }

        public int toX(double lon)
        {
            try
            {
                double x = BitmapOrigo() + lon * PixelsPerLonDegree();
                // With the line above this is lon * (PixelsPerLonDegree + Delta); at zoom 12, lon
                // 10 gives 262144 + 14560 + 3.6 = 276707.6, floored to 276707.
                x += lon * Delta;
                return (int)Math.Floor(x);
            }
            catch (Exception e)
            {
                logg.errorr("toX", e);
                return 0;
            }
        }

        public int toY(double lat)
        {
            try
            {
                double siny = Math.Sin(lat * Pi / 180);
                // This is atanh(sin lat), the spherical Mercator ordinate; lat must lie strictly
                // between -90 and 90, since a sine of ±1 makes the logarithm infinite.
                double Y = 0.5 * Math.Log((1 + siny) / (1 - siny), E);
                double y = BitmapOrigo() - Y * PixelsPerLonRadian();
                return (int)Math.Floor(y);
            }
            catch (Exception e)
            {
                logg.errorr("toY", e);
                return 0;
            }
        }

        public int toYyandex(double lat)
        {
            try
            {
                double e = 0.0818197;
                double siny = Math.Sin(lat * Pi / 180);
                double z1 = siny * e;
                double Y = 0.5 * Math.Log((1 + siny) / (1 - siny));
                double y1 = 0.5 * Math.Log((1 + z1) / (1 - z1));
                // Ellipsoidal Mercator: e is the ellipsoid eccentricity, and subtracting e * y1
                // from the spherical ordinate Y makes the result differ from toY except at the
                // equator, where both terms are 0.
                double y = BitmapOrigo() - PixelsPerLonRadian() * (Y - e * y1);
                return (int)Math.Floor(y);
            }
            catch (Exception e)
            {
                logg.errorr("toYyandex", e);
                return 0;
            }
        }

        /// <summary>
        /// Takes out the same Delta correction toX added, by dividing by the corrected
        /// pixels-per-degree value.
        /// </summary>
        public double fromX(int x)
        {
            try
            {
                // Tracing the toX example back, (276707 - 262144) / (1456 + 0.36) is about 9.9996,
                // because the floor in toX dropped a fraction of a pixel.
                double Lon = (x - BitmapOrigo()) / (PixelsPerLonDegree() + Delta);
                return Lon;
            }
            catch (Exception e)
            {
                logg.errorr("fromX", e);
                return 0;
            }
        }

        public double fromY(int y)
        {
            try
            {
                double Y = (y - BitmapOrigo()) / (-PixelsPerLonRadian());
                double Lat = (2 * Math.Atan(Math.Exp(Y)) - Pi / 2) * 180 / Pi;
                return Lat;
            }
            catch (Exception e)
            {
                logg.errorr("fromY", e);
                return 0;
            }
        }

        public double fromYyandex(int y)
        {
            try
            {
                double Y = (y - BitmapOrigo()) / (-1 * PixelsPerLonRadian());
                Y = (2 * System.Math.Atan(Math.Exp(Y)) - Math.PI / 2) * 180 / Math.PI;  // градусы
                double Phi = Y / (180 / Math.PI);	// радианы
                double PhiP = Phi + 1;	// новое приближ
                double e = 0.0818197;
                double Y1 = y - BitmapOrigo();
                double i = 100000;
                // Stops once successive estimates differ by at most 1e-7 radians, or after 100000
                // passes if they never settle; PhiP starts one radian away so the loop runs at
                // least once.
                while ((Math.Abs(PhiP - Phi) > 0.0000001) && (i != 0))
                {
                    --i;
                    PhiP = Phi;
                    // Fixed-point step that solves the ellipsoidal equation of toYyandex for
                    // latitude, starting from the spherical estimate above and using the previous
                    // estimate PhiP in the eccentricity factors.
                    Phi = Math.Asin(1 - ((1 + Math.Sin(PhiP)) * Math.Pow(1 - e * Math.Sin(PhiP), e)) / (Math.Exp(2 * Y1 / (-1 * PixelsPerLonRadian())) * Math.Pow(1 + e * Math.Sin(PhiP), e)));
                }
                Y = (Phi * 180 / Math.PI);
                return Y;
            }
            catch (Exception e)
            {
                logg.errorr("fromYyandex", e);
                return 0;
            }
        }

        public int getNumX(int x)
        {
            try
            {
                // x / 256 is integer division, truncating toward zero before the floor, so 513
                // gives tile 2 and -1 gives 0.
                double y = x / 256;
                return (int)Math.Floor(y);
            }
            catch (Exception e)
            {
                logg.errorr("getNumX", e);
                return 0;
            }
        }

        public int getNumY(int y)
        {
            try
            {
                double z = y / 256;
                return (int)Math.Floor(z);
            }
            catch (Exception e)
            {
                logg.errorr("getNumY", e);
                return 0;
            }
        }

        double Delta
        {
            // A zoom outside 0 to 20 throws IndexOutOfRangeException here, which toX and fromX
            // catch and answer with 0.
            get { return _Delta[GM_ZoomLevel]; }
        }
    }
}
