/*
 * Represents an object placed on the map: it holds a geographic position, a screen point and
 * linked car, track-point and packet data. Subclasses override the empty Draw. IsSel hit-tests a
 * click against a square around ObjectBasePoint sized by the canvas scale. onScreen checks whether
 * Lon/Lat fall inside the canvas's visible bounds.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using GM_engine;
using FM_Library;
using LanviNo;

using System.Xml.Serialization;


namespace gisOverlay {
    //main object
    public class gnBaseObject {
        public double Lon;
        public double Lat;
        public double inMapCoord_X;
        public double inMapCoord_Y;
        public Point ObjectBasePoint = new Point(-100, -100);
        public string name = "";
        public gnCar car;
        public FM_Library.fmTrackPoint info;
        public LanviNo.Terminal_Paket Paket;
        public gisCanva canva;
        public bool Selected = false;
        public long pid;

        //draw method
        public virtual void Draw() {
        }

        //is selected
        public virtual bool IsSel(int x, int y) {
            try {
                // Below scale 2 nothing is selectable and Selected is left unchanged. Otherwise
                // the half-width is MapScale*2: with MapScale 3 and X 100, x must lie strictly
                // between 94 and 106.
                if (canva.MapScale >= 2)
                    if (checked(x > ObjectBasePoint.X - canva.MapScale * 2 && x < ObjectBasePoint.X + canva.MapScale * 2 && y > ObjectBasePoint.Y - canva.MapScale * 2 && y < ObjectBasePoint.Y + canva.MapScale * 2)) {
                        Selected = true;
                        return true;
                    } else {
                        Selected = false;
                        return false;
                    }
                else return false;
            } catch(Exception ex) {
                // A null canva fails at the MapScale read, so it is not logged; the method then
                // returns false.
                if(canva != null) canva.log("gnBaseObject.IsSel: " + ex.Message);
                
            }
            return false;
        }

        //object on screen?
        public virtual bool onScreen() {
            // Latitude1 is the upper bound and Latitude2 the lower; all four comparisons include
            // the edges.
            if (canva.Longitude1<=Lon && Lon<=canva.Longitude2 && canva.Latitude2<=Lat && Lat<=canva.Latitude1)return true;
            return false;
        }
    }
}
