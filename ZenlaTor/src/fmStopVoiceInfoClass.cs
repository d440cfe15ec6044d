using System;

namespace FM_Library
{
    /// <summary>
    /// A stop shown as a voice stop marker on the map (fmAllVoiceStopsForm → MapsPattern.AddStopVoice).
    /// Only the client uses it, so it is built into the client under the library's namespace that
    /// its callers name.
    /// </summary>
    [Serializable]
    public class fmStopVoiceInfoClass
    {
        public string Name = "";
        public double Lat = 0;
        public double Lon = 0;
    }
}
