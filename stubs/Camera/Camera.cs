using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Webcam
{
    /// <summary>
    /// Stand-in for the webcam and its face detector, which are a device. Frames are the picture
    /// files (png, jpg) of the folder named by the environment variable CAMERA_FRAMES, in name
    /// order, round and round; unset or empty gives no frame. A face is the bounding box of the
    /// frame's skin-coloured pixels when they cover a noticeable share of it.
    /// </summary>
    public class Camera
    {
        private int next;

        /// <summary>
        /// The next frame, or null when there is none.
        /// </summary>
        public Bitmap Capture()
        {
            string folder = Environment.GetEnvironmentVariable("CAMERA_FRAMES");
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            List<string> files = new List<string>();
            foreach (string file in Directory.GetFiles(folder))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension == ".png" || extension == ".jpg" || extension == ".jpeg")
                    files.Add(file);
            }
            if (files.Count == 0)
                return null;
            files.Sort(StringComparer.Ordinal);
            string name = files[next++ % files.Count];
            return new Bitmap(new MemoryStream(File.ReadAllBytes(name)));
        }

        /// <summary>
        /// The faces in the frame: one when at least a twentieth of its pixels are skin-coloured.
        /// </summary>
        public Rectangle[] FindFaces(Bitmap frame)
        {
            Rectangle all = new Rectangle(0, 0, frame.Width, frame.Height);
            BitmapData data = frame.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[frame.Width * frame.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            frame.UnlockBits(data);
            int left = frame.Width, top = frame.Height, right = -1, bottom = -1, count = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                int r = (pixels[i] >> 16) & 0xFF, g = (pixels[i] >> 8) & 0xFF, b = pixels[i] & 0xFF;
                // A common rule for skin in daylight RGB.
                if (r > 95 && g > 40 && b > 20 && r > g + 15 && r > b)
                {
                    int x = i % frame.Width, y = i / frame.Width;
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                    top = Math.Min(top, y);
                    bottom = Math.Max(bottom, y);
                    count++;
                }
            }
            if (count * 20 < pixels.Length)
                return new Rectangle[0];
            return new Rectangle[] { Rectangle.FromLTRB(left, top, right + 1, bottom + 1) };
        }
    }
}
