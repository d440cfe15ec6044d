/*
 * Builds dialog controls in code at fixed pixel positions. Each helper sets a control's name,
 * place and size and adds it to the given parent's Controls. Column makes text columns for
 * PlaceGrid's params list. The fixed heights (20 for fields, 21 for combo boxes, 23 for buttons)
 * and the 3-pixel label offset let a label, a field and a button in one row share the same y
 * value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Placement helpers for the dialog forms whose layout is written in code (labels, fields,
    /// buttons and grids at fixed positions).
    /// </summary>
    internal static class DialogLayout
    {
        /// <summary>
        /// Returns the label so the caller can change its text later. AutoSize makes its width
        /// follow the text.
        /// </summary>
        public static Label AddLabel(Control parent, string text, int x, int y)
        {
            Label l = new Label();
            l.AutoSize = true;
            // Shifted down 3 pixels so the text lines up with a 20-pixel field placed at the same
            // y.
            l.Location = new Point(x, y + 3);
            l.Text = text;
            parent.Controls.Add(l);
            return l;
        }

        public static void Place(Control parent, Control c, string name, int x, int y, int width)
        {
            c.Name = name;
            c.Location = new Point(x, y);
            // The caller sets the width. The height is fixed: 21 for a ComboBox and 20 for any
            // other control, replacing the control's own default.
            c.Size = new Size(width, c is ComboBox ? 21 : 20);
            ComboBox cb = c as ComboBox;
            // DropDownList lets the user pick only listed items, with no free typing.
            if (cb != null) cb.DropDownStyle = ComboBoxStyle.DropDownList;
            parent.Controls.Add(c);
        }

        public static void PlaceButton(Control parent, Button b, string name, string text, int x, int y, EventHandler click)
        {
            b.Name = name;
            b.Text = text;
            b.Location = new Point(x, y);
            b.Size = new Size(90, 23);
            b.UseVisualStyleBackColor = true;
            // A null handler leaves the button unwired, so the caller can attach Click itself.
            if (click != null) b.Click += click;
            parent.Controls.Add(b);
        }

        /// <summary>
        /// A read-only, full-row-select grid anchored to all sides of its parent.
        /// </summary>
        public static void PlaceGrid(Control parent, DataGridView g, string name, int x, int y, int width, int height, params DataGridViewColumn[] columns)
        {
            g.Name = name;
            g.AllowUserToAddRows = false;
            g.AllowUserToDeleteRows = false;
            g.ReadOnly = true;
            g.MultiSelect = false;
            g.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            g.RowHeadersVisible = false;
            g.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            g.Location = new Point(x, y);
            g.Size = new Size(width, height);
            g.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The last column gets Fill so it takes the width left over after the fixed-width
            // columns. With no columns, nothing is resized.
            g.Columns.AddRange(columns);
            if (columns.Length > 0)
                columns[columns.Length - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            parent.Controls.Add(g);
        }

        /// <summary>
        /// Fixed-width text column meant for PlaceGrid's columns list. The name is the key for
        /// reaching it in the grid's Columns.
        /// </summary>
        public static DataGridViewTextBoxColumn Column(string name, string header, int width)
        {
            DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
            c.Name = name;
            c.HeaderText = header;
            c.Width = width;
            return c;
        }
    }
}
