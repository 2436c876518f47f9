namespace IScreen
{
	/// <summary>
	/// Common base of the core and every extension; Name identifies the module.
	/// </summary>
	public interface IModule
	{
        /// <summary>
        /// 模块的名字
        /// </summary>
        string Name { get; }
    }
}
