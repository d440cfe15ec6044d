using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// List of incident (KUSP) cards: number, time, type, address and plot, filtered by the
    /// entered text; a card opens in fmKUSPCardForm and can be centred on the map. The window of
    /// new cards (isNewCardsForm) is kept by the main window: closing only hides it and new cards
    /// are appended with appendCards.
    /// </summary>
    public partial class fmAllKUSPCardsForm : Form
    {
        private List<fmKUSPCard> cards;
        private MainForm main;

        /// <summary>
        /// Set for the main window's window of new cards.
        /// </summary>
        public bool isNewCardsForm = false;

        public fmAllKUSPCardsForm(List<fmKUSPCard> kuspCards, MainForm mainForm)
        {
            InitializeComponent();
            cards = new List<fmKUSPCard>(kuspCards ?? new List<fmKUSPCard>());
            main = mainForm;
        }

        private void fmAllKUSPCardsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillGrid();
        }

        /// <summary>
        /// Address of a card as one line: district, city, street, house.
        /// </summary>
        public static string cardAddress(fmKUSPCard c)
        {
            List<string> parts = new List<string>();
            foreach (string s in new string[] { c.rayon, c.city, c.street, c.house, c.korpus })
                if (!string.IsNullOrEmpty(s)) parts.Add(s);
            return string.Join(", ", parts.ToArray());
        }

        private void fillGrid()
        {
            string filter = filterTextBox.Text.Trim().ToLower();
            cardsDataGridView.Rows.Clear();
            foreach (fmKUSPCard c in cards)
            {
                string addr = cardAddress(c);
                if (filter != "" && !(c.kusp_uid.ToString().Contains(filter) || (c.cardTypeText ?? "").ToLower().Contains(filter) ||
                    addr.ToLower().Contains(filter) || (c.fabula ?? "").ToLower().Contains(filter)))
                    continue;
                int i = cardsDataGridView.Rows.Add(c.kusp_uid, c.startDate.ToLocalTime(), c.cardTypeText, addr, c.fabula);
                cardsDataGridView.Rows[i].Tag = c;
            }
            countLabel.Text = "Событий: " + cardsDataGridView.Rows.Count;
        }

        /// <summary>
        /// Adds cards to the list (the new cards window receives each refresh's new cards).
        /// </summary>
        public void appendCards(List<fmKUSPCard> newCards)
        {
            if (newCards == null) return;
            cards.AddRange(newCards);
            if (IsHandleCreated) fillGrid();
        }

        private void filterTextBox_TextChanged(object sender, EventArgs e)
        {
            fillGrid();
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            if (cardsDataGridView.CurrentRow == null) return;
            fmKUSPCardForm f = new fmKUSPCardForm((fmKUSPCard)cardsDataGridView.CurrentRow.Tag, main);
            f.Show(this);
        }

        private void cardsDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0) openButton_Click(sender, e);
        }

        private void mapButton_Click(object sender, EventArgs e)
        {
            if (cardsDataGridView.CurrentRow == null) return;
            fmKUSPCard c = (fmKUSPCard)cardsDataGridView.CurrentRow.Tag;
            if (c.lat == 0 && c.lon == 0)
            {
                MessageBox.Show("Адрес события не привязан к карте", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MapsPattern.SetMapCenter(main.getCurrentMap(), c.lat, c.lon);
        }

        private void fmAllKUSPCardsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The main window shows this window again when more new cards come.
            if (isNewCardsForm && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
