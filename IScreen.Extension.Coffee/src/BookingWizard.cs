/*
 * Walks a user through booking a drink in two steps: the first image-grid action picks the user,
 * and each later one books a drink for that user through the repository. Start fills the heading,
 * main and status panels. After the user is picked, Update shows that user's account in the main
 * panel and the drink grid in the keyboard panel, and it shows both again after each booking.
 */
using System;
using IScreen;
using IScreen.Event;
using IScreen.Extension.Keyboard;

namespace IScreen.Extension.Coffee
{
	public class BookingWizard : Wizard
	{
		/// <summary>
		/// -1 means no user is chosen yet. Nothing in this class resets it, so once a user is
		/// picked every later grid action counts as a drink.
		/// </summary>
		private int userId = -1;
		
		public BookingWizard(ICore core, IControl control, IRepository repository) : base(core, control, repository) { }
		
		public override void Start() {
			control.ShowContent(ControlExtension.PANEL_HEADING, HeadingLabelExtension.CONTENT_TYPE, HeadingLabelExtension.CONTENT_TYPE + ":Booking");
			control.ShowContent(ControlExtension.PANEL_MAIN, ImageButtonGridExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:USERLIST");
			control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select user ...");
		}
		
		public override void HandleEvent(IModule source, ModuleEventArgs args) {
			if(args != null && args.EventType == EventType.Action) {
				ActionEventArgs actionArgs = (ActionEventArgs) args;
				if(userId == -1 && actionArgs.Content.Equals(ImageButtonGridExtension.CONTENT_TYPE, StringComparison.OrdinalIgnoreCase)) {
					// The button's Name carries the numeric id; Int32.Parse throws if it is not an
					// integer.
					userId = Int32.Parse(actionArgs.Name);
					control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select drink ...");
					Update();
				} else if(actionArgs.Content.Equals(ImageButtonGridExtension.CONTENT_TYPE, StringComparison.OrdinalIgnoreCase)) {
					int drinkId = Int32.Parse(actionArgs.Name);
					// For user 7 and drink 3 the request is the database resource type followed by
					// ":UPDATE:BOOK=7&3".
					object content = repository.FetchResource(DatabaseExtension.RESOURCE_TYPE + ":UPDATE:BOOK=" + userId + "&" + drinkId);
					// Only a boxed true counts as success; any other result leaves the status text
					// as it was, but the panels are refreshed anyway.
					if(content != null && content is Boolean && (Boolean) content) {
						control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Drink booked ...");
					} 
					Update();
				}
			}
		}
		
		private void Update() {
			control.ShowContent(ControlExtension.PANEL_MAIN, AccountExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:USERACCOUNT=" + userId);
			control.ShowContent(ControlExtension.PANEL_KEYBOARD, ImageButtonGridExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:DRINKLIST");
		}
	}
}
