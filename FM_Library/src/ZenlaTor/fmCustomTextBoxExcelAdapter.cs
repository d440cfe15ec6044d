/*
 * Exports text boxes to Excel without hyperlinks: Render saves the control's Hyperlink, clears it
 * while the base TextBoxExcelAdapter renders, and then restores it so the report control keeps its
 * link.
 */
namespace ZenlaTor
{
    using PerpetuumSoft.Reporting.Export.Excel.Adapters;
    using PerpetuumSoft.Reporting.DOM;
    using PerpetuumSoft.Writers.Excel;

    public class fmCustomTextBoxExcelAdapter : TextBoxExcelAdapter
    {
        // Fields
        private string controlHyperlink;

        // Methods
        public override void Render(ExcelSheet sheet, int row, int col, int height, int width, ReportControl control)
        {
            this.controlHyperlink = control.Hyperlink;
            control.Hyperlink = string.Empty;
            base.Render(sheet, row, col, height, width, control);
            control.Hyperlink = this.controlHyperlink;
        }
    }

 
}
