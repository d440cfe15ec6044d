/*
 * A tool window that creates or edits one event: name, date and time, full-name and role text, and
 * a latitude and longitude picked by Ctrl-clicking the host form's map. The constructor attaches a
 * click handler to whichever of four known map forms it is given. That handler turns the click
 * into degrees in camLat/camLon and writes them to the read-only coordinate boxes, and FormClosing
 * detaches it. Each field's change handler ticks a green checkbox and calls checkAll, which
 * enables the apply button only when all five are ticked. Apply builds the event from the
 * controls, sends it to the server, and on success hands it to the list window and closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;
using MapWinGeoProc;


namespace ZenlaTor
{
    public class fmCreateTelriNixEventForm : Form
    {
        /// <summary>
        /// Server connection, used only by the apply button to create or update the event.
        /// </summary>
        FM_Library.fmServer Client;
        /// <summary>
        /// Host map form whose clicks supply coordinates. It may be null, and then no click handler
        /// is attached, so coordinates come only from preset camLat/camLon or from an edited event.
        /// </summary>
        Form frm;
        /// <summary>
        /// List window that receives the saved event and gets focus back when this form closes. It
        /// may be null.
        /// </summary>
        fmAllTelriNixEventsForm parent;

        /// <summary>
        /// Callers must set isEdit, ev, evtype and any starting camLat/camLon before the form
        /// loads, because the Load handler reads them once.
        /// </summary>
        public fmCreateTelriNixEventForm(FM_Library.fmServer client, Form form, fmAllTelriNixEventsForm allEvs)
        {
            InitializeComponent();

            frm = form;
            Client = client;
            // Subscribe to the mouse clicks of the different views so we can add events by clicking on them
            parent = allEvs;

            if (frm != null)
            {
                // Matching is by exact type, so a subclass of any of these forms gets no click
                // handler and cannot set coordinates.
                if (frm.GetType() == typeof(WinGISForm)) ((WinGISForm)frm).MainMap.MouseUpEvent += new AxMapWinGIS._DMapEvents_MouseUpEventHandler(OnMouseUp);
                if (frm.GetType() == typeof(IngitForm)) ((IngitForm)frm).MainMap.MouseAction += new AxGWXLib._IGWControlEvents_MouseActionEventHandler(OnMouseUp);
                if (frm.GetType() == typeof(GMForm)) ((GMForm)frm).MainMap.MouseUp += new MouseEventHandler(OnMouseUp);
                // For GMO_Form the handler goes on the form itself, not on a map control, and it
                // converts through the form's own XToGeo/YToGeo.
                if (frm.GetType() == typeof(GMO_Form)) ((GMO_Form)frm).MouseUp += new MouseEventHandler(OnMouseUpGMO);
            }
        }

        #region attributes

        /// <summary>
        /// When true, Load fills the controls from ev, and apply updates the event instead of
        /// creating it.
        /// </summary>
        public bool isEdit = false;
        /// <summary>
        /// The event being edited or built. Apply overwrites its fields from the controls before
        /// the server call, so an object assigned here by the caller is changed even if that call
        /// returns an error.
        /// </summary>
        public fmTelriNixEvent ev = new fmTelriNixEvent();
        /// <summary>
        /// Event type written into ev on apply and used for the window title.
        /// </summary>
        public fmTelriNixEventEnum evtype = fmTelriNixEventEnum.SE_Fire;

        /// <summary>
        /// Last picked position in degrees. At load, a zero in either coordinate means there is no
        /// preset, so a point exactly on the equator or prime meridian is not shown at start.
        /// </summary>
        public double camLat = 0;
        public double camLon = 0;

        private bool needStartTimer = false;

        #endregion

        /// <summary>
        /// Handler for the MapWinGIS control. It converts the pixel to projected map units, then to
        /// WGS84 longitude and latitude when the first layer has a projection.
        /// </summary>
        private void OnMouseUp(object sender, AxMapWinGIS._DMapEvents_MouseUpEvent e)
        {
            // Unlike the other handlers, any failure here is swallowed without a message, so
            // nothing visible happens.
            try
            {
                // In the ActiveX shift mask 2 is Ctrl. Testing for equality means Ctrl+Shift or
                // Ctrl+Alt clicks are ignored.
                if (e.shift == 2)
                {
                    // Get the click coordinates
                    double x = 0;
                    double y = 0;
                    ((WinGISForm)frm).MainMap.PixelToProj(e.x, e.y, ref x, ref y);
                    // Convert to WGS84 if necessary
                    bool convertSuccess = false;
                    // Layer 0 is cast to a shapefile, and its projection decides the conversion.
                    // With no shapefile or no projection, x and y stay in map units.
                    MapWinGIS.Shapefile shpf = (MapWinGIS.Shapefile)((WinGISForm)frm).MainMap.get_GetObject(((WinGISForm)frm).MainMap.get_LayerHandle(0));
                    if (shpf != null && shpf.Projection != null)
                    {
                        convertSuccess = SpatialReference.ProjectPoint(ref x, ref y, shpf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                    }
                    // Save the new values to the cache
                    camLat = y;
                    camLon = x;
                    fillCoords();
                }
            }
            catch
            {
            }
        }

        private void OnMouseUp(object sender, AxGWXLib._IGWControlEvents_MouseActionEvent e)
        {
            try
            {
                // This view reacts to the left button press rather than the release. Like the
                // other views it requires Ctrl alone.
                if (e.action == GWXLib.tagGWX_MouseAction.GWX_LButtonDown && Control.ModifierKeys == Keys.Control)
                {
                    // Get the click coordinates
                    double x = 0;
                    double y = 0;
                    ((IngitForm)frm).MainMap.Dev2Geo(e.x, e.y, out x, out y);
                    // Save the new values to the cache
                    camLat = x;
                    camLon = y;
                    fillCoords();
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        // GMap uses XToGeo functions
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
                {
                    // The map's own converters give longitude from the pixel column and latitude
                    // from the pixel row.
                    camLon = ((GMForm)frm).MainMap.XToGeo(e.X);
                    camLat = ((GMForm)frm).MainMap.YToGeo(e.Y);
                    fillCoords();
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        // GMO uses XToGeo functions
        private void OnMouseUpGMO(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
                {
                    camLon = ((GMO_Form)frm).XToGeo(e.X);
                    camLat = ((GMO_Form)frm).YToGeo(e.Y);
                    fillCoords();
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void fillCoords()
        {
            // This holds at most six decimals, for example 37.6173 shows as "37.6173" and
            // 37.61734567 as "37.617346".
            lattextBox.Text = camLat.ToString("0.######");
            lontextBox.Text = camLon.ToString("0.######");
        }

        /// <summary>
        /// Name box handler. It ticks the name check whenever the box holds any text, even only
        /// spaces, because IsNullOrEmpty does not trim.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            namecheckBox.Checked = !String.IsNullOrEmpty(nametextBox.Text);
            checkAll();
        }

        /// <summary>
        /// Closing this way saves nothing. The map click handlers are removed by the FormClosing
        /// handler.
        /// </summary>
        private void closebutton_Click(object sender, EventArgs e)
        {
            this.Close();
            // Activating the list window returns focus there, since closing this tool window would
            // not do so.
            if (parent != null)
            {
                parent.Activate();
            }
        }

        private void fmCreateTelriNixEventForm_Load(object sender, EventArgs e)
        {
            // Filling the boxes here fires their TextChanged handlers, which tick the matching
            // checkboxes before checkAll runs below.
            if (isEdit)
            {
                nametextBox.Text = ev.name;
                // Both pickers get the full stored time and each shows only its part. Apply takes
                // the date from one and the clock time from the other.
                timePicker.Value = ev.time;
                datePicker.Value = ev.time;
                fiotextBox.Text = ev.FIO;
                roletextBox.Text = ev.role;
                lattextBox.Text = ev.lat.ToString("0.######");
                lontextBox.Text = ev.lon.ToString("0.######");
                camLon = ev.lon;
                camLat = ev.lat;
            }
            else if (camLat != 0 && camLon != 0)
            {
                // Preset coordinates are shown without a Ctrl-click. Writing the text fires the
                // latitude box's handler, which ticks the coordinate check.
                lattextBox.Text = camLat.ToString("0.######");
                lontextBox.Text = camLon.ToString("0.######");

                // Start the timer to activate the form
                timer1.Start();
            }
            // The window title names the event type that was set before the form loaded.
            this.Text = ev.typeToString(evtype);

            // In create mode the time check stays off until a picker is changed, so the button
            // stays disabled until the user touches the date or time.
            checkAll();
        }

        private void fiotextBox_TextChanged(object sender, EventArgs e)
        {
            fiocheckBox.Checked = !String.IsNullOrEmpty(fiotextBox.Text);
            checkAll();
        }

        private void roletextBox_TextChanged(object sender, EventArgs e)
        {
            rolecheckBox.Checked = !String.IsNullOrEmpty(roletextBox.Text);
            checkAll();
        }

        private void lattextBox_TextChanged(object sender, EventArgs e)
        {
            // Only the latitude box drives this check, because fillCoords and Load always write
            // both boxes together.
            coordcheckBox.Checked = !String.IsNullOrEmpty(lattextBox.Text);
            checkAll();
        }

        private void datePicker_ValueChanged(object sender, EventArgs e)
        {
            // Both pickers share this handler. Any change to date or time marks the time as set,
            // because a picker always holds some value.
            timecheckBox.Checked = true;
            checkAll();
        }

        /// <summary>
        /// Called after every field change and at load. The checkboxes are disabled, so their state
        /// changes only through the change handlers.
        /// </summary>
        private void checkAll()
        {
            // The button starts disabled on every call, so any single unfilled field returns early
            // and leaves it off.
            okbutton.Enabled = false;
            if (!fiocheckBox.Checked) return;
            if (!rolecheckBox.Checked) return;
            if (!timecheckBox.Checked) return;
            if (!coordcheckBox.Checked) return;
            if (!namecheckBox.Checked) return;
            okbutton.Enabled = true;
        }

        private void okbutton_Click(object sender, EventArgs e)
        {
            ev.eventType = evtype;
            ev.FIO = fiotextBox.Text;
            ev.lat = Convert.ToDouble(lattextBox.Text);
            ev.lon = Convert.ToDouble(lontextBox.Text);
            ev.name = nametextBox.Text;
            ev.role = roletextBox.Text;
            // The date comes from datePicker and the clock time from timePicker. Milliseconds are
            // dropped: a date of 2.03 and a time of 14:05:09.731 give 2.03 14:05:09.000.
            ev.time = new DateTime(datePicker.Value.Year, datePicker.Value.Month, datePicker.Value.Day, timePicker.Value.Hour, timePicker.Value.Minute, timePicker.Value.Second);
            // Every save stamps the current user, edits included, so an edit records whoever
            // applied it.
            ev.userId = MainForm.CurrentUser.Uid;
            // The server methods return null on success and an error message otherwise.
            string err = null;
            if (isEdit)
            {
                // In edit mode ev is passed by value, so whatever the server does, the list
                // receives this same instance.
                err = Client.updateTelriNixEvent(MainForm.Login, ev);
            }
            else
                err = Client.createTelriNixEvent(MainForm.Login, ref ev);

            if (err != null)
            {
                MessageBox.Show("Ошибка!\r\n" + err);
            }
            else
            {
                // The list is updated only after the server call returns without an error string.
                // On an error the form stays open with the values kept.
                if (parent != null)
                {
                    if (isEdit) parent.editEvent(ev);
                    else parent.addEvent(ev);
                }
                this.Close();
                if (parent != null)
                {
                    parent.Activate();
                }
            }
        }

        private void fmCreateTelriNixEventForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (frm != null)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method. Each line must mirror its subscription in the constructor, or the closed
                // form stays reachable from the map's event and keeps receiving clicks.
                if (frm.GetType() == typeof(WinGISForm)) ((WinGISForm)frm).MainMap.MouseUpEvent -= new AxMapWinGIS._DMapEvents_MouseUpEventHandler(OnMouseUp);
                if (frm.GetType() == typeof(IngitForm)) ((IngitForm)frm).MainMap.MouseAction -= new AxGWXLib._IGWControlEvents_MouseActionEventHandler(OnMouseUp);
                if (frm.GetType() == typeof(GMForm)) ((GMForm)frm).MainMap.MouseUp -= new MouseEventHandler(OnMouseUp);
                if (frm.GetType() == typeof(GMO_Form)) ((GMO_Form)frm).MouseUp -= new MouseEventHandler(OnMouseUpGMO);
            }
        }

        /// <summary>
        /// Runs after every close path, so the list regains focus even when the window's own close
        /// box is used.
        /// </summary>
        private void fmCreateTelriNixEventForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (parent != null)
            {
                parent.Activate();
            }
        }

        /// <summary>
        /// Stopping first makes the timer fire once, 500 ms after a load with preset coordinates,
        /// to bring this window to the front.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.timer1.Stop();
            this.Activate();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Owns the timer, so Dispose releases it along with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox nametextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker datePicker;
        private System.Windows.Forms.DateTimePicker timePicker;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox fiotextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox roletextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox lattextBox;
        private System.Windows.Forms.TextBox lontextBox;
        private System.Windows.Forms.Button closebutton;
        private System.Windows.Forms.Button okbutton;
        private System.Windows.Forms.CheckBox namecheckBox;
        private System.Windows.Forms.CheckBox timecheckBox;
        private System.Windows.Forms.CheckBox fiocheckBox;
        private System.Windows.Forms.CheckBox rolecheckBox;
        private System.Windows.Forms.CheckBox coordcheckBox;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label10;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The coordinate boxes are disabled, so only code changes them. Their
        /// initial "0" is set before their handlers are attached, so it ticks nothing. The
        /// longitude box shares the name box's handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.nametextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.datePicker = new System.Windows.Forms.DateTimePicker();
            this.timePicker = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.fiotextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.roletextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lattextBox = new System.Windows.Forms.TextBox();
            this.lontextBox = new System.Windows.Forms.TextBox();
            this.closebutton = new System.Windows.Forms.Button();
            this.okbutton = new System.Windows.Forms.Button();
            this.namecheckBox = new System.Windows.Forms.CheckBox();
            this.timecheckBox = new System.Windows.Forms.CheckBox();
            this.fiocheckBox = new System.Windows.Forms.CheckBox();
            this.rolecheckBox = new System.Windows.Forms.CheckBox();
            this.coordcheckBox = new System.Windows.Forms.CheckBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label10 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Имя события:";
            // 
            // nametextBox
            // 
            this.nametextBox.Location = new System.Drawing.Point(96, 19);
            this.nametextBox.Name = "nametextBox";
            this.nametextBox.Size = new System.Drawing.Size(207, 20);
            this.nametextBox.TabIndex = 0;
            this.nametextBox.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Время события:";
            // 
            // datePicker
            // 
            this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datePicker.Location = new System.Drawing.Point(103, 45);
            this.datePicker.Name = "datePicker";
            this.datePicker.Size = new System.Drawing.Size(91, 20);
            this.datePicker.TabIndex = 1;
            this.datePicker.ValueChanged += new System.EventHandler(this.datePicker_ValueChanged);
            // 
            // timePicker
            // 
            this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.timePicker.Location = new System.Drawing.Point(212, 45);
            this.timePicker.Name = "timePicker";
            this.timePicker.ShowUpDown = true;
            this.timePicker.Size = new System.Drawing.Size(91, 20);
            this.timePicker.TabIndex = 2;
            this.timePicker.ValueChanged += new System.EventHandler(this.datePicker_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 74);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Ф.И.О.:";
            // 
            // fiotextBox
            // 
            this.fiotextBox.Location = new System.Drawing.Point(96, 71);
            this.fiotextBox.Name = "fiotextBox";
            this.fiotextBox.Size = new System.Drawing.Size(207, 20);
            this.fiotextBox.TabIndex = 3;
            this.fiotextBox.TextChanged += new System.EventHandler(this.fiotextBox_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 100);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Должность:";
            // 
            // roletextBox
            // 
            this.roletextBox.Location = new System.Drawing.Point(96, 97);
            this.roletextBox.Name = "roletextBox";
            this.roletextBox.Size = new System.Drawing.Size(207, 20);
            this.roletextBox.TabIndex = 4;
            this.roletextBox.TextChanged += new System.EventHandler(this.roletextBox_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 127);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Координаты:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(43, 154);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Широта:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(173, 154);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(53, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Долгота:";
            // 
            // lattextBox
            // 
            this.lattextBox.Enabled = false;
            this.lattextBox.Location = new System.Drawing.Point(95, 151);
            this.lattextBox.Name = "lattextBox";
            this.lattextBox.Size = new System.Drawing.Size(72, 20);
            this.lattextBox.TabIndex = 1;
            this.lattextBox.Text = "0";
            this.lattextBox.TextChanged += new System.EventHandler(this.lattextBox_TextChanged);
            // 
            // lontextBox
            // 
            this.lontextBox.Enabled = false;
            this.lontextBox.Location = new System.Drawing.Point(232, 151);
            this.lontextBox.Name = "lontextBox";
            this.lontextBox.Size = new System.Drawing.Size(71, 20);
            this.lontextBox.TabIndex = 1;
            this.lontextBox.Text = "0";
            this.lontextBox.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // closebutton
            // 
            this.closebutton.Location = new System.Drawing.Point(212, 194);
            this.closebutton.Name = "closebutton";
            this.closebutton.Size = new System.Drawing.Size(75, 23);
            this.closebutton.TabIndex = 6;
            this.closebutton.Text = "Закрыть";
            this.closebutton.UseVisualStyleBackColor = true;
            this.closebutton.Click += new System.EventHandler(this.closebutton_Click);
            // 
            // okbutton
            // 
            this.okbutton.Enabled = false;
            this.okbutton.Location = new System.Drawing.Point(66, 194);
            this.okbutton.Name = "okbutton";
            this.okbutton.Size = new System.Drawing.Size(75, 23);
            this.okbutton.TabIndex = 5;
            this.okbutton.Text = "Применить";
            this.okbutton.UseVisualStyleBackColor = true;
            this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
            // 
            // namecheckBox
            // 
            this.namecheckBox.AutoSize = true;
            this.namecheckBox.Enabled = false;
            this.namecheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.namecheckBox.ForeColor = System.Drawing.Color.Green;
            this.namecheckBox.Location = new System.Drawing.Point(309, 21);
            this.namecheckBox.Name = "namecheckBox";
            this.namecheckBox.Size = new System.Drawing.Size(26, 17);
            this.namecheckBox.TabIndex = 5;
            this.namecheckBox.Text = " ";
            this.namecheckBox.UseVisualStyleBackColor = true;
            // 
            // timecheckBox
            // 
            this.timecheckBox.AutoSize = true;
            this.timecheckBox.Enabled = false;
            this.timecheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.timecheckBox.ForeColor = System.Drawing.Color.Green;
            this.timecheckBox.Location = new System.Drawing.Point(309, 46);
            this.timecheckBox.Name = "timecheckBox";
            this.timecheckBox.Size = new System.Drawing.Size(26, 17);
            this.timecheckBox.TabIndex = 5;
            this.timecheckBox.Text = " ";
            this.timecheckBox.UseVisualStyleBackColor = true;
            // 
            // fiocheckBox
            // 
            this.fiocheckBox.AutoSize = true;
            this.fiocheckBox.Enabled = false;
            this.fiocheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fiocheckBox.ForeColor = System.Drawing.Color.Green;
            this.fiocheckBox.Location = new System.Drawing.Point(309, 73);
            this.fiocheckBox.Name = "fiocheckBox";
            this.fiocheckBox.Size = new System.Drawing.Size(26, 17);
            this.fiocheckBox.TabIndex = 5;
            this.fiocheckBox.Text = " ";
            this.fiocheckBox.UseVisualStyleBackColor = true;
            // 
            // rolecheckBox
            // 
            this.rolecheckBox.AutoSize = true;
            this.rolecheckBox.Enabled = false;
            this.rolecheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rolecheckBox.ForeColor = System.Drawing.Color.Green;
            this.rolecheckBox.Location = new System.Drawing.Point(309, 99);
            this.rolecheckBox.Name = "rolecheckBox";
            this.rolecheckBox.Size = new System.Drawing.Size(26, 17);
            this.rolecheckBox.TabIndex = 5;
            this.rolecheckBox.Text = " ";
            this.rolecheckBox.UseVisualStyleBackColor = true;
            // 
            // coordcheckBox
            // 
            this.coordcheckBox.AutoSize = true;
            this.coordcheckBox.Enabled = false;
            this.coordcheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.coordcheckBox.ForeColor = System.Drawing.Color.Green;
            this.coordcheckBox.Location = new System.Drawing.Point(309, 152);
            this.coordcheckBox.Name = "coordcheckBox";
            this.coordcheckBox.Size = new System.Drawing.Size(26, 17);
            this.coordcheckBox.TabIndex = 5;
            this.coordcheckBox.Text = " ";
            this.coordcheckBox.UseVisualStyleBackColor = true;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.ForeColor = System.Drawing.Color.Blue;
            this.label10.Location = new System.Drawing.Point(20, 178);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(309, 13);
            this.label10.TabIndex = 7;
            this.label10.Text = "(задаются щелчком кнопки мыши на карте, удерживая Ctrl)";
            // 
            // fmCreateTelriNixEventForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 229);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.coordcheckBox);
            this.Controls.Add(this.rolecheckBox);
            this.Controls.Add(this.fiocheckBox);
            this.Controls.Add(this.timecheckBox);
            this.Controls.Add(this.namecheckBox);
            this.Controls.Add(this.okbutton);
            this.Controls.Add(this.closebutton);
            this.Controls.Add(this.timePicker);
            this.Controls.Add(this.datePicker);
            this.Controls.Add(this.roletextBox);
            this.Controls.Add(this.fiotextBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lontextBox);
            this.Controls.Add(this.lattextBox);
            this.Controls.Add(this.nametextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmCreateTelriNixEventForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "fmCreateTelriNixEventForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmCreateTelriNixEventForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.fmCreateTelriNixEventForm_FormClosed);
            this.Load += new System.EventHandler(this.fmCreateTelriNixEventForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
