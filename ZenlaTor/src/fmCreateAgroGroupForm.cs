/*
 * Dialog that names an agro zone group and saves it through the server. It creates a new group, or
 * renames a given group when the caller sets isEdit and group before showing the form. On success
 * the parent list form is told through addAgroGroup or updateAgroGroup and the dialog closes,
 * while a server error message keeps it open.
 */
using System;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    public partial class fmCreateAgroGroupForm : Form
    {
        fmServer _client;
        private fmAllAgroZonesForm _parent;
        public fmAgroZoneGroupClass group;
        /// <summary>
        /// With isEdit true, group must be non-null before Load, which reads its Name into the text
        /// box.
        /// </summary>
        public bool isEdit = false;

        public fmCreateAgroGroupForm(fmServer client, fmAllAgroZonesForm parent)
        {
            this.InitializeComponent();
            this._client = client;
            this._parent = parent;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Empty text is refused, but a name made only of spaces is passed on.
            if (String.IsNullOrEmpty(this.nameTextBox.Text))
            {
                MessageBox.Show("Не задано имя группы");
            }
            else
            {
                try
                {
                    String res;
                    if (!this.isEdit)
                    {
                        group = new fmAgroZoneGroupClass();
                        group.Name = this.nameTextBox.Text;
                        // The group passed to the parent is the one returned through the ref
                        // parameter. A non-null result is the server's error text, and the form
                        // then stays open so the user can retry.
                        res = _client.saveAgroGroup(MainForm.Login, ref group);
                        if (res != null)
                        {
                            MessageBox.Show("Ошибка создания группы:\r\n" + res);
                            return;
                        }
                        this._parent.addAgroGroup(group);
                    }
                    else
                    {
                        // The name is set on the shared group object before the server call, so if
                        // the update fails the object already carries the new name while the
                        // parent list is not updated.
                        group.Name = this.nameTextBox.Text;
                        res = _client.updateAgroGroup(MainForm.Login, group);
                        if (res != null)
                        {
                            MessageBox.Show("Ошибка изменения группы:\r\n" + res);
                            return;
                        }
                        this._parent.updateAgroGroup(group);
                    }
                    this.Close();
                }
                catch (Exception ex)
                {
                    // Exceptions from the server or parent calls are reported, and the form stays
                    // open.
                    MainForm.OnError(ex, true);
                }
            }
        }

        private void fmCreateAgroGroupForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            if (this.isEdit)
            {
                this.okButton.Text = "Изменить";
                this.nameTextBox.Text = this.group.Name;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
