using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IScreen.Event;
using IScreen.Extension.Coffee;
using IScreen.Extension.File;
using Mono.Data.Sqlite;
using Xunit;

namespace IScreen.Tests
{
    /// <summary>
    /// The program as its start joins it: settings, the main form with its panels, the extensions
    /// loaded from the test's own folder, and the form shown. Each kiosk works in a folder of its own.
    /// </summary>
    public class Kiosk : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "iscreen-" + Guid.NewGuid().ToString("N"));
        public readonly string Content;
        public readonly string LogFile;
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        public readonly string Backup;
        public readonly string Database;
        public MainForm Form;

        public Kiosk(LogSeverity severity = LogSeverity.INFO, bool trace = false)
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            Content = Path.Combine(Dir, "CONTENT") + "/";
            Backup = Path.Combine(Dir, "BACKUP") + "/";
            LogFile = Path.Combine(Dir, "IScreen.log");
            Database = Content + "COFFEE.DB";
            Directory.CreateDirectory(Content);
            Directory.CreateDirectory(Backup);
            // The shipped content and a database made from the shipped schema.
            foreach (string file in Directory.GetFiles(Path.Combine(output, "CONTENT")))
                System.IO.File.Copy(file, Content + Path.GetFileName(file));
            Sql(System.IO.File.ReadAllText(Path.Combine(output, "schema.sql")));
            Properties[CoreLog.CORE_LOG_FILE] = LogFile;
            Properties[CoreLog.CORE_LOG_SEVERITY] = severity;
            Properties[CoreLog.CORE_LOG_TRACE] = trace;
            Properties[CoreSystem.CORE_SYSTEM_DIR] = output;
            Properties[FileExtension.PROP_ROOT_DIR] = Content;
            Properties[DatabaseExtension.PROP_DATABASE_FILE] = Database;
            Properties[BackupExtension.PROP_SOURCE_DIR] = Content;
            Properties[BackupExtension.PROP_TARGET_DIR] = Backup;
            Properties[BackupExtension.PROP_TIME_SPAN] = 120;
        }

        public Kiosk Start()
        {
            Form = new MainForm(Properties);
            Form.Show();
            Pump();
            return this;
        }

        public CoreSystem Core
        {
            get { return Form.Core; }
        }

        /// <summary>
        /// Runs what the extensions queued on the form (RunAsync) for the given time.
        /// </summary>
        public void Pump(int milliseconds = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        /// <summary>
        /// Runs SQL on the kiosk's database with the given parameters (@p0, @p1, ...); a query
        /// gives its first value.
        /// </summary>
        public object Sql(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Database))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Every event the core routes from now on.
        /// </summary>
        public List<ModuleEventArgs> Listen()
        {
            List<ModuleEventArgs> events = new List<ModuleEventArgs>();
            Core.OnEvent += (source, args) => events.Add(args);
            return events;
        }

        /// <summary>
        /// The visible control of that type with that text (any text for null) anywhere on the form.
        /// </summary>
        public T Find<T>(string text, Control parent = null) where T : Control
        {
            foreach (Control control in (parent ?? Form).Controls)
            {
                if (control is T && control.Visible && (text == null || control.Text == text))
                    return (T)control;
                T found = Find<T>(text, control);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Presses a key as a user does, then lets the form run what it queued.
        /// </summary>
        public void Press(string text)
        {
            Button key = Find<Button>(text);
            Assert.True(key != null, "no key " + text);
            key.PerformClick();
            Pump(100);
        }

        /// <summary>
        /// The log as written so far, read beside the open writer.
        /// </summary>
        public string Log()
        {
            using (FileStream stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            if (Form != null && !Form.IsDisposed)
            {
                Form.Close();
                Form.Dispose();
            }
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
