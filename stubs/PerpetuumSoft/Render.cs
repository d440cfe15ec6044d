// Stand-in for the rendering engine of the PerpetuumSoft reporting library: turns a template
// Document (see Template.cs for the format) and the ReportManager's data sources into a rendered
// Document whose text boxes hold their final text and hyperlinks.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Rendering
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    internal class ReportRenderer
    {
        private readonly ObjectPointerCollection sources;

        public ReportRenderer(ObjectPointerCollection sources)
        {
            this.sources = sources ?? new ObjectPointerCollection(new string[0], new object[0]);
        }

        public Document Render(Document template)
        {
            Document result = new Document();
            result.IsRendered = true;
            bool anyBand = false;
            foreach (ReportControl c in template.Controls)
            {
                Band band = c as Band;
                if (band == null) continue;
                anyBand = true;
                if (!band.Visible) continue;
                Detail detail = band as Detail;
                if (detail == null)
                {
                    result.Controls.Add(Instance(band, null));
                    continue;
                }
                DataTable table = DetailTable(detail);
                if (detail.Controls.Count == 0)
                {
                    if (table == null) throw new InvalidOperationException("Report band '" + detail.Name + "' names no data table");
                    AutoTable(result, detail.Name, table);
                }
                else if (table == null)
                {
                    result.Controls.Add(Instance(band, null));
                }
                else
                {
                    foreach (DataRow row in table.Rows) result.Controls.Add(Instance(band, row));
                }
            }
            if (!anyBand)
            {
                foreach (KeyValuePair<string, object> s in sources.Pairs)
                    foreach (DataTable t in Tables(s.Value))
                        AutoTable(result, t.TableName, t);
            }
            return result;
        }

        private DataTable DetailTable(Detail detail)
        {
            if (!string.IsNullOrEmpty(detail.DataSource))
            {
                DataTable t = FindTable(detail.DataSource);
                if (t == null) throw new InvalidOperationException("Report band '" + detail.Name + "': data table '" + detail.DataSource + "' not found");
                return t;
            }
            // No source given: the band follows the table its first GetData names.
            foreach (ReportControl c in detail.Controls)
            {
                ReportDataBinding b = c.DataBindings["Value"];
                if (b == null) continue;
                string path = Expressions.FirstDataPath(b.Expression);
                if (path == null) continue;
                int dot = path.LastIndexOf('.');
                if (dot > 0) return FindTable(path.Substring(0, dot));
            }
            return null;
        }

        private static IEnumerable<DataTable> Tables(object source)
        {
            DataSet ds = source as DataSet;
            if (ds != null) foreach (DataTable t in ds.Tables) yield return t;
            DataTable dt = source as DataTable;
            if (dt != null) yield return dt;
        }

        /// <summary>"Source.table" or "table" (looked up in every data source).</summary>
        private DataTable FindTable(string name)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                object src = sources[name.Substring(0, dot)];
                if (src != null)
                {
                    string tname = name.Substring(dot + 1);
                    foreach (DataTable t in Tables(src)) if (t.TableName == tname) return t;
                    return null;
                }
            }
            foreach (KeyValuePair<string, object> s in sources.Pairs)
                foreach (DataTable t in Tables(s.Value))
                    if (t.TableName == name) return t;
            return null;
        }

        private static bool Printable(DataColumn col)
        {
            return col.DataType != typeof(byte[]) && !typeof(Image).IsAssignableFrom(col.DataType);
        }

        /// <summary>A caption line and one line per row with every printable column.</summary>
        private static void AutoTable(Document result, string name, DataTable table)
        {
            double k = result.MetricUnit.K;
            Header caption = new Header();
            caption.Name = name + "_caption";
            double x = 0;
            foreach (DataColumn col in table.Columns)
            {
                if (!Printable(col)) continue;
                TextBox t = new TextBox();
                t.Name = col.ColumnName;
                t.Text = col.Caption;
                t.Location = new Vector(x, 0);
                t.Size = new Vector(3 * k, 0.6 * k);
                t.TextAlign = ContentAlignment.MiddleCenter;
                caption.Controls.Add(t);
                x += t.Size.X;
            }
            result.Controls.Add(caption);
            foreach (DataRow row in table.Rows)
            {
                Detail d = new Detail();
                d.Name = name;
                d.DataSource = table.TableName;
                x = 0;
                foreach (DataColumn col in table.Columns)
                {
                    if (!Printable(col)) continue;
                    TextBox t = new TextBox();
                    t.Name = col.ColumnName;
                    t.Text = Format(row[col]);
                    t.Location = new Vector(x, 0);
                    t.Size = new Vector(3 * k, 0.6 * k);
                    t.TextAlign = ContentAlignment.MiddleLeft;
                    d.Controls.Add(t);
                    x += t.Size.X;
                }
                result.Controls.Add(d);
            }
        }

        internal static string Format(object value)
        {
            if (value == null || value is DBNull || value is Image || value is byte[]) return "";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>A copy of the band with its visible text boxes, their bindings evaluated against row.</summary>
        private Band Instance(Band band, DataRow row)
        {
            Band inst = (Band)band.CloneControl();
            // Cells print left to right by position (OrderBy is stable: equal positions keep their order).
            List<ReportControl> sorted = inst.Controls.Cast<ReportControl>().Where(c => c.Visible).OrderBy(c => c.Location.X).ToList();
            inst.Controls.Clear();
            foreach (ReportControl c in sorted)
            {
                ReportDataBinding v = c.DataBindings["Value"];
                TextBox t = c as TextBox;
                if (v != null && t != null) t.Text = Expressions.Evaluate(v.Expression, p => GetData(p, row));
                ReportDataBinding h = c.DataBindings["Hyperlink"];
                if (h != null) c.Hyperlink = Expressions.Evaluate(h.Expression, p => GetData(p, row));
                c.DataBindings.Clear();
                inst.Controls.Add(c);
            }
            inst.DataBindings.Clear();
            return inst;
        }

        /// <summary>GetData("Source.table.column"): the current row's value for its own table, else the table's first row.</summary>
        private string GetData(string path, DataRow current)
        {
            int dot = path.LastIndexOf('.');
            if (dot <= 0) throw new InvalidOperationException("GetData(\"" + path + "\"): expected \"Source.table.column\"");
            DataTable table = FindTable(path.Substring(0, dot));
            string column = path.Substring(dot + 1);
            if (table == null) throw new InvalidOperationException("GetData(\"" + path + "\"): table not found");
            if (!table.Columns.Contains(column)) throw new InvalidOperationException("GetData(\"" + path + "\"): column not found");
            DataRow row = current != null && current.Table == table ? current : (table.Rows.Count > 0 ? table.Rows[0] : null);
            return row == null ? "" : Format(row[column]);
        }
    }

    /// <summary>Report expressions: "+"-joined string literals and GetData("path") calls.</summary>
    internal static class Expressions
    {
        public static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public static string FirstDataPath(string expr)
        {
            string first = null;
            Evaluate(expr, p => { if (first == null) first = p; return ""; });
            return first;
        }

        /// <summary>
        /// Only double-quoted literals and GetData("...") calls joined by '+' are understood here,
        /// and any other term throws FormatException. The library evaluates binding expressions as
        /// script code.
        /// </summary>
        public static string Evaluate(string expr, Func<string, string> getData)
        {
            StringBuilder result = new StringBuilder();
            int i = 0;
            bool expectTerm = true;
            while (true)
            {
                SkipSpace(expr, ref i);
                if (i >= expr.Length) break;
                if (expectTerm)
                {
                    if (expr[i] == '"')
                    {
                        result.Append(ReadString(expr, ref i));
                    }
                    else if (string.CompareOrdinal(expr, i, "GetData", 0, 7) == 0)
                    {
                        i += 7;
                        SkipSpace(expr, ref i);
                        Expect(expr, ref i, '(');
                        SkipSpace(expr, ref i);
                        string path = ReadString(expr, ref i);
                        SkipSpace(expr, ref i);
                        Expect(expr, ref i, ')');
                        result.Append(getData(path));
                    }
                    else
                    {
                        throw new FormatException("Report expression: unsupported term at " + i + " in " + expr);
                    }
                    expectTerm = false;
                }
                else
                {
                    Expect(expr, ref i, '+');
                    expectTerm = true;
                }
            }
            if (expectTerm && expr.Trim().Length > 0) throw new FormatException("Report expression ends with '+': " + expr);
            return result.ToString();
        }

        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        private static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException("Report expression: '" + c + "' expected at " + i + " in " + s);
            i++;
        }

        private static string ReadString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            StringBuilder sb = new StringBuilder();
            while (i < s.Length && s[i] != '"')
            {
                if (s[i] == '\\' && i + 1 < s.Length) i++;
                sb.Append(s[i]);
                i++;
            }
            Expect(s, ref i, '"');
            return sb.ToString();
        }
    }
}
