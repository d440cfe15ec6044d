/*
 * For one object, lists the periods in which a chosen sensor was active. Load adds the sensors to
 * the combo box in obj.Sensors order, so the combo index is the Sensors index, and sets the period
 * from midnight today to now. Show checks the input, converts the local picker times to UTC for
 * getSensorActivityList, and turns each returned list of track points into one row, adding its
 * span to the total.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Periods in which a sensor of the object was active (getSensorActivityList): one row per
    /// period with its start, end and duration, in local time.
    /// </summary>
    public partial class fmShowSensorActivityForm : Form
    {
        private fmObject obj;
        private MainForm main;
        private fmServer Client;

        /// <summary>
        /// client is only read here; its reference is copied into Client.
        /// </summary>
        public fmShowSensorActivityForm(fmObject fmo, MainForm mainForm, ref fmServer client)
        {
            InitializeComponent();
            obj = fmo;
            main = mainForm;
            Client = client;
        }

        private void fmShowSensorActivityForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            Text = "Активность датчиков: " + obj.Name;
            foreach (fmSensor s in obj.Sensors)
                sensorComboBox.Items.Add(s.Name);
            // With no sensors nothing is selected, so Show only warns.
            if (sensorComboBox.Items.Count > 0) sensorComboBox.SelectedIndex = 0;
            sinceDateTimePicker.Value = DateTime.Today;
            toDateTimePicker.Value = DateTime.Now;
        }

        private void showButton_Click(object sender, EventArgs e)
        {
            // Relies on the combo items being in obj.Sensors order.
            fmSensor sens = sensorComboBox.SelectedIndex < 0 ? null : obj.Sensors[sensorComboBox.SelectedIndex];
            if (sens == null)
            {
                MessageBox.Show("Не выбран датчик", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Equal start and end times are rejected as well.
            if (sinceDateTimePicker.Value >= toDateTimePicker.Value)
            {
                MessageBox.Show("Начало периода должно быть раньше конца", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                List<List<fmTrackPoint>> periods = Client.getSensorActivityList(MainForm.Login,
                    sinceDateTimePicker.Value.ToUniversalTime(), toDateTimePicker.Value.ToUniversalTime(), obj, sens);
                activityDataGridView.Rows.Clear();
                TimeSpan total = TimeSpan.Zero;
                foreach (List<fmTrackPoint> p in periods)
                {
                    // Null or empty periods get no row, and numbering uses the row count, so there
                    // are no gaps.
                    if (p == null || p.Count == 0) continue;
                    // A period runs from its first point's time to its last. Points at 10:00,
                    // 10:05 and 10:20 give 00:20:00, which is added to the total.
                    DateTime b = p[0].time.ToLocalTime();
                    DateTime en = p[p.Count - 1].time.ToLocalTime();
                    total += en - b;
                    activityDataGridView.Rows.Add(activityDataGridView.Rows.Count + 1, b, en, (en - b).ToString(), p.Count);
                }
                totalLabel.Text = "Всего: " + total.ToString();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            finally
            {
                // The cursor is restored even when the request fails.
                Cursor = Cursors.Default;
            }
        }
    }
}
