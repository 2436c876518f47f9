using System.Drawing;

namespace IScreen.Extension.Coffee.Properties
{
    /// <summary>
    /// The pictures embedded in this assembly (placeholders: the original art is missing).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Backupon
        {
            get { return Load("Backupon"); }
        }

        internal static Bitmap Backupoff
        {
            get { return Load("Backupoff"); }
        }

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(
                "IScreen.Extension.Coffee.Properties." + name + ".png"));
        }
    }
}
