// Stand-in for PerpetuumSoft.Reporting.DOM (the document object model of the PerpetuumSoft
// reporting library). A Document is a list of bands (Header, Detail); a band holds TextBoxes.
// The same types describe a template (InlineReportSlot.LoadReport) and a rendered document
// (InlineReportSlot.RenderDocument, where every TextBox carries its final Text and Hyperlink).
// The DOM namespace is kept to these few names so that WinForms names stay unambiguous.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Framework.Text;

namespace PerpetuumSoft.Reporting.DOM
{
    /// <summary>Base of every element of a report: bands and text boxes.</summary>
    public abstract class ReportControl
    {
        private ReportDataBindingCollection dataBindings = new ReportDataBindingCollection();

        public string Name = "";
        public bool Visible = true;
        public Vector Location;
        public Vector Size;

        /// <summary>Link raised through ReportManager.HyperlinkClick when the element is clicked in the viewer.</summary>
        public string Hyperlink { get; set; } = "";

        public ReportDataBindingCollection DataBindings
        {
            get { return dataBindings; }
        }

        internal virtual ReportControl CloneControl()
        {
            ReportControl c = (ReportControl)MemberwiseClone();
            c.dataBindings = new ReportDataBindingCollection();
            foreach (ReportDataBinding b in dataBindings) c.dataBindings.Add(new ReportDataBinding(b.PropertyName, b.Expression));
            return c;
        }
    }

    /// <summary>A band: a row of text boxes printed once (Header) or once per data row (Detail).</summary>
    public abstract class Band : ReportControl
    {
        private ReportControlCollection controls = new ReportControlCollection();

        public ReportControlCollection Controls
        {
            get { return controls; }
        }

        internal override ReportControl CloneControl()
        {
            Band b = (Band)base.CloneControl();
            b.controls = new ReportControlCollection();
            foreach (ReportControl c in controls) b.controls.Add(c.CloneControl());
            return b;
        }
    }

    /// <summary>A band printed once, where it stands in the document.</summary>
    public class Header : Band
    {
    }

    /// <summary>
    /// A band printed once for every row of its DataSource table ("Base.data" or "data").
    /// A Detail with no text boxes prints every column of its table, with a caption row.
    /// </summary>
    public class Detail : Band
    {
        public string DataSource = "";
    }

    public class TextBox : ReportControl
    {
        private TextFormat textFormat = new TextFormat();

        public string Text { get; set; } = "";
        public Font Font { get; set; }
        public ContentAlignment TextAlign { get; set; } = ContentAlignment.TopLeft;

        public TextFormat TextFormat
        {
            get { return textFormat; }
            set { textFormat = value ?? new TextFormat(); }
        }

        internal override ReportControl CloneControl()
        {
            TextBox t = (TextBox)base.CloneControl();
            t.textFormat = new TextFormat { FormatStyle = textFormat.FormatStyle };
            return t;
        }
    }

    /// <summary>Binds a property ("Value" = the printed text, "Hyperlink") to an expression such as GetData("Base.data.Name").</summary>
    public class ReportDataBinding
    {
        public ReportDataBinding(string propertyName, string expression)
        {
            PropertyName = propertyName;
            Expression = expression;
        }

        public string PropertyName { get; set; }
        public string Expression { get; set; }
    }

    public class ReportDataBindingCollection : IEnumerable
    {
        private readonly List<ReportDataBinding> items = new List<ReportDataBinding>();

        public void Add(ReportDataBinding binding)
        {
            items.RemoveAll(b => string.Equals(b.PropertyName, binding.PropertyName, StringComparison.OrdinalIgnoreCase));
            items.Add(binding);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ReportDataBinding this[string propertyName]
        {
            get { return items.Find(b => string.Equals(b.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase)); }
        }

        internal void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ReportControlCollection : IEnumerable
    {
        private readonly List<ReportControl> items = new List<ReportControl>();

        public void Add(ReportControl control)
        {
            items.Add(control);
        }

        public bool Remove(ReportControl control)
        {
            return items.Remove(control);
        }

        internal void Clear()
        {
            items.Clear();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ReportControl this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>A report template or a rendered report: its bands in print order.</summary>
    public class Document
    {
        private readonly ReportControlCollection controls = new ReportControlCollection();

        public ReportControlCollection Controls
        {
            get { return controls; }
        }

        public MetricUnit MetricUnit
        {
            get { return MetricUnit.Centimeter; }
        }

        /// <summary>True for a document made by RenderDocument (text boxes hold their final text).</summary>
        internal bool IsRendered { get; set; }

        /// <summary>The band or text box with this name, or null.</summary>
        public ReportControl ControlByName(string name)
        {
            foreach (ReportControl c in controls)
            {
                if (c.Name == name) return c;
                Band b = c as Band;
                if (b == null) continue;
                foreach (ReportControl inner in b.Controls)
                    if (inner.Name == name) return inner;
            }
            return null;
        }
    }
}
