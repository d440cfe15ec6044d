// Stand-in for the template format of the PerpetuumSoft reporting library. The library's own
// template format is not reproduced; this stand-in reads and writes the plain XML below, which
// the forms carry in their .resx under "inlineReportSlot1.DocumentStream".
//
// Minimal template (prints every column of table "data" of data source "Base", one line per row,
// under a caption line):
//     <report><table source="data"/></report>
// An empty string or <report/> prints every table of every data source.
//
// Full form (elements in print order; every attribute optional):
//     <report>
//       <header name="header">                                printed once
//         <textbox name="title" text="Report" />
//         <textbox name="company" value='GetData("Base.Objects.nCompanyNameColumn")' />
//       </header>
//       <detail name="data" source="Base.data">               printed once per row of the table
//         <textbox name="c1" value='GetData("Base.data.NameColumn")'
//                  hyperlink='GetData("Base.data.UidColumn") + "|" + GetData("Base.data.LatColumn")'
//                  x="0" y="0" width="120" height="20" align="MiddleLeft"
//                  format="Wrap" font="Arial, 9pt" visible="true" />
//       </detail>
//       <detail name="graph" source="graphTable" visible="false" />   no text boxes: every column
//     </report>
// <table> is the same as <detail>. "source" is "Source.table" or just "table" (looked up in every
// data source). Expressions (value, hyperlink) are "+"-joined string literals and
// GetData("Source.table.column") calls; in a detail band GetData reads the band's current row,
// for any other table it reads that table's first row. x/y/width/height are in document units
// (Document.MetricUnit.K units = 1 cm). SaveReport writes this same format.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;
using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Framework.Text;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Rendering
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    internal static class TemplateFormat
    {
        public static Document Parse(string xml)
        {
            Document doc = new Document();
            if (string.IsNullOrWhiteSpace(xml)) return doc;
            XmlDocument x = new XmlDocument();
            x.XmlResolver = null;
            x.LoadXml(xml);
            XmlElement root = x.DocumentElement;
            if (root == null || root.Name != "report")
                throw new FormatException("Report template: root element <report> expected, found <" + (root == null ? "" : root.Name) + ">");
            foreach (XmlNode n in root.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e == null) continue;
                Band band;
                switch (e.Name)
                {
                    case "header":
                        band = new Header();
                        break;
                    case "detail":
                    case "table":
                        Detail d = new Detail();
                        d.DataSource = e.GetAttribute("source");
                        band = d;
                        break;
                    default:
                        throw new FormatException("Report template: unknown band <" + e.Name + ">");
                }
                ReadCommon(band, e);
                foreach (XmlNode cn in e.ChildNodes)
                {
                    XmlElement ce = cn as XmlElement;
                    if (ce == null) continue;
                    if (ce.Name != "textbox")
                        throw new FormatException("Report template: unknown element <" + ce.Name + "> in <" + e.Name + ">");
                    TextBox t = new TextBox();
                    ReadCommon(t, ce);
                    t.Text = ce.GetAttribute("text");
                    if (ce.HasAttribute("align"))
                        t.TextAlign = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), ce.GetAttribute("align"), true);
                    if (ce.HasAttribute("format"))
                        t.TextFormat.FormatStyle = (TextFormatStyle)Enum.Parse(typeof(TextFormatStyle), ce.GetAttribute("format"), true);
                    if (ce.HasAttribute("font"))
                        t.Font = (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(ce.GetAttribute("font"));
                    band.Controls.Add(t);
                }
                doc.Controls.Add(band);
            }
            return doc;
        }

        private static void ReadCommon(ReportControl c, XmlElement e)
        {
            c.Name = e.GetAttribute("name");
            if (e.HasAttribute("visible")) c.Visible = XmlConvert.ToBoolean(e.GetAttribute("visible"));
            c.Location = new Vector(Num(e, "x"), Num(e, "y"));
            c.Size = new Vector(Num(e, "width"), Num(e, "height"));
            if (e.HasAttribute("value")) c.DataBindings.Add(new ReportDataBinding("Value", e.GetAttribute("value")));
            if (e.HasAttribute("hyperlink")) c.DataBindings.Add(new ReportDataBinding("Hyperlink", e.GetAttribute("hyperlink")));
        }

        private static double Num(XmlElement e, string name)
        {
            return e.HasAttribute(name) ? double.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture) : 0;
        }

        public static string Write(Document doc)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings s = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (XmlWriter w = XmlWriter.Create(sb, s))
            {
                w.WriteStartElement("report");
                foreach (ReportControl c in doc.Controls)
                {
                    Band band = c as Band;
                    if (band == null) continue;
                    w.WriteStartElement(band is Header ? "header" : "detail");
                    WriteCommon(w, band);
                    Detail d = band as Detail;
                    if (d != null && !string.IsNullOrEmpty(d.DataSource)) w.WriteAttributeString("source", d.DataSource);
                    foreach (ReportControl inner in band.Controls)
                    {
                        TextBox t = inner as TextBox;
                        if (t == null) continue;
                        w.WriteStartElement("textbox");
                        WriteCommon(w, t);
                        if (!string.IsNullOrEmpty(t.Text)) w.WriteAttributeString("text", t.Text);
                        if (t.TextAlign != ContentAlignment.TopLeft) w.WriteAttributeString("align", t.TextAlign.ToString());
                        if (t.TextFormat.FormatStyle != TextFormatStyle.None) w.WriteAttributeString("format", t.TextFormat.FormatStyle.ToString());
                        if (t.Font != null) w.WriteAttributeString("font", TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(t.Font));
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void WriteCommon(XmlWriter w, ReportControl c)
        {
            if (!string.IsNullOrEmpty(c.Name)) w.WriteAttributeString("name", c.Name);
            if (!c.Visible) w.WriteAttributeString("visible", "false");
            if (c.Location.X != 0) w.WriteAttributeString("x", XmlConvert.ToString(c.Location.X));
            if (c.Location.Y != 0) w.WriteAttributeString("y", XmlConvert.ToString(c.Location.Y));
            if (c.Size.X != 0) w.WriteAttributeString("width", XmlConvert.ToString(c.Size.X));
            if (c.Size.Y != 0) w.WriteAttributeString("height", XmlConvert.ToString(c.Size.Y));
            ReportDataBinding v = c.DataBindings["Value"];
            if (v != null) w.WriteAttributeString("value", v.Expression);
            ReportDataBinding h = c.DataBindings["Hyperlink"];
            if (h != null) w.WriteAttributeString("hyperlink", h.Expression);
            else if (!string.IsNullOrEmpty(c.Hyperlink)) w.WriteAttributeString("hyperlink", Expressions.Quote(c.Hyperlink));
        }
    }
}
