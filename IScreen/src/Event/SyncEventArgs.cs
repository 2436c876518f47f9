/*
 * Event data tagged as EventType.Sync that carries a SyncType and a list of resource names. The
 * one-argument constructor passes null, which is replaced by an empty array, so Resources is never
 * null.
 */
namespace IScreen.Event
{
    /// <summary>
    /// 同步拓展模块用于发出关于同步状态的事件参数类。
    /// </summary>
    public class SyncEventArgs : ModuleEventArgs
    {
        private SyncType syncType;
        public SyncType SyncType
        {
            get { return syncType; }
        }
        private string[] resources;
        /// <summary>
        /// 用于让控件拓展模块进行读条操作
        /// </summary>
        public string[] Resources
        {
            get { return resources; }
        }

        public SyncEventArgs(SyncType syncType) : this(syncType, null) {}
        public SyncEventArgs(SyncType syncType, string[] resources)
            : base(EventType.Sync)
        {
            this.syncType = syncType;
            // Turning null into an empty array here lets ToString and other readers loop over
            // Resources without a null check. For example, new SyncEventArgs(SyncType.StopUpload)
            // yields a Resources length of 0.
            if (resources == null)
            {
                this.resources = new string[0];

            }
            else
            {
                this.resources = resources;
            }

        }

        //for debug
        public override string ToString()
        {
            string result = base.ToString() + " SyncType: \"" + syncType + "\"";
            for (int i = 0; i < resources.Length; i++)
            {
                result += "\r\nResource: \"" + resources[i] + "\"";
            }
            return result;
        }
    }
}
