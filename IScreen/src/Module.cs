/*
 * Minimal IModule whose name is fixed at construction and can only be read afterwards.
 */
namespace IScreen
{
    public class Module : IModule
	{
        private string name;

        #region IModule 成员

        public string Name
        {
            get { return name; }
        }

        #endregion

        public Module(string name)
        {
            this.name = name;
        }
    }
}
