using FM_Library;

namespace GMO
{
    /// <summary>
    /// A user object shown on the map; isHover is set while the pointer is over it, which shows
    /// its radius.
    /// </summary>
    class GMO_UserPoint : mapObject
    {
        internal UserObjectClass obj;
        internal new bool isHover = false;

        internal override string getHint()
        {
            return obj.Name;
        }
    }

    /// <summary>
    /// A marked point with a caption (an alarm or message point). A point that is not forever is
    /// replaced by the next one shown.
    /// </summary>
    class gnUserPoint : mapObject
    {
        internal GeoPoint geo;
        internal string text = "";
        internal bool forever = false;

        internal override string getHint()
        {
            return text;
        }
    }
}
