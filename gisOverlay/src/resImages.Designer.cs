// Strongly typed access to the overlay's icons (resImages.resx); written from the names the
// gn* classes read, each entry a blank placeholder image.
namespace gisOverlay {
    internal class resImages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("gisOverlay.resImages", typeof(resImages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap Mazda_car_blue {
            get {
                object obj = ResourceManager.GetObject("Mazda_car_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mazda_car_green {
            get {
                object obj = ResourceManager.GetObject("Mazda_car_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mazda_car_orange {
            get {
                object obj = ResourceManager.GetObject("Mazda_car_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mazda_car_red {
            get {
                object obj = ResourceManager.GetObject("Mazda_car_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mazda_car_white {
            get {
                object obj = ResourceManager.GetObject("Mazda_car_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mazda_car_yellow {
            get {
                object obj = ResourceManager.GetObject("Mazda_car_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap YPsmoke {
            get {
                object obj = ResourceManager.GetObject("YPsmoke", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bus_blue {
            get {
                object obj = ResourceManager.GetObject("bus_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bus_green {
            get {
                object obj = ResourceManager.GetObject("bus_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bus_orange {
            get {
                object obj = ResourceManager.GetObject("bus_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bus_red {
            get {
                object obj = ResourceManager.GetObject("bus_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bus_white {
            get {
                object obj = ResourceManager.GetObject("bus_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bus_yellow {
            get {
                object obj = ResourceManager.GetObject("bus_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fuel {
            get {
                object obj = ResourceManager.GetObject("fuel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap house_blue {
            get {
                object obj = ResourceManager.GetObject("house_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap house_green {
            get {
                object obj = ResourceManager.GetObject("house_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap house_orange {
            get {
                object obj = ResourceManager.GetObject("house_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap house_red {
            get {
                object obj = ResourceManager.GetObject("house_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap house_white {
            get {
                object obj = ResourceManager.GetObject("house_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap house_yellow {
            get {
                object obj = ResourceManager.GetObject("house_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap people_blue {
            get {
                object obj = ResourceManager.GetObject("people_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap people_green {
            get {
                object obj = ResourceManager.GetObject("people_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap people_orange {
            get {
                object obj = ResourceManager.GetObject("people_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap people_red {
            get {
                object obj = ResourceManager.GetObject("people_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap people_white {
            get {
                object obj = ResourceManager.GetObject("people_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap people_yellow {
            get {
                object obj = ResourceManager.GetObject("people_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_blue_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_blue_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_blue_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_blue_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_blue_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_blue_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_green_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_green_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_green_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_green_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_green_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_green_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_orange_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_orange_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_orange_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_orange_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_orange_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_orange_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_red_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_red_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_red_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_red_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_red_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_red_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_yellow_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_yellow_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_yellow_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_yellow_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_15_yellow_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_15_yellow_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_blue_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_blue_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_blue_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_blue_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_blue_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_blue_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_green_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_green_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_green_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_green_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_green_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_green_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_orange_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_orange_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_orange_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_orange_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_orange_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_orange_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_red_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_red_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_red_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_red_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_red_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_red_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_yellow_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_yellow_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_yellow_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_yellow_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_60_yellow_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_60_yellow_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_blue_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_blue_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_blue_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_blue_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_blue_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_blue_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_green_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_green_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_green_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_green_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_green_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_green_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_orange_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_orange_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_orange_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_orange_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_orange_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_orange_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_red_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_red_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_red_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_red_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_red_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_red_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_yellow_10 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_yellow_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_yellow_15 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_yellow_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap strelka_90_yellow_20 {
            get {
                object obj = ResourceManager.GetObject("strelka_90_yellow_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_blue_10 {
            get {
                object obj = ResourceManager.GetObject("tochka_blue_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_blue_5 {
            get {
                object obj = ResourceManager.GetObject("tochka_blue_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_blue_7 {
            get {
                object obj = ResourceManager.GetObject("tochka_blue_7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_gray_10 {
            get {
                object obj = ResourceManager.GetObject("tochka_gray_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_green_10 {
            get {
                object obj = ResourceManager.GetObject("tochka_green_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_green_5 {
            get {
                object obj = ResourceManager.GetObject("tochka_green_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_green_7 {
            get {
                object obj = ResourceManager.GetObject("tochka_green_7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_orange_10 {
            get {
                object obj = ResourceManager.GetObject("tochka_orange_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_orange_5 {
            get {
                object obj = ResourceManager.GetObject("tochka_orange_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_orange_7 {
            get {
                object obj = ResourceManager.GetObject("tochka_orange_7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_red_10 {
            get {
                object obj = ResourceManager.GetObject("tochka_red_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_red_5 {
            get {
                object obj = ResourceManager.GetObject("tochka_red_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_red_7 {
            get {
                object obj = ResourceManager.GetObject("tochka_red_7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_yellow_10 {
            get {
                object obj = ResourceManager.GetObject("tochka_yellow_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_yellow_5 {
            get {
                object obj = ResourceManager.GetObject("tochka_yellow_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tochka_yellow_7 {
            get {
                object obj = ResourceManager.GetObject("tochka_yellow_7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap train_blue {
            get {
                object obj = ResourceManager.GetObject("train_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap train_green {
            get {
                object obj = ResourceManager.GetObject("train_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap train_orange {
            get {
                object obj = ResourceManager.GetObject("train_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap train_red {
            get {
                object obj = ResourceManager.GetObject("train_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap train_white {
            get {
                object obj = ResourceManager.GetObject("train_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap train_yellow {
            get {
                object obj = ResourceManager.GetObject("train_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck3_blue {
            get {
                object obj = ResourceManager.GetObject("truck3_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck3_green {
            get {
                object obj = ResourceManager.GetObject("truck3_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck3_orange {
            get {
                object obj = ResourceManager.GetObject("truck3_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck3_red {
            get {
                object obj = ResourceManager.GetObject("truck3_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck3_white {
            get {
                object obj = ResourceManager.GetObject("truck3_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck3_yellow {
            get {
                object obj = ResourceManager.GetObject("truck3_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck_blue {
            get {
                object obj = ResourceManager.GetObject("truck_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck_green {
            get {
                object obj = ResourceManager.GetObject("truck_green", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck_orange {
            get {
                object obj = ResourceManager.GetObject("truck_orange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck_red {
            get {
                object obj = ResourceManager.GetObject("truck_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck_white {
            get {
                object obj = ResourceManager.GetObject("truck_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap truck_yellow {
            get {
                object obj = ResourceManager.GetObject("truck_yellow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_10 {
            get {
                object obj = ResourceManager.GetObject("znakP_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_15 {
            get {
                object obj = ResourceManager.GetObject("znakP_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_20 {
            get {
                object obj = ResourceManager.GetObject("znakP_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_blue_10 {
            get {
                object obj = ResourceManager.GetObject("znakP_blue_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_blue_15 {
            get {
                object obj = ResourceManager.GetObject("znakP_blue_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_blue_20 {
            get {
                object obj = ResourceManager.GetObject("znakP_blue_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_orange_10 {
            get {
                object obj = ResourceManager.GetObject("znakP_orange_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_orange_15 {
            get {
                object obj = ResourceManager.GetObject("znakP_orange_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_orange_20 {
            get {
                object obj = ResourceManager.GetObject("znakP_orange_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_red_10 {
            get {
                object obj = ResourceManager.GetObject("znakP_red_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_red_15 {
            get {
                object obj = ResourceManager.GetObject("znakP_red_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_red_20 {
            get {
                object obj = ResourceManager.GetObject("znakP_red_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_yellow_10 {
            get {
                object obj = ResourceManager.GetObject("znakP_yellow_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_yellow_15 {
            get {
                object obj = ResourceManager.GetObject("znakP_yellow_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap znakP_yellow_20 {
            get {
                object obj = ResourceManager.GetObject("znakP_yellow_20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
