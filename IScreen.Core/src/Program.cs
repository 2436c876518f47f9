using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

namespace IScreen
{
    /// <summary>
    /// The start: reads the settings and runs the main form.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(ReadProperties()));
        }

        /// <summary>
        /// Reads the appSettings, each with the type its reader casts to: the log severity as
        /// LogSeverity, true/false as Boolean, whole numbers as int, the rest as strings.
        /// </summary>
        public static Dictionary<string, object> ReadProperties()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                string value = ConfigurationManager.AppSettings[key];
                bool flag;
                int number;
                if (key == CoreLog.CORE_LOG_SEVERITY)
                    properties[key] = Enum.Parse(typeof(LogSeverity), value);
                else if (bool.TryParse(value, out flag))
                    properties[key] = flag;
                else if (int.TryParse(value, out number))
                    properties[key] = number;
                else
                    properties[key] = value;
            }
            return properties;
        }
    }
}
