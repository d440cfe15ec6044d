/*
 * Plain data holders for address lookup and map data, with no behaviour beyond one constructor.
 * FM_Address_info keeps, for each address level, the entered text beside a list of FM_Address_atom
 * candidates; the building level holds a single A_node instead. A_node and A_OblGor carry
 * coordinates.
 */
using System.Collections.Generic;

namespace FM_Library {
    public class FM_Address_info {
        public string Oblast = "";
        public long OblastID = 0;
        public List<FM_Address_atom> OblastIDs = new List<FM_Address_atom>();
        public string Gorod = "";
        public List<FM_Address_atom> GorodIDs = new List<FM_Address_atom>();
        public string Street = "";
        public List<FM_Address_atom> StreetIDs = new List<FM_Address_atom>();
        public string Building = "";
        /// <summary>
        /// Stays null until a building node is assigned, so callers must check it before reading
        /// its fields.
        /// </summary>
        public A_node BuildingID = null;
        public string POI = "";
        public List<FM_Address_atom> poiIDs = new List<FM_Address_atom>();
        public List<A_node> Anodes = new List<A_node>();        
    }
    public class FM_Address_atom {
        public string name = "";
        public long id = 0;
        public long oblID = 0;
        public FM_Address_atom(string _name,long _id,long _oblID) {
            name = _name;
            id = _id;
            oblID = _oblID;
        }

    }

    public class A_node {
        public long id = 0;
        public double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
        public string type = "", name = "";
        /// <summary>
        /// Defaults to -1 rather than 0, so an unset link can be told apart from a link to id 0.
        /// </summary>
        public long link = -1;
    }

    public class A_OblGor {        
        public long id = 0;
        public string name = "";
        /// <summary>
        /// Starts as an empty array rather than null, so Length and loops work before coordinates
        /// are filled.
        /// </summary>
        public double[] xo = new double[0] { };
        public double[] yo = new double[0] { };
    }
}
