using System;

namespace IScreen.Extension
{
    /// <summary>
    /// 资源拓展模块的接口。资源类型拓展件用于为IScreen平台指创建特定资源，使用与通过url访问资源。
    /// </summary>
    public interface IResourceExtension : ICoreExtension, IModule
    {
        /// <summary>
        /// 获取当前拓展模块负责创建的资源的类型, @TAG:ATTENTION 请警惕重复的类型
        /// </summary>
        /// <returns></returns>
        string GetResourceType();
        /// <summary>
        /// 根据url获取资源对象
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        Object FetchResource(string url);
    }
}
