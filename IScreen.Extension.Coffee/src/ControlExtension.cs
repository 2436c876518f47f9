/*
 * Drives the kiosk screen: it answers CONTROL: resource requests with the menu and cleaning button
 * lists, listens to core events, and starts the page or wizard that a menu button picks. The menu
 * button ids returned by FetchResource are the same strings HandleEvent matches to choose a page,
 * so the two must change together. Page starts are queued through core.RunAsync, and a backup flag
 * set by sync events blocks them both when they are queued and when they run. Every event is then
 * passed on, also through RunAsync, to whichever wizard is current.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using IScreen;
using IScreen.Event;
using IScreen.Extension.Face;

namespace IScreen.Extension.Coffee
{
	// CONTROL
	public class ControlExtension : Module, IControlExtension, IResourceExtension, IRepositoryExtension
	{
	    /// <summary>
	    /// Prefix that FetchResource accepts, compared after the whole url is upper-cased.
	    /// </summary>
	    public static readonly string RESOURCE_TYPE = "CONTROL";
	    
	    public static readonly string PANEL_MENU = "MENU";
	    public static readonly string PANEL_MAIN = "MAIN";
	    public static readonly string PANEL_VIDEO = "VIDEO";
	    public static readonly string PANEL_HEADING = "HEADING";
	    public static readonly string PANEL_STATUS = "STATUS";	    
	    public static readonly string PANEL_KEYBOARD = "KEYBOARD";
	    
	    /// <summary>
	    /// These delegate types let the private methods below be handed to core.RunAsync.
	    /// </summary>
	    private delegate void Notifier(IModule module, ModuleEventArgs args);
	    private delegate void Runner();
	    
	    private IControl control;
	    private ICore core;
	    
	    private IRepository repository;
	    
	    /// <summary>
	    /// Receives the forwarded events; it is null before any wizard starts and while the
	    /// guidelines page is shown.
	    /// </summary>
	    private Wizard wizard;
	    /// <summary>
	    /// True from a StartUpload sync event until a StopUpload sync event.
	    /// </summary>
	    private bool backup;
	    
	    public ControlExtension() : base(typeof(ControlExtension).Name) { }
	    
	    public void SetRepository(IRepository repository) {
	    	this.repository = repository;
	    }
	    
	    public string GetResourceType() {
	    	return RESOURCE_TYPE;
	    }
	    
	    public object FetchResource(string url){
	    	// Upper-casing lets the prefix and names match in any case, so "control:menu" is found
	    	// as MENU.
	    	url = url.ToUpper();
	    	if(url.StartsWith(RESOURCE_TYPE + ":")) {
				url = url.Substring(RESOURCE_TYPE.Length + 1);
				if(url.Equals("MENU", StringComparison.Ordinal)) {
					// List order differs from the ids: Guidelines comes first but has id 3, which
					// matches the "3" branch in HandleEvent.
					LinkedList<ImageButtonData> buttons = new LinkedList<ImageButtonData>();
					ImageButtonData guidelinesButton = new ImageButtonData();
					guidelinesButton.Id = 3;
					guidelinesButton.Text = "Guidelines";
					guidelinesButton.Image = "guidelines.png";
					buttons.AddLast(guidelinesButton);
					ImageButtonData bookingButton = new ImageButtonData();
					bookingButton.Id = 0;
					bookingButton.Text = "Booking";
					bookingButton.Image = "booking.png";
					buttons.AddLast(bookingButton);
					ImageButtonData paymentsButton = new ImageButtonData();
					paymentsButton.Id = 1;
					paymentsButton.Text = "Payments";
					paymentsButton.Image = "payments.png";
					buttons.AddLast(paymentsButton);
					ImageButtonData shoppingButton = new ImageButtonData();
					shoppingButton.Id = 2;
					shoppingButton.Text = "Shopping";
					shoppingButton.Image = "shopping.png";
					buttons.AddLast(shoppingButton);
					ImageButtonData cleaningButton = new ImageButtonData();
					cleaningButton.Id = 4;
					cleaningButton.Text = "Cleaning";
					cleaningButton.Image = "cleaning.png";
					buttons.AddLast(cleaningButton);
					ImageButtonData exitButton = new ImageButtonData();
					exitButton.Id = 5;
					exitButton.Text = "Exit";
					exitButton.Image = "exit.png";
					buttons.AddLast(exitButton);
					return buttons;
				}
				// This class does not act on these ids itself; whatever shows this list decides
				// what they mean.
				if(url.Equals("CLEAN", StringComparison.Ordinal)) {
					LinkedList<ImageButtonData> buttons = new LinkedList<ImageButtonData>();
					ImageButtonData fullCleaningButton = new ImageButtonData();
					fullCleaningButton.Id = 1;
					fullCleaningButton.Text = "Full Cleaning";
					fullCleaningButton.Image = "fullclean.png";
					buttons.AddLast(fullCleaningButton);
					ImageButtonData partialCleaningButton = new ImageButtonData();
					partialCleaningButton.Id = 2;
					partialCleaningButton.Text = "Partial Cleaning";
					partialCleaningButton.Image = "partialclean.png";
					buttons.AddLast(partialCleaningButton);
					return buttons;
				}
			}
			// Reached for a url without the prefix or with an unknown name. The logged url is
			// upper-cased, and if the prefix matched it is logged without it.
			core.Log.Log(LogSeverity.INFO, "Could not fetch resource \"" + url + "\"");
			return null;
	    }
	    
	    public void SetControl(IControl control) {
	    	this.control = control;
	    }
	    
	    public void Register(ICore core) { 
	    	this.core = core;
	    	// Release removes a new delegate for the same method, and delegate equality in .NET
	    	// treats it as the one added here.
	    	core.OnEvent += new ModuleEventHandler(HandleEvent);
	    }
	    
	    public void Release() { 
	    	core.OnEvent -= new ModuleEventHandler(HandleEvent);
	    }
	    
	    /// <summary>
	    /// While a backup runs, loader and menu actions are ignored; the pages they queue check again
	    /// when they run, since a backup may start in between. Sync and face events are still
	    /// handled, and every event, of any type, is still forwarded to the current wizard at the
	    /// end.
	    /// </summary>
	    private void HandleEvent(IModule source, ModuleEventArgs args) {
	    	if(args.EventType == EventType.Loader) {
	    		LoaderEventArgs loaderArgs = (LoaderEventArgs) args;
	    		// Only the application loader event builds the screen: Init shows the menu and
	    		// video, and then the guidelines page is queued as the first page.
	    		if(loaderArgs.LoaderType == LoaderType.Application && !backup) {
	    			core.RunAsync(new Runner(Init));
	    			core.RunAsync(new Runner(StartGuidelines));
	    		}
	    	} else if(args.EventType == EventType.Action && !backup) {
	    		ActionEventArgs actionArgs = (ActionEventArgs) args;
	    		// Only clicks on the menu bar switch pages; other clicks reach the wizard through
	    		// the forward at the end. The names "0" to "5" match the button ids from
	    		// FetchResource, and any other name starts nothing.
	    		if(actionArgs.Content.Equals(ImageButtonBarExtension.CONTENT_TYPE, StringComparison.OrdinalIgnoreCase)) {
		    		if(actionArgs.Name.Equals("0")) {
	    				core.RunAsync(new Runner(StartBooking));
		    		}
		    		if(actionArgs.Name.Equals("1")) {
	    				core.RunAsync(new Runner(StartPayment));
		    		}
		    		if(actionArgs.Name.Equals("2")) {
	    				core.RunAsync(new Runner(StartShopping));
		    		}
		    		if(actionArgs.Name.Equals("3")) {
	    				core.RunAsync(new Runner(StartGuidelines));
		    		}
		    		if(actionArgs.Name.Equals("4")) {
	    				core.RunAsync(new Runner(StartCleaning));
		    		}
		    		if(actionArgs.Name.Equals("5")) {
	    				core.RunAsync(new Runner(StartExit));
		    		}
	    		}
	       } else if(args.EventType == EventType.Sync) {
	    		SyncEventArgs syncArgs = (SyncEventArgs) args;
	    		if(syncArgs.SyncType == SyncType.StartUpload) {
	    			// The flag is set before the panels are cleared, so page starts that were
	    			// already queued return early when they run; the backup page then takes the
	    			// heading and main panels.
	    			backup = true;
	    			ResetStatus();
	    			control.ShowContent(PANEL_HEADING, HeadingLabelExtension.CONTENT_TYPE, HeadingLabelExtension.CONTENT_TYPE + ":Backup");
	    			control.ShowContent(PANEL_MAIN, BackupExtension.CONTENT_TYPE, null);
	    		} else if(syncArgs.SyncType == SyncType.StopUpload) {
	    			// Ending the upload only lifts the block; the backup page stays until a menu
	    			// button picks another page.
	    			backup = false;
	    		}
	    	} else if(args.EventType == EventType.Face && args is FaceEventArgs) {
	    		FaceEventArgs faceArgs = (FaceEventArgs) args;
	    		// Any detected face wakes the screen; a null or empty face array is ignored.
	    		if(faceArgs.Faces != null && faceArgs.Faces.Length >0 ) {
    				core.RunAsync(new Runner(ControlScreenSaver.Deactivate));
	    		}
	    	}
	    	// Queued for every event type, including the ones ignored during a backup.
	    	core.RunAsync(new Notifier(ForwardEvent), source, args);
	    }
	    
	    private void Init() {
    		// The menu bar gets its buttons back from this class through the CONTROL:MENU
    		// resource.
    		control.ShowContent(PANEL_MENU, ImageButtonBarExtension.CONTENT_TYPE, RESOURCE_TYPE + ":MENU");
			control.ShowContent(PANEL_VIDEO, Face.FaceExtension.CONTENT_TYPE, null);
		}
	    
	    private void StartBooking() {
    		if(backup) return;
    		ResetStatus();
    		// Replacing the wizard sends later forwarded events to the new one and drops the old
    		// wizard with its chosen user, so the next start begins fresh.
    		wizard = new BookingWizard(core, control, repository);
    		wizard.Start();
		}
	    
	    private void StartPayment() {
    		if(backup) return;
    		ResetStatus();
    		wizard = new PaymentWizard(core, control, repository);
    		wizard.Start();
	    }
	    
	    private void StartShopping() {
    		if(backup) return;
    		ResetStatus();
    		wizard = new ShoppingWizard(core, control, repository);
    		wizard.Start();
	    }
	    
	    private void StartCleaning() {
    		if(backup) return;
    		ResetStatus();
    		wizard = new CleaningWizard(core, control, repository);
    		wizard.Start();
	    }
	    
		private void StartExit() {
			// Application.Exit closes all forms and ends the WinForms message loops.
			Application.Exit();
	    }
	    
	    private void StartGuidelines() {
	    	if(backup) return;
	    	// Clearing the wizard stops event forwarding while the read-only guidelines are shown.
	    	wizard = null;
	    	ResetStatus();
			control.ShowContent(PANEL_HEADING, HeadingLabelExtension.CONTENT_TYPE, HeadingLabelExtension.CONTENT_TYPE + ":Guidelines");
			control.ShowContent(PANEL_MAIN, ManualExtension.CONTENT_TYPE, "file://guidelines.rtf");
	    }
	    
	    /// <summary>
	    /// Clears the panels that pages fill and blanks the status line; the menu and video panels
	    /// are left as they are.
	    /// </summary>
	    private void ResetStatus() {
	    	control.HideContent(PANEL_HEADING);
	    	control.HideContent(PANEL_MAIN);
	    	control.HideContent(PANEL_KEYBOARD);
			control.ShowContent(PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ": ");
	    }
	    
	    private void ForwardEvent(IModule module, ModuleEventArgs args) {
	    	// The wizard field is read when the queued call runs, so the event goes to whichever
	    	// wizard is current at that time.
	    	if(wizard != null) {
	    		wizard.HandleEvent(module, args);
	    	}
	    }
	}
}
