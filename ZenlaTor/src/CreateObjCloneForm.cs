/*
 * Shows the object groups as a two-level checkbox tree and lets the user check exactly one object,
 * which the caller reads from obj after the dialog returns OK. BeforeCheck and AfterCheck together
 * keep CheckedCount at 0 or 1 and keep node on the checked object node. CopyButton_Click turns
 * that node's Tag into the result. Group nodes can never be checked. The cerberGroup flag only
 * changes the title and the button text at load, and the tree is built the same way either way.
 */
using System;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    public partial class CreateObjCloneForm : Form
    {
        /// <summary>
        /// Stays null unless the dialog closed through Copy with a checked node, so a cancelled
        /// dialog yields null from obj.
        /// </summary>
        fmObject _obj = null;

        fmObjectGroupsGroup Groups;

        /// <summary>
        /// Only ever 0 or 1, because BeforeCheck refuses a second check while it is 1 and
        /// AfterCheck sets or clears it together with node.
        /// </summary>
        int CheckedCount = 0;

        private bool cerberGrp = false;

       /// <summary>
       /// ObjGroups is kept and read only when the form loads, so changes made to it before Load
       /// show up in the tree.
       /// </summary>
       public CreateObjCloneForm(fmObjectGroupsGroup ObjGroups, bool cerberGroup)
        {
            this.InitializeComponent();
            this.Groups = ObjGroups;
            this.cerberGrp = cerberGroup;
        }

       private void CloseButton_Click(object sender, EventArgs e)
       {
           this.DialogResult = DialogResult.Cancel;
           this.Close();
       }

       /// <summary>
       /// The checked object node, or null; its Tag holds the fmObject that FillObjectsTree stored.
       /// </summary>
       TreeNode node = null;

        private void CopyButton_Click(object sender, EventArgs e)
        {
            if (CheckedCount == 0)
            {
                MessageBox.Show("Не выбран объект!");
            }
            else
            {
                if (this.node == null) return;
                this._obj = (fmObject)node.Tag;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        public fmObject obj
        {
            get
            {
                return (this._obj);
            }
        }

        /// <summary>
        /// e.Node.Checked still holds the old state here, so an unchecked node means the user is
        /// trying to check it; with one already checked that is refused, while unchecking is always
        /// allowed.
        /// </summary>
        private void treeView1_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Level 0 nodes are the group nodes built in FillObjectsTree.
            if (e.Node.Level == 0)
            {
                MessageBox.Show("Невозможно выбрать группу");
                e.Cancel = true;
            }
            else
            {
                if (this.CheckedCount == 1 && !e.Node.Checked)
                {
                    MessageBox.Show("Выберите только 1 объект");
                    e.Cancel = true;
                }
            }
        }

        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Checked)
            {
                this.CheckedCount = 1;
                this.node = e.Node;
            }
            else
            {
                if (this.CheckedCount == 1)
                {
                    this.CheckedCount = 0;
                    this.node = null;
                }
            }
        }

        void FillObjectsTree()
        {
            try
            {
                this.ObjectsTreeView.Nodes.Clear();
                TreeNode root;
                TreeNode child;
                foreach (fmObjectGroup gr in Groups.Groups)
                {
                    // Groups with no objects get no node and null objects are skipped, so every
                    // child node's Tag is a non-null fmObject.
                    if (gr.fmObjects.Count == 0) continue;
                    root = new TreeNode(gr.Name);
                    root.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", gr.Name, gr.fmObjects.Count);
                    root.Tag = gr;
                    root.ImageIndex = -1;
                    foreach (fmObject obj in gr.fmObjects)
                    {
                        if (obj == null) continue;
                        child = new TreeNode(obj.Name);
                        child.ToolTipText = "Объект " + obj.Name +
                            "\nId: " + obj.Uid.ToString() +
                            "\nТелефон: " + obj.Phone +
                            "\nIMEI: " + obj.IMEI +
                            "\nОписание: " + obj.Description +
                            "\nЧисло датчиков: " + obj.Sensors.Count.ToString();
                        child.Tag = obj;
                        root.Nodes.Add(child);
                    }
                    this.ObjectsTreeView.Nodes.Add(root);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            // Sorting runs after the catch, so a tree that was partly filled before an error is
            // still sorted.
            this.ObjectsTreeView.Sort();
        }

       private void CreateObjCloneForm_Load(object sender, EventArgs e)
       {
           this.Icon = MainForm.formIcon;
           if (this.cerberGrp)
           {
               this.Text = "Выберите объект группы реагирования";
               this.CopyButton.Text = "Выбрать";
           }
           this.FillObjectsTree();
       }
    }
}
