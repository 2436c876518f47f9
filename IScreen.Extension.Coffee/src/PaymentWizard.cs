/*
 * Walks a user through adding a payment: the first image-grid action picks the user, and then each
 * Enter on the numeric keyboard adds the typed amount to that user's account through the
 * repository. After the user is picked, Update shows that account in the main panel and a number
 * keyboard in the keyboard panel, and it shows both again after each attempt.
 */
using System;
using IScreen;
using IScreen.Event;
using IScreen.Extension.Keyboard;

namespace IScreen.Extension.Coffee
{
	public class PaymentWizard : Wizard
	{
		/// <summary>
		/// Stays -1 until a grid action sets it. Later grid actions are ignored, because only the
		/// keyboard branch can match after that.
		/// </summary>
		private int userId = -1;
		
		public PaymentWizard(ICore core, IControl control, IRepository repository) : base(core, control, repository) { }
		
		public override void Start() {
			control.ShowContent(ControlExtension.PANEL_HEADING, HeadingLabelExtension.CONTENT_TYPE, HeadingLabelExtension.CONTENT_TYPE + ":Payments");
			control.ShowContent(ControlExtension.PANEL_MAIN, ImageButtonGridExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:USERLIST");
			control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select user ...");
		}
		
		public override void HandleEvent(IModule source, ModuleEventArgs args) {
			if(args != null && args.EventType == EventType.Action) {
				ActionEventArgs actionArgs = (ActionEventArgs) args;
				if(userId == -1 && actionArgs.Content.Equals(ImageButtonGridExtension.CONTENT_TYPE, StringComparison.OrdinalIgnoreCase)) {
					userId = Int32.Parse(actionArgs.Name);
					control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select amount ...");
					Update();
				} else if(actionArgs.Content.Equals(KeyboardExtension.CONTENT_TYPE, StringComparison.OrdinalIgnoreCase) && actionArgs.Name.Equals(KeyboardExtension.ENTER)) {
					try {
						// Decimal.Parse uses the current culture, so "2,50" may be read
						// differently from "2.50"; a parse failure falls into the catch below.
						Decimal money = Decimal.Parse(actionArgs.Text);
						// For user 7 and an amount of 2.50, the request ends in
						// ":UPDATE:PAY=7&2.50", with the amount written in the current culture's
						// format.
						object content = repository.FetchResource(DatabaseExtension.RESOURCE_TYPE + ":UPDATE:PAY=" + userId + "&" + money);
						if(content != null && content is Boolean && (Boolean) content) {
							control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Payment added ...");
						}
					} catch (Exception) {
						control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Payment failed ...");
					}
					Update();
				}
			}
		}
		
		private void Update() {
			control.ShowContent(ControlExtension.PANEL_MAIN, AccountExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:USERACCOUNT=" + userId);
			control.ShowContent(ControlExtension.PANEL_KEYBOARD, KeyboardExtension.CONTENT_TYPE, KeyboardExtension.CONTENT_TYPE + ":" + KeyboardExtension.NUMBER);
		}
	}
}
