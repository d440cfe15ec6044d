namespace GMO {
    /// <summary>
    /// Images of the map window's drawn panel (GMO_UI_res.resx), read by name like GMOres.
    /// </summary>
    internal class GMO_UI_res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Created on first access and reused afterwards; there is no lock, so concurrent
                // first calls may each build a manager before one is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // Base name must equal the embedded manifest name, namespace plus resx file
                    // name; renaming either without updating this string makes the first lookup
                    // throw MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("GMO.GMO_UI_res", typeof(GMO_UI_res).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Each key string must match its resx entry exactly, case included, since the manager is
        /// left case-sensitive.
        /// </summary>
        internal static System.Drawing.Bitmap map11 {
            get {
                // No culture is passed, so each lookup follows the thread's current UI culture and
                // falls back to the neutral resources. A missing key yields null, which the cast
                // passes through; an entry that is not a Bitmap throws InvalidCastException.
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("map11")));
            }
        }
        
        internal static System.Drawing.Bitmap but_set {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("but_set")));
            }
        }
        
        internal static System.Drawing.Bitmap ruler {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ruler")));
            }
        }
        
        internal static System.Drawing.Bitmap but_google {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("but_google")));
            }
        }
        
        internal static System.Drawing.Bitmap but_osm {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("but_osm")));
            }
        }
        
        internal static System.Drawing.Bitmap but_gis {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("but_gis")));
            }
        }
        
        internal static System.Drawing.Bitmap but_yandex {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("but_yandex")));
            }
        }
        
        internal static System.Drawing.Bitmap label {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("label")));
            }
        }
        
        internal static System.Drawing.Bitmap leftPanel {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("leftPanel")));
            }
        }
        
        internal static System.Drawing.Bitmap topPanel {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("topPanel")));
            }
        }
        
        internal static System.Drawing.Bitmap Scaler {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Scaler")));
            }
        }
        
        internal static System.Drawing.Bitmap ScalerU {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ScalerU")));
            }
        }
        
        internal static System.Drawing.Bitmap LevelChoozer {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LevelChoozer")));
            }
        }
        
        internal static System.Drawing.Bitmap LevelChoozerU {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LevelChoozerU")));
            }
        }
        
        /// <summary>
        /// The resx key itself carries the leading underscore, so the lookup string keeps it.
        /// </summary>
        internal static System.Drawing.Bitmap _checked {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("_checked")));
            }
        }
        
        internal static System.Drawing.Bitmap _unchecked {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("_unchecked")));
            }
        }
        
        internal static System.Drawing.Bitmap play {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("play")));
            }
        }
        
        internal static System.Drawing.Bitmap pause {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pause")));
            }
        }
        
        internal static System.Drawing.Bitmap point_route {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("point_route")));
            }
        }
    }
}
