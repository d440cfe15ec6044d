using System;
using System.Drawing.Imaging;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Drawing;

using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.Rtf.Adapters;

namespace ZenlaTor
{
  // Убираем у некоторых объектов возможность быть якорями гиперссылок. Из-за этого MS Word регирует на такие гиперссылки как на ошибку
  public class fmCustomTextBoxWordAdapter : PerpetuumSoft.Reporting.Export.Rtf.Adapters.TextBoxRtfAdapter
  {
    public fmCustomTextBoxWordAdapter()
      : base()
    {
    }
    /// <summary>
    /// The hyperlink is cleared only for the duration of the base render and then put back, so the
    /// report object itself keeps its link for later renders and other exporters.
    /// </summary>
    public override void Render(PerpetuumSoft.Reporting.DOM.ReportControl control, PerpetuumSoft.Reporting.Export.Rtf.RtfFile file)
    {
      String StackResHyperlink = control.Hyperlink;
      control.Hyperlink = String.Empty;
      base.Render(control, file);
      control.Hyperlink = StackResHyperlink;
    }
  }

}
