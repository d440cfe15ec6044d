/*
 * Dialog that converts between an address and a latitude/longitude pair through the server client
 * handed in by the main form. The coordinates button asks the server for the address's coordinates
 * and writes them into the two boxes with six decimals. The address button parses and range-checks
 * those boxes and asks for the address at that point. The map button reuses the same parsing to
 * centre the main form's current map on the point. Exceptions from the server calls go to
 * MainForm.OnError instead of propagating.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Address and coordinates lookup through the server: coordinates of an address
    /// (getCoordByAddress) and the address at coordinates (getAddressWithServices). A found point can be
    /// centred on the open map.
    /// </summary>
    public partial class fmAddrByCoordForm : Form
    {
        private fmServer Client;
        private MainForm main;

        public fmAddrByCoordForm(ref fmServer client, MainForm mainForm)
        {
            InitializeComponent();
            Client = client;
            main = mainForm;
        }

        private void fmAddrByCoordForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
        }

        /// <summary>
        /// Reads a coordinate typed with either a point or a comma as the decimal separator.
        /// </summary>
        public static bool parseCoord(string text, out double value)
        {
            // Commas are swapped for points and parsing uses the invariant culture, so "55,75" and
            // "55.75" both give 55.75 whatever the user's locale.
            return double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private void coordButton_Click(object sender, EventArgs e)
        {
            string addr = addressTextBox.Text.Trim();
            if (addr == "")
            {
                MessageBox.Show("Не задан адрес", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                double lat, lon;
                if (!Client.getCoordByAddress(MainForm.Login, addr, addr, out lat, out lon))
                {
                    MessageBox.Show("Адрес не найден", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Invariant six-decimal output keeps the text readable by parseCoord; for example,
                // 55.75 becomes 55.750000.
                latTextBox.Text = lat.ToString("0.000000", CultureInfo.InvariantCulture);
                lonTextBox.Text = lon.ToString("0.000000", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void addressButton_Click(object sender, EventArgs e)
        {
            double lat, lon;
            // Latitude must lie in [-90, 90] and longitude in [-180, 180]; a latitude of 91 is
            // rejected before the server is asked.
            if (!parseCoord(latTextBox.Text, out lat) || !parseCoord(lonTextBox.Text, out lon) ||
                lat < -90 || lat > 90 || lon < -180 || lon > 180)
            {
                MessageBox.Show("Неверно заданы координаты", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                addressTextBox.Text = Client.getAddressWithServices(MainForm.Login, lat, lon);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void mapButton_Click(object sender, EventArgs e)
        {
            double lat, lon;
            // Unparsable text returns without a message, and no range check is made here.
            if (!parseCoord(latTextBox.Text, out lat) || !parseCoord(lonTextBox.Text, out lon)) return;
            MapsPattern.SetMapCenter(main.getCurrentMap(), lat, lon);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
