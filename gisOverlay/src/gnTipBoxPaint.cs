/*
 * Lays out and paints the box behind an info tip. GetSpriteCoords stores the requested origin and
 * size in fields and returns them, and Draw reads those same fields, so GetSpriteCoords must run
 * before each Draw. gnTipBox captures the background at the returned rectangle before calling
 * Draw, so the painted box stays inside the saved area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace gisOverlay
{
    /// <summary>
    /// Класс рисовки Info Box
    /// </summary>
    public class gnTipBoxPaint
    {
        gisCanva canva;

        private const int TBConst_distant = 10;
        private const int TBConst_skos1 = 3;
        private const int TBConst_skos2 = 10;
        private const int TBConst_zakrugl = 5;
        private const int TBConst_otstup = 3;

        /// <summary>
        /// Draw reads this state, which is set only by GetSpriteCoords.
        /// </summary>
        private Point TB_BasePoint;
        private Point TB_FromPoint;
        private int TB_BaseWidth;
        private int TB_BaseHeight;
        /// <summary>
        /// Arrow placement: 0 and 1 below, 2 and 3 left, 4 and 5 above, 6 and 7 right.
        /// </summary>
        private int RaspolStrel; // 0 - 1 - снизу 2 - 3 - слева 4 - 5 - сверху 6 - 7 - справа
        public gnTipBoxPaint(gisCanva _canva)
        {
            canva = _canva;
        }
        /// <summary>
        /// Получение координат спрайта
        /// </summary>
        /// <param name="fromPointX">Координата начала инфобокса</param>
        /// <param name="fromPointY">Координата начала инфобокса</param>
        /// <returns>Возвращает массив данных: BasePointX, BasePointY, spriteWidth, spriteHeight</returns>
        public int[] GetSpriteCoords(int fromPointX, int fromPointY, int Width, int Height)
        {
            // The returned values are the inputs unchanged, in the order X, Y, width, height; for
            // example (50, 60, 140, 55) returns {50, 60, 140, 55}.
            int[] Coords = new int[4];
            TB_BasePoint = new Point(fromPointX, fromPointY);
            TB_FromPoint = new Point(fromPointX, fromPointY);
            TB_BaseWidth = Width;
            TB_BaseHeight = Height;
            // Placement is reset to 0 on every call, so the following Draw uses the first branch
            // with the arrow side at the bottom.
            RaspolStrel = 0;

            Coords[0] = TB_BasePoint.X;
            Coords[1] = TB_BasePoint.Y;
            Coords[2] = TB_BaseWidth;
            Coords[3] = TB_BaseHeight;

            return Coords;
        }

        public void Draw(System.Drawing.Graphics gr)
        {
            try
            {
                Pen pncl = new Pen(System.Drawing.Color.Black);
                SolidBrush bsh = new SolidBrush(System.Drawing.Color.Aquamarine);

                // In each case 10 pixels of the sprite are left for the arrow side and the box
                // fills the rest.
                if ((this.RaspolStrel == 0) || (this.RaspolStrel == 1))
                {
                    // The box starts 10 pixels below the base point; base (50, 60) and size 140 by
                    // 55 give a box at (50, 70), 140 by 45. The outline reaches one pixel past the
                    // fill on the right and bottom, which the extra pixel added to the captured
                    // size in gnTipBox covers.
                    gr.FillRectangle(bsh, TB_BasePoint.X, TB_BasePoint.Y + 10, TB_BaseWidth, TB_BaseHeight - 10);
                    gr.DrawRectangle(pncl, TB_BasePoint.X, TB_BasePoint.Y + 10, TB_BaseWidth, TB_BaseHeight - 10);
                }
                if ((this.RaspolStrel == 2) || (this.RaspolStrel == 3))
                {
                    gr.FillRectangle(bsh, this.TB_BasePoint.X, this.TB_BasePoint.Y, TB_BaseWidth - 10, TB_BaseHeight);
                    gr.DrawRectangle(pncl, this.TB_BasePoint.X, this.TB_BasePoint.Y, TB_BaseWidth - 10, TB_BaseHeight);
                }
                if ((this.RaspolStrel == 4) || (this.RaspolStrel == 5))
                {
                    gr.FillRectangle(bsh, this.TB_BasePoint.X, this.TB_BasePoint.Y, TB_BaseWidth, TB_BaseHeight - 10);
                    gr.DrawRectangle(pncl, this.TB_BasePoint.X, this.TB_BasePoint.Y, TB_BaseWidth, TB_BaseHeight - 10);
                }
                if ((this.RaspolStrel == 6) || (this.RaspolStrel == 7))
                {
                    gr.FillRectangle(bsh, TB_BasePoint.X + 10, TB_BasePoint.Y, TB_BaseWidth - 10, TB_BaseHeight);
                    gr.DrawRectangle(pncl, TB_BasePoint.X + 10, TB_BasePoint.Y, TB_BaseWidth - 10, TB_BaseHeight);
                }
                pncl.Dispose();
                bsh.Dispose();
            }
            catch (Exception ex)
            {
                // After an exception the box may be only partly painted; the error is logged and
                // nothing is rethrown.
                if (canva != null)
                {
                    canva.log("gnTipBoxPaint.Draw: " + ex.Message);
                }
            }

        }
    }
}
