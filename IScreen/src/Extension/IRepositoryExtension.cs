namespace IScreen.Extension
{
    /// <summary>
    /// 资源库拓展模块的接口。资源库拓展模块用于为IScreen平台提供资源库，使用与通过url访问资源。
    /// </summary>
    public interface IRepositoryExtension : ICoreExtension, IModule
    {
        /// <summary>
        /// 将生成的资源库对象注入（IoC）
        /// </summary>
        /// <param name="repository"></param>
        void SetRepository(IRepository repository);
    }
}
