namespace GeoCoding
{
    /// <summary>
    /// Result of one geocoding request: point, accuracy (0 = nothing found, up to 9),
    /// place text, name of the service that answered and its raw reply.
    /// </summary>
    public class GeoCoderInfo
    {
        public double Lat;
        public double Lon;
        public int Accuracy;
        public string Place = "";
        public string Source = "";
        public string ServerRet;
    }
}
