/*
 * Immutable event data tagged as EventType.Action that carries a content string, a name and an
 * optional text. The two-argument constructor chains to the three-argument one and passes null for
 * text.
 */
using System;

namespace IScreen.Event
{
    /// <summary>
    /// OSD控件发出的事件，一般用于调出某个内容拓展件
    /// </summary>
    public class ActionEventArgs : ModuleEventArgs
    {
        private string content;
        public string Content
        {
            get { return content; }
        }
        private string name;
        public string Name
        {
            get { return name; }
        }
        public ActionEventArgs(string content, string name)
            : this(content, name, null)
        {
        }
        public ActionEventArgs(string content, string name, string text)
            : base(EventType.Action)
        {
            this.content = content;
            this.name = name;
            this.text = text;
        }
        private string text;
        public string Text
        {
            get { return text; }
        }


        //for debug
        public override string ToString()
        {
            string result = base.ToString() + " Content:\"" + content + "\" Name: \"" + name + "\"";
            // Text is left out of the debug string when it is null, so events built with the
            // two-argument constructor print only Content and Name.
            if (text != null)
            {
                result += " Text: \"" + text + "\"";
            }
            return result;
        }
    }
}
