/*
 * Each Draw call paints straight onto the main control rather than the canvas buffer. It first
 * puts back the pixels saved on the previous call, then saves the area the car is about to cover,
 * then draws the car there. The saved bitmap and its position persist between calls, so moving
 * gradus between calls slides the car along a horizontal track without leaving copies behind.
 */
using System;
using System.Drawing;

namespace gisOverlay
{
    /// <summary>
    /// Draws a car image at x = gradus, y = 100, restoring the previously covered pixels first.
    /// </summary>
    public class gnSled
    {
        public gisCanva canva;

        public int gradus = 1;

        private Bitmap sprite;
        private Point spritePoint;

        public void Draw()
        {
            Graphics grap = null;
            try
            {
                // A fresh Graphics is made on every call, and the finally block disposes it even
                // when drawing fails.
                grap = canva.main.CreateGraphics();

                if (sprite != null)
                {
                    // The restore must come before the new capture, or the saved area would
                    // contain the old car image.
                    grap.DrawImageUnscaled(sprite, spritePoint);
                }

                //изготавливаем новый спрайт
                Bitmap oldSprite = sprite;
                // The captured area uses the same half-size dimensions as the DrawImage call
                // below, so the next restore covers exactly the drawn car.
                sprite = canva.CreateBitmapFromGraphics(grap, gradus, 100, resImages.Mazda_car_blue.Width / 2, resImages.Mazda_car_blue.Height / 2);
                if (oldSprite != null)
                {
                    // The old bitmap is released only after its replacement exists.
                    oldSprite.Dispose();
                }

                spritePoint = new Point(gradus, 100);

                grap.DrawImage(resImages.Mazda_car_blue, gradus, 100, resImages.Mazda_car_blue.Width / 2, resImages.Mazda_car_blue.Height / 2);
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnSled.Draw: " + ex.Message);
                }
            }
            finally
            {
                if (grap != null)
                {
                    grap.Dispose();
                }
            }
        }
    }
}
