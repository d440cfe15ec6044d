// Stand-in for the Excel COM interop (type library import, namespace Excel) used to export report
// grids: no Excel is started; the cells the caller puts into the active sheet are kept in memory
// and written as a SpreadsheetML 2003 workbook (XML that Excel and LibreOffice open) when the
// workbook is saved to a file name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Excel
{
    public enum XlRangeValueDataType
    {
        xlRangeValueDefault = 10,
        xlRangeValueXMLSpreadsheet = 11,
        xlRangeValueMSPersistXML = 12
    }

    public class Application
    {
        public bool DisplayAlerts = true;
        public readonly Workbooks Workbooks = new Workbooks();

        /// <summary>
        /// Active sheet of the last added workbook (null before Workbooks.Add).
        /// </summary>
        public object ActiveSheet
        {
            get { return Workbooks.Count == 0 ? null : Workbooks[Workbooks.Count].ActiveSheet; }
        }

        /// <summary>
        /// Writes the last added workbook to filename.
        /// </summary>
        public void Save(object filename)
        {
            if (Workbooks.Count > 0)
                Workbooks[Workbooks.Count].SaveCopyAs(filename);
        }

        public void Quit()
        {
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        private readonly List<Workbook> books = new List<Workbook>();

        public int Count { get { return books.Count; } }

        /// <summary>
        /// 1-based, as in Excel.
        /// </summary>
        public Workbook this[object index]
        {
            get { return books[Convert.ToInt32(index) - 1]; }
        }

        public Workbook Add(object template = null)
        {
            Workbook b = new Workbook();
            books.Add(b);
            return b;
        }
    }

    public class Workbook
    {
        public readonly Worksheet ActiveSheet = new Worksheet("Sheet1");
        public string FullName = "";

        /// <summary>
        /// Saves to the file the workbook was last written to; a new workbook has none yet and
        /// stays in memory.
        /// </summary>
        public void Save()
        {
            if (FullName != "") write(FullName);
        }

        public void SaveCopyAs(object filename)
        {
            FullName = Convert.ToString(filename);
            write(FullName);
        }

        private void write(string path)
        {
            XmlWriterSettings set = new XmlWriterSettings();
            set.Indent = true;
            set.Encoding = new UTF8Encoding(false);
            using (XmlWriter w = XmlWriter.Create(path, set))
            {
                const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
                w.WriteStartDocument();
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("", "Workbook", ss);
                w.WriteAttributeString("xmlns", "ss", null, ss);
                w.WriteStartElement("", "Worksheet", ss);
                w.WriteAttributeString("ss", "Name", ss, ActiveSheet.Name);
                w.WriteStartElement("", "Table", ss);
                int rows = ActiveSheet.MaxRow, cols = ActiveSheet.MaxColumn;
                for (int r = 1; r <= rows; r++)
                {
                    w.WriteStartElement("", "Row", ss);
                    for (int c = 1; c <= cols; c++)
                    {
                        object v = ActiveSheet.GetCell(r, c);
                        w.WriteStartElement("", "Cell", ss);
                        if (v != null)
                        {
                            bool number = v is double || v is float || v is decimal || v is int || v is long || v is short;
                            w.WriteStartElement("", "Data", ss);
                            w.WriteAttributeString("ss", "Type", ss, number ? "Number" : "String");
                            w.WriteString(number ? Convert.ToString(v, CultureInfo.InvariantCulture) : Convert.ToString(v));
                            w.WriteEndElement();
                        }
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

    public class Worksheet
    {
        public string Name;
        private readonly Dictionary<long, object> cells = new Dictionary<long, object>();
        internal int MaxRow, MaxColumn;

        public Worksheet(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The whole sheet; Cells[row, column] is one cell (1-based).
        /// </summary>
        public Range Cells
        {
            get { return new Range(this, 1, 1, int.MaxValue, int.MaxValue); }
        }

        public Range get_Range(object cell1, object cell2)
        {
            Range a = (Range)cell1;
            Range b = cell2 == null || cell2 == Type.Missing ? a : (Range)cell2;
            return new Range(this, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column),
                Math.Max(a.LastRow, b.LastRow), Math.Max(a.LastColumn, b.LastColumn));
        }

        internal object GetCell(int row, int column)
        {
            object v;
            cells.TryGetValue(((long)row << 32) | (uint)column, out v);
            return v;
        }

        internal void SetCell(int row, int column, object value)
        {
            cells[((long)row << 32) | (uint)column] = value;
            MaxRow = Math.Max(MaxRow, row);
            MaxColumn = Math.Max(MaxColumn, column);
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        public readonly int Row, Column;
        internal readonly int LastRow, LastColumn;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        /// <summary>
        /// One cell, counted from this range's top left corner (1-based).
        /// </summary>
        public Range this[object row, object column]
        {
            get
            {
                int r = Row + Convert.ToInt32(row) - 1, c = Column + Convert.ToInt32(column) - 1;
                return new Range(sheet, r, c, r, c);
            }
        }

        public Range EntireColumn
        {
            get { return new Range(sheet, 1, Column, int.MaxValue, LastColumn); }
        }

        /// <summary>
        /// Column widths are not kept in the written file.
        /// </summary>
        public object AutoFit()
        {
            return true;
        }

        public void set_Value(object rangeValueDataType, object value)
        {
            Value2 = value;
        }

        /// <summary>
        /// A two-dimensional array fills the range from its top left corner, clipped to the
        /// range; a single value goes into the top left cell.
        /// </summary>
        public object Value2
        {
            set
            {
                Array a = value as Array;
                if (a != null && a.Rank == 2)
                {
                    int lr0 = a.GetLowerBound(0), lc0 = a.GetLowerBound(1);
                    for (int i = 0; i < a.GetLength(0) && Row + i <= LastRow; i++)
                        for (int j = 0; j < a.GetLength(1) && Column + j <= LastColumn; j++)
                            sheet.SetCell(Row + i, Column + j, a.GetValue(lr0 + i, lc0 + j));
                }
                else
                    sheet.SetCell(Row, Column, value);
            }
        }
    }
}
