// Stand-in for the camera live-video ActiveX control (AxLiveVideoActiveXLib.AxLiveVideoActiveX),
// which is not rebuilt: a plain Control instead of an ActiveX host. While playing, it fetches a
// still image from Url over HTTP (with UserName/Password as basic credentials) Fps times a
// second and draws it scaled into the control; without an image it shows the camera text and
// the last error.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace AxLiveVideoActiveXLib
{
    public class AxLiveVideoActiveX : Control
    {
        public string Url = "";
        public string UserName = "";
        public string Password = "";
        /// <summary>Frames a second; 0 or less fetches one frame a second.</summary>
        public int Fps = 1;
        /// <summary>Text drawn while there is no image (the camera name).</summary>
        public string Caption = "";

        private Image frame = null;
        private string status = "";
        private System.Threading.Timer timer = null;
        private int busy = 0;

        public AxLiveVideoActiveX()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        public bool IsPlaying
        {
            get { return timer != null; }
        }

        public void Play()
        {
            Stop();
            if (string.IsNullOrEmpty(Url))
            {
                status = "Не задан адрес камеры";
                Invalidate();
                return;
            }
            int period = Fps > 0 ? Math.Max(40, 1000 / Fps) : 1000;
            timer = new System.Threading.Timer(fetch, null, 0, period);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void fetch(object state)
        {
            // One request at a time; a slow camera skips ticks.
            if (Interlocked.Exchange(ref busy, 1) == 1) return;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url);
                req.Timeout = 5000;
                if (!string.IsNullOrEmpty(UserName))
                    req.Credentials = new NetworkCredential(UserName, Password ?? "");
                using (WebResponse resp = req.GetResponse())
                using (Stream s = resp.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    ms.Position = 0;
                    Image img = new Bitmap(ms);
                    setFrame(img, "");
                }
            }
            catch (Exception ex)
            {
                setFrame(null, ex.Message);
            }
            finally
            {
                Interlocked.Exchange(ref busy, 0);
            }
        }

        private void setFrame(Image img, string text)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    if (img != null)
                    {
                        Image old = frame;
                        frame = img;
                        if (old != null) old.Dispose();
                    }
                    status = text;
                    Invalidate();
                });
            }
            catch (InvalidOperationException) { }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (frame != null)
            {
                float k = Math.Min((float)Width / frame.Width, (float)Height / frame.Height);
                int w = (int)(frame.Width * k), h = (int)(frame.Height * k);
                e.Graphics.DrawImage(frame, (Width - w) / 2, (Height - h) / 2, w, h);
                return;
            }
            string text = Caption;
            if (!string.IsNullOrEmpty(status)) text += "\r\n" + status;
            using (Brush b = new SolidBrush(ForeColor))
                e.Graphics.DrawString(text, Font, b, new RectangleF(4, 4, Width - 8, Height - 8));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                if (frame != null) frame.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
