/*
 * Checks the core through a started kiosk: panel set-up, fetching file resources by relative and
 * absolute url, log thresholds and trace output, and what is left after the form closes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace IScreen.Tests
{
    public class CoreTests
    {
        [Fact]
        public void StartLoadsFileAndFetchesRelativeAndAbsoluteUrls()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                System.IO.File.WriteAllText(kiosk.Content + "note.txt", "relative");
                string absolute = Path.Combine(kiosk.Dir, "absolute.txt");
                System.IO.File.WriteAllText(absolute, "absolute");
                Assert.Contains(kiosk.Core.GetPanels(), p => p == "KEYBOARD");
                // Six panels, as the main form creates them: HEADING, VIDEO, MENU, STATUS,
                // KEYBOARD and MAIN.
                Assert.Equal(6, kiosk.Core.GetPanels().Count);
                Assert.Contains("Loading extension FileExtension.", kiosk.Log());

                // Fetched again while the first stream is still open.
                using (Stream first = (Stream)kiosk.Core.FetchResource("FILE", "file://note.txt"))
                using (StreamReader reader = new StreamReader((Stream)kiosk.Core.FetchResource("FILE", "file://note.txt")))
                    Assert.Equal("relative", reader.ReadToEnd());
                // The content type is given in lower case here, and the fetch must still reach
                // FileExtension and return the file.
                using (StreamReader reader = new StreamReader((Stream)kiosk.Core.FetchResource("file", "file:///" + absolute)))
                    Assert.Equal("absolute", reader.ReadToEnd());
            }
        }

        [Fact]
        public void MissingFileOrOtherSchemeGivesNullAndAnError()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                // A missing file logs the core's error, and a url with another scheme is refused
                // by FileExtension itself; both fetches return null.
                Assert.Null(kiosk.Core.FetchResource("FILE", "file://missing.txt"));
                Assert.Contains(":ERR:CoreSystem Could not retrieve resource.", kiosk.Log());
                Assert.Null(kiosk.Core.FetchResource("FILE", "http://example/note.txt"));
                Assert.Contains(":ERR:FileExtension Failed to load http://example/note.txt.", kiosk.Log());
            }
        }

        [Fact]
        public void InfoThresholdWritesInfoAndErrorButNoDebug()
        {
            using (Kiosk kiosk = new Kiosk(LogSeverity.INFO).Start())
            {
                kiosk.Core.FetchResource("FILE", "file://missing.txt");
                string log = kiosk.Log();
                Assert.Contains(":INF:", log);
                Assert.Contains(":ERR:", log);
                // At INFO, debug lines and exception type names are both left out, even though the
                // failed fetch logs an error.
                Assert.DoesNotContain(":DBG:", log);
                Assert.DoesNotContain("System.IO.FileNotFoundException", log);
            }
        }

        [Fact]
        public void DebugWithTraceWritesEventsAndStackTraces()
        {
            using (Kiosk kiosk = new Kiosk(LogSeverity.DEBUG, true).Start())
            {
                kiosk.Core.FetchResource("FILE", "file://missing.txt");
                string log = kiosk.Log();
                // With DEBUG and trace on, the log holds the event line with its source and the
                // error with the exception's full type name.
                Assert.Contains(":DBG:CoreSystem Event issued from CoreSystem.", log);
                Assert.Contains(":ERR:CoreSystem System.IO.FileNotFoundException", log);
            }
        }

        [Fact]
        public void ClosingTheFormReleasesExtensionsAndClosesTheLog()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                CoreSystem core = kiosk.Core;
                System.IO.File.WriteAllText(kiosk.Content + "note.txt", "relative");
                kiosk.Form.Close();
                kiosk.Pump();
                Assert.Empty(core.GetExtensions());
                // note.txt exists, yet the fetch gives null because closing released the
                // extensions. The log line written after that must not reach the log file.
                Assert.Null(core.FetchResource("FILE", "file://note.txt"));
                core.Log.Log(core, LogSeverity.ERROR, "after close");
                Assert.DoesNotContain("after close", System.IO.File.ReadAllText(kiosk.LogFile));
            }
        }
    }
}
