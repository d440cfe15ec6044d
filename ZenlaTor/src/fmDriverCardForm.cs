/*
 * Copies the fields of card into the controls on load, and on save writes the controls back into
 * that same card object before sending it to the server. Load replaces a null card with a new one,
 * so saving always has a card to fill. A failed save leaves the form open with card already
 * holding the edited values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Driver card: shows the card set in card and saves changes on the server (a card with uid 0
    /// is created, any other is updated). After a successful save, DialogResult is OK and card
    /// holds the saved card.
    /// </summary>
    public partial class fmDriverCardForm : Form
    {
        private fmServer Client;
        public fmDriverCard card = null;

        public fmDriverCardForm(ref fmServer client)
        {
            InitializeComponent();
            Client = client;
        }

        private void fmDriverCardForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            if (card == null) card = new fmDriverCard();
            Text = card.uid == 0 ? "Новая карточка водителя" : "Карточка водителя: " + card.fio;
            fioTextBox.Text = card.fio;
            // The picker cannot show dates at or below its MinDate, such as DateTime.MinValue, so
            // those are shown as an unchecked picker meaning no date.
            if (card.birthDate > birthDateTimePicker.MinDate)
            {
                birthDateTimePicker.Value = card.birthDate;
                birthDateTimePicker.Checked = true;
            }
            else birthDateTimePicker.Checked = false;
            phone1TextBox.Text = card.primaryPhone;
            phone2TextBox.Text = card.secondaryPhone;
            passportTextBox.Text = card.passport;
            addressTextBox.Text = card.address;
            roleTextBox.Text = card.role;
            brigadeTextBox.Text = card.brigade;
            tabelTextBox.Text = card.tabelNumber;
            pravaTextBox.Text = card.pravaNumber;
            classTextBox.Text = card.classNum;
            categoryTextBox.Text = card.category;
            photoPictureBox.Image = card.photo;
        }

        private void photoButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Изображения (*.jpg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp|Все файлы (*.*)|*.*";
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            try
            {
                // The file's image is copied into a new Bitmap; if loading fails, a warning is
                // shown and the previous photo stays.
                photoPictureBox.Image = new Bitmap(Image.FromFile(dlg.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось загрузить изображение:\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (fioTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано ФИО", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            fmDriverCard c = card;
            c.fio = fioTextBox.Text.Trim();
            // An unchecked date saves as DateTime.MinValue, which loading turns back into an
            // unchecked picker, so a missing date survives a round trip; only the date part of a
            // chosen value is kept.
            c.birthDate = birthDateTimePicker.Checked ? birthDateTimePicker.Value.Date : DateTime.MinValue.Date;
            c.primaryPhone = phone1TextBox.Text;
            c.secondaryPhone = phone2TextBox.Text;
            c.passport = passportTextBox.Text;
            c.address = addressTextBox.Text;
            c.role = roleTextBox.Text;
            c.brigade = brigadeTextBox.Text;
            c.tabelNumber = tabelTextBox.Text;
            c.pravaNumber = pravaTextBox.Text;
            c.classNum = classTextBox.Text;
            c.category = categoryTextBox.Text;
            // Whatever image the box holds, from the card or a chosen file, is saved; an empty box
            // saves null.
            c.photo = photoPictureBox.Image;
            try
            {
                // saveDriverCard takes the card by ref so the call can replace it, and card is set
                // to the result so the caller sees any replacement.
                string err = c.uid == 0 ? Client.saveDriverCard(MainForm.Login, ref c) : Client.updateDriverCard(MainForm.Login, c);
                // The card's own save returns null or an empty string on success.
                if (!string.IsNullOrEmpty(err))
                {
                    MessageBox.Show("Ошибка сохранения карточки:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                card = c;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Closing by this button, or by Esc since it is the form's CancelButton, returns
            // Cancel, so the caller can tell that no save completed.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
