using IScreen;

namespace IScreen.Extension
{
    /// <summary>
    /// 拓展模块的基本接口，拓展模块应实现内核模块
    /// </summary>
    public interface ICoreExtension : IModule
    {
        /// <summary>
        /// 通知拓展模块其所属的内核
        /// </summary>
        /// <param name="core"></param>
        void Register(ICore core);
        /// <summary>
        /// 拓展模块被卸载时的清理工作
        /// </summary>
        void Release();
        
    }
}
