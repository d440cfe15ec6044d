using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Pdf.Adapters;
using PerpetuumSoft.Writers.Pdf;

namespace ZenlaTor
{
    /// <summary>
    /// тут обошли ошибку при создании pdf отчётов, составленных из listView,содержащих данные с гиперлинками
    /// </summary>
    public class fmCustomTextBoxPdfAdapter : TextBoxPdfAdapter
    {
        private string controlHyperlink;

        /// <summary>
        /// The hyperlink is removed before base rendering, which avoids the error on PDF export,
        /// and restored afterwards so the control keeps it after export.
        /// </summary>
        public fmCustomTextBoxPdfAdapter(ReportControl control) : base(control)
        {
            controlHyperlink = control.Hyperlink;
            control.Hyperlink = string.Empty;
        }

        public override void RenderContent(PdfWriter pdfWriter)
        {
            base.RenderContent(pdfWriter);
            // Restoring the link here requires RenderContent to run once for each adapter; if it
            // is never called, the control keeps an empty hyperlink.
            control.Hyperlink = controlHyperlink;
        }
    }
}
