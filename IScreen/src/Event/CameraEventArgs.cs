/*
 * Wraps a captured Bitmap in an event tagged as EventType.Camera. The bitmap reference is kept as
 * passed and exposed read-only.
 */
using System.Drawing;

namespace IScreen.Event
{
    /// <summary>
    /// 照片捕获模块用于发出摄像头截取图片事件的参数类。其中，image是截取到的图片（Bitmap型）。
    /// </summary>
    public class CameraEventArgs : ModuleEventArgs
    {
        private Bitmap image;
        public Bitmap Image
        {
            get { return image; }
        }
        public CameraEventArgs(Bitmap image)
            : base(EventType.Camera)
        {
            this.image = image;
        }
        //for debug
        public override string ToString()
        {
            string result = base.ToString();
            // The debug string only reports whether an image is present, as YES or NO, and never
            // describes the image itself.
            if (image != null)
            {
                result += " Image: \"" + "YES" + "\"";
            }
            else
            {
                result += " Image: \"" + "NO" + "\"";
            }
            return result;
        }
    }
}
