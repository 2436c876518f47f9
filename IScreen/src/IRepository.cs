/*
 * Resolves a url to a resource, which is returned as a plain object.
 */
namespace IScreen
{
    /// <summary>
    /// 资源库接口，资源库应提供通过url获取资源的功能
    /// </summary>
    public interface IRepository
    {
        object FetchResource(string url);
    }
}
