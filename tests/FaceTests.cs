/*
 * Drives the face extension from still images and collects the face events the core routes while
 * the test pumps. A frame folder named by CAMERA_FRAMES is filled before the kiosk starts, and
 * then the video content is shown. The variable is cleared in finally so that later kiosks in the
 * same process don't read that folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using IScreen.Extension.Face;
using Xunit;

namespace IScreen.Tests
{
    public class FaceTests
    {
        /// <summary>
        /// A 160 x 160 frame on a plain blue ground, with a skin-coloured oval at 40,30 of 80 x 100
        /// when asked.
        /// </summary>
        internal static void DrawFrame(string file, bool face)
        {
            using (Bitmap frame = new Bitmap(160, 160))
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(Color.FromArgb(60, 90, 140));
                if (face)
                    graphics.FillEllipse(new SolidBrush(Color.FromArgb(224, 172, 105)), 40, 30, 80, 100);
                frame.Save(file, ImageFormat.Png);
            }
        }

        [Fact]
        public void CameraViewFiresOneFaceForASkinOvalAndNoneWithoutSkin()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                string frames = Path.Combine(kiosk.Dir, "FRAMES");
                Directory.CreateDirectory(frames);
                DrawFrame(Path.Combine(frames, "face.png"), true);
                Environment.SetEnvironmentVariable("CAMERA_FRAMES", frames);
                try
                {
                    kiosk.Start();
                    var events = kiosk.Listen();
                    kiosk.Core.ShowContent("VIDEO", FaceExtension.CONTENT_TYPE, null);
                    kiosk.Pump(1500);
                    Rectangle face = Assert.Single(events.OfType<FaceEventArgs>().First().Faces);
                    // The ranges allow about a pixel either side of the drawn box.
                    Assert.InRange(face.Left, 39, 41);
                    Assert.InRange(face.Top, 29, 31);
                    Assert.InRange(face.Width, 78, 81);
                    Assert.InRange(face.Height, 98, 101);

                    File.Delete(Path.Combine(frames, "face.png"));
                    DrawFrame(Path.Combine(frames, "plain.png"), false);
                    // The short pump lets anything still coming from the face frame arrive before
                    // Clear drops it, so the empty check sees only the plain frame.
                    kiosk.Pump(100);
                    events.Clear();
                    kiosk.Pump(1500);
                    Assert.Empty(events.OfType<FaceEventArgs>());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("CAMERA_FRAMES", null);
                }
            }
        }
    }
}
