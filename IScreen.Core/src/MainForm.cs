using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IScreen.Event;
using IScreen.Extension;

namespace IScreen
{
    /// <summary>
    /// The kiosk form: heading and camera view on top, the menu bar, MAIN with KEYBOARD beside it,
    /// and the status line at the bottom. It creates the core, hands it the panels and loads the
    /// extensions.
    /// </summary>
    public class MainForm : Form
    {
        private CoreSystem core;

        public MainForm(Dictionary<string, object> properties)
        {
            Text = "IScreen";
            ClientSize = new System.Drawing.Size(1024, 768);
            core = new CoreSystem(this, properties);
            Panel top = new Panel();
            top.Height = 120;
            // Added in reverse docking order: the last one added docks first.
            AddPanel("MAIN", this, DockStyle.Fill, 0);
            AddPanel("KEYBOARD", this, DockStyle.Right, 340);
            AddPanel("STATUS", this, DockStyle.Bottom, 30);
            AddPanel("MENU", this, DockStyle.Top, 110);
            top.Dock = DockStyle.Top;
            Controls.Add(top);
            AddPanel("HEADING", top, DockStyle.Fill, 0);
            AddPanel("VIDEO", top, DockStyle.Right, 160);
            // The extensions' RunAsync (BeginInvoke) needs the window handle, from loading on.
            CreateHandle();
            core.LoadExtensions();
        }

        public CoreSystem Core
        {
            get { return core; }
        }

        private void AddPanel(string key, Control parent, DockStyle dock, int size)
        {
            Panel panel = new Panel();
            panel.Dock = dock;
            if (dock == DockStyle.Top || dock == DockStyle.Bottom)
                panel.Height = size;
            else
                panel.Width = size;
            parent.Controls.Add(panel);
            core.AddPanel(key, panel);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The extensions draw their pages once the form is shown.
            core.HandleEvent(core, new LoaderEventArgs(LoaderType.Application, new ICoreExtension[0]));
        }

        /// <summary>
        /// Disposes the core when the form closes; Mono's Application.Exit raises FormClosing but
        /// not FormClosed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel)
            {
                core.Dispose();
            }
        }
    }
}
