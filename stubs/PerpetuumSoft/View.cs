// Stand-in for PerpetuumSoft.Reporting.View.ReportViewer (the PerpetuumSoft reporting library's
// preview control). RefreshReport renders the Source slot and shows the document read-only in a
// grid: one grid row per band line, header lines in bold. A click on a cell that carries a
// hyperlink raises the ReportManager's HyperlinkClick. The toolbar's Export button asks for a file
// name and type and writes the shown document through the export filter of that type held in the
// Source slot's container (the form's components). ViewMode, PageIndex and the Show* switches are
// kept as set; the grid has no pages or designer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export;
using TextBox = PerpetuumSoft.Reporting.DOM.TextBox;

namespace PerpetuumSoft.Reporting.View
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    public enum ViewMode
    {
        Normal,
        WholePage,
        Interactive,
        Continuous,
        WholeReport,
        PrintLayout,
        Content,
        PageLayout,
        Print,
        Result,
        Document,
        Pages,
        KeepRatio,
        Structure,
        Web,
        PageView,
        FitWidth,
        ContinuousPages,
        Presentation,
        Page
    }

    public class ReportViewer : UserControl
    {
        private readonly DataGridView grid = new DataGridView();
        private readonly ToolStrip toolStrip = new ToolStrip();
        private Document document;

        public ReportViewer()
        {
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.RowHeadersVisible = false;
            grid.ColumnHeadersVisible = false;
            grid.BackgroundColor = SystemColors.Window;
            grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            grid.CellClick += Grid_CellClick;
            Controls.Add(grid);
            // The toolbar gets only this Export button, while the library's viewer toolbar also
            // offers printing, zoom and page navigation.
            ToolStripButton exportButton = new ToolStripButton("Export");
            exportButton.Name = "exportButton";
            exportButton.Click += ExportButton_Click;
            toolStrip.Items.Add(exportButton);
            toolStrip.Dock = DockStyle.Top;
            Controls.Add(toolStrip);
        }

        public ReportSlot Source { get; set; }
        public ViewMode ViewMode { get; set; }
        public int PageIndex { get; set; }
        public bool ShowContent { get; set; }
        public bool ShowDesigner { get; set; }
        public bool ShowOpen { get; set; }
        public bool ShowSave { get; set; }
        public bool ShowRefresh { get; set; }
        public bool ShowStatusBar { get; set; }
        public string StringRegKey { get; set; }

        /// <summary>The document shown (rendered by the last RefreshReport, or now if none yet).</summary>
        public Document Document
        {
            get
            {
                if (document == null && Source != null) document = Source.RenderDocument();
                return document;
            }
        }

        /// <summary>Renders the Source slot again and shows it.</summary>
        public void RefreshReport()
        {
            if (Source == null) throw new InvalidOperationException("ReportViewer has no Source");
            document = Source.RenderDocument();
            Show(document);
        }

        /// <summary>
        /// Each band becomes one grid row, with its controls in consecutive cells by index.
        /// Location, Size, TextAlign and fonts are ignored here, apart from bold for header rows.
        /// The library's viewer instead draws controls at their positions on rendered pages.
        /// </summary>
        private void Show(Document doc)
        {
            grid.Rows.Clear();
            grid.Columns.Clear();
            int columns = 1;
            foreach (ReportControl c in doc.Controls)
            {
                Band b = c as Band;
                if (b != null && b.Controls.Count > columns) columns = b.Controls.Count;
            }
            for (int i = 0; i < columns; i++)
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                grid.Columns.Add(col);
            }
            Font bold = new Font(grid.Font, FontStyle.Bold);
            Font link = new Font(grid.Font, FontStyle.Underline);
            foreach (ReportControl c in doc.Controls)
            {
                Band b = c as Band;
                if (b == null) continue;
                int r = grid.Rows.Add();
                DataGridViewRow row = grid.Rows[r];
                if (b is Header) row.DefaultCellStyle.Font = bold;
                for (int i = 0; i < b.Controls.Count; i++)
                {
                    ReportControl cell = b.Controls[i];
                    TextBox t = cell as TextBox;
                    row.Cells[i].Value = t != null ? t.Text : "";
                    row.Cells[i].Tag = cell;
                    if (!string.IsNullOrEmpty(cell.Hyperlink))
                    {
                        row.Cells[i].Style.Font = link;
                        row.Cells[i].Style.ForeColor = Color.Blue;
                    }
                }
            }
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            List<ExportFilter> filters = new List<ExportFilter>();
            if (Source != null && Source.Container != null)
                foreach (IComponent c in Source.Container.Components)
                    if (c is ExportFilter) filters.Add((ExportFilter)c);
            if (filters.Count == 0) return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = string.Join("|", filters.ConvertAll(f => f.FileFilter).ToArray());
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
                filters[dialog.FilterIndex - 1].Export(Document, dialog.FileName, false);
            }
        }

        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            ReportControl cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as ReportControl;
            if (cell == null || string.IsNullOrEmpty(cell.Hyperlink)) return;
            ReportManager manager = Source == null ? null : Source.Manager;
            if (manager != null) manager.OnHyperlinkClick(this, cell.Hyperlink);
        }
    }
}
