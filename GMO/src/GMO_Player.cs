/*
 * Plays back recorded car tracks on a GMO_Form: it keeps a list of Car objects with track points,
 * lets the user pick one, scrub through its points with a track bar and play them on a timer. The
 * track bar value is the playback position. Its ValueChanged handler writes the index into the
 * car, fills the data grid, recenters the map and moves the marker, and both initialization and
 * each timer step go through it. Playback uses a one-shot System.Threading.Timer whose callback
 * re-posts itself to the UI thread and re-arms itself from the time gap to the next point. A
 * current car with an empty track is dropped, and the panel and grid are hidden whenever no car
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace GMO
{
    /// <summary>
    /// Holds playback state for every loaded car; it is driven only by the control events wired in
    /// its constructor and by AddCarTrack and RemoveCarTrack.
    /// </summary>
    class GMO_Player
    {
        /// <summary>
        /// Created on a play press and afterwards re-armed through Change; the period of -1 makes
        /// each arming fire once.
        /// </summary>
        System.Threading.Timer PlayerCarTimer;
        /// <summary>
        /// Kept in a field so the same callback can go both to the timer and to BeginInvoke when
        /// the step is moved onto the UI thread.
        /// </summary>
        TimerCallback timerDelegate;
        GMO_Form GMOform = null;
        /// <summary>
        /// Cars available for playback; the combo box lists all of them only while its dropdown is
        /// open, otherwise it holds just the current car's name.
        /// </summary>
        List<Car> Cars = new List<Car>();
        Car CurrentCar = null;
        /// <summary>
        /// One flag for the graph state, not one per car, so it keeps its value when the current
        /// car changes.
        /// </summary>
        bool PlayerGraphEnabled = false;
        /// <summary>
        /// True while playback runs; the timer callback checks it so a tick arriving after pause
        /// does nothing.
        /// </summary>
        bool Player = false;
        /// <summary>
        /// Kept apart from the grid's visibility so AddCarTrack can restore the user's choice after
        /// the panel has been hidden.
        /// </summary>
        bool DataVisible = false;
        internal GMO_Player(GMO_Form _GMOform)
        {
            GMOform = _GMOform;
            GMOform.button1.Click += new System.EventHandler(this.button1_Click);
            GMOform.button2.Click += new System.EventHandler(this.button2_Click);
            GMOform.button3.Click += new System.EventHandler(this.button3_Click);
            GMOform.button4.Click += new System.EventHandler(this.button4_Click);
            GMOform.comboBox1.DropDown += new System.EventHandler(this.comboBox1_DropDown);
            GMOform.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectionChangeCommitted);
            GMOform.comboBox1.TextChanged += new System.EventHandler(this.comboBox1_TextChanged);
            // Index 2 makes playback start at four times real speed, by the divisor table in
            // button3_Click.
            GMOform.comboBox2.SelectedIndex = 2;
            GMOform.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
            GMOform.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            timerDelegate = new TimerCallback(PlayerCarRefresh);
        }

        /// <summary>
        /// With no current car, a text change selects the first car or hides the panel; if the text
        /// is emptied while a car is current, the single-item list with that car's name is
        /// restored.
        /// </summary>
        private void comboBox1_TextChanged(object sender, EventArgs e)
        {
            if (CurrentCar == null)
            {
                if (Cars.Count == 0)
                {
                    GMOform.panel1.Visible = false;
                    GMOform.dataGridView1.Visible = false;
                }
                else
                {
                    CurrentCar = Cars[0];
                    InitCarPlayer();

                }
            }
            else
                if (GMOform.comboBox1.Text == "")
            {
                GMOform.comboBox1.Items.Clear();
                GMOform.comboBox1.Items.Add(CurrentCar.obj.Name);
                GMOform.comboBox1.SelectedIndex = 0;
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is inverted on every change event rather than read from the check box, so
            // the grid follows the number of toggles.
            DataVisible = !DataVisible;
            GMOform.dataGridView1.Visible = DataVisible;
        }

        /// <summary>
        /// Opens the color dialog preset to the current car's route color; on cancel nothing
        /// changes, otherwise the car and the button background take the new color.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (CurrentCar == null) return;
            GMOform.colorDialog1.Color = CurrentCar.RouteColor;
            if (GMOform.colorDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                CurrentCar.RouteColor = GMOform.colorDialog1.Color;
            GMOform.button4.BackColor = CurrentCar.RouteColor;
        }

        /// <summary>
        /// Refreshes everything for the point at the track bar value. Grid rows are fixed by index:
        /// 0 date, 1 time, 2 speed, 3 GSM, 4 satellites, 5 distance. Any exception, such as an
        /// index past the track, is logged and not rethrown.
        /// </summary>
        private void trackBar1_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (CurrentCar != null)
                {
                    CurrentCar.CurrentPoint = GMOform.trackBar1.Value;
                    TrackPoint tp = CurrentCar.TrackList[CurrentCar.CurrentPoint];

                    GMOform.toolTip1.SetToolTip(GMOform.trackBar1, tp.tp.Time.ToLocalTime().ToString("dd MMM yyyy HH:mm:ss"));
                    
                    GMOform.dataGridView1.Rows[0].Cells[1].Value = tp.tp.Time.ToLocalTime().ToString("dd MMM yyyy");
                    GMOform.dataGridView1.Rows[1].Cells[1].Value = tp.tp.Time.ToLocalTime().ToString("HH:mm:ss");
                    string s = "0 м.";
                    // Distances above 1000 are divided by 1000 and labelled км., smaller ones stay
                    // in м.; for example 800 is shown as "800 м.".
                    if (tp.TotalDistance > 1000)
                        s = (tp.TotalDistance / 1000).ToString("###.#") + " км.";
                    else
                        s = tp.TotalDistance.ToString("###.#") + " м.";
                    GMOform.dataGridView1.Rows[5].Cells[1].Value = s;
                    // Speed and satellite rows are only rewritten when the point has GPS data, so
                    // otherwise they keep the previous point's values; the GSM row behaves the
                    // same way.
                    if (tp.tp.GPSData != null)
                    {
                        GMOform.dataGridView1.Rows[2].Cells[1].Value = tp.tp.GPSData.Speed.ToString() + " км/ч";
                        GMOform.dataGridView1.Rows[4].Cells[1].Value = tp.tp.GPSData.TrackedSatellites.ToString();
                    }
                    if (tp.tp.GSMData != null)
                    {
                        s = "";
                        // An unknown or absent GSM state shows "отсутствует" instead of a
                        // percentage.
                        if (tp.tp.GSMData.State == LanviNo.GSMstate.GSM_unknown || tp.tp.GSMData.State == LanviNo.GSMstate.GSM_none)
                            s = "отсутствует";
                        else
                            s = tp.tp.GSMData.GSMStrength.ToString() + " %";
                        GMOform.dataGridView1.Rows[3].Cells[1].Value = s;
                    }
                    GMOform.setGeoCenter(tp.geoPoint.Lon, tp.geoPoint.Lat);
                    GMOform.goPlayerMove(CurrentCar.obj.Uid, CurrentCar.CurrentPoint);
                }
                else 
                {
                    // With no current car, a value change falls back to the first car;
                    // InitCarPlayer then calls back into this method for that car.
                    if (Cars.Count == 0)
                    {
                        GMOform.panel1.Visible = false;
                        GMOform.dataGridView1.Visible = false;
                    }
                    else
                    {
                        CurrentCar = Cars[0];
                        InitCarPlayer();
                    }

                }

            }
            catch (Exception er)
            {
                logg.errorr("trackBar1_Scroll", er);
            }

        }

        /// <summary>
        /// The combo index maps straight into Cars because the dropdown fills the items in Cars
        /// order; an index outside the list throws, and the catch clears CurrentCar.
        /// </summary>
        private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                Car car = Cars[GMOform.comboBox1.SelectedIndex];
                // A null entry in Cars leaves the current car selected and rebuilds the one-item
                // list.
                if (car == null)
                {
                    GMOform.comboBox1.Items.Clear();
                    GMOform.comboBox1.Items.Add(CurrentCar.obj.Name);
                    GMOform.comboBox1.SelectedIndex = 0;
                    return;
                }
                CurrentCar = car;
                GMOform.goPlayerObject(CurrentCar.obj.Uid);
                InitCarPlayer();
            }
            catch (Exception er)
            {
                CurrentCar = null;
                logg.errorr("comboBox1_SelectionChangeCommitted", er);
            }
        }

        /// <summary>
        /// Fills the list with every car's name only while it is open, so the index later committed
        /// matches the position in Cars.
        /// </summary>
        private void comboBox1_DropDown(object sender, EventArgs e)
        {
            try
            {
                GMOform.comboBox1.Items.Clear();
                foreach (Car c in Cars)
                {
                    GMOform.comboBox1.Items.Add(c.obj.Name);
                }
            }
            catch (Exception er)
            {
                logg.errorr("comboBox1_DropDown", er);
            }

        }

        /// <summary>
        /// Toggles play and pause for the current car. Play starts only below the last point, since
        /// the first delay needs point Pos+1, and the bar is not advanced until the timer fires.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentCar == null) return;
                int iTimerdelay = 0;
                if (!Player)
                {
                    int Pos = GMOform.trackBar1.Value;
                    if (Pos < GMOform.trackBar1.Maximum)
                    {
                        GMOform.button3.BackgroundImage = GMO_UI_res.pause;
                        Player = true;
                        GMOform.setGeoCenter(CurrentCar.TrackList[Pos].geoPoint.Lon, CurrentCar.TrackList[Pos].geoPoint.Lat);

                        // The delay is the real gap between the two points, capped at 300000 ms (5
                        // minutes), then divided by 2 to the power of the speed index for indices
                        // 1 to 5. For example, a 40 s gap at index 2 gives 40000 / 4 = 10000 ms.
                        iTimerdelay = (int)(CurrentCar.TrackList[Pos + 1].tp.Time - CurrentCar.TrackList[Pos].tp.Time).TotalMilliseconds;
                        if (iTimerdelay > 5 * 60 * 1000) iTimerdelay = 5 * 60 * 1000;
                        if (GMOform.comboBox2.SelectedIndex == 1) iTimerdelay /= 2;
                        if (GMOform.comboBox2.SelectedIndex == 2) iTimerdelay /= 4;
                        if (GMOform.comboBox2.SelectedIndex == 3) iTimerdelay /= 8;
                        if (GMOform.comboBox2.SelectedIndex == 4) iTimerdelay /= 16;
                        if (GMOform.comboBox2.SelectedIndex == 5) iTimerdelay /= 32;
                        PlayerCarTimer = new System.Threading.Timer(timerDelegate, null, iTimerdelay, -1);
                    }
                }
                else
                {
                    GMOform.button3.BackgroundImage = GMO_UI_res.play;
                    // Pause disarms the timer without disposing it, so PlayerCarRefresh can still
                    // re-arm it if a posted step is pending.
                    PlayerCarTimer.Change(-1, -1);
                    Player = false;
                }
            }
            catch (Exception er)
            {
                logg.errorr("Player start: ", er);
            }

        }
        /// <summary>
        /// A car already in the list is only re-initialized if it is current. A new car is
        /// appended, becomes current and is shown alone in the combo box. In both cases the panel
        /// is shown and the grid follows DataVisible.
        /// </summary>
        internal void AddCarTrack(Car car)
        {
            if (Cars.Contains(car))
            {
                if (CurrentCar == car)
                    InitCarPlayer();
            }
            else
            {
                GMOform.comboBox1.Items.Clear();
                GMOform.comboBox1.Items.Add(car.obj.Name);
                GMOform.comboBox1.SelectedIndex = 0;
                Cars.Add(car);
                CurrentCar = car;
                GMOform.goPlayerObject(CurrentCar.obj.Uid);
                InitCarPlayer();
            }
            GMOform.panel1.Visible = true;
            GMOform.dataGridView1.Visible = DataVisible;
        }
        /// <summary>
        /// Removing the current car switches to the first remaining one. Removing another car
        /// leaves the current one alone. The panel and grid are hidden once the list is empty.
        /// </summary>
        internal void RemoveCarTrack(Car car)
        {
            if (CurrentCar == car)
            {
                Cars.Remove(car);
                CurrentCar = null;
                if (Cars.Count == 0)
                {
                    GMOform.panel1.Visible = false;
                    GMOform.dataGridView1.Visible = false;
                }
                else
                {
                    CurrentCar = Cars[0];
                    GMOform.goPlayerObject(CurrentCar.obj.Uid);
                    InitCarPlayer();
                }
            }
            else
            {
                if (Cars.Contains(car))
                {
                    Cars.Remove(car);
                    if (Cars.Count == 0)
                    {
                        GMOform.panel1.Visible = false;
                        GMOform.dataGridView1.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Binds the controls to CurrentCar, or to the first car if none is current; the recursive
        /// call ends because CurrentCar is then set. A current car with no points is removed from
        /// Cars and the panel hidden.
        /// </summary>
        private void InitCarPlayer()
        {
            if (CurrentCar == null)
            {
                if (Cars.Count == 0)
                {
                    GMOform.panel1.Visible = false;
                    GMOform.dataGridView1.Visible = false;
 
                }
                else
                {
                    CurrentCar = Cars[0];
                    InitCarPlayer();

                }
            }
            else
            {
                if (CurrentCar.TrackList.Count == 0)
                {
                    Cars.Remove(CurrentCar);
                    CurrentCar = null;
                    GMOform.panel1.Visible = false;
                    GMOform.dataGridView1.Visible = false;
                    return;
                }

                GMOform.button4.BackColor = CurrentCar.RouteColor;
                // The bar spans point indices, e.g. 120 points give 0 to 119. A saved CurrentPoint
                // beyond the end is reset to 0 so a shorter reloaded track keeps a valid position.
                GMOform.trackBar1.Maximum = CurrentCar.TrackList.Count - 1;
                if (CurrentCar.CurrentPoint > CurrentCar.TrackList.Count - 1) CurrentCar.CurrentPoint = 0;
                GMOform.trackBar1.Value = CurrentCar.CurrentPoint;
                GMOform.comboBox1.Items.Clear();
                GMOform.comboBox1.Items.Add(CurrentCar.obj.Name);
                GMOform.comboBox1.SelectedIndex = 0;
                // Called directly because assigning the bar the value it already has raises no
                // ValueChanged, and the grid and map must still refresh.
                trackBar1_ValueChanged(null, null);
            }
        }
        /// <summary>
        /// Timer callback that advances playback by one point.
        /// </summary>
        private void PlayerCarRefresh(Object stateInfo)
        {
            try
            {
                // These checks run again on the UI-thread pass, so a pause between the tick and
                // the posted call stops the step.
                if (CurrentCar == null) return;
                if (!Player) return;
                if (GMOform.InvokeRequired)
                {
                    GMOform.BeginInvoke(timerDelegate, new object[] { stateInfo });
                    return;
                }
                int iTimerdelay = 0;
                // The timer fires on a thread-pool thread; the step is handed to the UI thread
                // above before any control is touched. Raising the track bar value fires
                // trackBar1_ValueChanged, which moves the marker and refreshes the grid for the
                // new point.
                GMOform.trackBar1.Value += 1;
                int Pos = GMOform.trackBar1.Value;
                // Reaching the last index stops playback and restores the play image. Otherwise
                // the next delay is computed as in button3_Click and the same timer is re-armed
                // once.
                if (Pos < GMOform.trackBar1.Maximum)
                {
                    GMOform.button3.BackgroundImage = GMO_UI_res.pause;
                    Player = true;
                    GMOform.setGeoCenter(CurrentCar.TrackList[Pos].geoPoint.Lon, CurrentCar.TrackList[Pos].geoPoint.Lat);

                    iTimerdelay = (int)(CurrentCar.TrackList[Pos + 1].tp.Time - CurrentCar.TrackList[Pos].tp.Time).TotalMilliseconds;
                    if (iTimerdelay > 5 * 60 * 1000) iTimerdelay = 5 * 60 * 1000;
                    if (GMOform.comboBox2.SelectedIndex == 1) iTimerdelay /= 2;
                    if (GMOform.comboBox2.SelectedIndex == 2) iTimerdelay /= 4;
                    if (GMOform.comboBox2.SelectedIndex == 3) iTimerdelay /= 8;
                    if (GMOform.comboBox2.SelectedIndex == 4) iTimerdelay /= 16;
                    if (GMOform.comboBox2.SelectedIndex == 5) iTimerdelay /= 32;
                    PlayerCarTimer.Change(iTimerdelay, -1);
                }
                else
                {
                    GMOform.button3.BackgroundImage = GMO_UI_res.play;
                    PlayerCarTimer.Change(-1, -1);
                    Player = false;

                }
            }
            catch (Exception er)
            {
                logg.errorr("PlayerCarRefresh", er);
            }
        }

        /// <summary>
        /// Asks the form to delete the route drawn for the current car, identified by its uid.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            GMOform.goPlayerRouteDel(CurrentCar.obj.Uid);
        }

        /// <summary>
        /// Switches the graph on or off for the current car. With no car, only the flag is cleared;
        /// the form is not called.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentCar == null)
                {
                    PlayerGraphEnabled = false;
                    return;
                }
                if (PlayerGraphEnabled == true)
                {
                    GMOform.goPlayerGraphDisable(CurrentCar.obj.Uid);
                    PlayerGraphEnabled = false;
                }
                else
                {
                    GMOform.goPlayerGraphEnable(CurrentCar.obj.Uid);
                    PlayerGraphEnabled = true;
                }

            }
            catch (Exception er)
            {
                logg.errorr("PlayerGraphEnabled: ", er);
            }
        }

    }
}
