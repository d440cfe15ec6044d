/*
 * Turns a DataGridView into rows of text, header row first, and writes them either as a
 * SpreadsheetML 2003 workbook through XmlWriter or as an iTextSharp PDF table; both writers style
 * row 0 as the header. The two export entry points extract, write and then open the file inside
 * one handler, so a failure while extracting or writing goes to MainForm.OnError and nothing is
 * opened. openFile handles its own failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ZenlaTor
{
    /// <summary>
    /// Export of a report grid: the visible columns with their header texts and the cell values
    /// as shown, to an Excel workbook (SpreadsheetML 2003) or to a PDF table. The written file is
    /// then opened with its associated program.
    /// </summary>
    public static class ReportExport
    {
        /// <summary>
        /// Header row and data rows of the visible columns, as text.
        /// </summary>
        public static List<string[]> getGridText(DataGridView gridView)
        {
            List<DataGridViewColumn> cols = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn c in gridView.Columns)
                if (c.Visible) cols.Add(c);
            // Sorting by DisplayIndex follows the order the user sees after dragging columns, not
            // the Columns collection order; e.g. Id at DisplayIndex 0 and Name at 1 export as Id,
            // Name even if Name was added first.
            cols.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            List<string[]> rows = new List<string[]>();
            string[] header = new string[cols.Count];
            for (int j = 0; j < cols.Count; j++) header[j] = cols[j].HeaderText;
            rows.Add(header);
            foreach (DataGridViewRow r in gridView.Rows)
            {
                if (r.IsNewRow) continue;
                string[] line = new string[cols.Count];
                for (int j = 0; j < cols.Count; j++)
                {
                    // cols[j].Index maps the sorted position back to the cell in this row;
                    // FormattedValue gives the text as displayed, with the grid's formatting
                    // applied.
                    object v = r.Cells[cols[j].Index].FormattedValue;
                    // Null values and image or icon cells become empty strings, so every row holds
                    // exactly one string per column.
                    line[j] = v == null || v is System.Drawing.Image || v is System.Drawing.Icon ? "" : v.ToString();
                }
                rows.Add(line);
            }
            return rows;
        }

        public static void exportToExcel(DataGridView gridView, string path)
        {
            try
            {
                writeSpreadsheet(getGridText(gridView), path);
                openFile(path);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        public static void exportToPDF(DataGridView gridView, string title, string path)
        {
            try
            {
                writePdf(getGridText(gridView), title, path);
                openFile(path);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Writes the rows as one worksheet of a SpreadsheetML workbook; the first row is the header.
        /// </summary>
        public static void writeSpreadsheet(List<string[]> rows, string path)
        {
            XmlWriterSettings s = new XmlWriterSettings();
            s.Indent = true;
            // UTF-8 without a byte order mark; the XML declaration from WriteStartDocument names
            // the encoding.
            s.Encoding = new UTF8Encoding(false);
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            using (XmlWriter w = XmlWriter.Create(path, s))
            {
                w.WriteStartDocument();
                // The mso-application processing instruction lets Windows hand the file to Excel
                // rather than to an XML viewer.
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("Workbook", ss);
                // Declares the ss prefix for the same namespace as the default one, so attributes
                // are written as ss:ID, ss:Type and so on while elements carry no prefix.
                w.WriteAttributeString("xmlns", "ss", null, ss);
                w.WriteStartElement("Styles", ss);
                w.WriteStartElement("Style", ss);
                w.WriteAttributeString("ss", "ID", ss, "h");
                w.WriteStartElement("Font", ss);
                w.WriteAttributeString("ss", "Bold", ss, "1");
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteStartElement("Worksheet", ss);
                w.WriteAttributeString("ss", "Name", ss, "Отчет");
                w.WriteStartElement("Table", ss);
                for (int i = 0; i < rows.Count; i++)
                {
                    w.WriteStartElement("Row", ss);
                    foreach (string cell in rows[i])
                    {
                        w.WriteStartElement("Cell", ss);
                        if (i == 0) w.WriteAttributeString("ss", "StyleID", ss, "h");
                        w.WriteStartElement("Data", ss);
                        // Every cell is typed String, so numbers and dates stay as the grid showed
                        // them instead of becoming numeric cells.
                        w.WriteAttributeString("ss", "Type", ss, "String");
                        w.WriteString(cell ?? "");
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

        /// <summary>
        /// A TrueType font with Cyrillic letters: arial.ttf beside the program or in the Windows
        /// fonts folder, else a common system font, else Helvetica.
        /// </summary>
        private static BaseFont getFont()
        {
            // Tried in order: a font beside the program, the Windows fonts folder (WINDIR, or
            // C:\Windows if it is unset), then two Linux font paths.
            string[] paths = {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "arial.ttf"),
                Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? "C:\\Windows", "Fonts", "arial.ttf"),
                "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
                "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf" };
            // The first existing file is used; IDENTITY_H with EMBEDDED writes Unicode glyphs and
            // embeds the font, which lets Cyrillic text show in any viewer.
            foreach (string p in paths)
                if (File.Exists(p))
                    return BaseFont.CreateFont(p, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            // Built-in Helvetica with CP1252 needs no file but covers Western European letters
            // only, so Cyrillic text cannot show with it.
            return BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
        }

        /// <summary>
        /// Writes the title and the rows as a table on landscape A4 pages; the header row repeats
        /// on every page.
        /// </summary>
        public static void writePdf(List<string[]> rows, string title, string path)
        {
            BaseFont bf = getFont();
            Font font = new Font(bf, 8);
            Font bold = new Font(bf, 8, Font.BOLD);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                Document doc = new Document(PageSize.A4.Rotate(), 20, 20, 20, 20);
                PdfWriter.GetInstance(doc, fs);
                doc.Open();
                doc.Add(new Paragraph(title ?? "", new Font(bf, 12, Font.BOLD)));
                doc.Add(new Paragraph(" ", font));
                // The column count comes from the header row; with no rows or no columns only the
                // title is written.
                int cols = rows.Count > 0 ? rows[0].Length : 0;
                if (cols > 0)
                {
                    PdfPTable table = new PdfPTable(cols);
                    table.WidthPercentage = 100;
                    // Marks row 0 as the header; iTextSharp repeats it at the top of each page the
                    // table spans.
                    table.HeaderRows = 1;
                    for (int i = 0; i < rows.Count; i++)
                        foreach (string cell in rows[i])
                            table.AddCell(new PdfPCell(new Phrase(cell ?? "", i == 0 ? bold : font)));
                    doc.Add(table);
                }
                // Close writes the rest of the PDF to the stream, so it must come before the using
                // block disposes fs.
                doc.Close();
            }
        }

        private static void openFile(string path)
        {
            try
            {
                // Process.Start with a file path opens it in the program associated with its
                // extension.
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception)
            {
                // If nothing can open it, for example with no association, the user is at least
                // told where the file was saved.
                MessageBox.Show("Файл сохранен: " + path, "Экспорт", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
