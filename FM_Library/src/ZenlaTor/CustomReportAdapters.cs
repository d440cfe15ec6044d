/*
 * Replaces the PerpetuumSoft text box adapters for RTF and HTML export so that text boxes are
 * rendered without their hyperlink. Each override saves control.Hyperlink, blanks it, calls the
 * base renderer and then puts the saved value back, so the report control keeps its link once
 * rendering returns.
 */
using System;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Service;
using PerpetuumSoft.Reporting.Export.DOM;
using PerpetuumSoft.Reporting.Export.Htx;
using PerpetuumSoft.Reporting.Export.Htx.Adapters;
using PerpetuumSoft.Reporting.Export.Htx.Adapters.Interfaces;
using PerpetuumSoft.Reporting.Export.Htx.Service;
using PerpetuumSoft.Cassini;
using PerpetuumSoft.Reporting.Export.Html.Adapters;
using PerpetuumSoft.Reporting.Mailer;
using PerpetuumSoft.Reporting.Components.Geometry;
using PerpetuumSoft.Graphics;
using PerpetuumSoft.Reporting.Data;
using PerpetuumSoft.Reporting.Design;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Components.Designers;
using PerpetuumSoft.Reporting.Design.Data;
using PerpetuumSoft.Reporting.Design.Parameters;
using PerpetuumSoft.Reporting.Export.Rtf.Adapters;
using PerpetuumSoft.Reporting.Services;
namespace ZenlaTor
{
    public class fmCustomTextBoxWordAdapter:TextBoxRtfAdapter
    {
        public fmCustomTextBoxWordAdapter()
        {
        }

        public override void Render(ReportControl control, RtfFile file)
        {
            // The hyperlink is empty only while base.Render runs; putting it back afterwards keeps
            // the control's value for any later rendering of the same control.
            String savedHyperlink = control.Hyperlink;
            control.Hyperlink = String.Empty;
            base.Render(control, file);
            control.Hyperlink = savedHyperlink;
        }
     }
    public class fmCustomTextBoxHTMLAdapter : TextBoxHtmlAdapter
    {
        public fmCustomTextBoxHTMLAdapter()
        {
        }
        /// <summary>
        /// HTML output is produced in several passes (body, span, style and cell style), and each
        /// pass is overridden in the same way so that none of them sees the hyperlink.
        /// </summary>
        public override void RenderBody(ReportControl control, IHtmlContext context)
        {
            string savedHyperlink = control.Hyperlink;
            control.Hyperlink = string.Empty;
            base.RenderBody(control, context);
            control.Hyperlink = savedHyperlink;
        }

        public override void RenderSpan(ReportControl control, IHtmlContext context)
        {
            string savedHyperlink = control.Hyperlink;
            control.Hyperlink = string.Empty;
            base.RenderSpan(control, context);
            control.Hyperlink = savedHyperlink;
        }

        public override void RenderStyle(ReportControl control, IHtmlContext context)
        {
            string savedHyperlink = control.Hyperlink;
            control.Hyperlink = string.Empty;
            base.RenderStyle(control, context);
            control.Hyperlink = savedHyperlink;
        }

        public override string RenderStyleCell(ReportControl control, IHtmlContext context)
        {
            string savedHyperlink = control.Hyperlink;
            control.Hyperlink = string.Empty;
            // The cell style string is captured before the hyperlink is restored and is returned
            // unchanged.
            string cellStyle = base.RenderStyleCell(control, context);
            control.Hyperlink = savedHyperlink;
            return cellStyle;
        }
    }

}
