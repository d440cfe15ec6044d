/*
 * Holds the display settings of one map layer: visibility, the scale ranges in which the layer and
 * its labels show, and fill, line and text styling. The Color fields are excluded from XML and
 * carried instead as int ARGB values, so prepareToSerialize must run before writing and
 * prepareAfterSerialize after reading, or the colors are lost.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace ZenlaTor
{
    /// <summary>
    /// Параметры отображения слоя карты.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class LayerParameters
    {
        public bool Visible = true;
        public bool LabelVisible = false;
        public int LabelColumn = -1;
        public string LabelAngleColumn = null;
        public double MinScaleVisible = 0;
        public double MaxScaleVisible = 1000000;
        public double MinLabelScaleVisible = 0;
        public double MaxLabelScaleVisible = 0;

        [XmlIgnore]
        public Color fillColor = Color.Silver;
        public float fillOpacity = 255;
        [XmlIgnore]
        public Color lineOutlineColor = Color.Black;
        [XmlIgnore]
        public Color lineStokeColor = Color.Black;
        public float lineWidth = 1;

        public int LineStyle = 0;
        public int PoligonStyle = 0;
        [XmlIgnore]
        public Color textColor = Color.Black;
        public float fontSize = 8;

        /// <summary>
        /// ARGB mirrors of the four Color fields; they stay 0 until prepareToSerialize runs, and
        /// prepareAfterSerialize turns a 0 into fully transparent black.
        /// </summary>
        public int intFillColor;
        public int intLineOutlineColor;
        public int intLineStokeColor;
        public int intTextColor;

        public LayerParameters()
            : base()
        {
        }

        public void prepareToSerialize()
        {
            // ToArgb packs alpha, red, green and blue into one int; opaque black, for example,
            // becomes -16777216.
            intFillColor = fillColor.ToArgb();
            intLineOutlineColor = lineOutlineColor.ToArgb();
            intLineStokeColor = lineStokeColor.ToArgb();
            intTextColor = textColor.ToArgb();
        }

        public void prepareAfterSerialize()
        {
            fillColor = Color.FromArgb(intFillColor);
            lineOutlineColor = Color.FromArgb(intLineOutlineColor);
            lineStokeColor = Color.FromArgb(intLineStokeColor);
            textColor = Color.FromArgb(intTextColor);
        }
    }
}
