/*
 * Deactivate moves the mouse cursor a few pixels through the Win32 SetCursorPos call. The static
 * toggle is shared by every caller, so one call moves the cursor down, the next moves it up, and
 * so on.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IScreen.Extension.Coffee
{
    public class ControlScreenSaver
    {
        [DllImport("user32.dll",CharSet=CharSet.Auto,CallingConvention=CallingConvention.StdCall)]
        private static extern void mouse_event(long dwFlags,long dx, long dy, long cButtons, long dwExtraInfo);

        private const int MOUSEEVENTF_RIGHTDOWN = 0x8;
        private const int MOUSEEVENTF_RIGHTUP = 0x10;
        private const int MOUSEEVENTF_LEFTDOWN = 0x02;
        private const int MOUSEEVENTF_LEFTUP = 0x4;
        private const int MOUSEEVENTF_MOVE = 0x0001;

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern void SetCursorPos(int dx, int dy);

        private static Boolean toggle = true;

        public ControlScreenSaver()
        {
        }

        public static void Deactivate()
        {
            // Mausbewegung
            System.Drawing.Point p = Cursor.Position;
            // Alternating +5 and -5 brings the cursor back after each pair of calls if nothing
            // else moves it. For example, Y=100 becomes 105 and then 100 again.
            if (toggle)
            {
                SetCursorPos(p.X, p.Y+5);
            }
            else
            {
                SetCursorPos(p.X, p.Y-5);
            }
            toggle = !toggle;
        }
    }
}
