/*
 * Holds two track points, `A` and `Z`, and a distance value, with no behaviour of its own.
 */
using FM_Library;

namespace gisOverlay
{
    public class ovAZTrack
    {
        public fmTrackPoint A;
        public fmTrackPoint Z;
        public double dist;

        public ovAZTrack()
        { }
    }
}
