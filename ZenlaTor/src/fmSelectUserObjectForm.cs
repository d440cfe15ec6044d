/*
 * Builds a tree of objects under their group nodes, with a name filter, and lets the user choose
 * one object. The constructor stores the two lists. Load and every change of the filter text
 * rebuild the tree through fillTree. OK, or a double click on a node, copies the selected node's
 * Tag into selectedObject and closes with DialogResult.OK. Group nodes carry no Tag, so only
 * object nodes can be returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Picks one user object (stop, point) from the objects grouped by their user object groups.
    /// After the dialog, selectedObject is the picked object or null when nothing was picked.
    /// </summary>
    public partial class fmSelectUserObjectForm : Form
    {
        private List<UserObjectClass> objectsList;
        private List<fmUserObjectGroupClass> objGroups;

        public UserObjectClass selectedObject = null;

        public fmSelectUserObjectForm(List<UserObjectClass> objects, List<fmUserObjectGroupClass> groups)
        {
            InitializeComponent();
            // Null lists become empty ones, so fillTree can loop over them without checks.
            objectsList = objects ?? new List<UserObjectClass>();
            objGroups = groups ?? new List<fmUserObjectGroupClass>();
        }

        private void fmSelectUserObjectForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillTree();
        }

        private void fillTree()
        {
            objectsTreeView.BeginUpdate();
            objectsTreeView.Nodes.Clear();
            // The filter is trimmed and lower-cased, and the object names are lower-cased in the
            // tests below, so matching ignores case; an empty filter shows every object.
            string filter = filterTextBox.Text.Trim().ToLower();
            // An object is listed once, under the first group whose Uid matches it; a later group
            // with the same Uid finds nothing left and is not shown.
            List<UserObjectClass> placed = new List<UserObjectClass>();
            foreach (fmUserObjectGroupClass g in objGroups)
            {
                TreeNode gn = new TreeNode(g.Name);
                foreach (UserObjectClass uo in objectsList)
                    if (uo.userObjectGroupId == g.Uid && !placed.Contains(uo))
                    {
                        // An object is marked as placed before the filter test, so one that fails
                        // the filter is hidden and does not fall through to the top-level loop
                        // below.
                        placed.Add(uo);
                        // Substring match: the filter "ост" keeps "Остановка 1". A null name
                        // counts as "", so it is hidden whenever the filter is not empty.
                        if (filter != "" && (uo.Name ?? "").ToLower().IndexOf(filter) < 0) continue;
                        TreeNode n = new TreeNode(uo.Name);
                        n.Tag = uo;
                        gn.Nodes.Add(n);
                    }
                // Groups with no object left after filtering are left out of the tree.
                if (gn.Nodes.Count > 0) objectsTreeView.Nodes.Add(gn);
            }
            // Objects whose group is not in the list are shown at the top level.
            foreach (UserObjectClass uo in objectsList)
                if (!placed.Contains(uo) && (filter == "" || (uo.Name ?? "").ToLower().IndexOf(filter) >= 0))
                {
                    TreeNode n = new TreeNode(uo.Name);
                    n.Tag = uo;
                    objectsTreeView.Nodes.Add(n);
                }
            // With a filter, all nodes are expanded so the matches show; otherwise the groups stay
            // collapsed.
            if (filter != "") objectsTreeView.ExpandAll();
            objectsTreeView.EndUpdate();
        }

        private void filterTextBox_TextChanged(object sender, EventArgs e)
        {
            fillTree();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With no node or a group node selected, nothing happens and the dialog stays open.
            if (objectsTreeView.SelectedNode == null || objectsTreeView.SelectedNode.Tag == null) return;
            selectedObject = (UserObjectClass)objectsTreeView.SelectedNode.Tag;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void objectsTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag != null) okButton_Click(sender, e);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel always leaves selectedObject null.
            selectedObject = null;
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
