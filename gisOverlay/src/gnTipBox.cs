/*
 * Shows a tooltip painted straight onto the `canva.main` surface. Before painting, `TipShow`
 * copies the screen area under the box into `sprite`; the next `TipShow` or `TipHide` paints that
 * copy back at `spritePoint` to erase the old tip, then releases it. The box background comes from
 * `gnTipBoxPaint`, and this class keeps the `RichTextBox` hidden, using it only for its font and
 * for holding the text and size. `EraseBufer` drops the saved image without restoring it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace gisOverlay
{
    public class gnTipBox
    {
        gisCanva canva;
        private RichTextBox OverlayTip;
        private Bitmap sprite;
        private Point spritePoint;
        private gnTipBoxPaint OverlayTipBox;

        public gnTipBox(gisCanva _canva)
        {
            this.canva = _canva;

            OverlayTip = new RichTextBox();
            OverlayTip.Visible = false;
            OverlayTip.BorderStyle = System.Windows.Forms.BorderStyle.None;
            OverlayTip.BackColor = Color.Aquamarine;
            OverlayTip.Parent = canva.main;

            OverlayTipBox = new gnTipBoxPaint(_canva);
        }
        public void TipShow(string tipText, int x, int y)
        {
            try
            {
                // Drawing through `CreateGraphics` is not kept by the control, which is why the
                // covered area is saved and restored by hand.
                Graphics grap = canva.main.CreateGraphics();

                // The previous tip is erased first so that tips do not stack on screen.
                if (sprite != null)
                {
                    grap.DrawImageUnscaled(sprite, spritePoint);
                    sprite.Dispose();
                    sprite = null;
                }


                Font printFont = OverlayTip.Font;

                //вычисляем ширину и высоту блока вывода
                string[] str = tipText.Split('\n');
                int razmerX = 10;
                int razmerY = 0;
                for (int i = 0; i < str.Length; i++)
                {
                    razmerX = (int)grap.MeasureString(tipText, printFont).Width;
                }
                // The block size is measured on the whole multi-line text at once.
                razmerY = (int)grap.MeasureString(tipText, printFont).Height;


                OverlayTip.Text = tipText;
                OverlayTip.Width = razmerX + 20;
                OverlayTip.Height = razmerY + 20;
                OverlayTip.Left = x;
                OverlayTip.Top = y + 20;

                //получаем координаты спрайта
                int[] spriteCoords = OverlayTipBox.GetSpriteCoords(x, y, razmerX + 40, razmerY + 40);
                // `spriteCoords` holds x, y, width and height for a box 40 px larger than the text
                // on each axis.
                spritePoint.X = spriteCoords[0];
                spritePoint.Y = spriteCoords[1];
                // The background is captured before `Draw`, so the bitmap holds what lies under
                // the tip rather than the tip itself; it is one pixel larger on each axis.
                sprite = canva.CreateBitmapFromGraphics(grap, spriteCoords[0], spriteCoords[1], spriteCoords[2] + 1, spriteCoords[3] + 1);
                //рисуем содержимое спрайта
                OverlayTipBox.Draw(grap);


                //рисуем текст
                SolidBrush textBrush = new SolidBrush(Color.Black);
                // The text starts 10 px right of and 22 px below the box corner.
                RectangleF spriteRect = new RectangleF(spriteCoords[0] + 10, spriteCoords[1] + 22, spriteCoords[2], spriteCoords[3]);
                StringFormat stringFormat = new StringFormat();
                grap.DrawString(tipText, printFont, textBrush, spriteRect, stringFormat);
                stringFormat.Dispose();
                textBrush.Dispose();
                grap.Dispose();

            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnTipBox.TipShow: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Restores the saved background and hides the box; when nothing is saved, it only creates
        /// and disposes the graphics.
        /// </summary>
        public void TipHide()
        {
            try
            {
                Graphics grap = canva.main.CreateGraphics();

                if (sprite != null)
                {
                    grap.DrawImageUnscaled(sprite, spritePoint);
                    sprite.Dispose();
                }
                grap.Dispose();
                this.OverlayTip.Visible = false;
                sprite = null;
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnTipBox.TipHide: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Discards the saved background without painting it, so a later `TipShow` or `TipHide`
        /// will not paint it back.
        /// </summary>
        public void EraseBufer()
        {
            if (sprite != null) sprite.Dispose();
            sprite = null;
        }
    }
}
