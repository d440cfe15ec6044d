/*
 * Wraps a COM map control so a Windows Forms form can host it. AxGWControl derives from AxHost,
 * which creates the COM object from the CLSID and then calls AttachInterfaces, and from then on
 * every property and method forwards to the cached IGWControl reference. Each forwarder first
 * checks that reference and throws AxHost.InvalidActiveXStateException while it is null, so no
 * member can be used before the control has been created and attached. Events travel the other
 * way: CreateSink connects an AxGWControlEventMulticaster to the COM object's _IGWControlEvents
 * connection point, and the internal RaiseOn methods invoke the .NET handlers added through the
 * event accessors. The small classes at the end carry event arguments as public fields.
 */
namespace AxGWXLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using GWXLib;

    /// <summary>
    /// DefaultEvent makes MouseAction the event the forms designer wires up by default, and
    /// ClsidAttribute names the COM class that AxHost instantiates; DesignTimeVisible keeps the
    /// control in the designer's component list.
    /// </summary>
    [DesignTimeVisible(true), DefaultEvent("MouseAction"), AxHost.ClsidAttribute("{fa7a5eb0-d402-11d2-a719-00c00cb08f5b}")]
    public class AxGWControl : AxHost
    {
        /// <summary>
        /// Typed view of the hosted COM object; it stays null until AttachInterfaces succeeds, and
        /// every forwarding member below tests it before use.
        /// </summary>
        private IGWControl ocx;
        /// <summary>
        /// Sink object handed to the connection point in CreateSink; keeping it in a field keeps it
        /// referenced for as long as this control holds it.
        /// </summary>
        private AxGWControlEventMulticaster eventMulticaster;
        /// <summary>
        /// Handle for the advise connection made in CreateSink and broken in DetachSink; it is
        /// still null if CreateSink threw before the cookie was created.
        /// </summary>
        private ConnectionPointCookie cookie;
        /// <summary>
        /// This field and the five below hold the combined handler list for one event each; null
        /// means no handler is subscribed, which the matching RaiseOn method checks before
        /// invoking.
        /// </summary>
        private _IGWControlEvents_MouseActionEventHandler _IGWControlEvents_MouseActionEvent;
        private _IGWControlEvents_SelfDrawEventHandler _IGWControlEvents_SelfDrawEvent;
        private _IGWControlEvents_SelectEventHandler _IGWControlEvents_SelectEvent;
        private _IGWControlEvents_KeyboardActionEventHandler _IGWControlEvents_KeyboardActionEvent;
        private _IGWControlEvents_RouteProgressEventHandler _IGWControlEvents_RouteProgressEvent;
        private _IGWControlEvents_DrawCoordGridEventHandler _IGWControlEvents_DrawCoordGridEvent;

        /// <summary>
        /// The CLSID passed to AxHost here is the same one the ClsidAttribute carries; AxHost uses
        /// it to create the COM object, so the two must stay identical.
        /// </summary>
        public AxGWControl() : base("fa7a5eb0-d402-11d2-a719-00c00cb08f5b")
        {
        }

        /// <summary>
        /// DispId ties the property to the dispatch member of the COM interface, and the Hidden
        /// setting stops the designer from writing the value into generated initialization code, so
        /// it is only ever set at run time.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(1)]
        public virtual string MapName
        {
            get
            {
                // Hit when the property is read before the COM object is attached, for example
                // before the control's handle exists, or after AttachInterfaces failed its cast.
                if (this.ocx == null)
                {
                    // The exception names the member and says it was a property read, so the
                    // message tells which access failed.
                    throw new AxHost.InvalidActiveXStateException("MapName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MapName;
            }
            set
            {
                if (this.ocx == null)
                {
                    // Same guard as the getter but reported as a PropertySet, so a failed write
                    // can be told apart from a failed read.
                    throw new AxHost.InvalidActiveXStateException("MapName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MapName = value;
            }
        }

        /// <summary>
        /// Double value passed straight through in both directions; no range check is made on this
        /// side.
        /// </summary>
        [DispId(2), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double CurScale
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurScale", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CurScale;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurScale", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CurScale = value;
            }
        }

        /// <summary>
        /// Integer flag forwarded unchanged; any value, not only 0 or 1, reaches the COM object.
        /// </summary>
        [DispId(5), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int InfoTooltip
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("InfoTooltip", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.InfoTooltip;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("InfoTooltip", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.InfoTooltip = value;
            }
        }

        /// <summary>
        /// Read-only: there is no setter, so assigning this property does not compile.
        /// </summary>
        [DispId(6), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MapAttached
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MapAttached", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MapAttached;
            }
        }

        /// <summary>
        /// Returned as a plain object from the COM call; the caller must cast it to whatever the
        /// COM object actually hands back.
        /// </summary>
        [DispId(10), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object DBFLoadedList
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DBFLoadedList", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DBFLoadedList;
            }
        }

        /// <summary>
        /// Uses the GWX_MouseType enum from GWXLib; the value is forwarded without checking that it
        /// is a defined member.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x17)]
        public virtual GWX_MouseType mouseLeftType
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("mouseLeftType", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.mouseLeftType;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("mouseLeftType", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.mouseLeftType = value;
            }
        }

        /// <summary>
        /// Same enum and pattern as mouseLeftType, but for the right button's setting.
        /// </summary>
        [DispId(0x18), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual GWX_MouseType mouseRightType
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("mouseRightType", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.mouseRightType;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("mouseRightType", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.mouseRightType = value;
            }
        }

        /// <summary>
        /// Double forwarded unchanged in both directions.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(40)]
        public virtual double CurAngle
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurAngle", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CurAngle;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurAngle", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CurAngle = value;
            }
        }

        /// <summary>
        /// Integer forwarded unchanged; this wrapper ties it to nothing else, including the
        /// DrawCoordGrid event.
        /// </summary>
        [DispId(0x29), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int CoordGrid
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CoordGrid", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CoordGrid;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CoordGrid", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CoordGrid = value;
            }
        }

        /// <summary>
        /// Integer forwarded unchanged in both directions.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x2a)]
        public virtual int SmoothDrawing
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SmoothDrawing", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SmoothDrawing;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SmoothDrawing", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SmoothDrawing = value;
            }
        }

        /// <summary>
        /// Integer forwarded to the COM object; it is a separate member from any scroll setting on
        /// the .NET Control base.
        /// </summary>
        [DispId(0x2b), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ScrollBars
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ScrollBars", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ScrollBars;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ScrollBars", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ScrollBars = value;
            }
        }

        [DispId(0x2c), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ClientEdge
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ClientEdge", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ClientEdge;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ClientEdge", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ClientEdge = value;
            }
        }

        [DispId(0x2d), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int QuickRedraw
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("QuickRedraw", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.QuickRedraw;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("QuickRedraw", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.QuickRedraw = value;
            }
        }

        /// <summary>
        /// GWX_ProjectionType enum value forwarded in both directions without validation.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x2e)]
        public virtual GWX_ProjectionType Projection
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Projection", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Projection;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Projection", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Projection = value;
            }
        }

        /// <summary>
        /// Read-only like MapAttached and DBFLoadedList, and untyped, so callers cast the result.
        /// </summary>
        [DispId(0x2f), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object LoadedMaps
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LoadedMaps", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LoadedMaps;
            }
        }

        /// <summary>
        /// Custom accessors in place of a field-like event. Synchronized on an instance accessor
        /// locks this object, so concurrent add and remove calls cannot lose a handler.
        /// Delegate.Combine on a null field just returns the new handler; Delegate.Remove of the
        /// last handler returns null; removing a handler that was never added leaves the list
        /// unchanged.
        /// </summary>
        public event _IGWControlEvents_MouseActionEventHandler MouseAction
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._IGWControlEvents_MouseActionEvent = (_IGWControlEvents_MouseActionEventHandler) Delegate.Combine(this._IGWControlEvents_MouseActionEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._IGWControlEvents_MouseActionEvent = (_IGWControlEvents_MouseActionEventHandler) Delegate.Remove(this._IGWControlEvents_MouseActionEvent, value);
            }
        }

        /// <summary>
        /// Same add and remove pattern as MouseAction, storing into the SelfDraw backing field.
        /// </summary>
        public event _IGWControlEvents_SelfDrawEventHandler SelfDraw
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._IGWControlEvents_SelfDrawEvent = (_IGWControlEvents_SelfDrawEventHandler) Delegate.Combine(this._IGWControlEvents_SelfDrawEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._IGWControlEvents_SelfDrawEvent = (_IGWControlEvents_SelfDrawEventHandler) Delegate.Remove(this._IGWControlEvents_SelfDrawEvent, value);
            }
        }

        /// <summary>
        /// The public event is named SelectEvent, not Select, while its backing field and raise
        /// method follow the usual pattern.
        /// </summary>
        public event _IGWControlEvents_SelectEventHandler SelectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._IGWControlEvents_SelectEvent = (_IGWControlEvents_SelectEventHandler) Delegate.Combine(this._IGWControlEvents_SelectEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._IGWControlEvents_SelectEvent = (_IGWControlEvents_SelectEventHandler) Delegate.Remove(this._IGWControlEvents_SelectEvent, value);
            }
        }

        /// <summary>
        /// Same pattern, for KeyboardAction handlers.
        /// </summary>
        public event _IGWControlEvents_KeyboardActionEventHandler KeyboardAction
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._IGWControlEvents_KeyboardActionEvent = (_IGWControlEvents_KeyboardActionEventHandler) Delegate.Combine(this._IGWControlEvents_KeyboardActionEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._IGWControlEvents_KeyboardActionEvent = (_IGWControlEvents_KeyboardActionEventHandler) Delegate.Remove(this._IGWControlEvents_KeyboardActionEvent, value);
            }
        }

        /// <summary>
        /// Same pattern, for RouteProgress handlers.
        /// </summary>
        public event _IGWControlEvents_RouteProgressEventHandler RouteProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._IGWControlEvents_RouteProgressEvent = (_IGWControlEvents_RouteProgressEventHandler) Delegate.Combine(this._IGWControlEvents_RouteProgressEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._IGWControlEvents_RouteProgressEvent = (_IGWControlEvents_RouteProgressEventHandler) Delegate.Remove(this._IGWControlEvents_RouteProgressEvent, value);
            }
        }

        /// <summary>
        /// Same pattern, for DrawCoordGrid handlers.
        /// </summary>
        public event _IGWControlEvents_DrawCoordGridEventHandler DrawCoordGrid
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._IGWControlEvents_DrawCoordGridEvent = (_IGWControlEvents_DrawCoordGridEventHandler) Delegate.Combine(this._IGWControlEvents_DrawCoordGridEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._IGWControlEvents_DrawCoordGridEvent = (_IGWControlEvents_DrawCoordGridEventHandler) Delegate.Remove(this._IGWControlEvents_DrawCoordGridEvent, value);
            }
        }

        /// <summary>
        /// Takes two latitude and longitude pairs plus an integer result selector and returns an
        /// untyped object; the guard reports MethodInvoke since this is a method call.
        /// </summary>
        public virtual object GetDistancePath(double lat1, double lon1, double lat2, double lon2, int resType)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetDistancePath", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetDistancePath(lat1, lon1, lat2, lon2, resType);
        }

        /// <summary>
        /// Returns the COM object's string for the given latitude and longitude as is.
        /// </summary>
        public virtual string FindNearestAddress(double lat, double lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("FindNearestAddress", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FindNearestAddress(lat, lon);
        }

        /// <summary>
        /// Looks up by integer ID; the result comes back as an untyped object.
        /// </summary>
        public virtual object getObjectTable(int iD)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getObjectTable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getObjectTable(iD);
        }

        /// <summary>
        /// Forwards an integer ID and a visibility string; nothing is checked on this side.
        /// </summary>
        public virtual void setObjectVisibility(int iD, string visMode)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("setObjectVisibility", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setObjectVisibility(iD, visMode);
        }

        /// <summary>
        /// Pairs with GetGeoCenter below, which reads back the same two values as out parameters.
        /// </summary>
        public virtual void SetGeoCenter(double lat, double lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetGeoCenter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGeoCenter(lat, lon);
        }

        /// <summary>
        /// When the guard throws, the out arguments are never assigned, so a caller must not rely
        /// on them after catching the exception.
        /// </summary>
        public virtual void GetGeoCenter(out double lat, out double lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetGeoCenter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetGeoCenter(out lat, out lon);
        }

        /// <summary>
        /// Takes no arguments and returns nothing; all of its effect is inside the COM object.
        /// </summary>
        public virtual void Overview()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Overview", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Overview();
        }

        /// <summary>
        /// Takes a file path and a style string and returns the tagGWX_DBF2MapResult the COM call
        /// produces.
        /// </summary>
        public virtual tagGWX_DBF2MapResult DBF2Map(string dBFPathName, string style)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("DBF2Map", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DBF2Map(dBFPathName, style);
        }

        /// <summary>
        /// Forwards the name string to the COM object unchanged.
        /// </summary>
        public virtual void DeleteDBF(string dBFName)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("DeleteDBF", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.DeleteDBF(dBFName);
        }

        /// <summary>
        /// Returns an untyped object for a single latitude and longitude; GetInfoRect and
        /// GetInfoPolygon below take an area instead.
        /// </summary>
        public virtual object GetInfo(double lat, double lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetInfo(lat, lon);
        }

        /// <summary>
        /// Passes a free-form string and returns an untyped object.
        /// </summary>
        public virtual object Search(string context)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Search", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Search(context);
        }

        /// <summary>
        /// Returns an integer from the COM call and fills latitude and longitude through out
        /// parameters.
        /// </summary>
        public virtual int SearchAddress(string address, out double lat, out double lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SearchAddress", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SearchAddress(address, out lat, out lon);
        }

        /// <summary>
        /// Bounds are ordered south, west, north, east, the same order as the fields of
        /// _IGWControlEvents_SelectEvent.
        /// </summary>
        public virtual object GetInfoRect(double south, double west, double north, double east)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetInfoRect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetInfoRect(south, west, north, east);
        }

        /// <summary>
        /// Both arguments are plain integers passed through; select is not reduced to a bool here.
        /// </summary>
        public virtual void selectObject(int iD, int select)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("selectObject", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.selectObject(iD, select);
        }

        /// <summary>
        /// Declared virtual without override, so it hides Control.Refresh: a call through a
        /// Control-typed reference runs the base method and never reaches the COM object.
        /// </summary>
        public virtual void Refresh()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Refresh", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Refresh();
        }

        /// <summary>
        /// Takes no arguments and returns an untyped object.
        /// </summary>
        public virtual object getAliasCodes()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getAliasCodes", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getAliasCodes();
        }

        /// <summary>
        /// Companion of getAliasCodes with the same signature, forwarding to the attributes call.
        /// </summary>
        public virtual object getAliasAttributes()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getAliasAttributes", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getAliasAttributes();
        }

        /// <summary>
        /// Same integer ID parameter as getObjectTable, returning an untyped object.
        /// </summary>
        public virtual object getObject(int iD)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getObject", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getObject(iD);
        }

        /// <summary>
        /// Returns the COM object's string unchanged.
        /// </summary>
        public virtual string getModulePath()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getModulePath", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getModulePath();
        }

        /// <summary>
        /// Four out parameters are filled by one COM call; two of them are untyped objects the
        /// caller must cast.
        /// </summary>
        public virtual void getMapInfo(out tagGWX_MapType typeMap, out int scale, out object paGeoFrame, out object paMetreFrame)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getMapInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.getMapInfo(out typeMap, out scale, out paGeoFrame, out paMetreFrame);
        }

        /// <summary>
        /// Accepts an untyped coord object and returns an integer; the shape of coord is up to the
        /// COM side.
        /// </summary>
        public virtual int getMeasure(object coord)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getMeasure", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getMeasure(coord);
        }

        /// <summary>
        /// Takes no arguments and returns an untyped object.
        /// </summary>
        public virtual object getUnloaderDBF()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getUnloaderDBF", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getUnloaderDBF();
        }

        /// <summary>
        /// Returns the integer from the COM call to the caller unchanged.
        /// </summary>
        public virtual int showAddress(string address)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("showAddress", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.showAddress(address);
        }

        /// <summary>
        /// Polygon passed as an untyped object together with an integer mode.
        /// </summary>
        public virtual object GetInfoPolygon(object paPolygon, int mode)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetInfoPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetInfoPolygon(paPolygon, mode);
        }

        /// <summary>
        /// Bounds here are ordered north, west, south, east, which is not the order GetInfoRect
        /// uses; swapping them silently passes the wrong edges.
        /// </summary>
        public virtual void getBitmap(string sFileName, double north, double west, double south, double east, int pixWidth, int pixHeight, int nFontSize)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getBitmap", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.getBitmap(sFileName, north, west, south, east, pixWidth, pixHeight, nFontSize);
        }

        /// <summary>
        /// Read side of a pair with exploreApply below.
        /// </summary>
        public virtual object getExplore()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getExplore", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getExplore();
        }

        /// <summary>
        /// Forwards a name, an integer and a type string as is.
        /// </summary>
        public virtual void exploreApply(string name, int set, string type)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("exploreApply", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.exploreApply(name, set, type);
        }

        /// <summary>
        /// Same shape as getExplore, for its Db variant.
        /// </summary>
        public virtual object getExploreDb()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("getExploreDb", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.getExploreDb();
        }

        /// <summary>
        /// Same parameters as exploreApply, forwarded to the Db variant.
        /// </summary>
        public virtual void exploreDbApply(string name, int set, string type)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("exploreDbApply", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.exploreDbApply(name, set, type);
        }

        /// <summary>
        /// Forwards the string to the COM object unchanged.
        /// </summary>
        public virtual void setPassWord(string pw)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("setPassWord", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setPassWord(pw);
        }

        /// <summary>
        /// Takes latitude and longitude in and returns two integers through out parameters.
        /// </summary>
        public virtual void Geo2Dev(double lat, double lon, out int x, out int y)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Geo2Dev", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Geo2Dev(lat, lon, out x, out y);
        }

        /// <summary>
        /// Same inputs as Dev2Geo but both outputs come back as strings.
        /// </summary>
        public virtual void Dev2GeoString(int x, int y, out string lat, out string lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Dev2GeoString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Dev2GeoString(x, y, out lat, out lon);
        }

        /// <summary>
        /// Reverse direction of Geo2Dev: two integers in, latitude and longitude out.
        /// </summary>
        public virtual void Dev2Geo(int x, int y, out double lat, out double lon)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Dev2Geo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Dev2Geo(x, y, out lat, out lon);
        }

        /// <summary>
        /// Returns a GWX_Errors value; note the argument order is map then lookup.
        /// </summary>
        public virtual GWX_Errors AddMap(string mapName, string lookupName)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddMap", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AddMap(mapName, lookupName);
        }

        /// <summary>
        /// Forwards the map name; returns nothing.
        /// </summary>
        public virtual void RemoveMap(string mapName)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("RemoveMap", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveMap(mapName);
        }

        /// <summary>
        /// Argument order is lookup then map, the reverse of AddMap, so a call written by analogy
        /// with AddMap swaps the names.
        /// </summary>
        public virtual int SetLookup(string lookupName, string mapName)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetLookup", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetLookup(lookupName, mapName);
        }

        /// <summary>
        /// Takes one name string and returns an untyped object.
        /// </summary>
        public virtual object GetAvailableLookups(string mapOrCodifierName)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetAvailableLookups", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetAvailableLookups(mapOrCodifierName);
        }

        /// <summary>
        /// Takes a command string, a style string and an untyped table object, and returns a
        /// GWX_Errors value.
        /// </summary>
        public virtual GWX_Errors Table2Map(string loadCmd, string style, object pTable)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Table2Map", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Table2Map(loadCmd, style, pTable);
        }

        /// <summary>
        /// Returns an untyped object; callers cast it to the expected interface.
        /// </summary>
        public virtual object CreateGWTable()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("CreateGWTable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateGWTable();
        }

        /// <summary>
        /// Takes a map name and returns an untyped object.
        /// </summary>
        public virtual object CreateGWRoute(string mapName)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("CreateGWRoute", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateGWRoute(mapName);
        }

        /// <summary>
        /// AxHost calls this once the COM object exists. The multicaster is built with a reference
        /// to this control, then the cookie advises it on the _IGWControlEvents connection point.
        /// Any exception is swallowed, so on failure the control keeps working but no event reaches
        /// the .NET handlers and the cookie stays null.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxGWControlEventMulticaster(this);
                // The multicaster must exist before this line because it is the sink being
                // registered.
                this.cookie = new ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(_IGWControlEvents));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// If CreateSink failed, the cookie is null and Disconnect throws a NullReferenceException,
        /// which this catch absorbs, so detaching then does nothing.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GetOcx returns the underlying COM object; if the cast to IGWControl fails the exception
        /// is swallowed, the field stays null, and every forwarding member then throws
        /// InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = (IGWControl) base.GetOcx();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With no subscribers the field is null and nothing is called. Otherwise the handlers run
        /// synchronously on the calling thread in the order they were added; an exception from one
        /// stops the later ones and propagates to the caller.
        /// </summary>
        internal void RaiseOnMouseAction(object sender, _IGWControlEvents_MouseActionEvent e)
        {
            if (this._IGWControlEvents_MouseActionEvent != null)
            {
                this._IGWControlEvents_MouseActionEvent(sender, e);
            }
        }

        /// <summary>
        /// Same null check and synchronous invocation as RaiseOnMouseAction.
        /// </summary>
        internal void RaiseOnSelfDraw(object sender, _IGWControlEvents_SelfDrawEvent e)
        {
            if (this._IGWControlEvents_SelfDrawEvent != null)
            {
                this._IGWControlEvents_SelfDrawEvent(sender, e);
            }
        }

        /// <summary>
        /// Same pattern, invoking the SelectEvent handlers.
        /// </summary>
        internal void RaiseOnSelectEvent(object sender, _IGWControlEvents_SelectEvent e)
        {
            if (this._IGWControlEvents_SelectEvent != null)
            {
                this._IGWControlEvents_SelectEvent(sender, e);
            }
        }

        /// <summary>
        /// Same pattern, invoking the KeyboardAction handlers.
        /// </summary>
        internal void RaiseOnKeyboardAction(object sender, _IGWControlEvents_KeyboardActionEvent e)
        {
            if (this._IGWControlEvents_KeyboardActionEvent != null)
            {
                this._IGWControlEvents_KeyboardActionEvent(sender, e);
            }
        }

        /// <summary>
        /// Same pattern, invoking the RouteProgress handlers.
        /// </summary>
        internal void RaiseOnRouteProgress(object sender, _IGWControlEvents_RouteProgressEvent e)
        {
            if (this._IGWControlEvents_RouteProgressEvent != null)
            {
                this._IGWControlEvents_RouteProgressEvent(sender, e);
            }
        }

        /// <summary>
        /// Same pattern, invoking the DrawCoordGrid handlers.
        /// </summary>
        internal void RaiseOnDrawCoordGrid(object sender, _IGWControlEvents_DrawCoordGridEvent e)
        {
            if (this._IGWControlEvents_DrawCoordGridEvent != null)
            {
                this._IGWControlEvents_DrawCoordGridEvent(sender, e);
            }
        }
    }

    /// <summary>
    /// Argument object for MouseAction. It is a class, so every handler receives the same instance
    /// and a change one handler makes to a field is visible to later handlers and to whoever
    /// created it.
    /// </summary>
    public class _IGWControlEvents_MouseActionEvent
    {
        public tagGWX_MouseAction action;
        public int uMsg;
        public int x;
        public int y;
        /// <summary>
        /// Starts at 0 and the constructor never sets it, so it stays 0 unless a handler assigns
        /// it.
        /// </summary>
        public int bHandled = 0;

        public _IGWControlEvents_MouseActionEvent(tagGWX_MouseAction action, int uMsg, int x, int y)
        {
            this.action = action;
            this.uMsg = uMsg;
            this.x = x;
            this.y = y;
        }
    }

    public class _IGWControlEvents_SelfDrawEvent
    {
        /// <summary>
        /// Integer values copied unchanged from the constructor; no conversion happens on this
        /// side.
        /// </summary>
        public int hDC;
        /// <summary>
        /// The four edges are stored exactly as given; nothing here checks that left is not greater
        /// than right or top not greater than bottom.
        /// </summary>
        public int left;
        public int top;
        public int right;
        public int bottom;

        public _IGWControlEvents_SelfDrawEvent(int hDC, int left, int top, int right, int bottom)
        {
            this.hDC = hDC;
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    public class _IGWControlEvents_SelectEvent
    {
        /// <summary>
        /// Bounds in the same south, west, north, east order that GetInfoRect takes.
        /// </summary>
        public double south;
        public double west;
        public double north;
        public double east;

        public _IGWControlEvents_SelectEvent(double south, double west, double north, double east)
        {
            this.south = south;
            this.west = west;
            this.north = north;
            this.east = east;
        }
    }

    public class _IGWControlEvents_KeyboardActionEvent
    {
        /// <summary>
        /// Carries the GWX_KeyboardAction value together with the raw integer message and key code.
        /// </summary>
        public GWX_KeyboardAction action;
        public int uMsg;
        public int keyCode;
        /// <summary>
        /// Like the mouse event's flag, it starts at 0 and only a handler can change it.
        /// </summary>
        public int bHandled = 0;

        public _IGWControlEvents_KeyboardActionEvent(GWX_KeyboardAction action, int uMsg, int keyCode)
        {
            this.action = action;
            this.uMsg = uMsg;
            this.keyCode = keyCode;
        }
    }

    public class _IGWControlEvents_RouteProgressEvent
    {
        /// <summary>
        /// Stored as given; no clamp to a 0 to 100 range is applied here.
        /// </summary>
        public int percentDone;
        /// <summary>
        /// Not set by the constructor, so it starts at 0 and keeps that value unless a handler
        /// writes to it.
        /// </summary>
        public int canContinue;

        public _IGWControlEvents_RouteProgressEvent(int percentDone)
        {
            this.percentDone = percentDone;
        }
    }
}
