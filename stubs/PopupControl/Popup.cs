// Stand-in for PopupControl.Popup (the "simple pop-up control" library): a ToolStripDropDown
// that shows one hosted control, with only the members its callers use.
using System.Windows.Forms;

namespace PopupControl
{
    public class Popup : ToolStripDropDown
    {
        private readonly ToolStripControlHost host;

        public Popup(Control content)
        {
            AutoSize = false;
            DoubleBuffered = true;
            ResizeRedraw = true;
            Padding = Padding.Empty;
            Margin = Padding.Empty;
            host = new ToolStripControlHost(content);
            host.AutoSize = false;
            host.Padding = Padding.Empty;
            host.Margin = Padding.Empty;
            Size = content.Size;
            Items.Add(host);
        }

        /// <summary>
        /// Width and Height set by the caller resize the window and the hosted control together.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            if (host != null) host.Size = Size;
        }
    }
}
