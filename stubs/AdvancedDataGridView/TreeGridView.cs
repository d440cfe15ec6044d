// Stand-in for the AdvancedDataGridView tree grid library (a modified TreeGridView): a
// DataGridView whose rows are TreeGridNodes. A node's children are shown as grid rows under it
// while it is expanded; the tree column draws the indentation, the +/- glyph (a click on it
// expands or collapses) and the node's image. TreeGridNodeCollection.CompareSorting sorts
// sibling nodes by their OrderString.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AdvancedDataGridView
{
    public class ExpandedEventArgs : EventArgs
    {
        public ExpandedEventArgs(TreeGridNode node)
        {
            Node = node;
        }

        public TreeGridNode Node { get; private set; }
    }

    public delegate void ExpandedEventHandler(object sender, ExpandedEventArgs e);

    public class TreeGridNodeCollection : IEnumerable<TreeGridNode>
    {
        public enum SortingType
        {
            String
        }

        private readonly List<TreeGridNode> items = new List<TreeGridNode>();
        private readonly TreeGridNode owner;

        internal TreeGridNodeCollection(TreeGridNode owner)
        {
            this.owner = owner;
        }

        internal List<TreeGridNode> Items
        {
            get { return items; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public TreeGridNode this[int index]
        {
            get { return items[index]; }
        }

        public TreeGridNode Add(TreeGridNode node)
        {
            if (node == null) throw new ArgumentNullException("node");
            if (node.ParentNode != null) throw new InvalidOperationException("The node already belongs to a tree");
            node.ParentNode = owner;
            items.Add(node);
            owner.ChildAdded(node);
            return node;
        }

        public bool Remove(TreeGridNode node)
        {
            if (node == null || !items.Contains(node)) return false;
            owner.ChildRemoving(node);
            items.Remove(node);
            node.ParentNode = null;
            return true;
        }

        public void Clear()
        {
            foreach (TreeGridNode n in items.ToArray()) Remove(n);
        }

        /// <summary>Sorts these nodes (not their children) by OrderString, or by the column's cell text when it is null.</summary>
        public void CompareSorting(ListSortDirection direction, int column, SortingType type)
        {
            Func<TreeGridNode, string> key = n => n.OrderString ??
                (column >= 0 && column < n.Cells.Count ? Convert.ToString(n.Cells[column].Value) : "") ?? "";
            List<TreeGridNode> sorted = direction == ListSortDirection.Ascending
                ? items.OrderBy(key, StringComparer.CurrentCulture).ToList()
                : items.OrderByDescending(key, StringComparer.CurrentCulture).ToList();
            items.Clear();
            items.AddRange(sorted);
            owner.ChildrenReordered();
        }

        public IEnumerator<TreeGridNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class TreeGridNode : DataGridViewRow
    {
        private readonly TreeGridNodeCollection nodes;
        private TreeGridView grid;
        private bool expanded;

        public TreeGridNode()
        {
            nodes = new TreeGridNodeCollection(this);
        }

        internal TreeGridNode(TreeGridView grid) : this()
        {
            this.grid = grid;
            IsRoot = true;
            expanded = true;
        }

        internal bool IsRoot { get; private set; }
        internal TreeGridNode ParentNode { get; set; }

        public TreeGridNodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>The node this one is a child of; null for a top-level node.</summary>
        public TreeGridNode Parent
        {
            get { return ParentNode == null || ParentNode.IsRoot ? null : ParentNode; }
        }

        /// <summary>1 for a top-level node, 2 for its children, and so on.</summary>
        public int Level
        {
            get
            {
                int level = 0;
                for (TreeGridNode n = this; n != null && !n.IsRoot; n = n.ParentNode) level++;
                return level;
            }
        }

        public Image Image { get; set; }

        /// <summary>The key CompareSorting orders by.</summary>
        public string OrderString { get; set; }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        internal TreeGridView Grid
        {
            get { return grid; }
        }

        /// <summary>Shown as a grid row: a top-level node, or a child of an expanded shown node.</summary>
        internal bool IsShown
        {
            get
            {
                if (IsRoot) return true;
                return grid != null && ParentNode != null && ParentNode.expanded && ParentNode.IsShown;
            }
        }

        /// <summary>
        /// This stub raises no NodeExpanding before expanding, so a handler cannot cancel it, and
        /// it always returns true; the library's TreeGridView raises a cancellable NodeExpanding
        /// and returns false when it is cancelled.
        /// </summary>
        public bool Expand()
        {
            if (expanded) return true;
            expanded = true;
            if (grid != null && IsShown)
            {
                int at = Index + 1;
                foreach (TreeGridNode c in nodes) at = grid.InsertShown(c, at);
                grid.RaiseNodeExpanded(this);
            }
            return true;
        }

        /// <summary>
        /// Collapsing raises no event in this stub and cannot be cancelled, whereas the library's
        /// TreeGridView raises NodeCollapsing, which handlers can cancel, and then NodeCollapsed.
        /// </summary>
        public bool Collapse()
        {
            if (!expanded) return true;
            if (grid != null && IsShown) foreach (TreeGridNode c in nodes) grid.RemoveShown(c);
            expanded = false;
            if (grid != null && Index >= 0) grid.InvalidateRow(Index);
            return true;
        }

        internal void Attach(TreeGridView g)
        {
            grid = g;
            if (g != null && Cells.Count == 0) CreateCells(g);
            foreach (TreeGridNode c in nodes) c.Attach(g);
        }

        internal void ChildAdded(TreeGridNode node)
        {
            if (grid == null) return;
            node.Attach(grid);
            if (!IsRoot && Index >= 0) grid.InvalidateRow(Index);
            if (!IsShown || !expanded) return;
            // The new node is the last child: its rows go after the previous sibling's shown subtree.
            int previous = nodes.Count >= 2 ? LastShownRow(nodes[nodes.Count - 2]) : (IsRoot ? -1 : Index);
            grid.InsertShown(node, previous + 1);
        }

        internal void ChildRemoving(TreeGridNode node)
        {
            if (grid == null) return;
            if (node.Index >= 0) grid.RemoveShown(node);
            node.Attach(null);
        }

        internal void ChildrenReordered()
        {
            if (grid != null && IsShown && expanded) grid.Rebuild();
        }

        /// <summary>Row index of the last shown row of a shown node's subtree (the node itself when nothing under it is shown).</summary>
        private static int LastShownRow(TreeGridNode node)
        {
            if (!node.expanded || node.nodes.Count == 0) return node.Index;
            return LastShownRow(node.nodes[node.nodes.Count - 1]);
        }
    }

    public class TreeGridColumn : DataGridViewTextBoxColumn
    {
        public TreeGridColumn()
        {
            CellTemplate = new TreeGridCell();
        }

        /// <summary>Drawn for nodes without an Image.</summary>
        public Image DefaultNodeImage { get; set; }

        public override object Clone()
        {
            TreeGridColumn c = (TreeGridColumn)base.Clone();
            c.DefaultNodeImage = DefaultNodeImage;
            return c;
        }
    }

    internal class TreeGridCell : DataGridViewTextBoxCell
    {
        internal const int IndentWidth = 16;
        internal const int GlyphWidth = 12;

        internal static int GlyphLeft(TreeGridNode node)
        {
            return (Math.Max(1, node.Level) - 1) * IndentWidth + 3;
        }

        /// <summary>
        /// This stub draws no connecting tree lines between nodes, while the library's cell draws
        /// them when the grid's ShowLines is on.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, "", errorText, cellStyle, advancedBorderStyle,
                paintParts & ~DataGridViewPaintParts.ContentForeground);
            TreeGridNode node = OwningRow as TreeGridNode;
            if (node == null) return;
            int x = cellBounds.X + GlyphLeft(node);
            int midY = cellBounds.Y + cellBounds.Height / 2;
            if (node.Nodes.Count > 0)
            {
                Rectangle box = new Rectangle(x, midY - 4, 8, 8);
                graphics.FillRectangle(Brushes.White, box);
                graphics.DrawRectangle(Pens.Gray, box);
                graphics.DrawLine(Pens.Black, box.X + 2, midY, box.Right - 2, midY);
                if (!node.IsExpanded) graphics.DrawLine(Pens.Black, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
            }
            x += GlyphWidth;
            TreeGridColumn column = OwningColumn as TreeGridColumn;
            Image image = node.Image ?? (column != null ? column.DefaultNodeImage : null);
            if (image != null)
            {
                graphics.DrawImage(image, x, midY - image.Height / 2, image.Width, image.Height);
                x += image.Width + 3;
            }
            bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
            Color fore = selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor;
            Rectangle text = new Rectangle(x, cellBounds.Y, Math.Max(0, cellBounds.Right - x), cellBounds.Height);
            TextRenderer.DrawText(graphics, Convert.ToString(formattedValue), cellStyle.Font, text, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }

    public class TreeGridView : DataGridView
    {
        private readonly TreeGridNode root;

        public TreeGridView()
        {
            root = new TreeGridNode(this);
        }

        /// <summary>The top-level nodes.</summary>
        public TreeGridNodeCollection Nodes
        {
            get { return root.Nodes; }
        }

        public TreeGridNode CurrentNode
        {
            get { return CurrentRow as TreeGridNode; }
        }

        /// <summary>
        /// The list is only stored in this stub, and cells draw just the node's Image or the
        /// column's DefaultNodeImage; the library draws a node's ImageIndex entry from this list.
        /// </summary>
        public ImageList ImageList { get; set; }

        public event ExpandedEventHandler NodeExpanded;

        internal void RaiseNodeExpanded(TreeGridNode node)
        {
            ExpandedEventHandler h = NodeExpanded;
            if (h != null) h(this, new ExpandedEventArgs(node));
        }

        /// <summary>Inserts the node's row and its shown subtree at row index at; returns the index after them.</summary>
        internal int InsertShown(TreeGridNode node, int at)
        {
            Rows.Insert(at, node);
            at++;
            if (node.IsExpanded) foreach (TreeGridNode c in node.Nodes) at = InsertShown(c, at);
            return at;
        }

        /// <summary>Removes the node's row and its shown subtree from the grid.</summary>
        internal void RemoveShown(TreeGridNode node)
        {
            if (node.IsExpanded) foreach (TreeGridNode c in node.Nodes) RemoveShown(c);
            if (node.Index >= 0) Rows.Remove(node);
        }

        /// <summary>Lays out every shown row again (after sorting).</summary>
        internal void Rebuild()
        {
            TreeGridNode current = CurrentNode;
            foreach (TreeGridNode n in root.Nodes) RemoveShown(n);
            int at = 0;
            foreach (TreeGridNode n in root.Nodes) at = InsertShown(n, at);
            if (current != null && current.Index >= 0 && Columns.Count > 0)
            {
                int col = CurrentCell != null ? CurrentCell.ColumnIndex : 0;
                CurrentCell = current.Cells[col];
            }
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && Columns[e.ColumnIndex] is TreeGridColumn)
            {
                TreeGridNode node = Rows[e.RowIndex] as TreeGridNode;
                int left = node == null ? 0 : TreeGridCell.GlyphLeft(node);
                if (node != null && node.Nodes.Count > 0 && e.X >= left - 2 && e.X <= left + TreeGridCell.GlyphWidth)
                {
                    if (node.IsExpanded) node.Collapse();
                    else node.Expand();
                    return;
                }
            }
            base.OnCellMouseDown(e);
        }
    }
}
