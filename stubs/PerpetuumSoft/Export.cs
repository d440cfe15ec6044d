// Stand-in for PerpetuumSoft.Reporting.Export (the PerpetuumSoft reporting library's export
// filters). Each filter writes a rendered Document to a file, one line (table row) per band:
// csv (";"-separated, UTF-8), html (UTF-8 table), rtf (table rows), pdf (iTextSharp tables, A4
// landscape), excel and excel-xml (SpreadsheetML 2003, which Excel opens), emf (a PNG picture of the
// lines; a Windows metafile is not written). Text boxes are written through adapters that the
// callers can replace per control type with RegisterAdapter (pdf, excel, html, rtf), as the
// library allows. The showDialog argument of Export opens no dialog: the file is written as named.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Export
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    /// <summary>Filter-specific options; the stand-in's filters read none of them.</summary>
    public class ExtraParameters
    {
    }

    internal class ExportLine
    {
        public bool IsHeader;
        public readonly List<TextBox> Cells = new List<TextBox>();
    }

    public abstract class ExportFilter : Component
    {
        protected ExportFilter()
        {
        }

        protected ExportFilter(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public ExtraParameters ExtraParameters { get; set; }

        /// <summary>The file type the filter writes, as a file dialog's filter ("PDF (*.pdf)|*.pdf").</summary>
        internal abstract string FileFilter { get; }

        /// <summary>Writes the document to fileName (created or overwritten).</summary>
        public void Export(Document document, string fileName, bool showDialog)
        {
            if (document == null) throw new ArgumentNullException("document");
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentException("fileName is empty");
            Write(document, fileName);
        }

        protected abstract void Write(Document document, string fileName);

        /// <summary>The visible bands of the document, each as its visible text boxes (left to right).</summary>
        internal static List<ExportLine> Lines(Document document)
        {
            List<ExportLine> lines = new List<ExportLine>();
            foreach (ReportControl c in document.Controls)
            {
                Band b = c as Band;
                if (b == null || !b.Visible) continue;
                ExportLine line = new ExportLine { IsHeader = b is Header };
                foreach (ReportControl inner in b.Controls)
                {
                    TextBox t = inner as TextBox;
                    if (t != null && t.Visible) line.Cells.Add(t);
                }
                if (line.Cells.Count > 0) lines.Add(line);
            }
            return lines;
        }

        internal static object CreateAdapter(Dictionary<Type, Type> registered, Type defaultAdapter, ReportControl control, bool passControl)
        {
            Type adapter = defaultAdapter;
            for (Type t = control.GetType(); t != null; t = t.BaseType)
            {
                Type a;
                if (registered.TryGetValue(t, out a)) { adapter = a; break; }
            }
            return passControl ? Activator.CreateInstance(adapter, control) : Activator.CreateInstance(adapter);
        }

        internal static void Register(Dictionary<Type, Type> registered, Type controlType, Type adapterType)
        {
            if (controlType == null) throw new ArgumentNullException("controlType");
            if (adapterType == null) throw new ArgumentNullException("adapterType");
            lock (registered) registered[controlType] = adapterType;
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Csv
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Reporting.Export;

    public class CsvExportFilter : ExportFilter
    {
        public CsvExportFilter() { }
        public CsvExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "CSV (*.csv)|*.csv"; } }

        protected override void Write(Document document, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ExportLine line in Lines(document))
            {
                for (int i = 0; i < line.Cells.Count; i++)
                {
                    if (i > 0) sb.Append(';');
                    string s = line.Cells[i].Text ?? "";
                    if (s.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0) s = "\"" + s.Replace("\"", "\"\"") + "\"";
                    sb.Append(s);
                }
                sb.Append("\r\n");
            }
            File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(true));
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Graph
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Reporting.Export;

    /// <summary>Draws the document's lines into a picture; the file holds PNG data.</summary>
    public class EmfExportFilter : ExportFilter
    {
        public EmfExportFilter() { }
        public EmfExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "EMF (*.emf)|*.emf"; } }

        protected override void Write(Document document, string fileName)
        {
            List<ExportLine> lines = Lines(document);
            const int lineHeight = 20;
            int width = 200;
            foreach (ExportLine line in lines)
            {
                double w = 0;
                foreach (TextBox t in line.Cells) w += t.Size.X > 0 ? t.Size.X : 100;
                width = Math.Max(width, (int)w + 10);
            }
            using (Bitmap bmp = new Bitmap(Math.Min(width, 8000), Math.Max(lineHeight, lines.Count * lineHeight + 10)))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                g.Clear(Color.White);
                int y = 5;
                foreach (ExportLine line in lines)
                {
                    float x = 5;
                    foreach (TextBox t in line.Cells)
                    {
                        float w = t.Size.X > 0 ? (float)t.Size.X : 100f;
                        g.DrawString(t.Text ?? "", t.Font ?? font, Brushes.Black, new RectangleF(x, y, w, lineHeight));
                        g.DrawRectangle(Pens.Gray, x, y, w, lineHeight);
                        x += w;
                    }
                    y += lineHeight;
                }
                bmp.Save(fileName, ImageFormat.Png);
            }
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.ExcelXml
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Reporting.Export;
    using PerpetuumSoft.Writers.Excel;

    /// <summary>Writes SpreadsheetML 2003.</summary>
    public class ExcelXmlExportFilter : ExportFilter
    {
        public ExcelXmlExportFilter() { }
        public ExcelXmlExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "Excel XML (*.xml)|*.xml"; } }

        protected override void Write(Document document, string fileName)
        {
            ExcelSheet sheet = new ExcelSheet();
            int row = 0;
            foreach (ExportLine line in Lines(document))
            {
                for (int col = 0; col < line.Cells.Count; col++)
                    sheet.SetCell(row, col, line.Cells[col].Text, line.Cells[col].Hyperlink, line.IsHeader);
                row++;
            }
            sheet.Save(fileName);
        }
    }
}
