using System;
using System.Runtime.InteropServices;

namespace GWXLib {
	/// <summary>
	/// Events raised by the native control are delivered through IDispatch, so each handler is
	/// matched by its DispId rather than by its position in this declaration; changing a DispId
	/// breaks event delivery.
	/// </summary>
	[TypeLibType(0x1000)]
	[Guid("FA7A5EB1-D402-11D2-A719-00C00CB08F5B")]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IGWControlEvents
	{
		/// <summary>MouseAction Event</summary>
		[DispId(1)]
		void MouseAction([In] tagGWX_MouseAction Action, [In] int uMsg, [In] int x, [In] int y, out int bHandled);

		/// <summary>SelfDraw Event</summary>
		/// <param name="hDC">Device Context</param>
		[DispId(2)]
		void SelfDraw([In] int hDC, [In] int left, [In] int top, [In] int right, [In] int bottom);

		/// <summary>Select Event</summary>
		/// <param name="South">Selected area South border Latitude</param>
		/// <param name="West">Selected area West border Longitude</param>
		/// <param name="North">Selected area North border Latitude</param>
		/// <param name="East">Selected area East border Longitude</param>
		[DispId(3)]
		void Select([In] double South, [In] double West, [In] double North, [In] double East);

		/// <summary>KeyboardAction Event</summary>
		[DispId(4)]
		void KeyboardAction([In] GWX_KeyboardAction Action, [In] int uMsg, [In] int KeyCode, out int bHandled);

		/// <summary>RouteProgress Event</summary>
		[DispId(5)]
		void RouteProgress([In] int PercentDone, out int CanContinue);

		/// <summary>DrawCoordGrid Event</summary>
		[DispId(6)]
		void DrawCoordGrid([In, Out] ref int DeltaLat, [In, Out] ref int DeltaLon, [In, Out] ref int LineColor,
			[In, Out] ref int ZOrder);
	}

	/// <summary>MouseAction Event</summary>
	[ComVisible(false)]
	public delegate void _IGWControlEvents_MouseActionEventHandler([In] tagGWX_MouseAction Action, [In] int uMsg,
		[In] int x, [In] int y, out int bHandled);

	/// <summary>SelfDraw Event</summary>
	/// <param name="hDC">Device Context</param>
	[ComVisible(false)]
	public delegate void _IGWControlEvents_SelfDrawEventHandler([In] int hDC, [In] int left, [In] int top, [In] int right,
		[In] int bottom);

	/// <summary>Select Event</summary>
	/// <param name="South">Selected area South border Latitude</param>
	/// <param name="West">Selected area West border Longitude</param>
	/// <param name="North">Selected area North border Latitude</param>
	/// <param name="East">Selected area East border Longitude</param>
	[ComVisible(false)]
	public delegate void _IGWControlEvents_SelectEventHandler([In] double South, [In] double West, [In] double North,
		[In] double East);

	/// <summary>KeyboardAction Event</summary>
	[ComVisible(false)]
	public delegate void _IGWControlEvents_KeyboardActionEventHandler([In] GWX_KeyboardAction Action, [In] int uMsg,
		[In] int KeyCode, out int bHandled);

	/// <summary>RouteProgress Event</summary>
	[ComVisible(false)]
	public delegate void _IGWControlEvents_RouteProgressEventHandler([In] int PercentDone, out int CanContinue);

	/// <summary>DrawCoordGrid Event</summary>
	[ComVisible(false)]
	public delegate void _IGWControlEvents_DrawCoordGridEventHandler([In, Out] ref int DeltaLat, [In, Out] ref int DeltaLon,
		[In, Out] ref int LineColor, [In, Out] ref int ZOrder);

	/// <summary>
	/// The dual layout calls members by vtable slot after the IDispatch slots, so the members must keep
	/// this declaration order; the DispId attributes do not set the slot.
	/// </summary>
	[TypeLibType(0x40)]
	[Guid("BD885540-EAA1-11D2-A748-00C00CB08F5B")]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IGWStringList
	{
		/// <summary>The ItemCount property specifies the number of items within a list</summary>
		[DispId(1)]
		int ItemCount { [DispId(1)] get; }

		/// <summary>The MoveFirst method moves to the first item in the list.</summary>
		[DispId(2)]
		int MoveFirst();

		/// <summary>
		///     The MoveNext method is used to navigate through the list of items. It moves to the next item in the list.
		/// </summary>
		[DispId(3)]
		int MoveNext();

		/// <summary>The Item property specifies the item at the current position within the list</summary>
		[DispId(4)]
		string Item { [DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; }
	}

	/// <summary>Describes mouse actions</summary>
	public enum tagGWX_MouseAction {
		/// <summary>Left mouse button has been clicked</summary>
		GWX_LButtonDown = 0x1,
		/// <summary>Right mouse button has been clicked</summary>
		GWX_RButtonDown = 0x2,
		/// <summary>Left mouse button has been released</summary>
		GWX_LButtonUp = 0x4,
		/// <summary>Right mouse button has been released</summary>
		GWX_RButtonUp = 0x8,
		/// <summary>Mouse move</summary>
		GWX_MouseMove = 0x10,
		/// <summary>Left mouse button double click</summary>
		GWX_LButtonDblClk = 0x20,
		/// <summary>Right mouse button double click</summary>
		GWX_RButtonDblClk = 0x40,
	}

	/// <summary>Describes Map Type Constants</summary>
	public enum tagGWX_MapType {
		/// <summary>
		/// The numeric values are passed to the native component as they stand, so they must not be
		/// renumbered. GWX_MapTypeChart and GWX_MapTypeChart1 are distinct values, 0 and 1.
		/// </summary>
		GWX_MapTypeChart = 0x0,
		/// <summary>
		/// Declared as a separate value from GWX_MapTypeChart, so the two kinds cannot be merged.
		/// </summary>
		GWX_MapTypeChart1 = 0x1,
		/// <summary>
		/// Value 2 is sent unchanged to the native component.
		/// </summary>
		GWX_MapTypePlan = 0x2,
		/// <summary>
		/// Value 3 is the highest map kind declared here.
		/// </summary>
		GWX_MapTypeTopo = 0x3,
	}

	/// <summary>Return type for DBF2Map method</summary>
	public enum tagGWX_DBF2MapResult {
		/// <summary>OK</summary>
		GWX_DBF2Map_Ok = 0x0,
		/// <summary>Map is not attached</summary>
		GWX_DBF2Map_MapNoAttached = 0x1,
		/// <summary>Bad style</summary>
		GWX_DBF2Map_BadStyle = 0x2,
		/// <summary>DBF file not found</summary>
		GWX_DBF2Map_DBFNotFound = 0x3,
		/// <summary>Server error</summary>
		GWX_DBF2Map_ServerError = 0x4,
	}

	/// <summary>Describes object types.</summary>
	public enum tagGWX_ObjectType {
		/// <summary>Object is a map object</summary>
		GWX_GeoObject = 0x0,
		/// <summary>Object is a database object</summary>
		GWX_DBObject = 0x1,
		/// <summary>Object is a graphic object</summary>
		GWX_GraphicObject = 0x2,
		/// <summary>Object is a database graphic object</summary>
		GWX_DBConObject = 0x3,
		/// <summary>Object type is not defined</summary>
		GWX_UnknownObject = -0x1,
	}
}
