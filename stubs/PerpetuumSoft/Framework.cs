// Stand-in for the PerpetuumSoft.Framework part of the PerpetuumSoft reporting library:
// the geometry (Vector, MetricUnit) and text-format types the report forms use.
using System;

namespace PerpetuumSoft.Framework.Drawing
{
    /// <summary>A point or a size in document units (see MetricUnit).</summary>
    [Serializable]
    public struct Vector
    {
        public double X;
        public double Y;

        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Vector Add(Vector v)
        {
            return new Vector(X + v.X, Y + v.Y);
        }

        public override string ToString()
        {
            return X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
                   Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The unit of a document: K is the number of document units in one centimetre.
    /// Document units are screen pixels at 96 dpi.
    /// </summary>
    public class MetricUnit
    {
        public static readonly MetricUnit Centimeter = new MetricUnit(96.0 / 2.54);

        private readonly double k;

        public MetricUnit(double k)
        {
            this.k = k;
        }

        public double K
        {
            get { return k; }
        }
    }
}

namespace PerpetuumSoft.Framework.Text
{
    [Flags]
    public enum TextFormatStyle
    {
        None = 0,
        Wrap = 1,
        CalcLineHeight = 2
    }

    /// <summary>How a text box lays out its text.</summary>
    public class TextFormat
    {
        public TextFormatStyle FormatStyle;
    }
}

namespace PerpetuumSoft.Framework.Localization
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// A localisation file: the texts of the viewer's captions by name, read from an XML file whose
    /// elements carry a name attribute and the text as their content.
    /// </summary>
    public class LocalizationFile
    {
        public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

        public void Read(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlElement e in doc.GetElementsByTagName("*"))
                if (e.HasAttribute("name")) Strings[e.GetAttribute("name")] = e.InnerText;
        }
    }

    /// <summary>The language of the viewer's captions: the localisation files added to it.</summary>
    public class Language
    {
        public static Language CurrentLanguage;
        readonly List<LocalizationFile> files = new List<LocalizationFile>();

        public void AddLocalizationFile(LocalizationFile file) { files.Add(file); }
    }
}
