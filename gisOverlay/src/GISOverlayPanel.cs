/*
 * A borderless overlay panel that fills its parent, lets mouse input fall through to the windows
 * beneath it, and skips background erasing. When a paint message arrives, it does not draw on its
 * own surface; it asks `canva` to redraw through a Graphics made from `main`. `main` and `canva`
 * must therefore be assigned before the panel first paints, or `OnPaint` throws.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using FM_Library;
using LanviNo;

namespace gisOverlay
{
    class gisOverlayPanel : Panel
    {
        #region Structures
        private const int WM_NCHITTEST = 0x84;
        private const int WM_PAINT = 0xF;
        private const int WM_ERASEBKGND = 0x14;
        private const int HTTRANSPARENT = -1;

        #endregion

        #region Declaration


        public gisCanva canva;
        public System.Windows.Forms.Timer ShowPointClock = null;
        
        public gnTipBox TipBox = null;
        #endregion

        #region Private

        private Bitmap _Buffer = null;
        
        public Control main;
        private bool needpaint = true;
        #endregion

        public gisOverlayPanel()
        {
            this.SetStyle(ControlStyles.Opaque, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            BorderStyle = BorderStyle.None;
            
            this.Dock = DockStyle.Fill;   
            this.CausesValidation = false;

        }

        #region Private
        //запрещаем взаимодействие панели с ВИНДОВС!!!!
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams; 
                // The extended transparent style makes the window see-through to what lies under
                // it, which is why the background is never erased here.
                cp.ExStyle |= 0x00000020; // WS_EX_TRANSPARENT
                return cp; 
            }
        }
        

        
        protected override void WndProc(ref Message m)
        {
            
            if (m.Msg == WM_NCHITTEST)
            {

                // Answering HTTRANSPARENT to the hit test sends mouse input to the window
                // underneath, so the overlay never takes clicks itself.
                m.Result = (IntPtr)HTTRANSPARENT;  
                return;
            
            }

            base.WndProc(ref m);

        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Drawing goes to the `main` control's Graphics rather than `e.Graphics`, so what the
            // canvas draws lands on that control, not on this panel.
            using (Graphics g = main.CreateGraphics()) canva.refresh(g);
        }


       /// <summary>
       /// Left empty so nothing is erased before painting; together with the Opaque style, the
       /// content beneath the overlay stays visible.
       /// </summary>
       protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        private void OnShowPointClock(object sender, EventArgs e)
        {
            return;
        }
        #endregion

    }
}
