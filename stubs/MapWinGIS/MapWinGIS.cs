// Stand-in for the MapWinGIS ActiveX library's data types (namespace MapWinGIS): Shapefile
// (reads the shapes of a real ESRI .shp file), Extents and tkCursorMode. No MapWinGIS.Point or
// Image is defined: the callers import System.Drawing beside this namespace.
using System;
using System.Collections.Generic;
using System.IO;

namespace MapWinGIS
{
    public enum tkCursorMode
    {
        cmZoomIn = 0,
        cmZoomOut = 1,
        cmPan = 2,
        cmSelection = 3,
        cmNone = 4
    }

    /// <summary>A rectangle in map units.</summary>
    public class Extents
    {
        public double xMin { get; private set; }
        public double yMin { get; private set; }
        public double xMax { get; private set; }
        public double yMax { get; private set; }

        /// <summary>
        /// The z arguments are ignored in this stub and no z bounds are kept, unlike the MapWinGIS
        /// Extents, which also holds zMin and zMax.
        /// </summary>
        public void SetBounds(double xMin, double yMin, double zMin, double xMax, double yMax, double zMax)
        {
            this.xMin = Math.Min(xMin, xMax);
            this.xMax = Math.Max(xMin, xMax);
            this.yMin = Math.Min(yMin, yMax);
            this.yMax = Math.Max(yMin, yMax);
        }
    }

    /// <summary>An ESRI shapefile: its bounds and the X/Y parts of its shapes (points, lines, polygons).</summary>
    public class Shapefile
    {
        internal enum Kind { Point, Line, Polygon }

        internal class ShapeParts
        {
            public Kind Kind;
            public List<double[]> Parts = new List<double[]>();   // x0,y0,x1,y1,...
        }

        internal readonly List<ShapeParts> Shapes = new List<ShapeParts>();

        public string Filename { get; private set; }

        /// <summary>The proj4 string of the layer's projection, or null when none was given.</summary>
        public string Projection { get; set; }

        public Extents Extents { get; private set; }

        public int NumShapes
        {
            get { return Shapes.Count; }
        }

        /// <summary>Reads the .shp file; false when it is missing or no shapefile.</summary>
        public bool Open(string ShapefileName, object cBack)
        {
            // Only the .shp file is read in this stub, and cBack is ignored. The MapWinGIS
            // Shapefile also opens the .shx index and the .dbf attribute table, and reports
            // progress through the callback.
            try
            {
                byte[] b = File.ReadAllBytes(ShapefileName);
                if (b.Length < 100 || BigInt(b, 0) != 9994) return false;
                Shapes.Clear();
                Extents = new Extents();
                Extents.SetBounds(BitConverter.ToDouble(b, 36), BitConverter.ToDouble(b, 44), 0,
                                  BitConverter.ToDouble(b, 52), BitConverter.ToDouble(b, 60), 0);
                int pos = 100;
                while (pos + 8 <= b.Length)
                {
                    int length = BigInt(b, pos + 4) * 2;
                    int rec = pos + 8;
                    if (rec + length > b.Length || length < 4) break;
                    ReadShape(b, rec);
                    pos = rec + length;
                }
                Filename = ShapefileName;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public bool Close()
        {
            Shapes.Clear();
            return true;
        }

        private static int BigInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        private void ReadShape(byte[] b, int at)
        {
            int type = BitConverter.ToInt32(b, at);
            ShapeParts s = new ShapeParts();
            switch (type % 10)
            {
                case 1: // point
                    s.Kind = Kind.Point;
                    s.Parts.Add(new[] { BitConverter.ToDouble(b, at + 4), BitConverter.ToDouble(b, at + 12) });
                    break;
                case 3: // polyline
                case 5: // polygon
                {
                    s.Kind = type % 10 == 3 ? Kind.Line : Kind.Polygon;
                    int numParts = BitConverter.ToInt32(b, at + 36);
                    int numPoints = BitConverter.ToInt32(b, at + 40);
                    int points = at + 44 + 4 * numParts;
                    for (int p = 0; p < numParts; p++)
                    {
                        int first = BitConverter.ToInt32(b, at + 44 + 4 * p);
                        int last = p + 1 < numParts ? BitConverter.ToInt32(b, at + 48 + 4 * p) : numPoints;
                        double[] xy = new double[(last - first) * 2];
                        for (int i = first; i < last; i++)
                        {
                            xy[(i - first) * 2] = BitConverter.ToDouble(b, points + 16 * i);
                            xy[(i - first) * 2 + 1] = BitConverter.ToDouble(b, points + 16 * i + 8);
                        }
                        s.Parts.Add(xy);
                    }
                    break;
                }
                case 8: // multipoint
                {
                    s.Kind = Kind.Point;
                    int numPoints = BitConverter.ToInt32(b, at + 36);
                    for (int i = 0; i < numPoints; i++)
                        s.Parts.Add(new[] { BitConverter.ToDouble(b, at + 40 + 16 * i), BitConverter.ToDouble(b, at + 48 + 16 * i) });
                    break;
                }
                // Null shapes are dropped here, so NumShapes counts only shapes with X/Y parts,
                // while MapWinGIS keeps one shape for every record.
                default: // null shape or a type without X/Y parts
                    return;
            }
            Shapes.Add(s);
        }
    }
}
