/*
 * Exposes four COM coclasses to .NET as runtime-callable wrapper classes, so managed code can
 * create the native objects and call them like ordinary instances. Every method is an extern
 * InternalCall with no managed body. The runtime forwards each call to the matching method of the
 * COM object and converts arguments on the way: strings to and from BSTR, object parameters marked
 * Struct to and from VARIANT, and object results marked IUnknown as wrapped COM interface
 * pointers. An object returned as IUnknown can be handed back into a later call, as Table2Map does
 * with its table argument. No managed state is kept here; all state lives in the native objects.
 */
namespace GWXLib {
    
    
    /// <summary>
    /// ComImport plus the Guid make this a wrapper for the COM class with that CLSID. Constructing
    /// it with new activates the registered native object, and a COMException follows when no class
    /// is registered under that CLSID. TypeLibType 2 is TypeLibTypeFlags.FCanCreate, marking the
    /// coclass as creatable. ClassInterfaceType.None means no class interface is generated, so
    /// members are reached through the listed interfaces. The ComSourceInterfaces string is a
    /// null-separated list of event interface names, ended by the double null; it names one
    /// interface, which the runtime uses to hook .NET event handlers to the native events.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("GWXLib._IGWControlEvents\0\0")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.GuidAttribute("FA7A5EB0-D402-11D2-A719-00C00CB08F5B")]
    public class GWControlClass : GWXLib.IGWControl, GWXLib.GWControl, GWXLib._IGWControlEvents_Event, GWXLib.IGWProjection, GWXLib.IGWProjectionAcc {
        
        /// <summary>
        /// Both doubles travel in by value and nothing is copied back. DispId 3 must match the COM
        /// type library, because late-bound callers such as dynamic or IDispatch invoke reach the
        /// method by that number rather than by name, and a changed number would misroute those
        /// calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void SetGeoCenter([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon);
        
        /// <summary>
        /// Both out doubles are written by the native side and their values on entry are ignored.
        /// The order, Lat then Lon, is the same as in SetGeoCenter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void GetGeoCenter(out double Lat, out double Lon);
        
        /// <summary>
        /// Takes no arguments and returns nothing, so its whole effect lies in the state of the
        /// native object it is called on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern void Overview();
        
        /// <summary>
        /// Both strings are converted to BSTRs for the call, and a null string becomes a null BSTR.
        /// The result comes back by value as the tagGWX_DBF2MapResult type rather than as a wrapped
        /// object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern GWXLib.tagGWX_DBF2MapResult DBF2Map([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DBFPathName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Style);
        
        /// <summary>
        /// A single BSTR goes in and nothing is returned, so this signature gives the caller no
        /// result code to check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern void DeleteDBF([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DBFName);
        
        /// <summary>
        /// The IUnknown result arrives as a runtime-callable wrapper typed as object. The caller
        /// casts it to the interface it needs; that cast performs a QueryInterface and throws
        /// InvalidCastException if the native object lacks the interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetInfo([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon);
        
        /// <summary>
        /// Follows the same IUnknown return pattern as GetInfo, with Context passed as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object Search([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Context);
        
        /// <summary>
        /// Combines an int result with two out doubles, so the caller gets all three values from
        /// one call and should read Lat and Lon together with the returned int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern int SearchAddress([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Address, out double Lat, out double Lon);
        
        /// <summary>
        /// The corner order here is South, West, North, East. For a box from 55.5 to 55.9 by 37.3
        /// to 37.9 the call is GetInfoRect(55.5, 37.3, 55.9, 37.9). All four are doubles, so a
        /// swapped order compiles without warning.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetInfoRect([System.Runtime.InteropServices.InAttribute()] double South, [System.Runtime.InteropServices.InAttribute()] double West, [System.Runtime.InteropServices.InAttribute()] double North, [System.Runtime.InteropServices.InAttribute()] double East);
        
        /// <summary>
        /// Select is an int rather than a bool, so the value passed crosses to the native side
        /// unchanged and a C# bool must be converted by the caller first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        public virtual extern void selectObject([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] int Select);
        
        /// <summary>
        /// Has no arguments and no result; any effect shows only in the native object's state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        public virtual extern void Refresh();
        
        /// <summary>
        /// Returns a wrapped IUnknown that must be cast to a concrete interface before use, as with
        /// GetInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getAliasCodes();
        
        /// <summary>
        /// Same shape as getAliasCodes: no arguments and an IUnknown result typed as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getAliasAttributes();
        
        /// <summary>
        /// The int ID is passed by value and the result is an IUnknown wrapper. getObjectTable
        /// below takes the same ID type and returns a separate IUnknown object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getObject([System.Runtime.InteropServices.InAttribute()] int ID);
        
        /// <summary>
        /// The BSTR result is copied into a managed string and the marshaler then frees the native
        /// BSTR, so the caller owns nothing native.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getModulePath();
        
        /// <summary>
        /// Fills four outputs: an enum, an int, and two VARIANTs. Each VARIANT is converted to a
        /// .NET object on return, so a SAFEARRAY of doubles would arrive as double[]. The caller
        /// should check the runtime type of paGeoFrame and paMetreFrame before casting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        public virtual extern void getMapInfo(out GWXLib.tagGWX_MapType TypeMap, out int Scale, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object paGeoFrame, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object paMetreFrame);
        
        /// <summary>
        /// coord is sent as a VARIANT. A managed double[] becomes a SAFEARRAY of VT_R8 and a boxed
        /// double becomes VT_R8, so the managed type chosen decides what the native side receives.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        public virtual extern int getMeasure([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object coord);
        
        /// <summary>
        /// Another IUnknown result typed as object, to be cast to an interface before use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getUnloaderDBF();
        
        /// <summary>
        /// A BSTR goes in and an int comes back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        public virtual extern int showAddress([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Address);
        
        /// <summary>
        /// paPolygon crosses as a VARIANT, so an array argument is sent as a SAFEARRAY; mode is a
        /// plain int passed unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetInfoPolygon([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object paPolygon, [System.Runtime.InteropServices.InAttribute()] int mode);
        
        /// <summary>
        /// The corner order here is North, West, South, East, unlike GetInfoRect's South, West,
        /// North, East. The same box from 55.5 to 55.9 by 37.3 to 37.9 is getBitmap(file, 55.9,
        /// 37.3, 55.5, 37.9, w, h, size). The three trailing ints pass through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        public virtual extern void getBitmap([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFileName, [System.Runtime.InteropServices.InAttribute()] double North, [System.Runtime.InteropServices.InAttribute()] double West, [System.Runtime.InteropServices.InAttribute()] double South, [System.Runtime.InteropServices.InAttribute()] double East, [System.Runtime.InteropServices.InAttribute()] int pixWidth, [System.Runtime.InteropServices.InAttribute()] int pixHeight, [System.Runtime.InteropServices.InAttribute()] int nFontSize);
        
        /// <summary>
        /// Returns an IUnknown wrapper. exploreApply below takes a Name, set and Type triple with
        /// the same shape as exploreDbApply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getExplore();
        
        /// <summary>
        /// Two BSTRs surround an int; the argument order is Name, set, Type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        public virtual extern void exploreApply([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.InAttribute()] int set, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Type);
        
        /// <summary>
        /// Same shape as getExplore: no arguments and an IUnknown result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getExploreDb();
        
        /// <summary>
        /// Same parameter shape and order as exploreApply, under a different dispatch ID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        public virtual extern void exploreDbApply([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.InAttribute()] int set, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Type);
        
        /// <summary>
        /// The string is passed as a BSTR and nothing is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        public virtual extern void setPassWord([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pw);
        
        /// <summary>
        /// Doubles go in and ints come out. A call on an IGWProjection reference reaches the
        /// separate explicit implementation further down instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern void Geo2Dev([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon, out int x, out int y);
        
        /// <summary>
        /// Both outputs arrive as BSTRs converted to managed strings, and the marshaler frees the
        /// native copies. Dev2Geo returns the same point as doubles instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        public virtual extern void Dev2GeoString([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Lat, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Lon);
        
        /// <summary>
        /// Ints go in and doubles come out, making this the reverse of Geo2Dev's signature. It is
        /// reached through the class or IGWControl; IGWProjection references use the explicit
        /// version below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        public virtual extern void Dev2Geo([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, out double Lat, out double Lon);
        
        /// <summary>
        /// Returns a GWX_Errors enum. A .NET enum cast does not validate, so a native value that is
        /// not a declared member still arrives and should be handled. The order here is MapName,
        /// then LookupName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(48)]
        public virtual extern GWXLib.GWX_Errors AddMap([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LookupName);
        
        /// <summary>
        /// Takes only the map name as a BSTR and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        public virtual extern void RemoveMap([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapName);
        
        /// <summary>
        /// The order is LookupName, then MapName, which is the reverse of AddMap. Both are strings,
        /// so swapping them compiles silently.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        public virtual extern int SetLookup([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LookupName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapName);
        
        /// <summary>
        /// A BSTR goes in and an IUnknown wrapper comes out, to be cast before use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetAvailableLookups([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapOrCodifierName);
        
        /// <summary>
        /// pTable is marshaled as IUnknown. A wrapper from CreateGWTable or another IUnknown result
        /// passes its underlying COM pointer, while a plain managed object is exposed through a
        /// COM-callable wrapper. Failure is reported through the GWX_Errors result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        public virtual extern GWXLib.GWX_Errors Table2Map([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LoadCmd, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Style, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pTable);
        
        /// <summary>
        /// Takes no arguments; the IUnknown result is the kind of object Table2Map accepts as
        /// pTable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(53)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object CreateGWTable();
        
        /// <summary>
        /// MapName crosses as a BSTR and the result is an IUnknown wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(54)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object CreateGWRoute([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapName);
        
        /// <summary>
        /// The result is a VARIANT converted to object, so its runtime type depends on the VARIANT
        /// type the native side returns. ResType is passed through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(55)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object GetDistancePath([System.Runtime.InteropServices.InAttribute()] double Lat1, [System.Runtime.InteropServices.InAttribute()] double Lon1, [System.Runtime.InteropServices.InAttribute()] double Lat2, [System.Runtime.InteropServices.InAttribute()] double Lon2, [System.Runtime.InteropServices.InAttribute()] int ResType);
        
        /// <summary>
        /// The BSTR result becomes a managed string, and a null BSTR comes back as null, so callers
        /// should test for null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(56)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string FindNearestAddress([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon);
        
        /// <summary>
        /// Takes the same int ID as getObject and returns its own IUnknown wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(57)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getObjectTable([System.Runtime.InteropServices.InAttribute()] int ID);
        
        /// <summary>
        /// The int ID is passed by value and visMode as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(58)]
        public virtual extern void setObjectVisibility([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string visMode);
        
        /// <summary>
        /// Explicit implementation that is reachable only through an IGWProjection reference. It
        /// forwards to that interface's method on the COM object, not to the public Dev2Geo with
        /// DispId 39, so the reference type decides which native method runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void GWXLib.IGWProjection.Dev2Geo([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, out double Lat, out double Lon);
        
        /// <summary>
        /// Explicit IGWProjection counterpart of the public Geo2Dev, selected only when the caller
        /// holds an IGWProjection reference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void GWXLib.IGWProjection.Geo2Dev([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon, out int x, out int y);
        
        /// <summary>
        /// Explicit IGWProjection counterpart of the public Dev2GeoString, with the same BSTR out
        /// conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void GWXLib.IGWProjection.Dev2GeoString([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Lat, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Lon);
        
        /// <summary>
        /// Same parameter shape as Dev2Geo but public and without a DispId.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Dev2GeoAcc([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, out double Lat, out double Lon);
        
        /// <summary>
        /// Same parameter shape as Geo2Dev, public and without a DispId.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Geo2DevAcc([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon, out int x, out int y);
        
        /// <summary>
        /// Same parameter shape as Dev2GeoString, with two out BSTRs converted to managed strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Dev2GeoStringAcc([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Lat, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Lon);
    }
    
    /// <summary>
    /// Wrapper for a second creatable coclass, identified by its own CLSID. It declares no event
    /// source, so it raises no .NET events.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.GuidAttribute("D61686E4-7BD3-11D3-B4A2-004033280B14")]
    public class GWGraphicsClass : GWXLib.IGWGraphics, GWXLib.GWGraphics {
        
        /// <summary>
        /// filename is converted to a BSTR and nothing is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void load([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        
        /// <summary>
        /// Same signature as load: one BSTR in and no result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void write([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        
        /// <summary>
        /// Returns an IUnknown wrapper that must be cast to a table interface before its members
        /// can be called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getTable();
    }
    
    /// <summary>
    /// Creatable wrapper for the route coclass. The same kind of object may also arrive as an
    /// IUnknown from GWControlClass.CreateGWRoute.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.GuidAttribute("E7268863-2A7D-41E8-B77E-22E50F184484")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    public class GWRouteClass : GWXLib.IGWRoute, GWXLib.GWRoute {
        
        /// <summary>
        /// Doubles go in and a BSTR comes back as a managed string, which may be null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetPointName([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon);
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        public virtual extern void DeletePoints();
        
        /// <summary>
        /// PointType crosses as its underlying integer value, Name as a BSTR, and Index as a plain
        /// int. The argument order is Lat, Lon, PointType, Name, Index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        public virtual extern void AddPoint([System.Runtime.InteropServices.InAttribute()] double Lat, [System.Runtime.InteropServices.InAttribute()] double Lon, [System.Runtime.InteropServices.InAttribute()] GWXLib.GWX_RoutePointType PointType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        public virtual extern int CalculateRoute();
        
        /// <summary>
        /// Returns an IUnknown wrapper typed as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetRoute();
        
        /// <summary>
        /// Returns an IUnknown wrapper typed as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetVariants();
        
        /// <summary>
        /// Returns an IUnknown wrapper, separate from the GetVariants result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object GetVariantsTable();
    }
    
    /// <summary>
    /// Creatable wrapper for the table coclass. The objects returned by CreateGWTable and
    /// getObjectTable may be cast to the interfaces this class implements.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.GuidAttribute("42384EE2-1814-11D3-B3C7-004033280B14")]
    public class GWTableClass : GWXLib.IGWTable, GWXLib.GWTable {
        
        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern int addNew();
        
        /// <summary>
        /// Returns the int reported by the native table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern int colCount();
        
        /// <summary>
        /// The int ColIndex is passed unchanged and the BSTR result is copied into a managed
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string colName([System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// Same signature as colName: an int index in and a BSTR out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string colType([System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern int getIndex();
        
        /// <summary>
        /// The VARIANT result is converted by type: VT_BSTR arrives as string, VT_I4 as int, VT_R8
        /// as double and VT_EMPTY as null. Callers should check the runtime type before casting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object getValue([System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// DispIds 7 to 9 belong to the three move methods. C# is case-sensitive, so MoveFirst,
        /// moveLast and MoveNext must be written exactly as declared.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern int MoveFirst();
        
        /// <summary>
        /// Lower-case name with DispId 8; it returns an int like MoveFirst.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern int moveLast();
        
        /// <summary>
        /// Returns an int, like the other move methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern int MoveNext();
        
        /// <summary>
        /// Each of the three object arguments becomes a VARIANT. null becomes VT_EMPTY, and
        /// System.Reflection.Missing.Value becomes VT_ERROR with DISP_E_PARAMNOTFOUND, the usual
        /// COM marker for an omitted argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern int move([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object var1, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object var2, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object var3);
        
        /// <summary>
        /// The value comes first and ColIndex second. The value becomes a VARIANT according to its
        /// managed type: int as VT_I4, double as VT_R8, string as VT_BSTR, DateTime as VT_DATE.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern int setValue([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object value, [System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// All three arguments are plain ints passed unchanged, in the order ColIndex, Asc, Dist.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void sort([System.Runtime.InteropServices.InAttribute()] int ColIndex, [System.Runtime.InteropServices.InAttribute()] int Asc, [System.Runtime.InteropServices.InAttribute()] int Dist);
        
        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern int rowCount();
        
        /// <summary>
        /// ColIndex is passed unchanged and the result is an IUnknown wrapper, to be cast before
        /// use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public virtual extern object getTable([System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// The int index goes in and a BSTR comes out, copied into a managed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getText([System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        public virtual extern void remove();
        
        /// <summary>
        /// Same shape as colName and colType: an int index in and a BSTR out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string colDescription([System.Runtime.InteropServices.InAttribute()] int ColIndex);
        
        /// <summary>
        /// Three BSTRs go in, in the order type, name, description, matching the three per-column
        /// accessors above; an int comes back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        public virtual extern int addColumn([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string colType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string colName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string colDescription);
        
        /// <summary>
        /// The column name goes in as a BSTR and an int comes back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        public virtual extern int IndexOf([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string colName);
    }
}
