/*
 * Declares the managed view of a native COM map control: integer enums shared with it, and
 * interfaces whose IIDs and member order let the runtime call into the native objects. A caller
 * holding an IGWControl gets many results back as plain IUnknown references and casts them to
 * interfaces such as IGWObject or IGWGraphics, which makes the runtime query the native object by
 * that interface's GUID. No member uses PreserveSig, so a failing HRESULT surfaces as a
 * COMException, and each declared return value is the native out-retval parameter. Nothing here
 * holds state; every call passes straight through to the native object.
 */
namespace GWXLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Kept as a 32-bit int enum with explicit values because AddMap and Table2Map hand back the
    /// native number directly. A number outside these members still arrives as an unnamed enum
    /// value rather than failing.
    /// </summary>
    public enum GWX_Errors : int
    {
        GWX_Ok = 0,
        GWX_AlreadyLoaded = 1,
        GWX_MapFileMissing = 2,
        GWX_InvalidMapFile = 3,
        GWX_UnknownFormat = 4,
        GWX_SystemError = 5,
        GWX_CodifierMissing = 6,
        GWX_LookupMissing = 7,
        GWX_HaspNotInstalled = 8,
        GWX_HaspNotFound = 9,
        GWX_LicenceMissing = 10,
        GWX_MapNotLoaded = 11,
        GWX_BadLoadCmd = 12,
        GWX_BadStyle = 13,
        GWX_NotTableObject = 14,
        GWX_TableNotLoaded = 15,
        GWX_ObjectsNotFound = 16,
        GWX_BaseNotLoaded = 17,
    }

    /// <summary>
    /// No member is 0, so default(GWX_KeyboardAction) is an unnamed value.
    /// </summary>
    public enum GWX_KeyboardAction : int
    {
        GWX_Char = 1,
        GWX_KeyDown = 2,
        GWX_KeyUp = 3,
        GWX_SysKeyDown = 4,
        GWX_SysKeyUp = 5,
    }

    /// <summary>
    /// Read and written by mouseLeftType and mouseRightType as a raw int, so these numbers must
    /// stay equal to the native ones.
    /// </summary>
    public enum GWX_MouseType : int
    {
        GWX_MouseTypeNull = 0,
        GWX_MouseTypeMove = 1,
        GWX_MouseTypeUp = 2,
        GWX_MouseTypeUpDown = 3,
        GWX_MouseTypeDown = 4,
        GWX_MouseTypeDownUp = 5,
        GWX_MouseTypeRotate = 6,
        GWX_MouseTypeCenter = 7,
        GWX_MouseTypeLocate = 8,
    }

    public enum GWX_ProjectionType : int
    {
        GWX_Projection_Null = 0,
        GWX_Projection_Merkator = 1,
        GWX_Projection_MerkatorSeamless = 2,
        GWX_Projection_Conical = 3,
        GWX_Projection_Spherical = 4,
    }

    /// <summary>
    /// Numbering starts at 0 with GWX_RoutePointRestrict, so a field of this type that was never
    /// set reads as that member, not as a start point.
    /// </summary>
    public enum GWX_RoutePointType : int
    {
        GWX_RoutePointRestrict = 0,
        GWX_RoutePointStart = 1,
        GWX_RoutePointIntermediate = 2,
        GWX_RoutePointFinish = 3,
    }

    /// <summary>
    /// With no InterfaceType attribute the runtime takes the default, dual. Early-bound calls use
    /// vtable slots after the seven IUnknown and IDispatch entries, in the order members are
    /// declared here, while DispId only matters for late-bound IDispatch calls. Inserting or
    /// reordering members shifts every later slot.
    /// </summary>
    [Guid("FA7A5EAF-D402-11D2-A719-00C00CB08F5B"), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual)]
    public interface IGWControl
    {
        /// <summary>
        /// Each property accessor takes its own slot, getter before setter, so adding a setter to a
        /// read-only property such as MapAttached would move every method after it.
        /// </summary>
        [DispId(1)]
        string MapName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(2)]
        double CurScale { get; set; }
        [DispId(3)]
        void SetGeoCenter([In] double Lat, [In] double Lon);
        [DispId(4)]
        void GetGeoCenter(out double Lat, out double Lon);
        [DispId(5)]
        int InfoTooltip { get; set; }
        [DispId(6)]
        int MapAttached { get; }
        [DispId(7)]
        void Overview();
        [DispId(8)]
        tagGWX_DBF2MapResult DBF2Map([MarshalAs(UnmanagedType.BStr), In] string DBFPathName, [MarshalAs(UnmanagedType.BStr), In] string Style);
        [DispId(9)]
        void DeleteDBF([MarshalAs(UnmanagedType.BStr), In] string DBFName);
        [DispId(10)]
        object DBFLoadedList { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        /// <summary>
        /// Returns a bare IUnknown; the caller casts it to the interface it expects, and a cast the
        /// native object does not support throws InvalidCastException.
        /// </summary>
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetInfo([In] double Lat, [In] double Lon);
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object Search([MarshalAs(UnmanagedType.BStr), In] string Context);
        [DispId(13)]
        int SearchAddress([MarshalAs(UnmanagedType.BStr), In] string Address, out double Lat, out double Lon);
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetInfoRect([In] double South, [In] double West, [In] double North, [In] double East);
        [DispId(15)]
        void selectObject([In] int ID, [In] int Select);
        /// <summary>
        /// 0x12 is 18. DispIds only have to match the native dispatch table, not run without gaps,
        /// and the hex and decimal forms mixed here are ordinary numbers.
        /// </summary>
        [DispId(0x12)]
        void Refresh();
        [DispId(0x13)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getAliasCodes();
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getAliasAttributes();
        [DispId(0x15)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getObject([In] int ID);
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getModulePath();
        [DispId(0x17)]
        GWX_MouseType mouseLeftType { get; set; }
        [DispId(0x18)]
        GWX_MouseType mouseRightType { get; set; }
        /// <summary>
        /// UnmanagedType.Struct makes both frame arguments VARIANTs unwrapped into object, so their
        /// managed type is whatever the native side puts in them.
        /// </summary>
        [DispId(0x19)]
        void getMapInfo(out tagGWX_MapType TypeMap, out int Scale, [MarshalAs(UnmanagedType.Struct)] out object paGeoFrame, [MarshalAs(UnmanagedType.Struct)] out object paMetreFrame);
        /// <summary>
        /// coord is marshalled as a VARIANT, so a managed array passed here goes over as a
        /// SAFEARRAY inside it.
        /// </summary>
        [DispId(0x1a)]
        int getMeasure([In, MarshalAs(UnmanagedType.Struct)] object coord);
        [DispId(0x1b)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getUnloaderDBF();
        [DispId(0x1c)]
        int showAddress([MarshalAs(UnmanagedType.BStr), In] string Address);
        [DispId(0x1d)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetInfoPolygon([In, MarshalAs(UnmanagedType.Struct)] object paPolygon, [In] int mode);
        /// <summary>
        /// Bounds come in the order North, West, South, East, unlike GetInfoRect, which takes
        /// South, West, North, East. Mixing up the two orders asks for a different rectangle
        /// without any error.
        /// </summary>
        [DispId(30)]
        void getBitmap([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] double North, [In] double West, [In] double South, [In] double East, [In] int pixWidth, [In] int pixHeight, [In] int nFontSize);
        [DispId(0x1f)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getExplore();
        [DispId(0x21)]
        void exploreApply([MarshalAs(UnmanagedType.BStr), In] string Name, [In] int set, [MarshalAs(UnmanagedType.BStr), In] string Type);
        [DispId(0x22)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getExploreDb();
        [DispId(0x23)]
        void exploreDbApply([MarshalAs(UnmanagedType.BStr), In] string Name, [In] int set, [MarshalAs(UnmanagedType.BStr), In] string Type);
        [DispId(0x24)]
        void setPassWord([MarshalAs(UnmanagedType.BStr), In] string pw);
        /// <summary>
        /// The device outputs are ints, so a round trip through Geo2Dev and then Dev2Geo can land
        /// on a nearby point rather than on the input.
        /// </summary>
        [DispId(0x25)]
        void Geo2Dev([In] double Lat, [In] double Lon, out int x, out int y);
        [DispId(0x26)]
        void Dev2GeoString([In] int x, [In] int y, [MarshalAs(UnmanagedType.BStr)] out string Lat, [MarshalAs(UnmanagedType.BStr)] out string Lon);
        [DispId(0x27)]
        void Dev2Geo([In] int x, [In] int y, out double Lat, out double Lon);
        [DispId(40)]
        double CurAngle { get; set; }
        [DispId(0x29)]
        int CoordGrid { get; set; }
        [DispId(0x2a)]
        int SmoothDrawing { get; set; }
        [DispId(0x2b)]
        int ScrollBars { get; set; }
        [DispId(0x2c)]
        int ClientEdge { get; set; }
        [DispId(0x2d)]
        int QuickRedraw { get; set; }
        [DispId(0x2e)]
        GWX_ProjectionType Projection { get; set; }
        [DispId(0x2f)]
        object LoadedMaps { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        /// <summary>
        /// AddMap reports its outcome through the GWX_Errors retval rather than an exception, so
        /// callers have to check it. A COMException still arises if the HRESULT itself fails.
        /// </summary>
        [DispId(0x30)]
        GWX_Errors AddMap([MarshalAs(UnmanagedType.BStr), In] string MapName, [MarshalAs(UnmanagedType.BStr), In] string LookupName);
        [DispId(0x31)]
        void RemoveMap([MarshalAs(UnmanagedType.BStr), In] string MapName);
        [DispId(50)]
        int SetLookup([MarshalAs(UnmanagedType.BStr), In] string LookupName, [MarshalAs(UnmanagedType.BStr), In] string MapName);
        [DispId(0x33)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetAvailableLookups([MarshalAs(UnmanagedType.BStr), In] string MapOrCodifierName);
        /// <summary>
        /// pTable goes over as an IUnknown pointer, so any COM object the runtime can wrap compiles
        /// here. Only the native side decides whether it is usable.
        /// </summary>
        [DispId(0x34)]
        GWX_Errors Table2Map([MarshalAs(UnmanagedType.BStr), In] string LoadCmd, [MarshalAs(UnmanagedType.BStr), In] string Style, [MarshalAs(UnmanagedType.IUnknown), In] object pTable);
        [DispId(0x35)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object CreateGWTable();
        [DispId(0x36)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object CreateGWRoute([MarshalAs(UnmanagedType.BStr), In] string MapName);
        /// <summary>
        /// The VARIANT result is unwrapped to object, so its managed type depends on what the
        /// native side stores in it.
        /// </summary>
        [DispId(0x37)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetDistancePath([In] double Lat1, [In] double Lon1, [In] double Lat2, [In] double Lon2, [In] int ResType);
        [DispId(0x38)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FindNearestAddress([In] double Lat, [In] double Lon);
        [DispId(0x39)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getObjectTable([In] int ID);
        [DispId(0x3a)]
        void setObjectVisibility([In] int ID, [MarshalAs(UnmanagedType.BStr), In] string visMode);
    }

    /// <summary>
    /// Uses the same default dual layout as IGWControl: load, write and getTable fill the slots
    /// after IDispatch in this order.
    /// </summary>
    [Guid("D61686E3-7BD3-11D3-B4A2-004033280B14"), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual)]
    public interface IGWGraphics
    {
        [DispId(1)]
        void load([MarshalAs(UnmanagedType.BStr), In] string filename);
        [DispId(2)]
        void write([MarshalAs(UnmanagedType.BStr), In] string filename);
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getTable();
    }

    /// <summary>
    /// Declared as dual, matching the type library, so members are called through the vtable after
    /// the IDispatch slots and their declaration order must follow the native interface exactly.
    /// </summary>
    [Guid("84BB8F21-FB50-11D2-A754-00C00CB08F5B"), ComImport, TypeLibType(TypeLibTypeFlags.FDual), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IGWObject
    {
        [DispId(1)]
        int ID { get; }
        [DispId(2)]
        tagGWX_ObjectType Type { get; }
        [DispId(3)]
        string Acronym { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        uint MetricsType { get; }
        /// <summary>
        /// Declared as a method, not a property, so it keeps a single slot between the Acronym and
        /// Attributes getters. Metrics come back both as the VARIANT return and as the paLen
        /// VARIANT out parameter.
        /// </summary>
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Metrics([MarshalAs(UnmanagedType.Struct)] out object paLen);
        [DispId(6)]
        object Attributes { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getLinks([MarshalAs(UnmanagedType.BStr), In] string nameDbf);
        [DispId(8)]
        int Length { get; }
        [DispId(9)]
        int Square { get; }
        [DispId(10)]
        object Links { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        /// <summary>
        /// [In] on these setters is only a marshalling hint, because an int is passed by value
        /// either way.
        /// </summary>
        [DispId(11)]
        int Visible { get; [param: In] set; }
        [DispId(12)]
        int Marked { get; [param: In] set; }
        [DispId(13)]
        int Contoured { get; [param: In] set; }
        [DispId(14)]
        int Twinkling { get; [param: In] set; }
    }

    /// <summary>
    /// Pure IUnknown interface with no DispIds and no IDispatch slots. Its three methods start
    /// right after QueryInterface, AddRef and Release, and this declaration gives no late-bound
    /// route to them.
    /// </summary>
    [Guid("BBC4DE60-D974-11D2-A72A-00C00CB08F5B"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGWProjection
    {
        void Dev2Geo([In] int x, [In] int y, out double Lat, out double Lon);
        void Geo2Dev([In] double Lat, [In] double Lon, out int x, out int y);
        void Dev2GeoString([In] int x, [In] int y, [MarshalAs(UnmanagedType.BStr)] out string Lat, [MarshalAs(UnmanagedType.BStr)] out string Lon);
    }

    /// <summary>
    /// Has the same signatures as IGWProjection under a different IID. Whether a native object
    /// answers to either one is settled only when a cast to it calls QueryInterface.
    /// </summary>
    [Guid("EE91F415-4DE1-4789-9516-63DC1845617C"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGWProjectionAcc
    {
        void Dev2GeoAcc([In] int x, [In] int y, out double Lat, out double Lon);
        void Geo2DevAcc([In] double Lat, [In] double Lon, out int x, out int y);
        void Dev2GeoStringAcc([In] int x, [In] int y, [MarshalAs(UnmanagedType.BStr)] out string Lat, [MarshalAs(UnmanagedType.BStr)] out string Lon);
    }
}
