/*
 * Converts between geographic coordinates in degrees and pixel positions on a square world map
 * built from 256-pixel tiles, and then from pixels to tile indices. The map's size doubles with
 * each step of GM_Level. NumTiles, BitmapSize, BitmapOrigo and the per-degree and per-radian
 * scales are recomputed from GM_Level on every call, so a level change takes effect immediately.
 * toX and fromX are linear in longitude, widened by gmc.settings.Delta. toY and fromY use a
 * spherical Mercator projection, with an extra correction term for the Yandex and KS base types.
 * Every method catches exceptions, passes the message to logg.log and returns a fixed fallback
 * value.
 */
using System;
using System.Xml.Serialization;

namespace GM_engine
{
    /// <summary>
    /// Класс math для движка интернет карт.
    /// </summary>
    public class GM_math
    {
        /// <summary>
        /// Уровень детализации интернет карты 0-20.
        /// </summary>
        public int GM_Level = 12;        

        /// <summary>
        /// Truncated constants used in place of Math.PI and Math.E by PixelsPerLonRadian, toY and
        /// the spherical branch of fromY; the Yandex/KS branch of fromY uses Math.PI instead.
        /// </summary>
        private double Pi = 3.1415926535;
        private double E = 2.7182818284;

        /// <summary>
        /// The constructor leaves this null, and toX, toY, fromX and fromY all read gmc.settings,
        /// so until it is assigned those four methods end in their catch blocks and return 0.
        /// </summary>
        public GM_control gmc;

        public GM_math()
        {

        }
        /// <summary>
        /// Колличество тайлов в ширину для укомплектования стоки карты.
        /// </summary>
        /// <returns></returns>
        public long NumTiles()
        {
            long r;                      
                        
            try
            {
                // At level 12 this gives 2^11 = 2048 tiles across; at level 0 it gives 0.5, which
                // the cast truncates to 0 and the next line raises to 1, so levels 0 and 1 both
                // yield a single tile.
                r = (long)Math.Pow(2, GM_Level - 1);
                if (r < 1) { r = 1; }
                           
            }
            catch (Exception ex)
            {
                // The exception text, plus any inner exception's message, is sent to logg.log and
                // a fallback replaces the result; every method below repeats this pattern.
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }
                
                logg.log("NumTiles: " + e);
                // The fallbacks of NumTiles, BitmapSize and BitmapOrigo (1, 256 and 128) are the
                // same values that level 1 produces.
                return 1;
            }
            return r;
        }
        /// <summary>
        /// Ширина полной картинки для укомплектования карты.
        /// </summary>
        /// <returns></returns>
        private long BitmapSize()
        {
            try
            {
                // At level 12: 2048 * 256 = 524288 pixels; toY measures from the same origin, so
                // this width also serves as the height.
                return NumTiles() * 256;

            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("BitmapSize: " + e);
                return 256;
            }
        }
        /// <summary>
        /// Координаты начала отсчета в пикселях.
        /// </summary>
        /// <returns></returns>
        public long BitmapOrigo()
        {
            try
            {
                // Half the bitmap width, where longitude 0 and latitude 0 land; level 12 gives
                // 262144.
                return BitmapSize() / 2;

            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("BitmapOrigo: " + e);
                return 128;
            }
        }
        /// <summary>
        /// Пикселей на градус долготы.
        /// </summary>
        /// <returns></returns>
        private double PixelsPerLonDegree()
        {
            try
            {
                // BitmapSize() and 360 are both long, so the quotient is already whole before it
                // becomes a double: 524288 / 360 gives 1456.
                return BitmapSize() / 360;

            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("PixelsPerLonDegree: " + e);
                return 1;
            }
        }
        /// <summary>
        /// Пикселей на радиан долготы.
        /// </summary>
        /// <returns></returns>
        private double PixelsPerLonRadian()
        {
            try
            {
                // The cast makes this a floating-point division: 524288 / (2 * Pi) is about 83443.
                return (double)BitmapSize() / (2 * Pi);

            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("PixelsPerLonRadian: " + e);
                return 1;
            }
        }
        /// <summary>
        /// Перевод реальных координат в пикселы по Х.
        /// </summary>
        /// <param name="lon"></param>
        /// <returns></returns>
        public long toX(double lon)
        {
            double r;
            
            try
            {
                // Example at level 12 with Delta 0: lon 30 gives 262144 + 30 * 1456 = 305824.
                r=BitmapOrigo() + lon * PixelsPerLonDegree();
                // Delta is multiplied by lon, so it acts as extra pixels per degree and keeps
                // longitude 0 at the origin.
                r = r + lon * gmc.settings.Delta;

                // Math.Floor rounds down, so 10.7 becomes 10 and -10.3 becomes -11.
                return (long)Math.Floor(r);
            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("toX: " + e);
                return 0;
            }
        }       
        /// <summary>
        /// Перевод координаты широты в пикселы по Y.
        /// </summary>
        /// <param name="lat"></param>
        /// <returns></returns>
        public long toY(double lat)
        {
            double r,sinLat,Ey;
            
            try
            {
                // Degrees to radians, using the truncated Pi field.
                sinLat = Math.Sin(lat * Pi / 180);

                // Half the natural log of (1 + sin) / (1 - sin) is the spherical Mercator
                // ordinate; latitude 0 gives 0, which places y at the origin.
                r = .5 * Math.Log((1 + sinLat) / (1 - sinLat), E);

                // Subtracted because pixel y grows downward: northern latitudes give r > 0 and
                // therefore a y above the origin, that is, smaller.
                r = BitmapOrigo()-(r * PixelsPerLonRadian());

                // For these four base types, the spherical result above is discarded and
                // recomputed with a correction term.
                if (gmc.settings.BaseType == GM_BaseType.Yandex_Map || gmc.settings.BaseType == GM_BaseType.Yandex_Sat
                 || gmc.settings.BaseType == GM_BaseType.KS_Map    || gmc.settings.BaseType == GM_BaseType.KS_Sat)
                {
                    double exct = 0.0818197;
                    Ey = sinLat * exct;
                    // This overload of Math.Log is the natural log based on Math.E, not on the E
                    // field.
                    r = .5 * Math.Log((1 + sinLat) / (1 - sinLat));
                    double k = .5 * Math.Log((1 + Ey) / (1 - Ey));

                    // For northern latitudes k is positive, so exct * k lowers the ordinate and
                    // the point lands slightly closer to the origin than in the spherical case.
                    r = BitmapOrigo() - PixelsPerLonRadian() * (r - exct * k); 
                }

                return (long)Math.Floor(r);
            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("toY: " + e);
                return 0;
            }
        }
        /// <summary>
        /// Обратный перевод Х
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double fromX(long x)
        {
            double r;
            
            try
            {
                // toX scales by PixelsPerLonDegree plus Delta, so the inverse divides by the same
                // sum; the whole-pixel part alone is 0 at level 1.
                r = (x - BitmapOrigo()) / (PixelsPerLonDegree() + gmc.settings.Delta);

                return r;
            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("fromX: " + e);
                return 0;
            }
        }
        /// <summary>
        /// Обратный перевод Y
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public double fromY(long y)
        {
            double r,G,L,lat,Gp,L1;
            
            try
            {
                if (gmc.settings.BaseType == GM_BaseType.Yandex_Map || gmc.settings.BaseType == GM_BaseType.Yandex_Sat
                                  || gmc.settings.BaseType == GM_BaseType.KS_Map    || gmc.settings.BaseType == GM_BaseType.KS_Sat)
                {
                    // Starting guess: the spherical inverse of y, in degrees.
                    lat = (y - BitmapOrigo()) / (-1 * PixelsPerLonRadian());
                    lat = (2 * Math.Atan(Math.Exp(lat)) - Math.PI / 2) * 180 / Math.PI;

                    G = lat / 57.29577951308232;
                    // Gp starts one radian away from G, so the first loop test always passes.
                    Gp = G + 1;
                    double exct = 0.0818197;

                    L = (y - BitmapOrigo());

                    double t = 100000D;

                    // Fixed-point iteration that stops once two successive estimates differ by at
                    // most 1e-7 radians, or after 100000 passes, with t counting the passes that
                    // remain.
                    while (Math.Abs(Gp - G) > 0.0000001 && t!=0)
                    {
                        t -= 1;
                        Gp=G;
                        // Rearranges the Yandex/KS formula of toY to solve for sin(G), using the
                        // previous estimate Gp on the right-hand side; L is the pixel offset from
                        // the origin, negative above it.
                        G = Math.Asin(1 - (1 + Math.Sin(Gp)) * Math.Pow(1 - exct * Math.Sin(Gp), exct) / (Math.Exp(2 * L / (-1 * PixelsPerLonRadian())) * Math.Pow(1 + exct * Math.Sin(Gp), exct)));
                    }

                    // Radians back to degrees, using Math.PI.
                    lat = G * 180 / Math.PI;

                    return lat;
                }
                else
                {
                    // Spherical inverse of toY: the offset divided by -PixelsPerLonRadian is the
                    // Mercator ordinate, and 2 * atan(exp(v)) - pi / 2 turns it back into a
                    // latitude; y at the origin gives 0.
                    L1 = (y - BitmapOrigo()) / -PixelsPerLonRadian();
                    r = (2 * Math.Atan(Math.Exp(L1)) - Pi / 2) * 180 / Pi;
                }

                return r;
            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("fromY: " + e);
                return 0;
            }
        }
        /// <summary>
        /// Получить номер тайла по Х
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public long getNumX(long x)
        {
            double r;
            
            try
            {
                // x / 256 is long division, so the quotient is already whole before Math.Floor
                // runs; x = 262400 gives tile 1025.
                r = (x / 256);
                return (long)Math.Floor(r);
            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("getNumX: " + e);
                return 0;
            }
        }
        /// <summary>
        /// Получить номер тайла по Y
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public long getNumY(long y)
        {
            double r;
            
            try
            {
                // Same whole-tile division as getNumX; the level-12 origin 262144 falls in row
                // 1024.
                r = (y / 256);
                return (long)Math.Floor(r);
            }
            catch (Exception ex)
            {
                string e = ex.Message;

                if (ex.InnerException != null)
                {
                    e += " | Inner: " + ex.InnerException.Message;
                }

                logg.log("getNumY: " + e);
                return 0;
            }

        }     

    }
}
