// Stand-in for the PerpetuumSoft reporting library's Excel, HTML, RTF and PDF export filters and
// their text-box adapters (the classes the project's own fmCustomTextBox*Adapter types derive
// from). A filter asks the adapter registered for a control's type (RegisterAdapter) or the
// default TextBox*Adapter to write each text box.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export;

namespace PerpetuumSoft.Reporting.Export.Excel.Adapters
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Writers.Excel;

    public class TextBoxExcelAdapter
    {
        /// <summary>Writes the text box (text and hyperlink) into cell (row, col); height and width are in cells.</summary>
        public virtual void Render(ExcelSheet sheet, int row, int col, int height, int width, ReportControl control)
        {
            TextBox t = control as TextBox;
            sheet.SetCell(row, col, t != null ? t.Text : "", control.Hyperlink, t != null && t.Font != null && t.Font.Bold);
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Excel
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Reporting.Export.Excel.Adapters;
    using PerpetuumSoft.Writers.Excel;

    /// <summary>Writes SpreadsheetML 2003 through the registered Excel adapters.</summary>
    public class ExcelExportFilter : ExportFilter
    {
        private static readonly Dictionary<Type, Type> adapters = new Dictionary<Type, Type>();

        public ExcelExportFilter() { }
        public ExcelExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "Excel (*.xls)|*.xls"; } }

        public static void RegisterAdapter(Type controlType, Type adapterType)
        {
            Register(adapters, controlType, adapterType);
        }

        protected override void Write(Document document, string fileName)
        {
            ExcelSheet sheet = new ExcelSheet();
            int row = 0;
            foreach (ExportLine line in Lines(document))
            {
                for (int col = 0; col < line.Cells.Count; col++)
                {
                    TextBoxExcelAdapter a = (TextBoxExcelAdapter)CreateAdapter(adapters, typeof(TextBoxExcelAdapter), line.Cells[col], false);
                    a.Render(sheet, row, col, 1, 1, line.Cells[col]);
                }
                if (line.IsHeader) sheet.SetRowBold(row);
                row++;
            }
            sheet.Save(fileName);
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Html
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    public enum Formatting
    {
        None, Css, Positioned, Standard, WithLosses, Staticalized, Minimal, Regular, Default, Exact, Normal,
        Relative, Interpretative, Simple, Best, EmbeddedHtmlStyle, ForceInline, External, OnlyTransitionalFormatting,
        Formatted, Absolute, Indent, ExternalCss, Tags, Aligned, InlineCss, Tables
    }

    public enum ImagesFormat
    {
        Png, Gif, PNG, Jpeg, None, Embedded, GIF, EMBEDDED, JPEG, Auto, NoImages
    }

    /// <summary>What an HTML adapter writes into: the page body and the page's style sheet.</summary>
    public interface IHtmlContext
    {
        /// <summary>Whether hyperlinks are written as links.</summary>
        bool InsertHyperLinks { get; }

        /// <summary>Appends HTML to the page body.</summary>
        void Write(string html);

        /// <summary>Adds a CSS rule to the page's style sheet (once).</summary>
        void WriteStyle(string rule);
    }

    /// <summary>Writes an HTML page with one table row per band through the registered HTML adapters.
    /// Formatting and ImagesFormat are kept as set; the page is always a plain table.</summary>
    public class HtmlExportFilter : ExportFilter
    {
        private static readonly Dictionary<Type, Type> adapters = new Dictionary<Type, Type>();

        private class Context : IHtmlContext
        {
            public readonly StringBuilder Body = new StringBuilder();
            public readonly List<string> Styles = new List<string>();
            public bool Links;

            public bool InsertHyperLinks
            {
                get { return Links; }
            }

            public void Write(string html)
            {
                Body.Append(html);
            }

            public void WriteStyle(string rule)
            {
                if (!Styles.Contains(rule)) Styles.Add(rule);
            }
        }

        public HtmlExportFilter() { }
        public HtmlExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "HTML (*.html)|*.html"; } }

        public Formatting Formatting { get; set; }
        public ImagesFormat ImagesFormat { get; set; }
        public bool InsertHyperLinks { get; set; } = true;

        public static void RegisterAdapter(Type controlType, Type adapterType)
        {
            Register(adapters, controlType, adapterType);
        }

        protected override void Write(Document document, string fileName)
        {
            Context ctx = new Context { Links = InsertHyperLinks };
            ctx.Write("<table>\n");
            foreach (ExportLine line in Lines(document))
            {
                ctx.Write(line.IsHeader ? "<tr class=\"header\">" : "<tr>");
                foreach (TextBox t in line.Cells)
                {
                    Adapters.TextBoxHtmlAdapter a = (Adapters.TextBoxHtmlAdapter)CreateAdapter(adapters, typeof(Adapters.TextBoxHtmlAdapter), t, false);
                    a.RenderStyle(t, ctx);
                    ctx.Write("<td style=\"" + Adapters.TextBoxHtmlAdapter.Html(a.RenderStyleCell(t, ctx)) + "\">");
                    a.RenderBody(t, ctx);
                    ctx.Write("</td>");
                }
                ctx.Write("</tr>\n");
            }
            ctx.Write("</table>\n");
            StringBuilder page = new StringBuilder();
            page.Append("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n<style>\n");
            page.Append("table { border-collapse: collapse; }\ntd { border: 1px solid #999; padding: 2px 4px; }\ntr.header td { font-weight: bold; }\n");
            foreach (string rule in ctx.Styles) page.Append(rule).Append('\n');
            page.Append("</style>\n</head>\n<body>\n");
            page.Append(ctx.Body);
            page.Append("</body>\n</html>\n");
            File.WriteAllText(fileName, page.ToString(), new UTF8Encoding(false));
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Html.Adapters
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Reporting.Export.Html;

    public class TextBoxHtmlAdapter
    {
        internal static string Html(string s)
        {
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        private static string CssClass(ReportControl control)
        {
            StringBuilder sb = new StringBuilder("c_");
            foreach (char ch in control.Name ?? "") sb.Append(char.IsLetterOrDigit(ch) && ch < 128 ? ch : '_');
            return sb.ToString();
        }

        /// <summary>Adds the text box's font rule to the style sheet.</summary>
        public virtual void RenderStyle(ReportControl control, IHtmlContext context)
        {
            TextBox t = control as TextBox;
            if (t == null || t.Font == null) return;
            context.WriteStyle("." + CssClass(control) + " { font-family: '" + t.Font.FontFamily.Name + "'; font-size: " +
                t.Font.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt;" +
                (t.Font.Bold ? " font-weight: bold;" : "") + (t.Font.Italic ? " font-style: italic;" : "") + " }");
        }

        /// <summary>The inline style of the table cell: alignment and width.</summary>
        public virtual string RenderStyleCell(ReportControl control, IHtmlContext context)
        {
            TextBox t = control as TextBox;
            string a = t != null ? t.TextAlign.ToString() : "TopLeft";
            string style = "text-align: " + (a.EndsWith("Center") ? "center" : a.EndsWith("Right") ? "right" : "left") + ";";
            style += " vertical-align: " + (a.StartsWith("Top") ? "top" : a.StartsWith("Bottom") ? "bottom" : "middle") + ";";
            if (control.Size.X > 0) style += " width: " + ((int)control.Size.X) + "px;";
            return style;
        }

        public virtual void RenderBody(ReportControl control, IHtmlContext context)
        {
            RenderSpan(control, context);
        }

        /// <summary>The text, as a link when it has a hyperlink and the filter inserts links.</summary>
        public virtual void RenderSpan(ReportControl control, IHtmlContext context)
        {
            TextBox t = control as TextBox;
            string text = Html(t != null ? t.Text ?? "" : "").Replace("\r\n", "<br>").Replace("\n", "<br>");
            bool link = context.InsertHyperLinks && !string.IsNullOrEmpty(control.Hyperlink);
            context.Write("<span class=\"" + CssClass(control) + "\">");
            if (link) context.Write("<a href=\"" + Html(control.Hyperlink) + "\">");
            context.Write(text);
            if (link) context.Write("</a>");
            context.Write("</span>");
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Rtf
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    /// <summary>The RTF file being written; the RTF adapters write text-box cells into it.</summary>
    public class RtfFile
    {
        private readonly StringBuilder sb = new StringBuilder();

        internal StringBuilder Text
        {
            get { return sb; }
        }

        internal static string Escape(string s)
        {
            StringBuilder e = new StringBuilder();
            foreach (char c in s ?? "")
            {
                if (c == '\\' || c == '{' || c == '}') e.Append('\\').Append(c);
                else if (c == '\n') e.Append("\\line ");
                else if (c == '\r') continue;
                else if (c > 127) e.Append("\\u").Append((int)(short)c).Append('?');
                else e.Append(c);
            }
            return e.ToString();
        }

        internal void WriteCell(TextBox textBox, string hyperlink)
        {
            string a = textBox != null ? textBox.TextAlign.ToString() : "Left";
            sb.Append("\\pard\\intbl").Append(a.EndsWith("Center") ? "\\qc " : a.EndsWith("Right") ? "\\qr " : "\\ql ");
            string text = Escape(textBox != null ? textBox.Text : "");
            if (!string.IsNullOrEmpty(hyperlink))
                sb.Append("{\\field{\\*\\fldinst HYPERLINK \"").Append(Escape(hyperlink)).Append("\"}{\\fldrslt ").Append(text).Append("}}");
            else
                sb.Append(text);
            sb.Append("\\cell\n");
        }
    }

    /// <summary>Writes an RTF document with one table row per band through the registered RTF adapters.</summary>
    public class RtfExportFilter : ExportFilter
    {
        private static readonly Dictionary<Type, Type> adapters = new Dictionary<Type, Type>();

        public RtfExportFilter() { }
        public RtfExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "RTF (*.rtf)|*.rtf"; } }

        /// <summary>
        /// This stub reads this setting nowhere, because the RTF it writes holds only text-box
        /// cells and no pictures. The library's RTF export also writes picture controls.
        /// </summary>
        public int JpegQuality { get; set; }

        public static void RegisterAdapter(Type controlType, Type adapterType)
        {
            Register(adapters, controlType, adapterType);
        }

        protected override void Write(Document document, string fileName)
        {
            RtfFile file = new RtfFile();
            StringBuilder sb = file.Text;
            // The font table is fixed to Arial at 8 points (\fs16 counts half-points), and each
            // text box's own font is not written. The library's RTF export keeps each text box's
            // font.
            sb.Append("{\\rtf1\\ansi\\ansicpg1251\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}\n");
            sb.Append("\\paperw16838\\paperh11906\\landscape\\margl567\\margr567\\margt567\\margb567\\f0\\fs16\n");
            foreach (ExportLine line in Lines(document))
            {
                sb.Append("\\trowd\\trgaph60");
                int x = 0;
                foreach (TextBox t in line.Cells)
                {
                    // Document units are 96 dpi pixels; RTF measures in twips (1/1440 inch).
                    x += t.Size.X > 0 ? (int)(t.Size.X * 15) : 1700;
                    sb.Append("\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx").Append(x);
                }
                sb.Append('\n');
                if (line.IsHeader) sb.Append("{\\b\n");
                foreach (TextBox t in line.Cells)
                {
                    Adapters.TextBoxRtfAdapter a = (Adapters.TextBoxRtfAdapter)CreateAdapter(adapters, typeof(Adapters.TextBoxRtfAdapter), t, false);
                    a.Render(t, file);
                }
                if (line.IsHeader) sb.Append("}");
                sb.Append("\\row\n");
            }
            sb.Append("\\pard\\par\n}\n");
            File.WriteAllText(fileName, sb.ToString(), Encoding.ASCII);
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Rtf.Adapters
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Reporting.Export.Rtf;

    public class TextBoxRtfAdapter
    {
        /// <summary>Writes the text box as one table cell (a hyperlink field when it has a hyperlink).</summary>
        public virtual void Render(ReportControl control, RtfFile file)
        {
            file.WriteCell(control as TextBox, control.Hyperlink);
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Pdf.Adapters
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using PerpetuumSoft.Writers.Pdf;

    public class TextBoxPdfAdapter
    {
        protected ReportControl control;

        public TextBoxPdfAdapter(ReportControl control)
        {
            this.control = control;
        }

        /// <summary>Writes the text box as one table cell (a link when it has a hyperlink).</summary>
        public virtual void RenderContent(PdfWriter pdfWriter)
        {
            pdfWriter.AddCell(control as TextBox, control.Hyperlink);
        }
    }
}

namespace PerpetuumSoft.Reporting.Export.Pdf
{
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using PerpetuumSoft.Reporting.Export.Pdf.Adapters;
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    using TextBox = PerpetuumSoft.Reporting.DOM.TextBox;

    /// <summary>Writes an A4 landscape PDF (iTextSharp) with one table row per band through the registered PDF adapters.</summary>
    public class PdfExportFilter : ExportFilter
    {
        private static readonly Dictionary<Type, Type> adapters = new Dictionary<Type, Type>();

        public PdfExportFilter() { }
        public PdfExportFilter(IContainer container) : base(container) { }
        internal override string FileFilter { get { return "PDF (*.pdf)|*.pdf"; } }

        public bool Compress { get; set; } = true;
        /// <summary>
        /// This stub reads this setting nowhere, because the PDF it writes holds only text-box
        /// cells and no pictures. The library's PDF export also writes picture controls.
        /// </summary>
        public int ImageQuality { get; set; }

        public static void RegisterAdapter(Type controlType, Type adapterType)
        {
            Register(adapters, controlType, adapterType);
        }

        private static float[] Widths(List<TextBox> cells)
        {
            float[] w = new float[cells.Count];
            for (int i = 0; i < w.Length; i++) w[i] = cells[i].Size.X > 0 ? (float)cells[i].Size.X : 100f;
            return w;
        }

        private static bool Same(float[] a, float[] b)
        {
            if (a == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }

        protected override void Write(Document document, string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                iTextSharp.text.Document pdf = new iTextSharp.text.Document(PageSize.A4.Rotate(), 28f, 28f, 28f, 28f);
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(pdf, fs);
                writer.CompressionLevel = Compress ? 9 : 0;
                pdf.Open();
                PdfPTable table = null;
                float[] widths = null;
                bool tableHeader = false;
                bool any = false;
                foreach (ExportLine line in Lines(document))
                {
                    float[] w = Widths(line.Cells);
                    // Lines with the same cell widths and kind share one table.
                    if (table == null || !Same(widths, w) || tableHeader != line.IsHeader)
                    {
                        if (table != null) pdf.Add(table);
                        table = new PdfPTable(w);
                        float total = 0;
                        foreach (float f in w) total += f;
                        // Document units are 96 dpi pixels, PDF points are 1/72 inch.
                        table.WidthPercentage = Math.Min(100f, total * 0.75f * 100f / (pdf.PageSize.Width - pdf.LeftMargin - pdf.RightMargin));
                        table.HorizontalAlignment = Element.ALIGN_LEFT;
                        widths = w;
                        tableHeader = line.IsHeader;
                    }
                    Writers.Pdf.PdfWriter cells = new Writers.Pdf.PdfWriter(table, line.IsHeader);
                    foreach (TextBox t in line.Cells)
                    {
                        TextBoxPdfAdapter a = (TextBoxPdfAdapter)CreateAdapter(adapters, typeof(TextBoxPdfAdapter), t, true);
                        a.RenderContent(cells);
                    }
                    any = true;
                }
                if (table != null) pdf.Add(table);
                if (!any) pdf.Add(new Paragraph(" "));
                pdf.Close();
            }
        }
    }
}
