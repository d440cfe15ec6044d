/*
 * Loads every route with its forward and return stops and lets the user check routes to show their
 * stops on the open map as voice-stop markers. Route stop lists are filled once on load, one
 * server request per route, and `getStops` turns a route's stop list into marker data for both the
 * list box and the map. Showing always clears the previous markers first, so the map holds only
 * the stops of the routes checked at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Stops announced on the routes: the stops of every route (forward and back), listed per
    /// route; the checked routes' stops are shown on the open map as voice stop markers.
    /// </summary>
    public partial class fmAllVoiceStopsForm : Form
    {
        private MainForm main;
        private List<fmRouteClass> routes = new List<fmRouteClass>();

        public fmAllVoiceStopsForm(MainForm mainForm)
        {
            InitializeComponent();
            main = mainForm;
        }

        private void fmAllVoiceStopsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // Without a server connection the form opens with no routes.
            if (main.client == null) return;
            try
            {
                routes = main.client.getRoutes(MainForm.Login);
                foreach (fmRouteClass r in routes)
                {
                    // getRoutes lists routes without their stops; each route is loaded in full.
                    fmRouteClass full = main.client.getRoute(MainForm.Login, r.uid);
                    // If the full route is missing, the entry keeps the stop lists from the
                    // summary.
                    if (full != null)
                    {
                        r.stopList = full.stopList;
                        r.backStopList = full.backStopList;
                    }
                    // Routes start unchecked, so nothing appears on the map until showButton is
                    // used.
                    routesCheckedListBox.Items.Add(r, false);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Stops of a route with a known position, forward stops first.
        /// </summary>
        public static List<fmStopVoiceInfoClass> getStops(fmRouteClass route)
        {
            List<fmStopVoiceInfoClass> res = new List<fmStopVoiceInfoClass>();
            // Both stopList and backStopList must be non-null, since the list constructor and
            // AddRange reject null. Example: 3 forward stops and 2 return stops, one of them
            // without points, give 4 entries.
            List<UserObjAndDriving> all = new List<UserObjAndDriving>(route.stopList);
            all.AddRange(route.backStopList);
            foreach (UserObjAndDriving s in all)
            {
                // Stops with no object or no points have no position and are skipped; the rest use
                // their first point.
                if (s.uoc == null || s.uoc.Points.Count == 0) continue;
                fmStopVoiceInfoClass v = new fmStopVoiceInfoClass();
                v.Name = s.uoc.Name;
                v.Lat = s.uoc.Points[0].Lat;
                v.Lon = s.uoc.Points[0].Lon;
                res.Add(v);
            }
            return res;
        }

        private void routesCheckedListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            stopsListBox.Items.Clear();
            // The stops shown follow the highlighted route, whether or not it is checked.
            fmRouteClass r = routesCheckedListBox.SelectedItem as fmRouteClass;
            if (r == null) return;
            foreach (fmStopVoiceInfoClass s in getStops(r))
                stopsListBox.Items.Add(s.Name);
        }

        private void showButton_Click(object sender, EventArgs e)
        {
            Form map = main.getCurrentMap();
            if (map == null)
            {
                MessageBox.Show("Нет открытой карты", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            List<fmStopVoiceInfoClass> stops = new List<fmStopVoiceInfoClass>();
            foreach (object o in routesCheckedListBox.CheckedItems)
                stops.AddRange(getStops((fmRouteClass)o));
            // Old markers are removed first so repeated clicks replace the markers instead of
            // stacking them.
            MapsPattern.RemoveStopVoice(map);
            MapsPattern.AddStopVoice(map, stops);
        }

        private void hideButton_Click(object sender, EventArgs e)
        {
            MapsPattern.RemoveStopVoice(main.getCurrentMap());
        }
    }
}
