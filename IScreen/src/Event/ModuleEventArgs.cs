/*
 * Base of every event argument class shown here. It only records which EventType the event is, and
 * each subclass sets that through its base constructor call.
 */
using System;

namespace IScreen.Event
{
    public class ModuleEventArgs : EventArgs
    {
        private EventType eventType;
        public EventType EventType
        {
            get { return eventType; }
        }
        public ModuleEventArgs(EventType eventType)
        {
            this.eventType = eventType;
            
        }
        //for debug
        public override string ToString()
        {
            return "EventType: \"" + eventType.ToString() + "\"";
        }




    }
    

}
