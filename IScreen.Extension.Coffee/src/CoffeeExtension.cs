/*
 * Supplies screen content for the host: a status label that clears itself, grids and bars of image
 * buttons, a cleaning list, a shopping summary and a backup panel. The panel extensions keep the
 * host panel and url from ShowContent and pass their Create, Update and Destroy steps to
 * core.RunAsync instead of building controls directly. Their data comes from
 * repository.FetchResource(url) and is used only when the returned object has the expected type;
 * otherwise the panel stays empty or unchanged. Each Create attaches Resize to the host panel's
 * SizeChanged and the matching Destroy detaches it, so a Create must come before its Destroy.
 * BackupExtension also runs a timer from Register to Release that copies files and raises sync
 * events around each run.
 */
namespace IScreen.Extension.Coffee
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using System.Drawing;
    using IScreen.Event;
    using IScreen.Extension.File;
    using IScreen.Extension.Face;
    using IScreen.Extension.Keyboard;
    using Resource = IScreen.Extension.Coffee.Properties.Resources;

    /// <summary>
    /// A label in 11 pt bold red whose text is erased five seconds after the most recent update.
    /// </summary>
    public class StatusLabelExtension : AbstractLabelExtension
    {
        public static readonly String CONTENT_TYPE = "STATUSLABEL";

        /// <summary>
        /// A Windows Forms timer, so Clean runs on the UI message thread and can touch the label
        /// directly.
        /// </summary>
        protected System.Windows.Forms.Timer timer;

        public StatusLabelExtension() : base(typeof(StatusLabelExtension).Name) { }

        public override string GetContentType()
        {
            return CONTENT_TYPE;
        }

        protected override void Create()
        {
            base.Create();
            label.Font = new Font(label.Font.FontFamily, 11, FontStyle.Bold);
            label.ForeColor = Color.Red;
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 5000;
            timer.Tick += Clean;
        }

        protected override void Update()
        {
            base.Update();
            // Stopping before starting restarts the countdown, so the five seconds count from the
            // latest update: updates at 0 s and 3 s clear the text at 8 s, not at 5 s.
            timer.Stop();
            timer.Start();
        }

        protected override void Destroy()
        {
            base.Destroy();
            // Destroy sets timer to null, so this guard lets it run again without failing.
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Stops the timer after clearing, so each update clears the label once instead of every
        /// five seconds.
        /// </summary>
        private void Clean(Object source, EventArgs args)
        {
            if (label != null)
            {
                label.Text = "";
            }
            timer.Stop();
        }
    }

    /// <summary>
    /// Builds a scrolling panel of ImageButtons from a LinkedList&lt;ImageButtonData&gt; and
    /// reports clicks as action events; subclasses choose the content type and the layout in
    /// Resize.
    /// </summary>
    public abstract class AbstractImageButtonExtension : Module, IContentExtension, IRepositoryExtension
    {
        protected ICore core;
        protected IRepository repository;
        /// <summary>
        /// Host panel given by ShowContent; it is never disposed here.
        /// </summary>
        protected Panel basePanel;
        /// <summary>
        /// Owned by this class: created in Create, removed and disposed in Destroy, and null while
        /// nothing is shown.
        /// </summary>
        protected Panel buttonPanel;
        protected String url;

        public abstract string GetContentType();
        protected abstract void Resize(Object source, EventArgs args);

        public AbstractImageButtonExtension(String name) : base(name) { }
        public void SetRepository(IRepository repository)
        {
            this.repository = repository;
        }
        public void Register(ICore core)
        {
            this.core = core;
        }
        public void Release()
        {
        }
        public void ShowContent(Panel panel, string url)
        {
            this.basePanel = panel;
            this.url = url;
            // Only the panel and url are stored here; the controls are built later, when core runs
            // Create.
            core.RunAsync(new Runner(Create));
        }
        public void UpdateContent(string url)
        {
            // The url is stored before anything is queued, so the new Create reads the new
            // address; Destroy is queued first so the old panel is removed before the new one is
            // added.
            this.url = url;
            core.RunAsync(new Runner(Destroy));
            core.RunAsync(new Runner(Create));
        }
        public void HideContent()
        {
            core.RunAsync(new Runner(Destroy));
        }
        private void Create()
        {
            if (basePanel != null)
            {
                buttonPanel = new Panel();
                buttonPanel.AutoScroll = true;
                basePanel.Controls.Add(buttonPanel);
                // If the resource is missing or not a LinkedList<ImageButtonData>, an empty button
                // panel is still added and laid out.
                Object resource = repository.FetchResource(url);
                if (resource != null && resource is LinkedList<ImageButtonData>)
                {
                    foreach (ImageButtonData data in (LinkedList<ImageButtonData>)resource)
                    {
                        Image image = null;
                        // The image name is turned into a file resource address; if no Stream
                        // comes back, the button is created with a null image.
                        Object imageResource = repository.FetchResource(FileExtension.RESOURCE_TYPE + "://" + data.Image);
                        if (imageResource != null && imageResource is Stream)
                        {
                            // A copy, since a bitmap read from a stream needs that stream for
                            // as long as it lives.
                            Image source = new Bitmap((Stream)imageResource);
                            image = new Bitmap(source);
                            source.Dispose();
                            ((Stream)imageResource).Close();
                        }
                        ImageButton button = new ImageButton(data.Id, data.Text, image);
                        // Every button shares one Click handler, which tells them apart by
                        // ButtonId.
                        button.ButtonClick += Click;
                        buttonPanel.Controls.Add(button);
                    }
                }
                // Handler attached before the first call, so later size changes of the host reflow
                // the buttons as well.
                basePanel.SizeChanged += Resize;
                Resize(null, null);
            }
        }
        private void Click(Object source, EventArgs args)
        {
            // The event carries the content type as well as the id, so listeners can tell which
            // extension sent the click.
            if (source != null && source is ImageButton)
            {
                core.FireEvent(new ActionEventArgs(GetContentType(), ((ImageButton)source).ButtonId.ToString()));
            }
        }
        private void Destroy()
        {
            // Harmless if Create never ran, ran with no host panel, or Destroy has already run.
            if (basePanel != null && buttonPanel != null)
            {
                basePanel.SizeChanged -= Resize;
                basePanel.Controls.Remove(buttonPanel);
                buttonPanel.Dispose();
                buttonPanel = null;
            }
        }
        /// <summary>
        /// Parameterless delegate that wraps Create and Destroy for core.RunAsync.
        /// </summary>
        private delegate void Runner();
    }

    public class ImageButtonGridExtension : AbstractImageButtonExtension
    {
        public static readonly String CONTENT_TYPE = "IMAGEBUTTONGRID";

        public ImageButtonGridExtension() : base(typeof(ImageButtonGridExtension).Name) { }
        public override string GetContentType()
        {
            return CONTENT_TYPE;
        }
        /// <summary>
        /// Lays buttons out row by row in a grid, sizing every cell from the first button and
        /// keeping 20 px free on the right.
        /// </summary>
        protected override void Resize(Object source, EventArgs args)
        {
            if (buttonPanel != null && buttonPanel.Controls.Count > 0)
            {
                buttonPanel.Width = basePanel.Width;
                buttonPanel.Height = basePanel.Height;
                int ybase = buttonPanel.Controls[0].Height;
                int xbase = buttonPanel.Controls[0].Width;
                // Max keeps at least one column, so the division below never divides by zero.
                // Width 500 with 100 px buttons: cols = 480 / 100 = 4, xgap = (480 - 400) / 4 =
                // 20.
                int cols = Math.Max((buttonPanel.Width - 20) / xbase, 1);
                int xgap = (buttonPanel.Width - 20 - cols * xbase) / cols;
                int ygap = 5;
                int xposition = 0;
                int yposition = 0;
                foreach (Control control in buttonPanel.Controls)
                {
                    // With ybase 80 and ygap 5, rows sit at 5, 90, 175; with the numbers above,
                    // columns sit at 20, 140, 260, 380.
                    control.Top = yposition * ybase + yposition * ygap + ygap;
                    control.Left = xposition * xbase + xposition * xgap + xgap;
                    xposition++;
                    if (xposition == cols)
                    {
                        xposition = 0;
                        yposition++;
                    }
                }
            }
        }
    }

    public class ImageButtonBarExtension : AbstractImageButtonExtension
    {
        public static readonly String CONTENT_TYPE = "IMAGEBUTTONBAR";

        public ImageButtonBarExtension() : base(typeof(ImageButtonBarExtension).Name) { }
        public override string GetContentType()
        {
            return CONTENT_TYPE;
        }
        /// <summary>
        /// Places every button in one row with equal gaps, centred vertically in the host panel.
        /// </summary>
        protected override void Resize(Object source, EventArgs args)
        {
            // Relies on buttonPanel being set: Create attaches this handler only after creating
            // it, and Destroy detaches it before clearing it.
            if (buttonPanel.Controls.Count > 0)
            {
                buttonPanel.Width = basePanel.Width;
                buttonPanel.Height = basePanel.Height;
                int ybase = buttonPanel.Controls[0].Height;
                int xbase = buttonPanel.Controls[0].Width;
                int cols = buttonPanel.Controls.Count;
                // Splits the spare width into cols + 1 equal gaps. Width 500, three 100 px
                // buttons: xgap = (500 - 300) / 4 = 50, so lefts 50, 200, 350 and 50 px on the
                // right.
                int xgap = (buttonPanel.Width - cols * xbase) / (cols + 1);
                // Height 120 and button height 80 give a top of 20, centring the row.
                int ygap = (basePanel.Height - ybase) / 2;
                int xposition = 0;
                foreach (Control control in buttonPanel.Controls)
                {
                    control.Top = ygap;
                    control.Left = xposition * xbase + xposition * xgap + xgap;
                    xposition++;
                }
            }
        }
    }

    /// <summary>
    /// Shows a centred CleaningPanel listing cleaning entries under Type and Date headings.
    /// ShowContent builds the panel and fills it; UpdateContent refills the same panel without
    /// rebuilding it.
    /// </summary>
    public class CleaningExtension : Module, IContentExtension, IRepositoryExtension
    {
        public static readonly String CONTENT_TYPE = "CLEANING";

        private ICore core;

        private IRepository repository;
        private Panel basePanel;
        private CleaningPanel cleaningPanel;
        private String url;

        public CleaningExtension() : base(typeof(CleaningExtension).Name) { }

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

        public void ShowContent(Panel panel, string url)
        {
            this.basePanel = panel;
            this.url = url;
            core.RunAsync(new Runner(Create));
            // Update is queued after Create because it writes into cleaningPanel, which Create
            // assigns.
            core.RunAsync(new Runner(Update));
        }

        public void UpdateContent(string url)
        {
            this.url = url;
            core.RunAsync(new Runner(Update));
        }

        public void HideContent()
        {
            core.RunAsync(new Runner(Destroy));
        }

        public void SetRepository(IRepository repository)
        {
            this.repository = repository;
        }

        private void Create()
        {
            cleaningPanel = new CleaningPanel();
            basePanel.Controls.Add(cleaningPanel);
            basePanel.SizeChanged += Resize;
            Resize(null, null);
        }

        private void Update()
        {
            // Anything other than a LinkedList<CleaningData> leaves the current list as it is.
            Object resource = repository.FetchResource(url);
            if (resource != null && resource is LinkedList<CleaningData>)
            {
                // The list panel is cleared first, so every update rebuilds the table from its
                // headers.
                Views.Clear(cleaningPanel.CleaningsPanel);
                Label typeLabel = new Label();
                typeLabel.Font = new Font(typeLabel.Font.FontFamily, 10, FontStyle.Bold);
                typeLabel.Text = "Type";
                Label dateLabel = new Label();
                dateLabel.Font = new Font(dateLabel.Font.FontFamily, 10, FontStyle.Bold);
                dateLabel.Text = "Date";
                cleaningPanel.CleaningsPanel.Controls.Add(typeLabel);
                cleaningPanel.CleaningsPanel.Controls.Add(dateLabel);
                // counter starts at 1 because the header takes the first row; it stops once the
                // rows fill RowCount. With RowCount 5: header plus four entries, and the fifth
                // entry is skipped.
                int counter = 1;
                int total = cleaningPanel.CleaningsPanel.RowCount;
                foreach (CleaningData data in (LinkedList<CleaningData>)resource)
                {
                    Label ltype = new Label();
                    ltype.Font = new Font(ltype.Font.FontFamily, 10, FontStyle.Bold);
                    // Type 1 is shown as Full and every other value as Partial.
                    ltype.Text = data.type == 1 ? "Full" : "Partial";
                    Label ldate = new Label();
                    ldate.Font = new Font(ldate.Font.FontFamily, 10, FontStyle.Bold);
                    // Short date in the current culture's format.
                    ldate.Text = data.date.ToShortDateString();
                    ldate.TextAlign = ContentAlignment.TopRight;
                    // Labels are added in pairs, type before date, matching the order of the two
                    // headers.
                    cleaningPanel.CleaningsPanel.Controls.Add(ltype);
                    cleaningPanel.CleaningsPanel.Controls.Add(ldate);
                    counter++;
                    if (counter == total)
                        break;
                }
            }
        }

        private void Destroy()
        {
            if (basePanel != null && cleaningPanel != null)
            {
                basePanel.Controls.Remove(cleaningPanel);
                basePanel.SizeChanged -= Resize;
                cleaningPanel.Dispose();
                cleaningPanel = null;
            }
        }

        private void Resize(Object source, EventArgs args)
        {
            if (cleaningPanel != null)
            {
                // Centres the panel: a 400x300 panel in an 800x600 host gets Left 200 and Top 150.
                cleaningPanel.Left = (basePanel.Width - cleaningPanel.Width) / 2;
                cleaningPanel.Top = (basePanel.Height - cleaningPanel.Height) / 2;
            }
        }

        private delegate void Runner();
    }

    /// <summary>
    /// Shows a centred ShoppingPanel with summary figures and a list of purchases, fed from one
    /// ShoppingData resource. As with cleaning, ShowContent builds and fills the panel and
    /// UpdateContent only refills it.
    /// </summary>
    public class ShoppingExtension : Module, IContentExtension, IRepositoryExtension
    {
        public static readonly String CONTENT_TYPE = "SHOPPING";

        private ICore core;

        private IRepository repository;
        private Panel basePanel;
        private ShoppingPanel shoppingPanel;
        private String url;

        public ShoppingExtension() : base(typeof(ShoppingExtension).Name) { }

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

        public void ShowContent(Panel panel, string url)
        {
            this.basePanel = panel;
            this.url = url;
            core.RunAsync(new Runner(Create));
            // Queued after Create because Update writes into shoppingPanel.
            core.RunAsync(new Runner(Update));
        }

        public void UpdateContent(string url)
        {
            this.url = url;
            core.RunAsync(new Runner(Update));
        }

        public void HideContent()
        {
            core.RunAsync(new Runner(Destroy));
        }

        public void SetRepository(IRepository repository)
        {
            this.repository = repository;
        }

        private void Create()
        {
            shoppingPanel = new ShoppingPanel();
            basePanel.Controls.Add(shoppingPanel);
            basePanel.SizeChanged += Resize;
            Resize(null, null);
        }

        private void Update()
        {
            Object resource = repository.FetchResource(url);
            // Any other resource type leaves the panel unchanged, summary figures included.
            if (resource != null && resource is ShoppingData)
            {
                ShoppingData data = (ShoppingData)resource;
                // The five summary values go straight to the panel's properties; only the item
                // list below is built here.
                shoppingPanel.Register = data.register;
                shoppingPanel.Balances = data.balances;
                shoppingPanel.Payments = data.payments;
                shoppingPanel.Deposits = data.deposits;
                shoppingPanel.Shopping = data.shopping;
                Views.Clear(shoppingPanel.ShoppingsPanel);
                // Three labels per item, added in order product, quantity, value.
                foreach (ShoppingsData sdata in data.shoppings)
                {
                    Label lproduct = new Label();
                    lproduct.Font = new Font(lproduct.Font.FontFamily, 10, FontStyle.Bold);
                    lproduct.Text = sdata.product;
                    Label lquantity = new Label();
                    lquantity.Font = new Font(lquantity.Font.FontFamily, 10, FontStyle.Bold);
                    // A quantity of 3 shows as "# 3".
                    lquantity.Text = "# " + sdata.quantity;
                    lquantity.TextAlign = ContentAlignment.TopCenter;
                    Label lvalue = new Label();
                    lvalue.Font = new Font(lvalue.Font.FontFamily, 10, FontStyle.Bold);
                    // The "C" format uses the current culture's currency, so 2.5 shows as $2.50
                    // under en-US.
                    lvalue.Text = sdata.value.ToString("C");
                    lvalue.TextAlign = ContentAlignment.TopRight;
                    shoppingPanel.ShoppingsPanel.Controls.Add(lproduct);
                    shoppingPanel.ShoppingsPanel.Controls.Add(lquantity);
                    shoppingPanel.ShoppingsPanel.Controls.Add(lvalue);
                }
            }
        }

        private void Destroy()
        {
            if (basePanel != null && shoppingPanel != null)
            {
                basePanel.Controls.Remove(shoppingPanel);
                basePanel.SizeChanged -= Resize;
                shoppingPanel.Dispose();
                shoppingPanel = null;
            }
        }

        private void Resize(Object source, EventArgs args)
        {
            if (shoppingPanel != null)
            {
                shoppingPanel.Left = (basePanel.Width - shoppingPanel.Width) / 2;
                shoppingPanel.Top = (basePanel.Height - shoppingPanel.Height) / 2;
            }
        }

        private delegate void Runner();
    }

    /// <summary>
    /// Copies every file in a source directory to a target directory on a timer and shows progress
    /// on a panel whenever one is displayed.
    /// </summary>
    public class BackupExtension : Module, IContentExtension, ICoreExtension
    {
        public static readonly String CONTENT_TYPE = "BACKUP";
        public static readonly string PROP_SOURCE_DIR = "BackupSourceDir";
        public static readonly string PROP_TARGET_DIR = "BackupTargetDir";
        public static readonly string PROP_TIME_SPAN = "BackupTimeSpan";

        private ICore core;

        private Panel basePanel;
        private BackupPanel backupPanel;

        private System.Threading.Timer timer;

        private string sourceDir = "./CONTENT/";
        private string targetDir = "./BACKUP/";
        /// <summary>
        /// Default interval of two hours in milliseconds (7,200,000).
        /// </summary>
        private int timeSpan = 2 * 60 * 60 * 1000;

        public BackupExtension() : base(typeof(BackupExtension).Name) { }

        /// <summary>
        /// Register must run before ShowContent, because it stores the core that the other methods
        /// use.
        /// </summary>
        public void Register(ICore core)
        {
            this.core = core;
            if (core.Properties.ContainsKey(PROP_SOURCE_DIR))
            {
                sourceDir = (string) core.Properties[PROP_SOURCE_DIR];
            }
            if (core.Properties.ContainsKey(PROP_TARGET_DIR))
            {
                targetDir = (string) core.Properties[PROP_TARGET_DIR];
            }
            if (core.Properties.ContainsKey(PROP_TIME_SPAN))
            {
                // The property is read in minutes and must be a boxed int for this cast to work:
                // 30 gives 1,800,000 ms.
                timeSpan = ((int)core.Properties[PROP_TIME_SPAN])*60*1000;
            }
            // Due time and period are both timeSpan, so the first backup runs one interval after
            // registration, not at once.
            timer = new System.Threading.Timer(new TimerCallback(Tick), null, timeSpan, timeSpan);
        }

        public void Release()
        {
            // Disposing the timer stops later backups; Release is the only place that does it.
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        public string GetContentType()
        {
            return CONTENT_TYPE;
        }

        public void ShowContent(Panel panel, string url)
        {
            this.basePanel = panel;
            // The url is ignored because the backup panel shows no repository data.
            core.RunAsync(new Runner(Create));            
        }
             
        public void UpdateContent(string url)
        {
        }

        public void HideContent()
        {
            core.RunAsync(new Runner(Destroy));
        }

        private void Create()
        {
            backupPanel = new BackupPanel();
            basePanel.Controls.Add(backupPanel);
            basePanel.SizeChanged += Resize;
            Resize(null, null);
        }

        private void Destroy()
        {
            if (basePanel != null && backupPanel != null)
            {
                basePanel.Controls.Remove(backupPanel);
                basePanel.SizeChanged -= Resize;
                backupPanel.Dispose();
                backupPanel = null;
            }
        }        

        private void Resize(Object source, EventArgs args)
        {
            if (backupPanel != null)
            {
                backupPanel.Left = (basePanel.Width - backupPanel.Width) / 2;
                backupPanel.Top = (basePanel.Height - backupPanel.Height) / 2;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread from System.Threading.Timer, so every change to the panel
        /// goes through core.RunSync. Backups run whether or not a panel is shown.
        /// </summary>
        private void Tick(object nothing)
        {         
            int errors = 0;
            core.RunSync(new Runner(StartBackup));
            try
            {
                DirectoryInfo sourceInfo = new DirectoryInfo(sourceDir);
                FileInfo[] files = sourceInfo.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    try
                    {
                        // Progress is reported before each copy, so with 10 files the bar shows 0
                        // to 9 while copying and reaches 10 only in the final report.
                        core.RunSync(new Updater(Update), files.Length, i, files[i].Name, false);
                        // A half-second pause before each file.
                        Thread.Sleep(500);
                        // Overwrites existing copies; the target path is built by plain
                        // concatenation, so targetDir needs a trailing separator, as the default
                        // has.
                        files[i].CopyTo(targetDir + files[i].Name, true);
                    }
                    catch (Exception ex)
                    {
                        core.Log.Log(LogSeverity.ERROR, "Could not copy " + files[i].Name);
                        core.Log.Log(LogSeverity.ERROR, ex);
                        // A failed file is logged and counted, and the loop goes on to the next
                        // file.
                        errors++;
                    }
                }
                // With 10 files and 2 errors the status reads "Backup failed, 8 files copied."
                String result = errors == 0 ? "Backup successful." : String.Format("Backup failed, {0} files copied.", files.Length - errors);
                core.RunSync(new Updater(Update), files.Length, files.Length, result, true);
            }
            catch (Exception ex)
            {
                core.Log.Log(LogSeverity.ERROR, "Could not retrieve files.");
                core.Log.Log(LogSeverity.ERROR, ex);
                // This catch is reached only when the source directory cannot be listed; 100 of
                // 100 fills the bar while reporting that no files were copied.
                core.RunSync(new Updater(Update), 100, 100, "Backup failed, no files copied.", true);
            }
            // StopUpload follows StartUpload on both the success and the failure path.
            core.RunSync(new Runner(StopBackup));
        }
        
        /// <summary>
        /// Called only through core.RunSync from Tick; if the panel is hidden, progress is dropped.
        /// </summary>
        private void Update(int total, int current, String text, bool done)
        {
            if (backupPanel != null)
            {
                // Maximum is set before Value, because a ProgressBar rejects a Value outside its
                // current range. With zero files both are 0.
                backupPanel.Progress.Maximum = total;
                backupPanel.Progress.Value = current;
                backupPanel.Status = text;
                // Backupon is shown while files are being copied and Backupoff once a run has
                // finished.
                if (done)
                {
                    backupPanel.Image = Resource.Backupoff;
                }
                else
                {
                    backupPanel.Image = Resource.Backupon;
                }
            }
        }

        /// <summary>
        /// Raises a StartUpload sync event through the core before the files are copied.
        /// </summary>
        private void StartBackup()
        {
            core.FireEvent(new SyncEventArgs(SyncType.StartUpload));
        }

        private void StopBackup()
        {
            core.FireEvent(new SyncEventArgs(SyncType.StopUpload));
        }

        private delegate void Runner();
        /// <summary>
        /// Matches Update's parameters so core.RunSync can pass progress values to it.
        /// </summary>
        private delegate void Updater(int total, int current, String text, bool done);
    }
}
