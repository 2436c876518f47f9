/*
 * Read-only event data tagged as EventType.Display. It pairs a DisplayType (SHOW or HIDE) with a
 * panel id, a content type string and a url, and all of them are set once in the constructor.
 */
using System;

namespace IScreen.Event
{
    /// <summary>
    /// 展示以及自动拓展模块的时间参数类定义，用于让控件和内容拓展件发出消息。
    /// displayType用于说明是展示/隐藏操作，panel是panel的id，用于定位，type用于说明是展示什么类型的内容，url是内容url。
    /// </summary>
    public class DisplayEventArgs : ModuleEventArgs
    {
        private DisplayType displayType;
        public DisplayType DisplayType
        {
            get { return displayType; }
        }
        private string panel;
        public string Panel
        {
            get { return panel; }
        }
        private string type;
        public string Type
        {
            get { return type; }
        }
        private string url;
        public string Url
        {
            get { return url; }
        }
        /// <summary>
        /// No argument is checked, so a HIDE event can carry a null type and url. ToString still
        /// works with them, because string concatenation turns null into an empty string.
        /// </summary>
        public DisplayEventArgs(DisplayType displayType, string panel, string type, string url)
            : base(EventType.Display)
        {
            this.displayType = displayType;
            this.panel = panel;
            this.type = type;
            this.url = url;
        }
        
        //for debug

        public override string ToString()
        {
            string result = base.ToString();
            result += " DisplayType: \"" + displayType + "\"";
            result += " Panel: \"" + panel + "\"";
            result += " Type: \"" + type + "\"";
            result += " Url: \"" + url + "\"";
            return result;
        }


    }
}
