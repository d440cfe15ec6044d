using System;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Object group editor. A new group is read from NewGroup after OK; a group set through
    /// EditedGroup is changed in place and read back from EditedGroup. The caller saves it on the
    /// server.
    /// </summary>
    public partial class AddGroupForm : Form
    {
        private fmObjectGroupsGroup allGroups;
        private fmObjectGroup editedGroup = null;
        private fmObjectGroup newGroup = null;

        public AddGroupForm(fmObjectGroupsGroup AllGroups)
        {
            InitializeComponent();
            allGroups = AllGroups;
        }

        public fmObjectGroup NewGroup
        {
            get { return newGroup; }
        }

        public fmObjectGroup EditedGroup
        {
            get { return editedGroup; }
            set { editedGroup = value; }
        }

        private void AddGroupForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            if (editedGroup != null)
            {
                Text = "Изменение группы";
                nameTextBox.Text = editedGroup.Name;
                descriptionTextBox.Text = editedGroup.Description;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string name = nameTextBox.Text.Trim();
            if (name == "")
            {
                MessageBox.Show("Не задано имя группы", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A name already taken by another group is refused here, as the server refuses it.
            if (allGroups != null && (editedGroup == null || editedGroup.Name != name))
            {
                string err = allGroups.checkGroup(name);
                if (err != null)
                {
                    MessageBox.Show(err, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            if (editedGroup != null)
            {
                editedGroup.Name = name;
                editedGroup.Description = descriptionTextBox.Text;
            }
            else
            {
                newGroup = new fmObjectGroup(name, descriptionTextBox.Text);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
