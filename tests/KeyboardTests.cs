/*
 * Checks the number keyboard as a user drives it, clicking keys on the shown form and watching the
 * action events the core routes.
 */
using System.Globalization;
using System.Linq;
using IScreen.Event;
using IScreen.Extension.Keyboard;
using Xunit;

namespace IScreen.Tests
{
    public class KeyboardTests
    {
        [Fact]
        public void EnterSendsTheEntryDeleteEditsItAndAShownKeyboardStartsEmpty()
        {
            using (Kiosk kiosk = new Kiosk().Start())
            {
                var events = kiosk.Listen();
                string url = KeyboardExtension.CONTENT_TYPE + ":" + KeyboardExtension.NUMBER;
                kiosk.Core.ShowContent("KEYBOARD", KeyboardExtension.CONTENT_TYPE, url);
                kiosk.Pump();
                // Taken from the current culture, so the decimal key's caption is found whatever
                // culture runs the test.
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                foreach (string key in new[] { "2", separator, "5", "7", "<" })
                    kiosk.Press(key);
                // '<' removed the 7, and nothing is sent before ENTER.
                Assert.Empty(events.OfType<ActionEventArgs>());
                kiosk.Press(KeyboardExtension.ENTER);
                ActionEventArgs enter = Assert.Single(events.OfType<ActionEventArgs>());
                Assert.Equal(KeyboardExtension.CONTENT_TYPE, enter.Content);
                Assert.Equal(KeyboardExtension.ENTER, enter.Name);
                Assert.Equal("2" + separator + "5", enter.Text);

                kiosk.Press("9");
                // Showing the keyboard again drops the pending 9, so ENTER sends an empty text.
                kiosk.Core.ShowContent("KEYBOARD", KeyboardExtension.CONTENT_TYPE, url);
                kiosk.Pump();
                kiosk.Press(KeyboardExtension.ENTER);
                Assert.Equal("", events.OfType<ActionEventArgs>().Last().Text);
            }
        }
    }
}
