/*
 * Callback signature that pairs the sending module with the event's arguments.
 */
using IScreen.Event;

namespace IScreen.Event
{
    public delegate void ModuleEventHandler(IModule source, ModuleEventArgs args);
}
