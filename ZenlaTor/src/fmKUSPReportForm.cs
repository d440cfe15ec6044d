/*
 * Counts incident cards fetched from the server for a whole-day period and shows one row per type
 * with its count, plus the total number of cards. countByType does the grouping and ordering on
 * its own and is static, so it needs no form instance. showButton_Click checks the dates, builds
 * the UTC period, fetches the cards and fills the grid and label; excelButton_Click exports
 * whatever the grid holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Statistics of incident cards: the number of cards of each type registered in a period
    /// (getKUSPCards), with the total.
    /// </summary>
    public partial class fmKUSPReportForm : Form
    {
        /// <summary>
        /// Maps a card type id to its display name; empty when null was passed.
        /// </summary>
        private Hashtable cardTypes;
        private MainForm main;

        public fmKUSPReportForm(Hashtable toolObjects, MainForm mainForm)
        {
            InitializeComponent();
            cardTypes = toolObjects ?? new Hashtable();
            main = mainForm;
        }

        private void fmKUSPReportForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // The default period runs from seven days ago to today.
            sinceDateTimePicker.Value = DateTime.Today.AddDays(-7);
            toDateTimePicker.Value = DateTime.Today;
        }

        /// <summary>
        /// Number of cards per type name (cards of a type missing from types are counted under
        /// their own type text), ordered by descending count.
        /// </summary>
        public static List<KeyValuePair<string, int>> countByType(List<fmKUSPCard> cards, Hashtable types)
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (fmKUSPCard c in cards)
            {
                // A card of type 4 missing from types and with empty text is counted under "4".
                // Cards whose names match are merged even if their ids differ.
                string name = types.ContainsKey(c.cardType) ? types[c.cardType].ToString() : c.cardTypeText;
                if (string.IsNullOrEmpty(name)) name = c.cardType.ToString();
                int n;
                // For a new name TryGetValue leaves n at 0, so the first card counts 1.
                counts.TryGetValue(name, out n);
                counts[name] = n + 1;
            }
            List<KeyValuePair<string, int>> res = new List<KeyValuePair<string, int>>(counts);
            // Ties are ordered by name, so {"B":3, "A":3, "C":5} becomes C, A, B.
            res.Sort((a, b) => b.Value != a.Value ? b.Value.CompareTo(a.Value) : string.Compare(a.Key, b.Key, StringComparison.CurrentCulture));
            return res;
        }

        private void showButton_Click(object sender, EventArgs e)
        {
            // Only dates are compared, so a single-day period is allowed.
            if (sinceDateTimePicker.Value.Date > toDateTimePicker.Value.Date)
            {
                MessageBox.Show("Начало периода позже конца", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                DateTime start = sinceDateTimePicker.Value.Date.ToUniversalTime();
                // The stop is the last second of the end day: the 10th to the 12th gives 00:00:00
                // on the 10th to 23:59:59 on the 12th, local time, and both are then converted to
                // UTC.
                DateTime stop = toDateTimePicker.Value.Date.AddDays(1).AddSeconds(-1).ToUniversalTime();
                List<fmKUSPCard> cards = main.client.getKUSPCards(MainForm.Login, start, stop);
                reportDataGridView.Rows.Clear();
                foreach (KeyValuePair<string, int> p in countByType(cards, cardTypes))
                    reportDataGridView.Rows.Add(p.Key, p.Value);
                // The total equals the sum of the counts in the grid.
                totalLabel.Text = "Всего событий: " + cards.Count;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void excelButton_Click(object sender, EventArgs e)
        {
            // Exports the rows from the last successful show.
            ReportExport.exportToExcel(reportDataGridView, Application.StartupPath + "\\kuspreport.xls");
        }
    }
}
