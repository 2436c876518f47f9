/*
 * Base for the multi-step pages: it holds the core, control and repository the subclasses use, and
 * the subclasses supply Start and HandleEvent.
 */
using IScreen;
using IScreen.Event;

namespace IScreen.Extension.Coffee
{
	public abstract class Wizard
	{
		protected IScreen.IControl control;
		protected IScreen.ICore core;
		protected IScreen.IRepository repository;
		
		public Wizard(ICore core, IControl control, IRepository repository) { 
			this.core = core;
			this.control = control;
			this.repository = repository;
		}
		
		public abstract void Start();
		
		public abstract void HandleEvent(IModule source, ModuleEventArgs args);
	}
}
