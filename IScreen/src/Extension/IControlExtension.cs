namespace IScreen.Extension
{
    /// <summary>
    /// 控件拓展模块的接口，控件拓展模块用于实现具体的控件，用户与IScreen平台进行交互的媒介
    /// </summary>
    public interface IControlExtension : ICoreExtension, IModule
    {
        /// <summary>
        /// 设置控件，一般用于调出内容
        /// </summary>
        /// <param name="control"></param>
        void SetControl(IControl control);
    }
}
