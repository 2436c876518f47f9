/*
 * Event data tagged as EventType.Loader that carries a LoaderType and the array of affected
 * extensions. The array reference is stored as passed, with no copy and no null check.
 */
using IScreen.Extension;

namespace IScreen.Event
{
    /// <summary>
    /// 加载器事件参数类的定义，用于让Loader拓展这一模块发出消息。
    /// 其中，extensions用于传递发出消息的扩展件，loaderType用于说明是加载/卸载操作
    /// </summary>
    public class LoaderEventArgs : ModuleEventArgs
    {
        private ICoreExtension[] extensions;
        public ICoreExtension[] Extensions
        {
            get { return extensions; }
        }
        private LoaderType loaderType;
        public LoaderType LoaderType
        {
            get { return loaderType; }
        }
        public LoaderEventArgs(LoaderType loaderType, ICoreExtension[] extensions)
            : base(EventType.Loader)
        {
            this.extensions = extensions;
            this.loaderType = loaderType;
            
        }
        //for debug
        public override string ToString()
        {
            string result = base.ToString();
            result += " LoaderType: \"" + loaderType.ToString() + "\"";
            // Each extension's Name goes on its own line. A null extensions array makes this loop
            // throw, unlike SyncEventArgs, which replaces null with an empty array.
            for (int i = 0; i < extensions.Length; i++)
            {
                result += "\r\nExtension: \"" + extensions[i].Name + "\"";
            }
            return result;

        }

    }

}
