/*
 * Runs a three-step shopping entry across the screen panels: the user picks a product from an
 * image button grid, types a quantity, then types an amount. The entry is then written through the
 * repository and the wizard starts over. The field step carries the position between calls to
 * HandleEvent, which acts only on Action events and ignores any event that does not match the
 * current step's source. Start fills the panels and is also called again after each save to reset
 * the flow.
 */
using IScreen.Event;
using IScreen.Extension.File;
using IScreen.Extension.Keyboard;

namespace IScreen.Extension.Coffee
{
    public class ShoppingWizard : Wizard
    {
        /// <summary>
        /// Current stage: 0 waits for a product, 1 for a quantity and 2 for an amount; 3 is set
        /// only just before Start, which resets it to 0.
        /// </summary>
        int step;
        /// <summary>
        /// Kept from earlier steps until the amount arrives, when both go into the update request.
        /// </summary>
        int productId;
        decimal quantity;

        public ShoppingWizard(ICore core, IControl control, IRepository repository)
            : base(core, control, repository)
        {
        }

        public override void Start()
        {
            control.ShowContent(ControlExtension.PANEL_HEADING, HeadingLabelExtension.CONTENT_TYPE, HeadingLabelExtension.CONTENT_TYPE + ":Shopping");
            control.ShowContent(ControlExtension.PANEL_MAIN, ShoppingExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:SHOPPINGLIST");
            control.ShowContent(ControlExtension.PANEL_KEYBOARD, ImageButtonGridExtension.CONTENT_TYPE, DatabaseExtension.RESOURCE_TYPE + ":QUERY:PRODUCTLIST");

            // On the reset path the status panel is not rewritten, so the message shown just
            // before Start, such as Shopping added, stays visible.
            if (step == 0)
            {
                control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select product ...");
            }
            else
            {
                step = 0;
            }
        }

        public override void HandleEvent(IModule source, ModuleEventArgs args)
        {
            if (args.EventType == EventType.Action)
            {
                ActionEventArgs eventArgs = (ActionEventArgs)args;

                if (step == 0 && eventArgs.Content.Equals(ImageButtonGridExtension.CONTENT_TYPE, System.StringComparison.OrdinalIgnoreCase))
                {
                    // The button name is read as the product id, so the grid's buttons must be
                    // named with integer text.
                    productId = int.Parse(eventArgs.Name);
                    control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select quantity ...");
                    control.ShowContent(ControlExtension.PANEL_KEYBOARD, KeyboardExtension.CONTENT_TYPE, KeyboardExtension.CONTENT_TYPE + ":" + KeyboardExtension.NUMBER);
                    step = 1;
                }
                else if (step == 1 && eventArgs.Content.Equals(KeyboardExtension.CONTENT_TYPE, System.StringComparison.OrdinalIgnoreCase) && eventArgs.Name.Equals(KeyboardExtension.ENTER))
                {
                    // A failed parse leaves step at 1 so the quantity can be typed again.
                    try
                    {
                        quantity = decimal.Parse(eventArgs.Text);
                        control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Select amount ...");
                        step = 2;
                    }
                    catch (System.Exception)
                    {
                        control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Invalid quantity. Select quantity ...");
                    }

                    // Runs on both success and failure, so the number keyboard is shown again
                    // whichever branch ran.
                    control.ShowContent(ControlExtension.PANEL_KEYBOARD, KeyboardExtension.CONTENT_TYPE, KeyboardExtension.CONTENT_TYPE + ":" + KeyboardExtension.NUMBER);
                }
                else if (step == 2 && eventArgs.Content.Equals(KeyboardExtension.CONTENT_TYPE, System.StringComparison.OrdinalIgnoreCase) && eventArgs.Name.Equals(KeyboardExtension.ENTER))
                {
                    try
                    {
                        decimal amount = decimal.Parse(eventArgs.Text);
                        // Joins the three values into one request; product 7, quantity 2 and
                        // amount 3.5 give the suffix UPDATE:SHOP=7&2&3.5.
                        object result = repository.FetchResource(DatabaseExtension.RESOURCE_TYPE + ":UPDATE:SHOP=" + productId + "&" + quantity + "&" + amount);

                        // Only a boxed true counts as success; any other result gets no message,
                        // and the flow still restarts.
                        if (result != null && result is bool && (bool)result)
                        {
                            control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Shopping added ...");
                        }

                        step = 3;
                        Start();
                    }
                    catch (System.Exception)
                    {
                        // Catches both a bad amount and a failing fetch, keeping step at 2 so the
                        // amount can be entered again.
                        control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE, StatusLabelExtension.CONTENT_TYPE + ":Invalid amount. Select amount ...");
                        control.ShowContent(ControlExtension.PANEL_KEYBOARD, KeyboardExtension.CONTENT_TYPE, KeyboardExtension.CONTENT_TYPE + ":" + KeyboardExtension.NUMBER);
                    }
                }
            }
        }
    }
}
