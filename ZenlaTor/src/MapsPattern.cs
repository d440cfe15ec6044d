/*
 * Routes map commands from the main window to whichever kind of map window is open. Each public
 * static method compares the exact runtime type of the given Form with IngitForm, WinGISForm,
 * GMForm, GMO_Form and ImgForm, casts it, and passes the arguments unchanged to the matching
 * static helper class. The class keeps no fields, so calls are independent and can come in any
 * order. LoadMap creates and shows these windows as MDI children, loads the chosen file into them
 * and paints the main form's user objects. Every method except clearTaskSlice's counterpart
 * clearTraceSlice catches its own exceptions and reports them through MainForm.OnError, so callers
 * normally see no throw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using gisOverlay;

namespace ZenlaTor
{
  /// <summary>
  /// Static and stateless: nothing is cached between calls, so the window passed in is the only
  /// context each method has. The helper classes are reached only through the branches below.
  /// </summary>
  public static class MapsPattern
  {
    /// <summary>
    /// Opens a map window as an MDI child of parentForm. A null dialog produces an empty
    /// WinGISForm; otherwise the chosen file's extension selects the window type and the loader.
    /// Every successful path ends by painting parentForm.UserObjectsList on the new window, so user
    /// objects appear on each freshly opened map without a separate call.
    /// </summary>
    public static void LoadMap(MainForm parentForm, OpenFileDialog openDialog)
    {
      try
      {
        // Runs before any window is created, so it happens even when the extension turns out to be
        // unsupported or loading later fails.
        parentForm.checkUserObjectsList(false);
        // A null dialog is the "new map" request, not an error; no file is read on this path.
        if (openDialog == null)
        {
          WinGISForm newForm = new WinGISForm();
          newForm.MdiParent = parentForm;
          // The blank map gets a fixed caption, because there is no file name to show as in the
          // switch cases below.
          newForm.Text = "Новая карта";
          newForm.MainMap.MultilineLabels = false;
          newForm.Show();
          PaintUserObjects(newForm, parentForm.UserObjectsList);
        }
        else
        {
          // The extension is lower-cased, so "Map.GM" and "map.gm" reach the same case. An
          // extension not listed in the switch matches no case, and the method returns without
          // opening anything.
          String ext = Path.GetExtension(openDialog.FileName).ToLower();
          // ".gem" files are renamed to ".chart" here, so they open through exactly the same
          // IngitForm path.
          if (ext == ".gem")  ext = ".chart";

          switch (ext)
          {
            case ".chart":
              IngitForm ngForm = new IngitForm();
              ngForm.MdiParent = parentForm;
              ngForm.Text = Path.GetFileNameWithoutExtension(openDialog.FileName);
              // In each case the window is shown before the file is loaded into it, so a load
              // error leaves an empty but visible window.
              ngForm.Show();
              IngitClass.LoadMap(ngForm, openDialog.FileName);
              PaintUserObjects(ngForm, parentForm.UserObjectsList);
              break;
            case ".gm":
              GMForm gmForm = new GMForm();
              gmForm.MdiParent = parentForm;
              gmForm.Text = Path.GetFileNameWithoutExtension(openDialog.FileName);
              gmForm.Show();
              GMClass.LoadMap(gmForm, openDialog.FileName);
              PaintUserObjects(gmForm, parentForm.UserObjectsList);
              break;
            case ".fm2":
              WinGISForm newForm = new WinGISForm();
              newForm.MdiParent = parentForm;
              newForm.Text = Path.GetFileNameWithoutExtension(openDialog.FileName);
              newForm.MainMap.MultilineLabels = false;
              newForm.Show();
              // The .fm2 path differs from the other two: the file is deserialized here into a
              // WinGisMapClass, attached to the form as CurrentMap with MapPath set to the file,
              // and only then passed to WinGISClass.LoadMap, so the map object is already on the
              // form during that call.
              WinGisMapClass WMC = new WinGisMapClass();
              WMC.Deserialize(openDialog.FileName);
              newForm.CurrentMap = WMC;
              newForm.CurrentMap.MapPath = openDialog.FileName;
              WinGISClass.LoadMap(newForm, WMC);
              PaintUserObjects(newForm, parentForm.UserObjectsList);
              break;
          }
          
        }
        
      }
      catch (Exception e)
      {
        // Any failure, including a missing or unreadable file, is reported here; a window already
        // shown before the failure stays open.
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Exact type equality (GetType() == typeof) means a subclass of one of these forms matches no
    /// branch and the call does nothing. The ifs are not chained with else, but at most one can be
    /// true for a given form. GMO_Form windows are not zoomed here.
    /// </summary>
    public static void ZoomIn(Form form)
    {
      try
      {        
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ZoomIn((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ZoomIn((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ZoomIn((GMForm)form);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.ZoomIn((ImgForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Handles the same four window types as ZoomIn; a GMO_Form or any other window is left
    /// unchanged.
    /// </summary>
    public static void ZoomOut(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ZoomOut((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ZoomOut((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ZoomOut((GMForm)form);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.ZoomOut((ImgForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Rectangle zoom is dispatched only for IngitForm; for every other window type the call
    /// returns without effect.
    /// </summary>
    public static void ZoomInRect(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ZoomInRect((IngitForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Pan mode is forwarded for IngitForm, WinGISForm, GMForm and ImgForm; GMO_Form has no branch.
    /// </summary>
    public static void Pan(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.Pan((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.Pan((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.Pan((GMForm)form);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.Pan((ImgForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Selection is forwarded for the same four types as Pan; any other window is ignored.
    /// </summary>
    public static void Select(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.Select((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.Select((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.Select((GMForm)form);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.Select((ImgForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Forwarded only for GMForm windows; every other type returns without doing anything.
    /// </summary>
    public static void Address(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.Address((GMForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Draws the given object groups on any of the five window types, GMO_Form and ImgForm
    /// included. Groups is passed as received; a null value reaches the helper unchanged.
    /// </summary>
    public static void PaintObjects(Form form, FM_Library.fmObjectGroupsGroup Groups)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
		      IngitClass.PaintObjects((IngitForm)form, Groups);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintObjects((WinGISForm)form, Groups);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.PaintObjects((GMForm)form, Groups);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.PaintObjects((GMO_Form)form, Groups);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.PaintObjects((ImgForm)form, Groups);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// A null list returns before dispatch, so the helpers never get null from here. ImgForm has no
    /// branch, so image windows receive no user objects. LoadMap calls this after each window it
    /// opens.
    /// </summary>
    public static void PaintUserObjects(Form form,List<FM_Library.UserObjectClass> userObjects)
    {
      try
      {
        if (form == null) return;
        if (userObjects == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.PaintUserObjects((IngitForm)form, userObjects);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintUserObjects((WinGISForm)form, userObjects);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.PaintUserObjects((GMForm)form, userObjects);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.PaintUserObjects((GMO_Form)form, userObjects);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Removes one object, identified by ObjUid, from the four map types; ImgForm is not handled.
    /// </summary>
    public static void removeObject(Form form, long ObjUid)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.removeObject((IngitForm)form, ObjUid);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.removeObject((WinGISForm)form, ObjUid);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.removeObject((GMForm)form, ObjUid);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.removeObject((GMO_Form)form, ObjUid);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Same four types as removeObject. Unlike the other dispatchers in this class, errors are
    /// reported with false as OnError's second argument.
    /// </summary>
    public static void removeAllObject(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.removeAllObject((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.removeAllObject((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.removeAllObject((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.removeAllObject((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, false);
      }
    }
    /// <summary>
    /// The WinGISForm helper is named PaintTraceOnMap while the other four are named PaintTrace;
    /// all receive the point list, the object and the line colour as given.
    /// </summary>
    public static void PaintTraceOnMap(Form form, List<FM_Library.fmTrackPoint> TraceInfo, FM_Library.fmObject obj, Color LineColor)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
		IngitClass.PaintTrace((IngitForm)form, TraceInfo, obj,LineColor);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintTraceOnMap((WinGISForm)form, TraceInfo, obj, LineColor);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.PaintTrace((GMForm)form, TraceInfo, obj, LineColor);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.PaintTrace((GMO_Form)form, TraceInfo, obj, LineColor);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.PaintTrace((ImgForm)form, TraceInfo, obj, LineColor);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Also called internally by ShowCheckFeature, addTaskWay, showSensorActivity and showBusRoute
    /// after drawing. Because it catches its own exceptions, a failed centering is reported here
    /// and never reaches those callers' catch blocks. Latitude comes before longitude.
    /// </summary>
    public static void SetMapCenter(Form form, double lat, double lon)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.SetMapCenter((IngitForm)form, lat, lon);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.SetMapCenter((WinGISForm)form, lat, lon);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.SetMapCenter((GMForm)form, lat, lon);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.SetMapCenter((GMO_Form)form, lat, lon);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.SetMapCenter((ImgForm)form, lat, lon);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Run first by SetObservableObject and RemoveObservableObject. Its own catch means an error
    /// while clearing is reported but does not stop those methods from continuing with their own
    /// dispatch.
    /// </summary>
    public static void ClearTrace(Form form, long ObjId)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
		IngitClass.ClearTrace((IngitForm)form,ObjId);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ClearTrace((WinGISForm)form,ObjId);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ClearTrace((GMForm)form, ObjId);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ClearTrace((GMO_Form)form, ObjId);
        }
        if (form.GetType() == typeof(ImgForm))
        {
          ImgClass.ClearTrace((ImgForm)form, ObjId);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// The helpers used are named PaintAlarmZone; the feature is forwarded for IngitForm,
    /// WinGISForm, GMForm and GMO_Form.
    /// </summary>
    public static void paintAlarmFeature(Form form, FM_Library.fmAlarmFeature feat)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.PaintAlarmZone((IngitForm)form, feat);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintAlarmZone((WinGISForm)form, feat);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.PaintAlarmZone((GMForm)form, feat);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.PaintAlarmZone((GMO_Form)form, feat);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Forwards an agro zone to the helpers' PaintAgroZone for the same four map types as
    /// paintAlarmFeature.
    /// </summary>
    public static void paintAgroZone(Form form, FM_Library.fmAgroZone feat)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.PaintAgroZone((IngitForm)form, feat);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintAgroZone((WinGISForm)form, feat);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.PaintAgroZone((GMForm)form, feat);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.PaintAgroZone((GMO_Form)form, feat);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Passes the alarm feature to closeAlarmFeature on the four map types; ImgForm and other
    /// windows are ignored.
    /// </summary>
    public static void closeAlarmFeature(Form form,FM_Library.fmAlarmFeature Feature)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.closeAlarmFeature((IngitForm)form, Feature);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.closeAlarmFeature((WinGISForm)form, Feature);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.closeAlarmFeature((GMForm)form, Feature);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.closeAlarmFeature((GMO_Form)form, Feature);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Counterpart of closeAlarmFeature for agro zones, covering the same four types.
    /// </summary>
    public static void closeAgroZone(Form form, FM_Library.fmAgroZone Feature)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.closeAgroZone((IngitForm)form, Feature);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.closeAgroZone((WinGISForm)form, Feature);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.closeAgroZone((GMForm)form, Feature);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.closeAgroZone((GMO_Form)form, Feature);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Passes the alarm feature to clearAlarmFeature on the four map types; the feature object
    /// itself is forwarded, not an id.
    /// </summary>
    public static void clearAlarmFeature(Form form, FM_Library.fmAlarmFeature Feature)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.clearAlarmFeature((IngitForm)form, Feature);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.clearAlarmFeature((WinGISForm)form, Feature);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.clearAlarmFeature((GMForm)form, Feature);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.clearAlarmFeature((GMO_Form)form, Feature);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Counterpart of clearAlarmFeature for agro zones, covering the same four types.
    /// </summary>
    public static void clearAgroZone(Form form, FM_Library.fmAgroZone Feature)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.clearAgroZone((IngitForm)form, Feature);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.clearAgroZone((WinGISForm)form, Feature);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.clearAgroZone((GMForm)form, Feature);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.clearAgroZone((GMO_Form)form, Feature);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Forwards X and Y coordinate dictionaries keyed by long ids, plus the trace id and name, to
    /// the IngitForm and WinGISForm helpers.
    /// </summary>
    public static void PaintAlarmTrace(Form form,IDictionary<long, double> XPointCoord, IDictionary<long, double> YPointCoord, long TraceId, string TraceName)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.PaintAlarmTrace((IngitForm)form, XPointCoord, YPointCoord, TraceId, TraceName);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintAlarmTrace((WinGISForm)form, XPointCoord, YPointCoord, TraceId, TraceName);
        }
        if (form.GetType() == typeof(GMForm))
        {

        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Both helpers receive the constant 1 as a third argument after the trace id; callers of this
    /// method cannot choose that value.
    /// </summary>
    public static void ClearAlarmTrace(Form form, long TraceId)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ClearAlarmTrace((IngitForm)form, TraceId, 1);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ClearAlarmTrace((WinGISForm)form, TraceId, 1);
        }
        if (form.GetType() == typeof(GMForm))
        {

        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Draws an alarm graph for IngitForm, WinGISForm, GMForm and GMO_Form from the alarm feature
    /// passed in.
    /// </summary>
    public static void PaintAlarmGraph(Form form, FM_Library.fmAlarmFeature Alarm)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.PaintAlarmGraph((IngitForm)form, Alarm);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.PaintAlarmGraph((WinGISForm)form, Alarm);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.PaintAlarmGraph((GMForm)form, Alarm);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.PaintAlarmGraph((GMO_Form)form, Alarm);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Removes a graph by id through the IngitForm, WinGISForm and GMO_Form helpers.
    /// </summary>
    public static void ClearAlarmGraph(Form form, long GraphId)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ClearAlarmGraph((IngitForm)form, GraphId);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ClearAlarmGraph((WinGISForm)form, GraphId);
        }
        if (form.GetType() == typeof(GMForm))
        {

        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ClearAlarmGraph((GMO_Form)form, GraphId);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Only for WinGISForm. The dialog gets the window's MainMap by ref, so it may assign a
    /// different map object to that field, and the form itself.
    /// </summary>
    public static void LayersOptions(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(WinGISForm))
        {
          LayersOptionsForm WGF = new LayersOptionsForm(ref ((WinGISForm)form).MainMap, (WinGISForm)form);
          WGF.ShowDialog(form);
          // A form shown with ShowDialog is not disposed when it closes, so it is released here
          // after the modal loop returns.
          WGF.Dispose();
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// The object's existing trace is cleared first, on any window type, before it is registered
    /// with its last coordinate time and IMEI. An ImgForm gets the clear but no registration, since
    /// it has no branch below.
    /// </summary>
    public static void SetObservableObject(Form form, long ObjectId, DateTime LastCoordTime, String IMEI)
    {
      try
      {
        if (form == null) return;
        ClearTrace(form,ObjectId);
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.SetObservableObject((IngitForm)form, ObjectId, LastCoordTime, IMEI);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.SetObservableObject((WinGISForm)form, ObjectId, LastCoordTime, IMEI);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.SetObservableObject((GMForm)form, ObjectId, LastCoordTime, IMEI);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.SetObservableObject((GMO_Form)form, ObjectId, LastCoordTime, IMEI);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Forwards the focused object id to the four map types; no trace is cleared here, unlike
    /// SetObservableObject.
    /// </summary>
    public static void SetFocusedObject(Form form, long ObjectId)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.SetFocusedObject((IngitForm)form, ObjectId);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.SetFocusedObject((WinGISForm)form, ObjectId);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.SetFocusedObject((GMForm)form, ObjectId);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.SetFocusedObject((GMO_Form)form, ObjectId);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Mirrors SetObservableObject: the trace is cleared before the helper removes the object, and
    /// an ImgForm gets only the clear.
    /// </summary>
    public static void RemoveObservableObject(Form form, long ObjectId)
    {
      try
      {
        if (form == null) return;
        ClearTrace(form,ObjectId);
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.RemoveObservableObject((IngitForm)form, ObjectId);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.RemoveObservableObject((WinGISForm)form, ObjectId);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.RemoveObservableObject((GMForm)form, ObjectId);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.RemoveObservableObject((GMO_Form)form, ObjectId);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Returns -1 for a null form, for a type with no branch such as ImgForm, and when the helper
    /// throws, because ObjectId is only overwritten by a call that returns normally.
    /// </summary>
    public static long GetObservableObject(Form form)
    {
      long ObjectId = -1;
      try
      {
        if (form == null) return -1;
        if (form.GetType() == typeof(IngitForm))
        {
          ObjectId = IngitClass.GetObservableObject((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          ObjectId = WinGISClass.GetObservableObject((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          ObjectId = GMClass.GetObservableObject((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          ObjectId = GMO_Class.GetObservableObject((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
      return ObjectId;
    }
    /// <summary>
    /// Forwards to ShowAllMap on the four map types; ImgForm windows are not handled.
    /// </summary>
    public static void ShowAllMap(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ShowAllMap((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ShowAllMap((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ShowAllMap((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ShowAllMap((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Layer management, here and in the three methods below, is dispatched only for WinGISForm;
    /// the TreeView is handed on unchanged.
    /// </summary>
    public static void LoadLayerFromFile(Form form, TreeView tree)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.LoadLayerFromFile((WinGISForm)form, tree);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Deletes a layer through WinGISClass; any other window type returns without effect.
    /// </summary>
    public static void DeleteLayer(Form form, TreeView tree)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.DeleteLayer((WinGISForm)form, tree);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Moves a layer up through WinGISClass; the TreeView is passed on as given.
    /// </summary>
    public static void MoveUpLayer(Form form, TreeView tree)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.MoveUpLayer((WinGISForm)form, tree);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Moves a layer down through WinGISClass, the counterpart of MoveUpLayer.
    /// </summary>
    public static void MoveDownLayer(Form form, TreeView tree)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.MoveDownLayer((WinGISForm)form, tree);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Saving is dispatched only for WinGISForm; the SaveAs flag is passed through as given.
    /// </summary>
    public static void SaveMap(Form form, Boolean SaveAs)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.SaveMap((WinGISForm)form, SaveAs);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Forwards the alarm points and their object to the four map types; the list is passed
    /// unchanged, not copied.
    /// </summary>
    public static void ShowAlarmPoint(Form form, List<FM_Library.fmTrackPoint> points,FM_Library.fmObject obj)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ShowAlarmPoint((IngitForm)form, points,obj);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ShowAlarmPoint((WinGISForm)form, points,obj);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ShowAlarmPoint((GMForm)form, points, obj);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ShowAlarmPoint((GMO_Form)form, points, obj);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Passes text, point type, the forever flag and the coordinates straight to the four map
    /// helpers.
    /// </summary>
    public static void ShowUserPoint(Form form, String text, ovUserPointType pointType, Boolean forever, double lat, double lon)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ShowUserPoint((IngitForm)form, text, pointType, forever, lat,lon);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ShowUserPoint((WinGISForm)form, text, pointType, forever,lat,lon);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ShowUserPoint((GMForm)form, text, pointType, forever, lat, lon);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ShowUserPoint((GMO_Form)form, text, pointType, forever, lat, lon);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Returns the helper's track for the four map types; null comes back for a null form, any
    /// other type, or when the helper throws (after the error is reported). x and y are passed as
    /// given.
    /// </summary>
    public static ovAZTrack getTraceSlice(Form form, long obj_id, int x, int y)
    {
      ovAZTrack res = null;
      try
      {
        if (form == null) return null;
        if (form.GetType() == typeof(IngitForm))
        {
          res = IngitClass.getTraceSlice((IngitForm)form, obj_id, x, y);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          res = WinGISClass.getTraceSlice((WinGISForm)form, obj_id, x, y);
        }
        if (form.GetType() == typeof(GMForm))
        {
          res = GMClass.getTraceSlice((GMForm)form, obj_id, x, y);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          res = GMO_Class.getTraceSlice((GMO_Form)form, obj_id, x, y);
        }
        return res;
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
        return null;
      }
    }
    /// <summary>
    /// This method has no try/catch, so an exception from a helper propagates to the caller instead
    /// of going to OnError.
    /// </summary>
    public static void clearTraceSlice(Form form, long obj_id)
    {
      if (form == null) return;
      if (form.GetType() == typeof(IngitForm))
      {
        IngitClass.clearTraceSlice((IngitForm)form, obj_id);
      }
      if (form.GetType() == typeof(WinGISForm))
      {
        WinGISClass.clearTraceSlice((WinGISForm)form, obj_id);
      }
      if (form.GetType() == typeof(GMForm))
      {
        GMClass.clearTraceSlice((GMForm)form, obj_id);
      }
      if (form.GetType() == typeof(GMO_Form))
      {
        GMO_Class.clearTraceSlice((GMO_Form)form, obj_id);
      }
    }
    /// <summary>
    /// Dispatched to all four map types, WinGISForm included.
    /// </summary>
    public static void ClearUsersPoints(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ClearUsersPoints((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ClearUsersPoints((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ClearUsersPoints((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ClearUsersPoints((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Unlike ClearUsersPoints, there is no WinGISForm branch, so on a WinGIS window this call does
    /// nothing.
    /// </summary>
    public static void DeleteUsersPoints(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.DeleteUsersPoints((IngitForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.DeleteUsersPoints((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.DeleteUsersPoints((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }

    /// <summary>
    /// Draws the checkpoint feature on the four map types and then centers the view on it.
    /// </summary>
    public static void ShowCheckFeature(Form form, FM_Library.fmCheckPointFeature feat)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ShowCheckFeature((IngitForm)form, feat);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ShowCheckFeature((WinGISForm)form, feat);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ShowCheckFeature((GMForm)form, feat);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ShowCheckFeature((GMO_Form)form, feat);
        }
        // Centering reads the first point of the first checkpoint's user point. An empty list
        // throws here after drawing is done, and the outer catch reports it.
        double lat = feat.Points[0].UserPoint.Points[0].Lat;
        double lon = feat.Points[0].UserPoint.Points[0].Lon;
        MapsPattern.SetMapCenter(form, lat, lon);
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    public static void ClearCheckFeature(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ClearCheckFeature((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.ClearCheckFeature((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ClearCheckFeature((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.ClearCheckFeature((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Starts as false, so a null form, a type with no branch, or a thrown exception all yield
    /// false; otherwise the helper's result is returned.
    /// </summary>
    public static Boolean GetMapPrintImage(Form form, String fileName)
    {
      Boolean res = false;
      try
      {
        if (form == null) return res;
        if (form.GetType() == typeof(IngitForm))
        {
          res = IngitClass.GetMapPrintImage((IngitForm)form, fileName);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          res = WinGISClass.GetMapPrintImage((WinGISForm)form, fileName);
        }
        if (form.GetType() == typeof(GMForm))
        {
          res = GMClass.GetMapPrintImage((GMForm)form, fileName);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          res = GMO_Class.GetMapPrintImage((GMO_Form)form, fileName);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
      return res;
    }

    /// <summary>
    /// Starts with a new empty list, so a null form, an unmatched type or an error returns empty
    /// rather than null. Otherwise the helper's list replaces it; Flag is passed through.
    /// </summary>
    public static List<long> GetCurrentAlarmsFeaturesId(Form form, FM_Library.fmAlarmFeatureEnum Flag)
    {
      List<long> res = new List<long>();
      try
      {
        if (form == null) return res;
        if (form.GetType() == typeof(IngitForm))
        {
          res = IngitClass.GetCurrentAlarmsFeaturesId((IngitForm)form,Flag);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          res = WinGISClass.GetCurrentAlarmsFeaturesId((WinGISForm)form,Flag);
        }
        if (form.GetType() == typeof(GMForm))
        {
          res = GMClass.GetCurrentAlarmsFeaturesId((GMForm)form,Flag);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          res = GMO_Class.GetCurrentAlarmsFeaturesId((GMO_Form)form, Flag);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
      return res;
    }
    /// <summary>
    /// Same shape as GetCurrentAlarmsFeaturesId without a flag: an empty list unless a helper for
    /// the four map types returns one.
    /// </summary>
    public static List<long> GetCurrentAlarmsTracesId(Form form)
    {
      List<long> res = new List<long>();
      try
      {
        if (form == null) return res;
        if (form.GetType() == typeof(IngitForm))
        {
          res = IngitClass.GetCurrentAlarmsTracesId((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          res = WinGISClass.GetCurrentAlarmsTracesId((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          res = GMClass.GetCurrentAlarmsTracesId((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          res = GMO_Class.GetCurrentAlarmsTracesId((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
      return res;
    }
    /// <summary>
    /// Draws the task way on the four map types and then tries to center the view on its first
    /// point.
    /// </summary>
    public static void addTaskWay(Form form, FM_Library.fmTaskWay way)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.addTaskWay((IngitForm)form, way);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.addTaskWay((WinGISForm)form, way);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.addTaskWay((GMForm)form, way);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.addTaskWay((GMO_Form)form, way);
        }
        // Centering needs a non-empty point list, a first entry with point1 and a userObject, and
        // both coordinates nonzero. For example, Lat 0 with Lon 37.6 still draws the way but
        // leaves the view where it was.
        if (way.pointsList.Count > 0)
        {
          if (way.pointsList[0].point1 != null && way.pointsList[0].point1.userObject != null)
          {
            if (way.pointsList[0].point1.userObject.Points[0].Lat != 0 && way.pointsList[0].point1.userObject.Points[0].Lon != 0)
              MapsPattern.SetMapCenter(form, way.pointsList[0].point1.userObject.Points[0].Lat, way.pointsList[0].point1.userObject.Points[0].Lon);
          }
        }
        
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Forwards to clearTaskWay on the four map types; no centering or other view change happens
    /// here.
    /// </summary>
    public static void clearTaskWay(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.clearTaskWay((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.clearTaskWay((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.clearTaskWay((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.clearTaskWay((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Draws sensor activity as a list of point lists for one object, after clearing any earlier
    /// activity, and then centers on the first point.
    /// </summary>
    public static void showSensorActivity(Form form, List<List<FM_Library.fmTrackPoint>> pak, FM_Library.fmObject obj)
    {
      try
      {
        if (form == null) return;
        // Cleared through the same dispatch before drawing, so each call starts from a cleared
        // state; that call catches its own errors.
        clearSensorActivity(form);
        
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.showSensorActivity((IngitForm)form,pak,obj);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.showSensorActivity((WinGISForm)form, pak, obj);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.showSensorActivity((GMForm)form, pak, obj);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.showSensorActivity((GMO_Form)form, pak, obj);
        }
        // Centering on the first point of the first list is best-effort. An empty outer or inner
        // list throws here, and this inner catch swallows it, so OnError is not called.
        try
        {
          MapsPattern.SetMapCenter(form, pak[0][0].Lat, pak[0][0].Lon);
        }
        catch (Exception) { }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    public static void clearSensorActivity(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.clearSensorActivity((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.clearSensorActivity((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.clearSensorActivity((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.clearSensorActivity((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }

    /// <summary>
    /// Draws the route on the four map types, centers on its first stop and brings the window
    /// forward.
    /// </summary>
    public static void showBusRoute(Form form, FM_Library.fmRouteClass route)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.showBusRoute((IngitForm)form, route);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.showBusRoute((WinGISForm)form, route);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.showBusRoute((GMForm)form, route);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.showBusRoute((GMO_Form)form, route);
        }
        try
        {
          // Centers on the first point of the first stop. A route without stops throws here and
          // the bare catch discards it, so the Activate call below still runs.
          MapsPattern.SetMapCenter(form, route.stopList[0].uoc.Points[0].Lat, route.stopList[0].uoc.Points[0].Lon);
        }
        catch { }
        // Activates the map window after drawing, so the route is shown in the window now on top.
        form.Activate();
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    

    /// <summary>
    /// Forwards to clearBusRoute on the four map types; it does not change window activation.
    /// </summary>
    public static void clearBusRoute(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.clearBusRoute((IngitForm)form);
        }
        if (form.GetType() == typeof(WinGISForm))
        {
          WinGISClass.clearBusRoute((WinGISForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.clearBusRoute((GMForm)form);
        }
        if (form.GetType() == typeof(GMO_Form))
        {
          GMO_Class.clearBusRoute((GMO_Form)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Camera groups are drawn only on IngitForm and GMForm; RemoveAllCamsObjects clears the same
    /// two types.
    /// </summary>
    public static void ShowCamsObjects(Form form, List<FM_Library.fmCamGroup> CGs)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ShowCamsObjects((IngitForm)form, CGs);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ShowCamsObjects((GMForm)form, CGs);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Removes the camera objects drawn by ShowCamsObjects from IngitForm and GMForm windows.
    /// </summary>
    public static void RemoveAllCamsObjects(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.RemoveAllCamsObjects((IngitForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.RemoveAllCamsObjects((GMForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }

    /// <summary>
    /// Events are drawn only on Ingit and GM maps. RemoveAllTelriNixEvents clears the same two
    /// types.
    /// </summary>
    public static void ShowTelriNixEvents(Form form, List<FM_Library.fmKUSPCard> SPEs)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.ShowTelriNixEvents((IngitForm)form, SPEs);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.ShowTelriNixEvents((GMForm)form, SPEs);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    public static void RemoveAllTelriNixEvents(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(IngitForm))
        {
          IngitClass.RemoveAllTelriNixEvents((IngitForm)form);
        }
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.RemoveAllTelriNixEvents((GMForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Only GMForm windows get the circles; the list of double arrays is passed unchanged.
    /// </summary>
    public static void AddDigitCircles(Form form, List<double[]> pr)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.AddDigitCircles((GMForm)form, pr);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Removes the circles added by AddDigitCircles; like that method, only GMForm is handled.
    /// </summary>
    public static void RemoveDigitCircles(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.RemoveDigitCircles((GMForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }

    /// <summary>
    /// Stop voice data is forwarded only to GMForm; RemoveStopVoice handles the same single type.
    /// </summary>
    public static void AddStopVoice(Form form, List<FM_Library.fmStopVoiceInfoClass> lst)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.AddStopVoice((GMForm)form, lst);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Counterpart of AddStopVoice, dispatched only for GMForm.
    /// </summary>
    public static void RemoveStopVoice(Form form)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          GMClass.RemoveStopVoice((GMForm)form);
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }

    /// <summary>
    /// Sets the flag directly on the window's canva instead of going through GMClass; other window
    /// types ignore the call.
    /// </summary>
    public static void setTelriNixKrugVisible(Form form, Boolean vis)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          ((GMForm)form).canva.TelriNixShowKrug = vis;
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }

    /// <summary>
    /// Like setTelriNixKrugVisible, writes straight to canva on a GMForm and ignores every other
    /// type.
    /// </summary>
    public static void TelriNixShowKUSPtext(Form form, Boolean vis)
    {
      try
      {
        if (form == null) return;
        if (form.GetType() == typeof(GMForm))
        {
          ((GMForm)form).canva.TelriNixShowKUSPtext = vis;
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
    /// <summary>
    /// Writes zoom level bounds straight to a GMForm's MainMap; other window types are left
    /// unchanged.
    /// </summary>
    public static void setTelriNixMashtab(Form form, int min, int max)
    {
      try
      {
        if (form == null) return;
        // Clamps an inverted range before writing: min 18 with max 12 becomes 12 and 12, so
        // minLevel is never set above maxLevel. The clamp runs before the type check, but only a
        // GMForm receives the values.
        if (min > max) min = max;
        if (form.GetType() == typeof(GMForm))
        {
          ((GMForm)form).MainMap.minLevel = min;
          ((GMForm)form).MainMap.maxLevel = max;
        }
      }
      catch (Exception e)
      {
        MainForm.OnError(e, true);
      }
    }
  }
}
