using System.Windows.Forms;

namespace IScreen.Extension
{
    /// <summary>
    /// Renders one kind of content, named by GetContentType, into a Windows Forms Panel;
    /// HideContent takes no argument and acts on whatever is currently shown.
    /// </summary>
    public interface IContentExtension : ICoreExtension, IModule
    {
        /// <summary>
        /// 获取将要展示的内容的类型
        /// </summary>
        /// <returns></returns>
        string GetContentType();
        /// <summary>
        /// 展示内容
        /// </summary>
        /// <param name="panel">目标panel</param>
        /// <param name="url">内容url</param>
        void ShowContent(Panel panel, string url);
        /// <summary>
        /// 更新内容
        /// </summary>
        /// <param name="url">新的内容url</param>
        void UpdateContent(string url);
        /// <summary>
        /// 隐藏当前显示的内容
        /// </summary>
        void HideContent();
    }
}
