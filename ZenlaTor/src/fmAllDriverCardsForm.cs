using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Driver cards: the list, with create and edit in fmDriverCardForm and delete on the server.
    /// </summary>
    public partial class fmAllDriverCardsForm : Form
    {
        private fmServer Client;
        private List<fmDriverCard> cards;

        public fmAllDriverCardsForm(ref fmServer client, List<fmDriverCard> dcs)
        {
            InitializeComponent();
            Client = client;
            cards = dcs ?? new List<fmDriverCard>();
        }

        private void fmAllDriverCardsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillGrid();
        }

        private void fillGrid()
        {
            cardsDataGridView.Rows.Clear();
            foreach (fmDriverCard c in cards)
            {
                int i = cardsDataGridView.Rows.Add(c.fio, c.primaryPhone, c.role, c.brigade, c.tabelNumber, c.pravaNumber);
                cardsDataGridView.Rows[i].Tag = c;
            }
        }

        private void editCard(fmDriverCard card)
        {
            fmDriverCardForm f = new fmDriverCardForm(ref Client);
            f.card = card;
            if (f.ShowDialog(this) != DialogResult.OK) return;
            if (!cards.Contains(f.card)) cards.Add(f.card);
            fillGrid();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            editCard(new fmDriverCard());
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            if (cardsDataGridView.CurrentRow == null) return;
            editCard((fmDriverCard)cardsDataGridView.CurrentRow.Tag);
        }

        private void cardsDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0) editButton_Click(sender, e);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (cardsDataGridView.CurrentRow == null) return;
            fmDriverCard c = (fmDriverCard)cardsDataGridView.CurrentRow.Tag;
            if (MessageBox.Show("Удалить карточку '" + c.fio + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.deleteDriverCard(MainForm.Login, c);
                if (!string.IsNullOrEmpty(err))
                {
                    MessageBox.Show("Ошибка удаления карточки:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                cards.Remove(c);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
