/*
 * Shows a text resource, usually RTF, read-only in a panel. ShowContent stores the panel and
 * queues creation of a RichTextBox sized to it. UpdateContent then reads the resource from the
 * repository as a stream and queues writing its text into the box. HideContent queues removal of
 * the box, and all work on the controls goes through core.RunAsync.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IScreen;
using IScreen.Event;

namespace IScreen.Extension.Coffee
{
	// MANUAL
	public class ManualExtension : Module, IContentExtension, IRepositoryExtension
	{ 
	    private delegate void Invoker();
	    private delegate void Updater(string text);
	    
	    public static readonly string CONTENT_TYPE = "MANUAL";
	    
	    private ICore core;
	    
	    IRepository repository;
	    Panel panel;
	    RichTextBox box;
	    
	    public ManualExtension() : base(typeof(ManualExtension).Name) { }
	    
	    public void Register(ICore core) { 
	    	this.core = core;
	    }
	    public void Release() { }
	    
	    public void SetRepository(IRepository repository) {
	    	this.repository = repository;
	    }
	    	    
 		public string GetContentType() {
 			return CONTENT_TYPE;
 		}
 		
 		public void ShowContent(Panel panel, string url) {
 			this.panel = panel;
 			core.RunAsync(new Invoker(CreateControl));
 			// UpdateControl writes to box, which CreateControl sets, so the queued creation has to
 			// run before the queued update.
 			UpdateContent(url);
 		}
 		
 		public void UpdateContent(string url) {
 			String text;
 			object content = repository.FetchResource(url);
 			// Any result other than a Stream, including null, shows a fixed message instead of
 			// failing.
 			if(content != null && content is Stream) {
	 			try
				{
					Stream stream = (Stream) content;
					StreamReader reader = new StreamReader(stream);
					// StreamReader decodes as UTF-8 unless the stream starts with a byte order
					// mark that names another encoding.
					text = reader.ReadToEnd();
				}
				catch (IOException)
				{
					text = "Failure while reading content.";
				}
				finally
				{
					((Stream) content).Close();
				}
 			} else {
 				text = "Content not found.";
 			}
 			core.RunAsync(new Updater(UpdateControl), text);
 		}
 		
 		public void HideContent() {
 			core.RunAsync(new Invoker(RemoveControl));
 		}
 		
 		private void CreateControl() {
 			box = new RichTextBox();
 			panel.Controls.Add(box);
 			box.Multiline = true;
 			box.Top = 0;
 			box.Left = 0;
			box.Width = panel.Width;
			box.Height = panel.Height;
			box.ReadOnly = true;
			box.WordWrap = true;
			box.ScrollBars = RichTextBoxScrollBars.Both;
 			// Keeps the box filling the panel as the panel resizes; RemoveControl unhooks this
 			// handler.
 			panel.Resize += new EventHandler(ResizeControl);
 		}
 		
 		private void ResizeControl(object sender, EventArgs args) {
 			box.Top = 0;
 			box.Left = 0;
			box.Width = panel.Width;
			box.Height = panel.Height;
 		}
 		
 		private void RemoveControl() {
 			if(panel != null && box != null) {
 				panel.Resize -= new EventHandler(ResizeControl);
 				panel.Controls.Remove(box);
 				box.Dispose();
 				// Setting box to null makes a second hide do nothing.
 				box = null;
 			}
 		}
 		
 		private void UpdateControl(string text) {
 			// Text that is not rich text, such as the messages above, is shown as it is.
 			try {
 				box.Rtf = text;
 			} catch (ArgumentException) {
 				box.Text = text;
 			}
 		}
	}
}
