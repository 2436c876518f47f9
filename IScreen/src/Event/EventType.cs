using System;

namespace IScreen.Event
{
    /// <summary>
    /// Carried in LoaderEventArgs to tell loading apart from unloading.
    /// </summary>
    public enum LoaderType
    {
        Load,
        Unload,
        Application
    }
    public enum DisplayType
    {
        HIDE,
        SHOW
    }

    /// <summary>
    /// Each value pairs with exactly one ModuleEventArgs subclass, whose constructor always sets
    /// that value.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// 加载器拓展模块的相关事件，将使用LoaderEventArgs。包括两种情况，加载与卸载
        /// </summary>
        Loader,
        /// <summary>
        /// 展示拓展模块相关事件，将使用DisplayEventArgs，包括两种情况，显示与隐藏
        /// </summary>
        Display,
        /// <summary>
        /// 资源拓展模块相关事件，将使用ResourceEventArgs，获取指定url的资源
        /// </summary>
        Resource,
        /// <summary>
        /// 同步拓展模块相关事件，将使用SyncEventArgs，包括四种状况，开始/停止上传/下载拓展模块
        /// </summary>
        Sync,
        /// <summary>
        /// OSD控件相关事件，将使用ActionEventArgs,用于调出某个内容拓展件
        /// </summary>
        Action,
        /// <summary>
        /// 照片捕获相关事件，将使用CameraEventArgs。
        /// </summary>
        Camera,
        Face
    }
    /// <summary>
    /// Upload and download each have a start and a stop state, four states in all.
    /// </summary>
    public enum SyncType
    {
        /// <summary>
        /// Sync拓展模块完成设备统计,统计文件和扩展件情况
        /// </summary>
        StartUpload,
        /// <summary>
        /// Sync拓展模块完成设备统计
        /// </summary>
        StopUpload,
        /// <summary>
        /// Sync拓展模块请求扩展文件下载
        /// </summary>
        StartDownload,
        /// <summary>
        /// 扩展文件下载完成
        /// </summary>
        StopDownload

    }
}
