// Stand-in for PerpetuumSoft.Writers (the PerpetuumSoft reporting library's low-level file
// writers). PdfWriter puts text cells into iTextSharp tables; ExcelSheet collects cells and saves
// them as SpreadsheetML 2003. The export adapters receive these writers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Writers.Pdf
{
    /// <summary>Receives the cells of the current table row from the PDF adapters.</summary>
    public class PdfWriter
    {
        private static BaseFont baseFont;
        private readonly PdfPTable table;
        private readonly bool header;

        internal PdfWriter(PdfPTable table, bool header)
        {
            this.table = table;
            this.header = header;
        }

        /// <summary>A font with Cyrillic glyphs: arial.ttf beside the program, else a system TrueType font, else Helvetica.</summary>
        internal static BaseFont Font
        {
            get
            {
                if (baseFont != null) return baseFont;
                string[] candidates =
                {
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "arial.ttf"),
                    Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? "C:\\Windows", "Fonts", "arial.ttf"),
                    "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
                    "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf",
                    "/usr/share/fonts/truetype/freefont/FreeSans.ttf"
                };
                foreach (string path in candidates)
                {
                    if (!File.Exists(path)) continue;
                    baseFont = BaseFont.CreateFont(path, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                    return baseFont;
                }
                baseFont = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                return baseFont;
            }
        }

        internal void AddCell(TextBox textBox, string hyperlink)
        {
            float size = 8f;
            int style = header ? iTextSharp.text.Font.BOLD : iTextSharp.text.Font.NORMAL;
            string text = "";
            ContentAlignment align = ContentAlignment.MiddleLeft;
            if (textBox != null)
            {
                text = textBox.Text ?? "";
                align = textBox.TextAlign;
                if (textBox.Font != null)
                {
                    size = textBox.Font.SizeInPoints;
                    if (textBox.Font.Bold) style = iTextSharp.text.Font.BOLD;
                }
            }
            Chunk chunk = new Chunk(text, new iTextSharp.text.Font(Font, size, style));
            if (!string.IsNullOrEmpty(hyperlink)) chunk.SetAnchor(hyperlink);
            PdfPCell cell = new PdfPCell(new Phrase(chunk));
            cell.Padding = 2f;
            string a = align.ToString();
            cell.HorizontalAlignment = a.EndsWith("Center") ? Element.ALIGN_CENTER : a.EndsWith("Right") ? Element.ALIGN_RIGHT : Element.ALIGN_LEFT;
            cell.VerticalAlignment = a.StartsWith("Top") ? Element.ALIGN_TOP : a.StartsWith("Bottom") ? Element.ALIGN_BOTTOM : Element.ALIGN_MIDDLE;
            table.AddCell(cell);
        }
    }
}

namespace PerpetuumSoft.Writers.Excel
{
    /// <summary>One worksheet of cells, saved as SpreadsheetML 2003 (opened by Excel as .xls).</summary>
    public class ExcelSheet
    {
        private class Cell
        {
            public string Text;
            public string Hyperlink;
            public bool Bold;
        }

        private readonly SortedDictionary<int, SortedDictionary<int, Cell>> rows = new SortedDictionary<int, SortedDictionary<int, Cell>>();

        internal void SetCell(int row, int col, string text, string hyperlink, bool bold)
        {
            SortedDictionary<int, Cell> r;
            if (!rows.TryGetValue(row, out r)) rows[row] = r = new SortedDictionary<int, Cell>();
            r[col] = new Cell { Text = text ?? "", Hyperlink = hyperlink, Bold = bold };
        }

        internal void SetRowBold(int row)
        {
            SortedDictionary<int, Cell> r;
            if (rows.TryGetValue(row, out r)) foreach (Cell c in r.Values) c.Bold = true;
        }

        internal void Save(string fileName)
        {
            const string ns = "urn:schemas-microsoft-com:office:spreadsheet";
            XmlWriterSettings s = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (XmlWriter w = XmlWriter.Create(fs, s))
            {
                w.WriteStartDocument();
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("Workbook", ns);
                w.WriteAttributeString("xmlns", "ss", null, ns);
                w.WriteStartElement("Styles", ns);
                w.WriteStartElement("Style", ns);
                w.WriteAttributeString("ID", ns, "b");
                w.WriteStartElement("Font", ns);
                w.WriteAttributeString("Bold", ns, "1");
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteStartElement("Worksheet", ns);
                w.WriteAttributeString("Name", ns, "Report");
                w.WriteStartElement("Table", ns);
                int expectedRow = 0;
                foreach (KeyValuePair<int, SortedDictionary<int, Cell>> r in rows)
                {
                    w.WriteStartElement("Row", ns);
                    if (r.Key != expectedRow) w.WriteAttributeString("Index", ns, (r.Key + 1).ToString());
                    expectedRow = r.Key + 1;
                    int expectedCol = 0;
                    foreach (KeyValuePair<int, Cell> c in r.Value)
                    {
                        w.WriteStartElement("Cell", ns);
                        if (c.Key != expectedCol) w.WriteAttributeString("Index", ns, (c.Key + 1).ToString());
                        expectedCol = c.Key + 1;
                        if (c.Value.Bold) w.WriteAttributeString("StyleID", ns, "b");
                        if (!string.IsNullOrEmpty(c.Value.Hyperlink)) w.WriteAttributeString("HRef", ns, c.Value.Hyperlink);
                        w.WriteStartElement("Data", ns);
                        w.WriteAttributeString("Type", ns, "String");
                        w.WriteString(c.Value.Text);
                        w.WriteEndElement();
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }
    }
}
