/*
 * Puts a number keypad in a given panel and hands the typed entry to the core when ENTER is
 * pressed. The show, update and hide calls queue Create, Clear and Destroy through RunAsync, so
 * the controls change on the UI thread. Create builds a fixed 270 by 360 keypad and wires every
 * key to Press. While shown, Resize keeps the keypad centred in the host panel.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using IScreen.Event;

namespace IScreen.Extension.Keyboard
{
    /// <summary>
    /// A number keyboard: an entry field, the keys 0-9, the current culture's decimal separator, a
    /// key that deletes the last character and ENTER. ENTER raises an action event carrying the
    /// entry as its text; the other keys only edit the entry.
    /// </summary>
    public class KeyboardExtension : Module, IContentExtension
    {
        public static readonly String CONTENT_TYPE = "KEYBOARD";
        public static readonly String NUMBER = "NUMBER";
        public static readonly String ENTER = "ENTER";

        private const int KEY_WIDTH = 90;
        private const int KEY_HEIGHT = 60;

        private ICore core;
        private Panel basePanel;
        private Panel keyPanel;
        private TextBox entry;
        private Button deleteKey;
        private Button enterKey;

        public KeyboardExtension() : base(typeof(KeyboardExtension).Name) { }

        public void Register(ICore core)
        {
            this.core = core;
        }

        public void Release()
        {
        }

        public string GetContentType()
        {
            return CONTENT_TYPE;
        }

        /// <summary>
        /// The url names the layout; NUMBER is the only one.
        /// </summary>
        public void ShowContent(Panel panel, string url)
        {
            this.basePanel = panel;
            core.RunAsync(new Runner(Create));
        }

        /// <summary>
        /// Shown again, the keyboard starts with an empty entry.
        /// </summary>
        public void UpdateContent(string url)
        {
            core.RunAsync(new Runner(Clear));
        }

        public void HideContent()
        {
            core.RunAsync(new Runner(Destroy));
        }

        private void Create()
        {
            keyPanel = new Panel();
            // Three keys across and six rows down: the entry in row 0, digits and separator in
            // rows 1 to 4, and ENTER in row 5.
            keyPanel.Width = 3 * KEY_WIDTH;
            keyPanel.Height = 6 * KEY_HEIGHT;
            entry = new TextBox();
            // Read-only, so the text changes only through the keys.
            entry.ReadOnly = true;
            entry.TextAlign = HorizontalAlignment.Right;
            entry.Font = new Font(entry.Font.FontFamily, 20, FontStyle.Bold);
            entry.Width = keyPanel.Width;
            keyPanel.Controls.Add(entry);
            // Read from the current culture when the keypad is built, e.g. "." or ",", so the
            // entry uses the decimal separator that culture's parsing expects.
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", separator, "0" };
            for (int i = 0; i < keys.Length; i++)
            {
                // Laid out three to a row from row 1. For example, i = 4 ("5") gives column 1, row
                // 2, so bounds (90, 120, 90, 60); the separator (i = 9) and "0" (i = 10) land at
                // columns 0 and 1 of row 4.
                AddKey(keys[i], i % 3, i / 3 + 1, 1);
            }
            // Takes the free third slot of row 4, beside the separator and "0".
            deleteKey = AddKey("<", 2, 4, 1);
            // Spans all three columns of the last row.
            enterKey = AddKey(ENTER, 0, 5, 3);
            basePanel.Controls.Add(keyPanel);
            basePanel.SizeChanged += Resize;
            Resize(null, null);
        }

        private Button AddKey(string text, int column, int row, int columns)
        {
            Button key = new Button();
            key.Text = text;
            key.Font = new Font(key.Font.FontFamily, 16, FontStyle.Bold);
            key.SetBounds(column * KEY_WIDTH, row * KEY_HEIGHT, columns * KEY_WIDTH, KEY_HEIGHT);
            key.Click += Press;
            keyPanel.Controls.Add(key);
            return key;
        }

        private void Press(Object source, EventArgs args)
        {
            // Keys are told apart by reference, and any other button's caption is appended, e.g.
            // "1", "2" and the separator give "12.". ENTER fires the current text without clearing
            // it.
            if (source == enterKey)
            {
                core.FireEvent(new ActionEventArgs(CONTENT_TYPE, ENTER, entry.Text));
            }
            else if (source == deleteKey)
            {
                // Deleting from an empty entry does nothing; otherwise one character goes, e.g.
                // "12." becomes "12".
                if (entry.Text.Length > 0)
                {
                    entry.Text = entry.Text.Substring(0, entry.Text.Length - 1);
                }
            }
            else
            {
                entry.Text += ((Button)source).Text;
            }
        }

        private void Clear()
        {
            if (entry != null)
            {
                entry.Text = "";
            }
        }

        private void Destroy()
        {
            if (basePanel != null && keyPanel != null)
            {
                basePanel.Controls.Remove(keyPanel);
                basePanel.SizeChanged -= Resize;
                keyPanel.Dispose();
                keyPanel = null;
                // Resetting entry with keyPanel means a later Clear finds null and does nothing.
                entry = null;
            }
        }

        private void Resize(Object source, EventArgs args)
        {
            if (keyPanel != null)
            {
                // Centres the keypad; a host 340 pixels wide, for example, gives Left (340 - 270)
                // / 2 = 35. A host smaller than the keypad gives a negative offset.
                keyPanel.Left = (basePanel.Width - keyPanel.Width) / 2;
                keyPanel.Top = (basePanel.Height - keyPanel.Height) / 2;
            }
        }

        private delegate void Runner();
    }
}
