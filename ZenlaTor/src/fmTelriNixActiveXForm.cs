using System;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Live video of one camera in the camera video control, sized as the camera's picture. The
    /// camera's "number or URL" is either a full http address or a camera number on the video
    /// server given by the camera's host.
    /// </summary>
    public partial class fmTelriNixActiveXForm : Form
    {
        private fmCam cam;

        public fmTelriNixActiveXForm(fmCam camera)
        {
            InitializeComponent();
            cam = camera;
        }

        /// <summary>
        /// Address the video control plays for the camera.
        /// </summary>
        public static string videoUrl(fmCam c)
        {
            string m = (c.moniker ?? "").Trim();
            if (m.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return m;
            return "http://" + c.host + "/" + m;
        }

        private void fmTelriNixActiveXForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            Text = cam.name + (string.IsNullOrEmpty(cam.location) ? "" : " - " + cam.location);
            if (cam.width > 0 && cam.height > 0) ClientSize = new System.Drawing.Size(cam.width, cam.height);
            videoControl.Caption = cam.name;
            videoControl.Url = videoUrl(cam);
            videoControl.UserName = cam.login;
            videoControl.Password = cam.pass;
            videoControl.Fps = cam.fps;
            videoControl.Play();
        }

        private void fmTelriNixActiveXForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            videoControl.Stop();
        }
    }
}
