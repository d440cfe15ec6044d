/*
 * Defines the delegate types for the control's events and a sink class that receives event
 * callbacks from the GWXLib control through COM interop. Each callback is wrapped in an event-args
 * object and passed to the matching Raise method on the parent AxGWControl. Where a callback has
 * out or ref parameters, the sink copies fields back from the args object after the handlers
 * return, so handlers can answer the native control by setting those fields.
 */
namespace AxGWXLib
{
	public delegate void _IGWControlEvents_MouseActionEventHandler(object sender, _IGWControlEvents_MouseActionEvent e);
	public delegate void _IGWControlEvents_SelfDrawEventHandler(object sender, _IGWControlEvents_SelfDrawEvent e);
	public delegate void _IGWControlEvents_SelectEventHandler(object sender, _IGWControlEvents_SelectEvent e);
	public delegate void _IGWControlEvents_KeyboardActionEventHandler(object sender, _IGWControlEvents_KeyboardActionEvent e);
	public delegate void _IGWControlEvents_RouteProgressEventHandler(object sender, _IGWControlEvents_RouteProgressEvent e);
	/// <summary>
	/// The fields are public and writable because DrawCoordGrid reads them back after the handlers
	/// run, so a handler can change the grid spacing, line color and z-order.
	/// </summary>
	public class _IGWControlEvents_DrawCoordGridEvent
	{
		public int deltaLat;
		public int deltaLon;
		public int lineColor;
		public int zOrder;
		public _IGWControlEvents_DrawCoordGridEvent(int deltaLat, int deltaLon, int lineColor, int zOrder)
		{
			this.deltaLat = deltaLat;
			this.deltaLon = deltaLon;
			this.lineColor = lineColor;
			this.zOrder = zOrder;
		}
	}
	public delegate void _IGWControlEvents_DrawCoordGridEventHandler(object sender, _IGWControlEvents_DrawCoordGridEvent e);
	/// <summary>
	/// ClassInterfaceType.None generates no class interface for COM, so COM callers reach this
	/// object only through _IGWControlEvents.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class AxGWControlEventMulticaster : GWXLib._IGWControlEvents
	{
		/// <summary>
		/// The owning control: its Raise methods fire the .NET events, and every callback passes it
		/// as the sender.
		/// </summary>
		private AxGWControl parent;
		public AxGWControlEventMulticaster(AxGWControl parent)
		{
			this.parent = parent;
		}
		public virtual void MouseAction(GWXLib.tagGWX_MouseAction action, int uMsg, int x, int y, out int bHandled)
		{
			_IGWControlEvents_MouseActionEvent e = new _IGWControlEvents_MouseActionEvent(action, uMsg, x, y);
			parent.RaiseOnMouseAction(parent, e);
			// This is read only after the handlers return, so whatever a handler stored in
			// e.bHandled goes back to the caller.
			bHandled = e.bHandled;
		}
		public virtual void SelfDraw(int hDC, int left, int top, int right, int bottom)
		{
			_IGWControlEvents_SelfDrawEvent e = new _IGWControlEvents_SelfDrawEvent(hDC, left, top, right, bottom);
			parent.RaiseOnSelfDraw(parent, e);
		}
		public virtual void Select(double south, double west, double north, double east)
		{
			_IGWControlEvents_SelectEvent e = new _IGWControlEvents_SelectEvent(south, west, north, east);
			parent.RaiseOnSelectEvent(parent, e);
		}
		public virtual void KeyboardAction(GWXLib.GWX_KeyboardAction action, int uMsg, int keyCode, out int bHandled)
		{
			_IGWControlEvents_KeyboardActionEvent e = new _IGWControlEvents_KeyboardActionEvent(action, uMsg, keyCode);
			parent.RaiseOnKeyboardAction(parent, e);
			bHandled = e.bHandled;
		}
		public virtual void RouteProgress(int percentDone, out int canContinue)
		{
			_IGWControlEvents_RouteProgressEvent e = new _IGWControlEvents_RouteProgressEvent(percentDone);
			parent.RaiseOnRouteProgress(parent, e);
			// Whatever value the handlers leave in canContinue is passed back to the caller
			// through the out parameter.
			canContinue = e.canContinue;
		}
		/// <summary>
		/// The incoming values seed the args object, and the fields then overwrite the ref
		/// parameters. For example, a handler that sets e.deltaLat to 10 makes deltaLat 10 for the
		/// caller.
		/// </summary>
		public virtual void DrawCoordGrid(ref int deltaLat, ref int deltaLon, ref int lineColor, ref int zOrder)
		{
			_IGWControlEvents_DrawCoordGridEvent e = new _IGWControlEvents_DrawCoordGridEvent(deltaLat, deltaLon, lineColor, zOrder);
			parent.RaiseOnDrawCoordGrid(parent, e);
			deltaLat = e.deltaLat;
			deltaLon = e.deltaLon;
			lineColor = e.lineColor;
			zOrder = e.zOrder;
		}
	}
}
