/*
 * Shows camera frames in a given panel and reports faces seen in them as events through the core.
 * ShowContent and HideContent only hand Create and Destroy to the core's RunAsync, so the controls
 * are made and removed on the UI thread. Create starts a one-second timer whose ticks run Capture,
 * which swaps the shown frame and fires a FaceEventArgs when FindFaces returns any box. Register
 * must come before showing, because the camera is made there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IScreen.Event;
using Webcam;

namespace IScreen.Extension.Face
{
    /// <summary>
    /// Raised while the camera view sees faces; Faces holds their bounding boxes.
    /// </summary>
    public class FaceEventArgs : ModuleEventArgs
    {
        private Rectangle[] faces;
        public Rectangle[] Faces
        {
            get { return faces; }
        }
        public FaceEventArgs(Rectangle[] faces)
            : base(EventType.Face)
        {
            this.faces = faces;
        }
        //for debug
        public override string ToString()
        {
            string result = base.ToString();
            if (faces != null)
            {
                for (int i = 0; i < faces.Length; i++)
                {
                    // Each box is appended on its own line after the base text, in Rectangle's
                    // default string form.
                    result += "\r\nFace: \"" + faces[i] + "\"";
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The camera view: while shown, takes a frame about every second, shows it and fires a
    /// FaceEventArgs when faces are found in it. The url is not used.
    /// </summary>
    public class FaceExtension : Module, IContentExtension
    {
        public static readonly String CONTENT_TYPE = "FACE";

        private ICore core;
        private Camera camera;
        private Panel basePanel;
        private PictureBox picture;
        private Timer timer;

        public FaceExtension() : base(typeof(FaceExtension).Name) { }

        public void Register(ICore core)
        {
            this.core = core;
            // Created here and dropped in Release, so a Capture after Release finds no camera and
            // returns without a frame.
            camera = new Camera();
        }

        public void Release()
        {
            camera = null;
        }

        public string GetContentType()
        {
            return CONTENT_TYPE;
        }

        public void ShowContent(Panel panel, string url)
        {
            this.basePanel = panel;
            core.RunAsync(new Runner(Create));
        }

        public void UpdateContent(string url)
        {
        }

        public void HideContent()
        {
            core.RunAsync(new Runner(Destroy));
        }

        private void Create()
        {
            picture = new PictureBox();
            picture.Dock = DockStyle.Fill;
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            basePanel.Controls.Add(picture);
            // A Windows Forms timer ticks on the UI thread, so Capture can touch the view directly.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += Capture;
            timer.Start();
        }

        private void Capture(Object source, EventArgs args)
        {
            Bitmap frame = camera == null ? null : camera.Capture();
            if (frame == null || picture == null)
            {
                return;
            }
            // The old frame is disposed only after the new one is shown, so the picture box never
            // displays a disposed image.
            Image old = picture.Image;
            picture.Image = frame;
            if (old != null)
            {
                old.Dispose();
            }
            // Faces are searched in the frame just shown. An empty result fires nothing, so events
            // come at most once a second and only while faces are found.
            Rectangle[] faces = camera.FindFaces(frame);
            if (faces.Length > 0)
            {
                core.FireEvent(new FaceEventArgs(faces));
            }
        }

        private void Destroy()
        {
            if (timer != null)
            {
                // Disposing the timer stops its ticks, so Capture no longer runs once the view is
                // removed.
                timer.Dispose();
                timer = null;
            }
            if (basePanel != null && picture != null)
            {
                basePanel.Controls.Remove(picture);
                picture.Dispose();
                picture = null;
            }
        }

        private delegate void Runner();
    }
}
