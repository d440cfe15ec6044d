// Stand-in for PerpetuumSoft.Reporting.Components (the PerpetuumSoft reporting library's design-time
// components): ReportManager holds the named data sources and the report slots; an InlineReportSlot
// holds one template as a string (DocumentStream, format in Template.cs) and renders it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;

namespace PerpetuumSoft.Reporting.Components
{
    using Document = PerpetuumSoft.Reporting.DOM.Document;
    /// <summary>Named data sources ("Base" → a DataSet) used by GetData("Base.table.column").</summary>
    public class ObjectPointerCollection
    {
        private readonly List<KeyValuePair<string, object>> pairs = new List<KeyValuePair<string, object>>();

        public ObjectPointerCollection(string[] names, object[] objects)
        {
            if (names == null) throw new ArgumentNullException("names");
            if (objects == null) throw new ArgumentNullException("objects");
            if (names.Length != objects.Length) throw new ArgumentException("names and objects differ in length");
            for (int i = 0; i < names.Length; i++) pairs.Add(new KeyValuePair<string, object>(names[i], objects[i]));
        }

        internal IEnumerable<KeyValuePair<string, object>> Pairs
        {
            get { return pairs; }
        }

        internal object this[string name]
        {
            get
            {
                foreach (KeyValuePair<string, object> p in pairs) if (p.Key == name) return p.Value;
                return null;
            }
        }
    }

    public class HyperlinkEventArgs : EventArgs
    {
        public HyperlinkEventArgs(string hyperlink)
        {
            Hyperlink = hyperlink;
        }

        public string Hyperlink { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void HyperlinkEventHandler(object sender, HyperlinkEventArgs e);

    public class ReportSlotCollection : IEnumerable
    {
        private readonly ReportManager owner;
        private readonly List<ReportSlot> items = new List<ReportSlot>();

        internal ReportSlotCollection(ReportManager owner)
        {
            this.owner = owner;
        }

        public void Add(ReportSlot slot)
        {
            slot.Manager = owner;
            items.Add(slot);
        }

        public void AddRange(ReportSlot[] slots)
        {
            foreach (ReportSlot s in slots) Add(s);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ReportSlot this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ReportManager : Component
    {
        private readonly ReportSlotCollection reports;

        public ReportManager()
        {
            reports = new ReportSlotCollection(this);
        }

        public ReportManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public ObjectPointerCollection DataSources { get; set; }

        public ReportSlotCollection Reports
        {
            get { return reports; }
        }

        public Form OwnerForm { get; set; }

        public string StringRegKey { get; set; }

        /// <summary>Raised when a text box with a hyperlink is clicked in a ReportViewer.</summary>
        public event HyperlinkEventHandler HyperlinkClick;

        internal bool OnHyperlinkClick(object sender, string hyperlink)
        {
            HyperlinkEventArgs e = new HyperlinkEventArgs(hyperlink);
            HyperlinkEventHandler h = HyperlinkClick;
            if (h != null) h(sender, e);
            return e.Handled;
        }
    }

    public abstract class ReportSlot : Component
    {
        public string ReportName { get; set; }

        /// <summary>The manager whose Reports hold this slot; its DataSources feed RenderDocument.</summary>
        internal ReportManager Manager { get; set; }

        /// <summary>The template as a Document, for editing in code.</summary>
        public abstract Document LoadReport();

        /// <summary>Stores an edited template.</summary>
        public abstract void SaveReport(Document document);

        /// <summary>The template filled with the manager's data.</summary>
        public virtual Document RenderDocument()
        {
            if (Manager == null) throw new InvalidOperationException("Report slot '" + ReportName + "' belongs to no ReportManager");
            return new ReportRenderer(Manager.DataSources).Render(LoadReport());
        }
    }

    /// <summary>A report whose template is held inline as a string (from the form's .resx).</summary>
    public class InlineReportSlot : ReportSlot
    {
        public InlineReportSlot()
        {
        }

        public InlineReportSlot(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        /// <summary>The template text (format: see Template.cs); empty prints every table.</summary>
        public string DocumentStream { get; set; }

        public override Document LoadReport()
        {
            return TemplateFormat.Parse(DocumentStream);
        }

        public override void SaveReport(Document document)
        {
            if (document == null) throw new ArgumentNullException("document");
            DocumentStream = TemplateFormat.Write(document);
        }
    }
}
