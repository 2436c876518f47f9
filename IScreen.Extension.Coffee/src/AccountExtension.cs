/*
 * Shows one user's account in a host panel: a centered AccountPanel with name, image, deposit,
 * balance, and tables of bookings and payments. ShowContent and UpdateContent store the address
 * and hand Create, Update and Destroy to core.RunAsync. Update asks the repository set through
 * SetRepository for that address, expects an AccountData, and fills the panel from it. Create must
 * have built accountPanel before Update runs. Resize keeps the panel centered while the host panel
 * changes size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IScreen.Extension.File;

namespace IScreen.Extension.Coffee {
  public class AccountExtension : Module, IContentExtension, IRepositoryExtension {

    public static readonly string CONTENT_TYPE = "ACCOUNT";

    private ICore core;
    private IRepository repository;
    private Panel basePanel;
    private AccountPanel accountPanel;
    /// <summary>
    /// Address passed to repository.FetchResource in Update; each ShowContent and UpdateContent
    /// call replaces it.
    /// </summary>
    private String url;

    public AccountExtension()
      : base(typeof(AccountExtension).Name) {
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

    public String GetContentType() {
      return CONTENT_TYPE;
    }

    public void ShowContent(Panel panel, String url) {
      basePanel = panel;
      this.url = url;
      // Create is handed over ahead of Update because Update writes into the accountPanel that
      // Create builds.
      core.RunAsync(new Runner(Create));
      core.RunAsync(new Runner(Update));
    }

    public void UpdateContent(String url) {
      this.url = url;
      // Only Update is handed over here, so the panel from an earlier ShowContent is reused and
      // refilled.
      core.RunAsync(new Runner(Update));
    }

    public void HideContent() {
      core.RunAsync(new Runner(Destroy));
    }

    delegate void Runner();

    public void SetRepository(IRepository repository) {
      this.repository = repository;
    }

    /*
     * Method that creates the content view.
     */
    private void Create() {
      accountPanel = new AccountPanel();
      basePanel.Controls.Add(accountPanel);
      basePanel.SizeChanged += Resize;
      // Called once directly so the new panel is centered at once, not only after the host's next
      // size change.
      Resize(null, null);
    }

    /*
     * Method that updates the content view.
     */
    private void Update() {
      Object userObj = repository.FetchResource(url);
      // Any other result, including null from a failed fetch, leaves the panel as it was.
      if (userObj != null && userObj is AccountData) {
        AccountData user = (AccountData) userObj;
        accountPanel.AccountBalance = user.balance;
        accountPanel.AccountDeposit = user.deposit;
        accountPanel.AccountName = user.first + "\n" + user.last;
        Object imageObj = null;
        // Images are fetched from the file resource type as "<type>://<name>". If the user has no
        // own image, or fetching it yields null, the shared user.png is fetched instead.
        if (user.image != null) {
          imageObj = repository.FetchResource(FileExtension.RESOURCE_TYPE + "://" + user.image);
        }
        if (imageObj == null) {
          imageObj = repository.FetchResource(FileExtension.RESOURCE_TYPE + "://" + "user.png");
        }
        if (imageObj != null && imageObj is System.IO.Stream) {
          // A copy, since a bitmap read from a stream needs that stream for as long as it lives.
          Image source = new Bitmap((System.IO.Stream) imageObj);
          Image image = new Bitmap(source);
          source.Dispose();
          ((System.IO.Stream) imageObj).Close();
          accountPanel.AccountImage = image;
        }
        Views.Clear(accountPanel.AccountBookings);
        Label heading1 = new Label();
        heading1.Font = new Font(heading1.Font.FontFamily, 10, FontStyle.Bold);
        heading1.Text = "Type";
        Label heading2 = new Label();
        heading2.Font = new Font(heading2.Font.FontFamily, 10, FontStyle.Bold);
        heading2.Text = "Count";
        heading2.TextAlign = ContentAlignment.TopCenter;
        Label heading3 = new Label();
        heading3.Font = new Font(heading3.Font.FontFamily, 10, FontStyle.Bold);
        heading3.Text = "Amount";
        heading3.TextAlign = ContentAlignment.TopRight;
        accountPanel.AccountBookings.Controls.Add(heading1);
        accountPanel.AccountBookings.Controls.Add(heading2);
        accountPanel.AccountBookings.Controls.Add(heading3);
        // index counts rows in use, starting at 1 for the heading row, and the loop stops once it
        // reaches the grid's RowCount. With a RowCount of 5, the heading and at most four bookings
        // are added.
        int index = 1;
        int size = accountPanel.AccountBookings.RowCount;
        foreach (BookingData booking in user.bookings) {
          Label label1 = new Label();
          label1.Font = new Font(label1.Font.FontFamily, 10, FontStyle.Bold);
          label1.Text = booking.product;
          Label label2 = new Label();
          label2.Font = new Font(label2.Font.FontFamily, 10, FontStyle.Bold);
          label2.Text = "" + booking.count;
          label2.TextAlign = ContentAlignment.TopCenter;
          Label label3 = new Label();
          label3.Font = new Font(label3.Font.FontFamily, 10, FontStyle.Bold);
          // Formatted as currency with the current culture, like the payment amounts below.
          label3.Text = booking.value.ToString("C");
          label3.TextAlign = ContentAlignment.TopRight;
          accountPanel.AccountBookings.Controls.Add(label1);
          accountPanel.AccountBookings.Controls.Add(label2);
          accountPanel.AccountBookings.Controls.Add(label3);
          index++;
          if (index == size) {
            break;
          }
        }
        Views.Clear(accountPanel.AccountPayments);
        Label header1 = new Label();
        header1.Font = new Font(header1.Font.FontFamily, 10, FontStyle.Bold);
        header1.Text = "Date";
        Label header2 = new Label();
        header2.Font = new Font(header2.Font.FontFamily, 10, FontStyle.Bold);
        header2.Text = "Amount";
        header2.TextAlign = ContentAlignment.TopRight;
        accountPanel.AccountPayments.Controls.Add(header1);
        accountPanel.AccountPayments.Controls.Add(header2);
        // Same row limit as the bookings: the heading row plus at most RowCount - 1 payments,
        // taken in the order the list holds them.
        index = 1;
        size = accountPanel.AccountPayments.RowCount;
        foreach (PaymentData payment in user.payments) {
          Label label1 = new Label();
          label1.Text = payment.date.ToShortDateString();
          label1.Font = new Font(label1.Font.FontFamily, 10, FontStyle.Bold);
          Label label2 = new Label();
          label2.Font = new Font(label2.Font.FontFamily, 10, FontStyle.Bold);
          label2.Text = payment.value.ToString("C");
          label2.TextAlign = ContentAlignment.TopRight;
          accountPanel.AccountPayments.Controls.Add(label1);
          accountPanel.AccountPayments.Controls.Add(label2);
          index++;
          if (index == size) {
            break;
          }
        }
      }
    }

    /*
     * Method that destroys the content view.
     */
    private void Destroy() {
      // Skips the work when HideContent runs before Create has built the panel. The SizeChanged
      // handler is removed so a later size change does not touch the disposed panel.
      if (basePanel != null && accountPanel != null) {
        basePanel.Controls.Remove(accountPanel);
        basePanel.SizeChanged -= Resize;
        accountPanel.Dispose();
      }
    }

    /*
     * Method that resizes the content view.
     */
    private void Resize(Object source, System.EventArgs args) {
      // Centers the panel: a host 800 wide and a panel 600 wide give Left = (800 - 600) / 2 = 100.
      // If the host is smaller than the panel, the offset turns negative.
      accountPanel.Left = (basePanel.Width - accountPanel.Width) / 2;
      accountPanel.Top = (basePanel.Height - accountPanel.Height) / 2;
    }
  }
}
