/*
 * Builds and draws the tooltip for one route point. `getString` adds one newline-terminated line
 * for each flag set in the car's `VisInfo`, and returns "XXX" if anything on the way throws, for
 * instance a null `rp`. `Draw` rebuilds the text on every call, measures it, and paints a
 * translucent grey box with a thin dark border under the point's `ObjectBasePoint`, centred
 * horizontally. An empty `tipText` turns drawing off.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using FM_Library;
using LanviNo;


namespace gisOverlay
{
    public class gnRoutePointInfo
    {
        public gnRoutePoint rp;

        public string tipText;


        public string getString()
        {
            try
            {
                String _tipText = "";

                // Without display settings the tip is an empty string.
                if (rp.car.VisInfo == null) return _tipText;


                if (rp.car.VisInfo.isDate)
                {
                    // The packet time is converted to local time before formatting, so date and
                    // time show in the machine's zone.
                    _tipText += "Дата: " + rp.Paket.Time.ToLocalTime().ToString("dd-MM-yyyy") + '\n';

                }

                if (rp.car.VisInfo.isTime)
                {
                    _tipText += "Время: " + rp.Paket.Time.ToLocalTime().ToString("HH:mm:ss") + '\n';

                }

                if (rp.car.VisInfo.isUid)
                {
                    _tipText += "Uid: " + rp.info.Uid.ToString() + '\n';
                }

                if (rp.car.VisInfo.isBWB)
                {
                    // Only PT_current packets are labelled on-line; every other packet type is
                    // labelled as black-box data.
                    if (rp.Paket.PakType == PaketType.PT_current)
                    {
                        _tipText += "On-line пакет" + '\n';

                    }
                    else
                    {
                        _tipText += "Черный ящик" + '\n';
                    }
                }

                if (rp.car.VisInfo.isSpeed)
                {
                    _tipText += "Скорость: " + rp.Paket.GPSData.Speed.ToString("#.#") + " км/ч" + '\n';
                }

                if (rp.car.VisInfo.isAlt)
                {
                    _tipText += "Высота: " + rp.Paket.GPSData.Altitude.ToString("#.#") + " м" + '\n';
                }

                if (rp.car.VisInfo.isGPS)
                {
                    _tipText += "Спутников: " + rp.Paket.GPSData.TrackedSatellites.ToString() + '\n';
                }

                if (rp.car.VisInfo.isGSM)
                {
                    _tipText += "Сигнал GSM: " + rp.Paket.GSMData.GSMStrength.ToString() + " %" + '\n';
                }
    
                if(rp.car.VisInfo.isAlarm)
                {
                    // The alarm line's text comes from the canvas, which is looked up by the
                    // point's pid and info.
                    _tipText += rp.canva.gofillCoordInfoTip(rp.pid, rp.info) + '\n';

                }

                if (rp.car.VisInfo.isProbeg)
                {
                    _tipText += "Пробег: " + rp.TotalDistance.ToString("#.#") + " м" + '\n';
                }

                return _tipText;

            }
            catch (Exception)
            {
                return "XXX";
                
            }
        
        }

        public void Draw(Graphics gr)
        {
            try
            {

                // Only an exact empty string suppresses drawing; a null tipText passes and is
                // replaced by the next line.
                if (tipText == "") return;

                Font tipFont = new Font("MS Sans Serif", 8, FontStyle.Regular);


                tipText = getString();

                int x = 10;
                int y = 0;

                SolidBrush brush = new SolidBrush(System.Drawing.Color.Black);

                SizeF size = gr.MeasureString(tipText, tipFont);

                // For example, text measured at 60 px wide gives x = 65; the box then starts at X
                // − 32 (65/2 in integer division) and is 70 px wide.
                x = (int)size.Width + 5;

                y = (int)gr.MeasureString(tipText, tipFont).Height;


                // The text rectangle sits 2 px right of and 2 px below the background box, inside
                // its border.
                RectangleF textRect = new RectangleF(rp.ObjectBasePoint.X - x / 2 + 2, rp.ObjectBasePoint.Y + 7, x + 4, y + 2);

                Rectangle BackRect = new Rectangle(rp.ObjectBasePoint.X - x / 2, rp.ObjectBasePoint.Y + 5, x + 5, y + 3);

                StringFormat format = new StringFormat();

                Pen bp = new Pen(Color.FromArgb(220,Color.Black), 1);

                SolidBrush sb = new SolidBrush(Color.FromArgb(185, Color.LightGray));


                gr.FillRectangle(sb, BackRect);

                gr.DrawRectangle(bp, BackRect);

                gr.DrawString(tipText, tipFont, brush, textRect, format);
                tipFont.Dispose(); brush.Dispose(); format.Dispose(); bp.Dispose(); sb.Dispose();
            }
            catch(Exception)
            { }
        }
    }
}
