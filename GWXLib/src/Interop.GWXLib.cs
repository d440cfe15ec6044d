/*
 * Bridges events raised by a COM object to .NET delegates through the standard COM
 * connection-point mechanism. Each time a handler is added, the event provider creates a new sink
 * helper, registers it with the object's connection point by calling Advise, stores the returned
 * cookie and the handler in the sink, and keeps the sink in a list. When the COM object raises an
 * event, it calls the sink's interface method, which forwards to whichever delegate that sink
 * holds. Removing a handler finds its sink, calls Unadvise with its cookie, and releases the
 * connection point when the last sink is gone. All add and remove calls lock on the provider
 * instance.
 */
namespace GWXLib
{
	/// <summary>
	/// Receives the COM callbacks for one registration. The provider sets exactly one of the six
	/// delegate fields per instance, so each callback below either forwards to that delegate or
	/// does nothing.
	/// </summary>
	[global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	[global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
	public sealed class _IGWControlEvents_SinkHelper : _IGWControlEvents
	{
		/// <summary>
		/// Only the field matching the event this sink was advised for is non-null; the other five
		/// stay null from the constructor.
		/// </summary>
		public _IGWControlEvents_MouseActionEventHandler m_MouseActionDelegate;

		public _IGWControlEvents_SelfDrawEventHandler m_SelfDrawDelegate;

		public _IGWControlEvents_SelectEventHandler m_SelectDelegate;

		public _IGWControlEvents_KeyboardActionEventHandler m_KeyboardActionDelegate;

		public _IGWControlEvents_RouteProgressEventHandler m_RouteProgressDelegate;

		public _IGWControlEvents_DrawCoordGridEventHandler m_DrawCoordGridDelegate;

		/// <summary>
		/// Cookie returned by IConnectionPoint.Advise. The provider passes it back to Unadvise to
		/// disconnect exactly this sink.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// The COM caller supplies result by reference. The handler takes it as out, so it must
		/// assign a value that flows back to the caller. With no handler, result keeps the value
		/// the caller passed in.
		/// </summary>
		public void MouseAction(tagGWX_MouseAction action, int buttons, int x, int y, ref int result)
		{
			if (m_MouseActionDelegate != null)
			{
				m_MouseActionDelegate(action, buttons, x, y, out result);
				return;
			}
		}

		/// <summary>
		/// Forwards the five integers unchanged. Without a handler the call is a no-op.
		/// </summary>
		public void SelfDraw(int value1, int value2, int value3, int value4, int value5)
		{
			if (m_SelfDrawDelegate != null)
			{
				m_SelfDrawDelegate(value1, value2, value3, value4, value5);
				return;
			}
		}

		/// <summary>
		/// Forwards the two coordinate pairs of the selection as doubles. Without a handler the
		/// call is a no-op.
		/// </summary>
		public void Select(double x1, double y1, double x2, double y2)
		{
			if (m_SelectDelegate != null)
			{
				m_SelectDelegate(x1, y1, x2, y2);
				return;
			}
		}

		/// <summary>
		/// Same result contract as MouseAction: the handler must write result, and with no handler
		/// the caller's value is left untouched.
		/// </summary>
		public void KeyboardAction(GWX_KeyboardAction action, int keyCode, int shift, ref int result)
		{
			if (m_KeyboardActionDelegate != null)
			{
				m_KeyboardActionDelegate(action, keyCode, shift, out result);
				return;
			}
		}

		/// <summary>
		/// The handler's out value becomes the result the COM caller reads after reporting
		/// progress. With no handler, result is whatever the caller passed in.
		/// </summary>
		public void RouteProgress(int progress, ref int result)
		{
			if (m_RouteProgressDelegate != null)
			{
				m_RouteProgressDelegate(progress, out result);
				return;
			}
		}

		/// <summary>
		/// All four values are passed through by reference, so a handler can both read the caller's
		/// values and replace them before they return to the COM object.
		/// </summary>
		public void DrawCoordGrid(ref int value1, ref int value2, ref int value3, ref int value4)
		{
			if (m_DrawCoordGridDelegate != null)
			{
				m_DrawCoordGridDelegate(ref value1, ref value2, ref value3, ref value4);
				return;
			}
		}

		/// <summary>
		/// Internal, so only the provider creates sinks. Every delegate starts null and the cookie
		/// starts at 0 until Advise assigns the real one.
		/// </summary>
		internal _IGWControlEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_MouseActionDelegate = null;
			m_SelfDrawDelegate = null;
			m_SelectDelegate = null;
			m_KeyboardActionDelegate = null;
			m_RouteProgressDelegate = null;
			m_DrawCoordGridDelegate = null;
		}
	}

	internal sealed partial class _IGWControlEvents_EventProvider : _IGWControlEvents_Event, global::System.IDisposable
	{
		/// <summary>
		/// Set once by the constructor. Init uses it to look up the connection point each time the
		/// provider goes from no handlers to one.
		/// </summary>
		private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Holds every sink currently advised. It is null before the first add and again after the
		/// last remove, which is why remove methods test it for null.
		/// </summary>
		private global::System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null means no sinks are connected. Add methods use that state to decide whether Init
		/// must run first.
		/// </summary>
		private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Must run under the provider lock with m_ConnectionPointContainer already set. It looks
		/// up the connection point for one event interface and starts an empty sink list, replacing
		/// any earlier one.
		/// </summary>
		private void Init()
		{
			global::System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
			// Interface ID of the event interface whose connection point is requested; the bytes
			// are passed to the Guid constructor as given.
			global::System.Guid riid = new global::System.Guid(new byte[] { 177, 94, 122, 250, 2, 212, 210, 17, 167, 25, 0, 192, 12, 176, 143, 91 });
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out connectionPoint);
			m_ConnectionPoint = (global::System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)connectionPoint;
			m_aEventSinkHelpers = new global::System.Collections.ArrayList();
		}

		/// <summary>
		/// Each add creates its own sink and Advise registration, even for a delegate already
		/// added. Adding the same handler twice leads to two callbacks per event, and it takes two
		/// removes to clear them.
		/// </summary>
		public void add_MouseAction(_IGWControlEvents_MouseActionEventHandler handler)
		{
			// Locking on this serializes every add and remove across all six events, because they
			// share one list and one connection point.
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					// Lazily connects on the first handler, or on the first one after every
					// earlier handler was removed.
					Init();
				}
				global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = new global::GWXLib._IGWControlEvents_SinkHelper();
				int pdwCookie = 0;
				// The connection point may call into the sink as soon as Advise returns. Until the
				// next lines store the handler, such a call finds a null delegate and does
				// nothing.
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_MouseActionDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes at most one registration: the first sink whose MouseAction delegate equals
		/// handler by delegate equality. An unknown handler, or a provider with no sinks, leaves
		/// everything unchanged.
		/// </summary>
		public void remove_MouseAction(_IGWControlEvents_MouseActionEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					// Count is captured before any removal. It bounds the scan and, later, tells
					// whether the sink being removed was the only one.
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						do
						{
							global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = (global::GWXLib._IGWControlEvents_SinkHelper)m_aEventSinkHelpers[index];
							// Skips sinks created for other events, which hold a null MouseAction
							// delegate, and sinks holding a different handler.
							if (sinkHelper.m_MouseActionDelegate == null || !sinkHelper.m_MouseActionDelegate.Equals(handler))
							{
								index++;
								continue;
							}
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							// Example: with one sink, count is 1. After RemoveAt the list is
							// empty, so the connection point is released and both fields are set
							// to null, and the next add calls Init again. With count 3 the
							// connection point stays open.
							if (count <= 1)
							{
								global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							// Stops after the first match, so a handler added twice needs two
							// removes.
							break;
						}
						while (index < count);
					}
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as add_MouseAction, but the new sink carries only the SelfDraw delegate.
		/// </summary>
		public void add_SelfDraw(_IGWControlEvents_SelfDrawEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = new global::GWXLib._IGWControlEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_SelfDrawDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same search-and-disconnect steps as remove_MouseAction, matching on the SelfDraw
		/// delegate.
		/// </summary>
		public void remove_SelfDraw(_IGWControlEvents_SelfDrawEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						do
						{
							global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = (global::GWXLib._IGWControlEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (sinkHelper.m_SelfDrawDelegate == null || !sinkHelper.m_SelfDrawDelegate.Equals(handler))
							{
								index++;
								continue;
							}
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							if (count <= 1)
							{
								global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
						while (index < count);
					}
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as add_MouseAction, but the new sink carries only the Select delegate.
		/// </summary>
		public void add_Select(_IGWControlEvents_SelectEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = new global::GWXLib._IGWControlEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_SelectDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as remove_MouseAction, matching on the Select delegate; the last sink removed
		/// releases the shared connection point.
		/// </summary>
		public void remove_Select(_IGWControlEvents_SelectEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						do
						{
							global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = (global::GWXLib._IGWControlEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (sinkHelper.m_SelectDelegate == null || !sinkHelper.m_SelectDelegate.Equals(handler))
							{
								index++;
								continue;
							}
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							if (count <= 1)
							{
								global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
						while (index < count);
					}
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as add_MouseAction, but the new sink carries only the KeyboardAction
		/// delegate.
		/// </summary>
		public void add_KeyboardAction(_IGWControlEvents_KeyboardActionEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = new global::GWXLib._IGWControlEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_KeyboardActionDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as remove_MouseAction, matching on the KeyboardAction delegate.
		/// </summary>
		public void remove_KeyboardAction(_IGWControlEvents_KeyboardActionEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						do
						{
							global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = (global::GWXLib._IGWControlEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (sinkHelper.m_KeyboardActionDelegate == null || !sinkHelper.m_KeyboardActionDelegate.Equals(handler))
							{
								index++;
								continue;
							}
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							if (count <= 1)
							{
								global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
						while (index < count);
					}
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as add_MouseAction, but the new sink carries only the RouteProgress delegate.
		/// </summary>
		public void add_RouteProgress(_IGWControlEvents_RouteProgressEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = new global::GWXLib._IGWControlEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_RouteProgressDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as remove_MouseAction, matching on the RouteProgress delegate.
		/// </summary>
		public void remove_RouteProgress(_IGWControlEvents_RouteProgressEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						do
						{
							global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = (global::GWXLib._IGWControlEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (sinkHelper.m_RouteProgressDelegate == null || !sinkHelper.m_RouteProgressDelegate.Equals(handler))
							{
								index++;
								continue;
							}
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							if (count <= 1)
							{
								global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
						while (index < count);
					}
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as add_MouseAction, but the new sink carries only the DrawCoordGrid delegate.
		/// </summary>
		public void add_DrawCoordGrid(_IGWControlEvents_DrawCoordGridEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = new global::GWXLib._IGWControlEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_DrawCoordGridDelegate = handler;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same steps as remove_MouseAction, matching on the DrawCoordGrid delegate.
		/// </summary>
		public void remove_DrawCoordGrid(_IGWControlEvents_DrawCoordGridEventHandler handler)
		{
			global::System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						do
						{
							global::GWXLib._IGWControlEvents_SinkHelper sinkHelper = (global::GWXLib._IGWControlEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (sinkHelper.m_DrawCoordGridDelegate == null || !sinkHelper.m_DrawCoordGridDelegate.Equals(handler))
							{
								index++;
								continue;
							}
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							if (count <= 1)
							{
								global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
						while (index < count);
					}
				}
			}
			finally
			{
				global::System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The argument must implement IConnectionPointContainer, or the cast throws
		/// InvalidCastException. No connection is made here; that waits until the first handler is
		/// added.
		/// </summary>
		public _IGWControlEvents_EventProvider(object connectionPointContainer)
		{
			m_ConnectionPointContainer = (global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)connectionPointContainer;
		}

		/// <summary>
		/// Runs the finalization logic directly, then suppresses the finalizer so the garbage
		/// collector does not run it a second time.
		/// </summary>
		public void Dispose()
		{
			Finalize();
			global::System.GC.SuppressFinalize(this);
		}
	}
}
