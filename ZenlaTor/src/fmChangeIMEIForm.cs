/*
 * The caller sets obj before showing the dialog, and Load shows its name and current IMEI
 * read-only. OK requires a trimmed new IMEI that is non-empty and differs from the current one. It
 * then calls chacngeObjectIMEI, and only when that returns null is obj replaced and the dialog
 * closed with OK. A returned error string is shown and leaves the dialog open.
 */
using System;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Administrator's dialog: changes the IMEI of the object set in obj through the server. After
    /// OK, obj is the object as the server returned it.
    /// </summary>
    public partial class fmChangeIMEIForm : Form
    {
        private fmServer Client;
        /// <summary>
        /// Must be set before OK is pressed, because okButton_Click reads obj.IMEI without a null
        /// check.
        /// </summary>
        public fmObject obj = null;

        public fmChangeIMEIForm(fmServer client)
        {
            InitializeComponent();
            Client = client;
        }

        private void fmChangeIMEIForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            if (obj == null) return;
            objectTextBox.Text = obj.Name;
            oldImeiTextBox.Text = obj.IMEI;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string newIMEI = newImeiTextBox.Text.Trim();
            if (newIMEI == "")
            {
                MessageBox.Show("Не задан новый IMEI", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An ordinal comparison with the stored IMEI, so values that differ only in case count
            // as different.
            if (newIMEI == obj.IMEI)
            {
                MessageBox.Show("Новый IMEI совпадает с текущим", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // A local copy of the reference is passed by ref, so obj takes the server's
                // version only after success.
                fmObject o = obj;
                string err = Client.chacngeObjectIMEI(MainForm.Login, ref o, newIMEI);
                if (err != null)
                {
                    MessageBox.Show("Ошибка смены IMEI:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                obj = o;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves obj exactly as the caller set it.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
