/*
 * Shows the text of a content address in a label that fills the host panel. AbstractLabelExtension
 * holds the shared flow: ShowContent hands Create and then Update to core.RunAsync, UpdateContent
 * hands over only Update, and HideContent hands over Destroy. Subclasses supply the content type
 * that prefixes the address and may restyle the label, as HeadingLabelExtension does with a larger
 * bold font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IScreen.Extension.Coffee {
  public abstract class AbstractLabelExtension : Module, IContentExtension {

    protected ICore core;
    protected Panel basePanel;
    protected Label label;
    protected String url;

    public abstract String GetContentType();

    public AbstractLabelExtension(String name)
      : base(name) {
    }

    /*
     * Method that registers the module.
     */
    public void Register(ICore core) {
      this.core = core;
    }

    /*
     * Method that unregisters the module.
     */
    public void Release() {
    }

    public void ShowContent(Panel panel, String url) {
      basePanel = panel;
      this.url = url;
      core.RunAsync(new Runner(Create));
      core.RunAsync(new Runner(Update));
    }

    public void UpdateContent(String url) {
      this.url = url;
      core.RunAsync(new Runner(Update));
    }

    public void HideContent() {
      core.RunAsync(new Runner(Destroy));
    }

    protected delegate void Runner();

    /*
     * Method that creates the content view.
     */
    protected virtual void Create() {
      label = new Label();
      label.TextAlign = ContentAlignment.MiddleCenter;
      basePanel.Controls.Add(label);
      basePanel.SizeChanged += Resize;
      Resize(null, null);
    }

    /*
     * Method that updates the content view.
     */
    protected virtual void Update() {
      // The prefix matches in any case, and the rest of the address becomes the text:
      // "HEADINGLABEL:Welcome" or "headinglabel:Welcome" shows "Welcome". Other addresses leave
      // the text unchanged.
      if (url != null && url.StartsWith(GetContentType() + ":", StringComparison.OrdinalIgnoreCase)) {
        label.Text = url.Substring(GetContentType().Length + 1);
      }
    }

    /*
     * Method that destroys the content view.
     */
    protected virtual void Destroy() {
      if (basePanel != null && label != null) {
        basePanel.Controls.Remove(label);
        basePanel.SizeChanged -= Resize;
        label.Dispose();
        // Cleared so that a second Destroy does nothing.
        label = null;
      }
    }

    /*
     * Method that resizes the content view.
     */
    protected virtual void Resize(Object source, System.EventArgs args) {
      // Sets the label to the panel's full size, so its MiddleCenter alignment centers the text in
      // the panel.
      label.Top = 0;
      label.Left = 0;
      label.Width = basePanel.Width;
      label.Height = basePanel.Height;
    }
  }

  public class HeadingLabelExtension : AbstractLabelExtension {

    public static readonly string CONTENT_TYPE = "HEADINGLABEL";

    public HeadingLabelExtension()
      : base(typeof(HeadingLabelExtension).Name) {
    }

    public override String GetContentType() {
      return CONTENT_TYPE;
    }

    protected override void Create() {
      base.Create();
      // Runs after base.Create has added the label, so the font is set on the label already in the
      // panel.
      label.Font = new Font(label.Font.FontFamily, 14, FontStyle.Bold);
    }
  }
}
