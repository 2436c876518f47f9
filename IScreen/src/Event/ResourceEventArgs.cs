/*
 * Event data tagged as EventType.Resource that identifies the resource only by its url string. The
 * url is set once and never validated.
 */
namespace IScreen.Event
{
    /// <summary>
    /// 资源拓展模块用于发出资源事件的参数类。
    /// 其中，url用于说明所需的资源的定位。
    /// </summary>
    public class ResourceEventArgs : ModuleEventArgs
    {
        private string url;
        public string Url
        {
            get { return url; }
        }
        public ResourceEventArgs(string url)
            : base(EventType.Resource)
        {
            this.url = url;
            
        }
        //for debug
        public override string ToString()
        {
            // A null url prints as an empty quoted value.
            return base.ToString() + " Url: \"" + url + "\"";
        }

    }
}
