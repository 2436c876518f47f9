using IScreen.Extension;
using System.Collections.Generic;

namespace IScreen
{
    /// <summary>
    /// Entry for an extension to the core.
    /// </summary>
    internal class CoreEntry
    {
        private ICoreExtension extension;
        /// <summary>
        /// Handlers run in insertion order on Register and Release; CoreSystem adds the core
        /// handler first.
        /// </summary>
        private LinkedList<AbstractHandler> handlers = new LinkedList<AbstractHandler>();
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="extension">Extension to encapsulate.</param>
        public CoreEntry(ICoreExtension extension)
        {
            this.extension = extension;
        }
        /// <summary>
        /// Wrapped extension.
        /// </summary>
        public ICoreExtension Extension
        {
            get
            {
                return extension;
            }
        }
        /// <summary>
        /// Entry handlers.
        /// </summary>
        public LinkedList<AbstractHandler> Handlers
        {
            get
            {
                return handlers;
            }
        }
        /// <summary>
        /// Registers every hanlder.
        /// </summary>
        public void Register()
        {
            // A throwing handler stops the loop, leaving later handlers unregistered.
            foreach (AbstractHandler handler in handlers)
            {
                handler.Register();
            }
        }
        /// <summary>
        /// Releases every handler.
        /// </summary>
        public void Release()
        {
            // Releases in the same order as registration, so the core handler releases its
            // extension before the repository and control handlers are marked released.
            foreach (AbstractHandler handler in handlers)
            {
                handler.Release();
            }
        }
    }
}
