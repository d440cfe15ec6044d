/*
 * A tool window lets the user pick a new location for an object by Ctrl+left-clicking on a map
 * form passed in. The constructor attaches one of four click handlers, chosen by the exact type of
 * that map form. Each handler converts the click's pixel position to longitude and latitude,
 * stores them in the Latitude and Longitude fields and refreshes the coordinate label. Both
 * buttons save through MainForm, using isEdit to choose between save and update, and closing the
 * form detaches the handler. isEdit is read on Load, so it has to be set after construction and
 * before the form is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MapWinGIS;
using FM_Library;

namespace ZenlaTor
{
  public class PlaceObjOnMapForm : Form
  {
    private Label label1;
    private Label label2;
    private Button ApplyButton;
    private Button CloseButton;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.ApplyButton = new System.Windows.Forms.Button();
      this.CloseButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(6, 4);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(396, 26);
      this.label1.TabIndex = 0;
      this.label1.Text = "Укажите местоположение объекта.\r\nДля этого нажмите на карте левой кнопкой мыши, у" +
    "держивая при этом Ctrl.";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(7, 34);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(177, 13);
      this.label2.TabIndex = 1;
      this.label2.Text = "Координаты: Широта 0, долгота 0";
      // 
      // ApplyButton
      // 
      this.ApplyButton.Location = new System.Drawing.Point(9, 52);
      this.ApplyButton.Name = "ApplyButton";
      this.ApplyButton.Size = new System.Drawing.Size(175, 23);
      this.ApplyButton.TabIndex = 2;
      this.ApplyButton.Text = "Изменить местоположение";
      this.ApplyButton.UseVisualStyleBackColor = true;
      this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
      // 
      // CloseButton
      // 
      this.CloseButton.Location = new System.Drawing.Point(233, 52);
      this.CloseButton.Name = "CloseButton";
      this.CloseButton.Size = new System.Drawing.Size(158, 23);
      this.CloseButton.TabIndex = 3;
      this.CloseButton.Text = "Закрыть без изменения";
      this.CloseButton.UseVisualStyleBackColor = true;
      this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
      // 
      // PlaceObjOnMapForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(403, 81);
      this.Controls.Add(this.CloseButton);
      this.Controls.Add(this.ApplyButton);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PlaceObjOnMapForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "Местоположение объекта";
      this.Load += new System.EventHandler(this.PlaceObjOnMapForm_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlaceObjOnMapForm_FormClosing);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// These hold the picked point. They start from the object's coordinates and are copied into
    /// the object only by ApplyButton_Click.
    /// </summary>
    public Double Latitude = 0;
    public Double Longitude = 0;
    /// <summary>
    /// When false, the buttons call saveObjectWithoutGPS; when true, they call
    /// updateObjectWithoutGPS, and Load also shows the coordinates and centres the map.
    /// </summary>
    public Boolean isEdit = false;

    private Form map;
    private MainForm main;
    private fmObject obj;
    
    public PlaceObjOnMapForm(MainForm mainForm, Form form, fmObject o)
    {
      InitializeComponent();
      map = form;
      main = mainForm;
      obj = o;

      // Seeding from the object means that pressing Apply without any click writes the object's
      // own coordinates back unchanged.
      Longitude = obj.Lon;
      Latitude  = obj.Lat;

      // The exact type is compared, so a subclass of any of these forms gets no handler and clicks
      // are ignored.
      if (map.GetType() == typeof(WinGISForm))
      {
        ((WinGISForm)map).MainMap.MouseUpEvent += new AxMapWinGIS._DMapEvents_MouseUpEventHandler(OnMouseUp);
        ((WinGISForm)map).MainMap.CursorMode = tkCursorMode.cmNone;
      }

      if (map.GetType() == typeof(IngitForm))
      {
        ((IngitForm)map).MainMap.MouseAction += new AxGWXLib._IGWControlEvents_MouseActionEventHandler(OnMouseUp);
        ((IngitForm)map).MainMap.mouseLeftType = GWXLib.GWX_MouseType.GWX_MouseTypeNull;
      }

      if (map.GetType() == typeof(GMForm))
      {
        ((GMForm)map).MainMap.MouseUp += new MouseEventHandler(OnMouseUp);
        ((GMForm)map).MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmHEnd;
      }
      // GMO_Form takes the click on the form itself rather than on a MainMap control, so its
      // handler uses the form's own XToGeo and YToGeo.
      if (map.GetType() == typeof(GMO_Form))
      {
        ((GMO_Form)map).MouseUp += new MouseEventHandler(OnMouseUpGMO);
      }
    }

    private void OnMouseUp(object sender, AxMapWinGIS._DMapEvents_MouseUpEvent e)
    {
      try
      {
        // The shift value 2 is the Ctrl flag in the MapWinGIS modifier mask; since it is compared
        // for equality, Ctrl combined with Shift or Alt does not count.
        if (e.shift == 2)
        {
          // PixelToProj fills x and y through ref with coordinates in the map's projected units.
          double x = 0, y = 0;
          ((WinGISForm)map).MainMap.PixelToProj(e.x, e.y, ref x, ref y);
            bool isR = false;
          // Coordinates are reprojected to WGS84 longitude and latitude using the projection of
          // layer 0; without a layer projection the raw map units are kept.
          Shapefile s = ((Shapefile)((WinGISForm)map).MainMap.get_GetObject(((WinGISForm)map).MainMap.get_LayerHandle(0)));
          if (s != null && s.Projection != null)
          {
             isR = MapWinGeoProc.SpatialReference.ProjectPoint(ref x, ref y, s.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
          }
          Longitude = x;
          Latitude = y;
          updateLabel();
        }
      }
      catch (Exception er) { MainForm.OnError(er, true); }
    }
    private void OnMouseUp(object sender, AxGWXLib._IGWControlEvents_MouseActionEvent e)
    {
      try
      {
        // The event fires for several mouse actions. Only a left-button release counts, and
        // ModifierKeys must equal Control exactly, so Ctrl+Shift is ignored.
        if (e.action == GWXLib.tagGWX_MouseAction.GWX_LButtonUp && ModifierKeys == Keys.Control)
        {
          // The first out argument of Dev2Geo goes to y, which becomes Latitude, and the second
          // goes to x, which becomes Longitude.
          double x = 0, y = 0;
          ((IngitForm)map).MainMap.Dev2Geo(e.x, e.y, out y, out x);

          Longitude = x;
          Latitude = y;
          updateLabel();
        }
      }
      catch (Exception err) { MainForm.OnError(err, true); }
    }
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      try
      {
        // XToGeo and YToGeo convert each screen axis separately, so X gives the longitude and Y
        // gives the latitude.
        if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Control)
        {
          double x = 0, y = 0;
          x = ((GMForm)map).MainMap.XToGeo(e.X);
          y = ((GMForm)map).MainMap.YToGeo(e.Y);

          Longitude = x;
          Latitude = y;
          updateLabel();
        }
      }
      catch (Exception err) { MainForm.OnError(err, true); }
    }

    private void OnMouseUpGMO(object sender, MouseEventArgs e)
    {
      try
      {
        if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Control)
        {
          double x = 0, y = 0;
          x = ((GMO_Form)map).XToGeo(e.X);
          y = ((GMO_Form)map).YToGeo(e.Y);

          Longitude = x;
          Latitude = y;
          updateLabel();
        }
      }
      catch (Exception err) { MainForm.OnError(err, true); }
    }


    /// <summary>
    /// The handlers are detached before disposing; otherwise the map would keep calling into a
    /// disposed form after later clicks.
    /// </summary>
    private void PlaceObjOnMapForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (map.GetType() == typeof(WinGISForm)) ((WinGISForm)map).MainMap.MouseUpEvent -= new AxMapWinGIS._DMapEvents_MouseUpEventHandler(OnMouseUp);
      if (map.GetType() == typeof(IngitForm)) ((IngitForm)map).MainMap.MouseAction -= new AxGWXLib._IGWControlEvents_MouseActionEventHandler(OnMouseUp);
      if (map.GetType() == typeof(GMForm)) ((GMForm)map).MainMap.MouseUp -= new MouseEventHandler(OnMouseUp);
      if (map.GetType() == typeof(GMO_Form)) ((GMO_Form)map).MouseUp -= new MouseEventHandler(OnMouseUpGMO);
      Dispose();
    }

    /// <summary>
    /// Called after each accepted click, and on Load in edit mode. Otherwise the label keeps its
    /// designer text showing zeros.
    /// </summary>
    private void updateLabel()
    {
      // The placeholders are swapped so latitude is shown first, for example "Широта 55.7, долгота
      // 37.6".
      label2.Text = String.Format("Координаты: Широта {1}, долгота {0}", Longitude, Latitude);
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
      // Closing without changes still saves the object, with whatever coordinates it already had.
      if (!isEdit)  main.saveObjectWithoutGPS(obj);
      else          main.updateObjectWithoutGPS(obj);
      // Both buttons set OK, so a caller that checks DialogResult cannot tell Apply from Close.
      DialogResult = DialogResult.OK;
      this.Close();
    }

    private void ApplyButton_Click(object sender, EventArgs e)
    {
      obj.Lat = Latitude;
      obj.Lon = Longitude;

      if (!isEdit) main.saveObjectWithoutGPS(obj);
      else main.updateObjectWithoutGPS(obj);
      DialogResult = DialogResult.OK;
      this.Close();
    }

    private void PlaceObjOnMapForm_Load(object sender, EventArgs e)
    {
      this.Icon = MainForm.formIcon;
      if (isEdit)
      {
        // These reread the object's coordinates just as the constructor did, so the label and map
        // centring reflect the stored values before any click.
        Latitude = obj.Lat;
        Longitude = obj.Lon;
        updateLabel();
        // A coordinate of exactly zero is treated as unset, so the map is not centred on it.
        if (Latitude != 0 && Longitude != 0)
          MapsPattern.SetMapCenter(this.map, Latitude, Longitude);
      }
    }
  }
}
