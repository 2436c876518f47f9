using System;
using IScreen;
using IScreen.Event;
using IScreen.Extension.Face;

namespace IScreen.Extension.Coffee
{
    /// <summary>
    /// Wizard for logging a machine cleaning: Start fills heading, cleaning-type buttons, cleaning
    /// list and, once, a status prompt.
    /// </summary>
    public class CleaningWizard : Wizard
    {
        /// <summary>
        /// Erster Aufruf? Dann Statusmeldung anzeigen.
        /// </summary>
        private Boolean first = true;

        /// <summary>
        /// Constructor, der den Wizard initialisiert.
        /// </summary>
        /// <param name="core">Referenz auf die zentrale Applikationsklasse</param>
        /// <param name="control">Referenz der Steuerung</param>
        /// <param name="repository">Referenz des Repositorys</param>
        public CleaningWizard(ICore core, IControl control, IRepository repository)
            : base(core, control, repository)
        { }


        /// <summary>
        /// Startet den Wizard durch Anzeigen der Screen-Seite im Content-Bereich.
        /// </summary>
        public override void Start()
        {
            // Anzeige der Überschrift
            control.ShowContent(ControlExtension.PANEL_HEADING, HeadingLabelExtension.CONTENT_TYPE,
                HeadingLabelExtension.CONTENT_TYPE + ":Cleaning");

            // Anzeige der Reinigungsbuttons
            control.ShowContent(ControlExtension.PANEL_KEYBOARD, ImageButtonGridExtension.CONTENT_TYPE,
                ControlExtension.RESOURCE_TYPE + ":CLEAN");

            // Anzeige des Inhaltes
            control.ShowContent(ControlExtension.PANEL_MAIN, CleaningExtension.CONTENT_TYPE,
                DatabaseExtension.RESOURCE_TYPE + ":QUERY:CLEANINGLIST");

            // Anzeige des Info-Feldes
            if (first)
            {
                // The prompt appears only on the first Start, so a later Start after a button
                // press keeps the "Cleaning added" status.
                control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE,
                    StatusLabelExtension.CONTENT_TYPE +  ":Select type ...");
            }
            // Cleared after the first display, so re-running Start never overwrites the status
            // panel.
            first = false;
        }

        /// <summary>
        /// Reacts only to action events from the image button grid; every other event is ignored.
        /// </summary>
        public override void HandleEvent(IModule source, ModuleEventArgs args)
        {
            if (args.EventType == EventType.Action)
            {
                ActionEventArgs actionArgs = (ActionEventArgs)args;
                if (actionArgs.Content.Equals(ImageButtonGridExtension.CONTENT_TYPE,
                    StringComparison.OrdinalIgnoreCase))
                {
                    // The button name becomes the cleaning type in the query, e.g. a button named
                    // 3 gives RESOURCE_TYPE + ":UPDATE:CLEAN=3".
                    object result = repository.FetchResource(DatabaseExtension.RESOURCE_TYPE + 
                        ":UPDATE:CLEAN=" + actionArgs.Name);
                    // Only a Boolean true counts as success; null, false or any other result
                    // leaves the status unchanged.
                    if ((result != null) && (result is Boolean) && ((Boolean)result))
                    {
                        control.ShowContent(ControlExtension.PANEL_STATUS, StatusLabelExtension.CONTENT_TYPE,
                            StatusLabelExtension.CONTENT_TYPE + ":Cleaning added ...");
                    }
                    // Rebuilds the panels so the list includes the new cleaning.
                    Start();
                }
            }
        }
    }
}
