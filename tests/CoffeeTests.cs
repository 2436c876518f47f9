/*
 * Drives the whole kiosk through xUnit facts: the start-up pages, missing guidelines, camera
 * faces, exit and the status line's timeout. Each test disposes its kiosk through using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IScreen.Tests
{
    public class CoffeeTests
    {
        [Fact]
        public void StartShowsTheMenuBarAndTheGuidelines()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                foreach (string button in new[] { "Guidelines", "Booking", "Payments", "Shopping", "Cleaning", "Exit" })
                    Assert.NotNull(kiosk.Find<Button>(button));
                Assert.NotNull(kiosk.Find<Label>("Guidelines"));
                Assert.Contains("Coffee kitchen guidelines", kiosk.Find<RichTextBox>(null).Text);
            }
        }

        [Fact]
        public void GuidelinesWithoutTheirFileSayContentNotFound()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                // Deleted before Start, so the guidelines page is first read without its file.
                File.Delete(kiosk.Content + "guidelines.rtf");
                kiosk.Start();
                Assert.Equal("Content not found.", kiosk.Find<RichTextBox>(null).Text.Trim());
            }
        }

        [Fact]
        public void AFaceInTheCameraNudgesThePointerFivePixels()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                // A frame folder inside the kiosk's directory, holding one picture drawn with a
                // face.
                string frames = Path.Combine(kiosk.Dir, "FRAMES");
                Directory.CreateDirectory(frames);
                FaceTests.DrawFrame(Path.Combine(frames, "face.png"), true);
                // Camera.Capture reads this variable on every call. It is therefore set before
                // Start and cleared in finally, so other tests get no frames.
                Environment.SetEnvironmentVariable("CAMERA_FRAMES", frames);
                try
                {
                    kiosk.Start();
                    HashSet<int> heights = new HashSet<int>();
                    // Twenty-five pumps of 100 ms cover about two and a half seconds, which spans
                    // several one-second camera ticks. Over that time the recorded pointer heights
                    // must differ by exactly five pixels.
                    for (int i = 0; i < 25; i++)
                    {
                        kiosk.Pump(100);
                        heights.Add(Cursor.Position.Y);
                    }
                    Assert.Equal(5, heights.Max() - heights.Min());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("CAMERA_FRAMES", null);
                }
            }
        }

        [Fact]
        public void ExitEndsTheProgramAndDisposesTheCore()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                CoreSystem core = kiosk.Core;
                kiosk.Press("Exit");
                kiosk.Pump();
                Assert.False(kiosk.Form.Visible);
                // After Exit the core holds no extensions, and a message logged through its log no
                // longer reaches the log.
                Assert.Empty(core.GetExtensions());
                core.Log.Log(core, LogSeverity.ERROR, "after exit");
                Assert.DoesNotContain("after exit", kiosk.Log());
            }
        }

        [Fact]
        public void TheStatusLineClearsItselfFiveSecondsAfterAMessage()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                kiosk.Press("Booking");
                Label status = kiosk.Find<Label>("Select user ...");
                Assert.NotNull(status);
                // At 4.5 seconds the five-second clear has not yet happened, and at 5.5 seconds it
                // has, so the text must be unchanged at the first check and empty at the second.
                kiosk.Pump(4500);
                Assert.Equal("Select user ...", status.Text);
                kiosk.Pump(1000);
                Assert.Equal("", status.Text);
            }
        }
    }
}
