/*
 * Builds the coffee kitchen's fixed-size views out of Windows Forms controls: a picture button and
 * panels for an account, the cleanings, the shopping totals and the backup. Each panel lays out
 * its labels, pictures and tables through the Views helpers at fixed pixel positions in its
 * constructor. After that it only offers setters that format text and getters that hand out its
 * tables. Callers fill those tables and empty them again with Views.Clear.
 */
namespace IScreen.Extension.Coffee
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A picture button of one fixed size, the picture (if any) above the text. A click raises
    /// ButtonClick.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// The number given at construction, read back through ButtonId so one ButtonClick handler
        /// can tell the buttons apart.
        /// </summary>
        private int buttonId;

        public event EventHandler ButtonClick;

        public ImageButton(int id, string text, Image image)
        {
            buttonId = id;
            Text = text;
            Size = new Size(130, 100);
            if (image != null)
            {
                // The picture is drawn into a new 48 by 48 bitmap, so the button shows that copy
                // and not the caller's image; a null image leaves a text-only button.
                Image = new Bitmap(image, 48, 48);
            }
            ImageAlign = ContentAlignment.TopCenter;
            TextAlign = ContentAlignment.BottomCenter;
            TextImageRelation = TextImageRelation.ImageAboveText;
        }

        public int ButtonId
        {
            get { return buttonId; }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Raised after base.OnClick, so handlers of the plain Click event run first; with no
            // subscriber nothing more happens.
            if (ButtonClick != null)
            {
                ButtonClick(this, e);
            }
        }
    }

    /// <summary>
    /// One user's account: picture, name, balance and deposit, with the tables of bookings (Type,
    /// Count, Amount) and payments (Date, Amount), each a heading row and five rows.
    /// </summary>
    public class AccountPanel : Panel
    {
        private PictureBox image;
        private Label name;
        private Label balance;
        private Label deposit;
        private TableLayoutPanel bookings;
        private TableLayoutPanel payments;

        public AccountPanel()
        {
            // The 96-pixel picture spans x 10 to 106, so the text column starts at 120. The name,
            // at size 14, gets a 50-pixel-high label, which is why balance starts at y 60.
            image = Views.Picture(this, 10, 10, 96);
            name = Views.Text(this, 120, 10, 14);
            balance = Views.Text(this, 120, 60, 11);
            deposit = Views.Text(this, 120, 85, 11);
            // Bookings take three equal columns across 360 pixels and payments two across 240,
            // each with six rows (a heading and five lines), starting below the picture at y 120.
            bookings = Views.Table(this, 10, 120, 360, 3, 6);
            payments = Views.Table(this, 390, 120, 240, 2, 6);
            Size = new Size(640, 330);
        }

        public string AccountName
        {
            set { name.Text = value; }
        }

        public decimal AccountBalance
        {
            // Formatted with "C", so the currency symbol and separators follow the current
            // culture.
            set { balance.Text = "Balance: " + value.ToString("C"); }
        }

        public decimal AccountDeposit
        {
            set { deposit.Text = "Deposit: " + value.ToString("C"); }
        }

        public Image AccountImage
        {
            set { image.Image = value; }
        }

        public TableLayoutPanel AccountBookings
        {
            get { return bookings; }
        }

        public TableLayoutPanel AccountPayments
        {
            get { return payments; }
        }
    }

    /// <summary>
    /// The last cleanings (Type, Date), a heading row and five rows.
    /// </summary>
    public class CleaningPanel : Panel
    {
        /// <summary>
        /// Built with no parent in the field initializer, which runs before the constructor; the
        /// constructor then adds it at this panel's origin.
        /// </summary>
        private TableLayoutPanel cleanings = Views.Table(null, 0, 0, 300, 2, 6);

        public CleaningPanel()
        {
            Size = new Size(300, 200);
            Controls.Add(cleanings);
        }

        public TableLayoutPanel CleaningsPanel
        {
            get { return cleanings; }
        }
    }

    /// <summary>
    /// The kitchen's totals and, per product, the quantity and value bought.
    /// </summary>
    public class ShoppingPanel : Panel
    {
        private Label register;
        private Label balances;
        private Label payments;
        private Label deposits;
        private Label shopping;
        private TableLayoutPanel shoppings;

        public ShoppingPanel()
        {
            register = Views.Text(this, 10, 10, 11);
            balances = Views.Text(this, 10, 40, 11);
            payments = Views.Text(this, 10, 70, 11);
            deposits = Views.Text(this, 10, 100, 11);
            shopping = Views.Text(this, 10, 130, 11);
            // The five totals stack 30 pixels apart down the left, and the product table starts at
            // x 320, clear of the 300-pixel-wide labels.
            shoppings = Views.Table(this, 320, 10, 310, 3, 6);
            Size = new Size(640, 330);
        }

        public decimal Register
        {
            set { register.Text = "Register: " + value.ToString("C"); }
        }

        public decimal Balances
        {
            set { balances.Text = "Balances: " + value.ToString("C"); }
        }

        public decimal Payments
        {
            set { payments.Text = "Payments: " + value.ToString("C"); }
        }

        public decimal Deposits
        {
            set { deposits.Text = "Deposits: " + value.ToString("C"); }
        }

        public decimal Shopping
        {
            set { shopping.Text = "Shopping: " + value.ToString("C"); }
        }

        public TableLayoutPanel ShoppingsPanel
        {
            get { return shoppings; }
        }
    }

    /// <summary>
    /// The backup's picture, progress bar and status text.
    /// </summary>
    public class BackupPanel : Panel
    {
        private PictureBox image;
        private ProgressBar progress = new ProgressBar();
        private Label status;

        public BackupPanel()
        {
            image = Views.Picture(this, 10, 10, 48);
            status = Views.Text(this, 10, 110, 11);
            Size = new Size(400, 150);
            // Sits between the 48-pixel picture (y 10 to 58) and the status text at y 110, filling
            // the width except for 10-pixel margins.
            progress.SetBounds(10, 70, 380, 30);
            Controls.Add(progress);
        }

        public ProgressBar Progress
        {
            get { return progress; }
        }

        public string Status
        {
            set { status.Text = value; }
        }

        public Image Image
        {
            set { image.Image = value; }
        }
    }

    /// <summary>
    /// Builds the parts of the views above.
    /// </summary>
    internal static class Views
    {
        /// <summary>
        /// Adds a bold label of the given point size at (x, y), 300 pixels wide. Sizes above 12 get
        /// a 50-pixel height and the rest 25, e.g. size 14 gives 50 and size 11 gives 25. Each
        /// label gets its own new Font.
        /// </summary>
        internal static Label Text(Control parent, int x, int y, float size)
        {
            Label label = new Label();
            label.Font = new Font(label.Font.FontFamily, size, FontStyle.Bold);
            label.SetBounds(x, y, 300, size > 12 ? 50 : 25);
            parent.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Adds a square picture box of the given side that zooms its image to fit while keeping
        /// the aspect ratio.
        /// </summary>
        internal static PictureBox Picture(Control parent, int x, int y, int size)
        {
            PictureBox picture = new PictureBox();
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.SetBounds(x, y, size, size);
            parent.Controls.Add(picture);
            return picture;
        }

        /// <summary>
        /// Empties a table, disposing its labels and their fonts, which each label has its own of.
        /// </summary>
        internal static void Clear(TableLayoutPanel table)
        {
            while (table.Controls.Count > 0)
            {
                // Always index 0: each dispose removes that label, so the next one moves up and
                // the loop ends once the table is empty.
                Control label = table.Controls[0];
                // Taken before the label is disposed, so the font can still be disposed after it.
                Font font = label.Font;
                // Disposing a control also takes it out of the table.
                label.Dispose();
                font.Dispose();
            }
        }

        /// <summary>
        /// Each column gets an equal percentage share, e.g. three columns get 33.33 percent each.
        /// The height stays 200 pixels whatever the row count, and a null parent leaves the table
        /// unattached for the caller to add.
        /// </summary>
        internal static TableLayoutPanel Table(Control parent, int x, int y, int width, int columns, int rows)
        {
            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = columns;
            table.RowCount = rows;
            for (int i = 0; i < columns; i++)
            {
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / columns));
            }
            table.SetBounds(x, y, width, 200);
            if (parent != null)
            {
                parent.Controls.Add(table);
            }
            return table;
        }
    }
}
