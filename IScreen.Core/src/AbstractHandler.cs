/*
 * Wraps one loaded extension in handlers, one per capability, that forward its calls into
 * CoreSystem only while the shared registered flag is set. Otherwise each guarded call logs an
 * error against the extension and returns null or does nothing. Register must come before use:
 * CoreHandler builds the extension's log wrapper, subscribes to core events and then hands itself
 * to the extension. Release undoes these steps and clears the flag last.
 */
using IScreen.Extension;
using System;

namespace IScreen
{
    /// <summary>
    /// An handler, providing a block.
    /// </summary>
    internal abstract class AbstractHandler
    {
        protected CoreSystem core;
        /// <summary>
        /// Read by every guarded method in the subclasses. Only Register and Release change it.
        /// </summary>
        protected bool registered;
        protected AbstractHandler(CoreSystem core)
        {
            this.core = core;
        }
        public virtual void Register()
        {
            registered = true;
        }
        public virtual void Release()
        {
            registered = false;
        }
    }
    /// <summary>
    /// Core block handler.
    /// </summary>
    internal class CoreHandler : AbstractHandler, ICore, IModule
    {
        private ICoreExtension extension;
        public CoreHandler(CoreSystem core, ICoreExtension extension) : base(core)
        {
            this.extension = extension;
        }
        /// <summary>
        /// BeginInvoke queues d on the core form's UI thread and returns at once. A null result
        /// means the handler is not registered, so callers must check it before calling EndInvoke.
        /// </summary>
        public System.IAsyncResult RunAsync(Delegate d, object[] args)
        {
            if (registered)
            {
                return core.Form.BeginInvoke(d, args);
            }
            core.Log.Log(extension, LogSeverity.ERROR, 
                "Received run async without registration.");
            return null;
        }
        public System.IAsyncResult RunAsync(Delegate d)
        {
            if (registered)
            {
                return core.Form.BeginInvoke(d);
            }
            core.Log.Log(extension, LogSeverity.ERROR,
                "Received run async without registration.");
            return null;
        }
        /// <summary>
        /// Invoke blocks the calling thread until d has finished on the form's thread.
        /// </summary>
        public void RunSync(Delegate d)
        {
            if (registered)
            {
                core.Form.Invoke(d);
            }
            else
            {
                core.Log.Log(extension, LogSeverity.ERROR,
                    "Received run sync without registration.");
            }
        }
        public void RunSync(Delegate d, object[] args)
        {
            if (registered)
            {
                core.Form.Invoke(d, args);
            }
            else
            {
                core.Log.Log(extension, LogSeverity.ERROR,
                    "Received run sync without registration.");
            }
        }
        public event IScreen.Event.ModuleEventHandler OnEvent;
        public string Name
        {
            get 
            {
                return core.Name;
            }
        }
        /// <summary>
        /// Stays null until Register runs, so Log returns null before then.
        /// </summary>
        private LogHandler log;
        public ILog Log
        {
            get 
            {
                return log;
            }
        }
        public System.Collections.Generic.Dictionary<string, object> Properties
        {
            get 
            {
                return core.Properties;
            }
        }
        /// <summary>
        /// The flag and the log are set up before extension.Register, so the extension can already
        /// log and call back into this handler during its own registration.
        /// </summary>
        public override void Register()
        {
            base.Register();
            log = new LogHandler(core.Log, extension);
            core.OnEvent += DeliverEvent;
            extension.Register(this);
        }
        public override void Release()
        {
            // Unsubscribing first means no core event reaches the extension while it is being
            // released.
            core.OnEvent -= DeliverEvent;
            log.Close();
            extension.Release();
            base.Release();
        }
        /// <summary>
        /// Checks registration first, then null args. A valid event goes to core.HandleEvent with
        /// this extension as the source, and the core raises it to every subscribed CoreHandler.
        /// </summary>
        public void FireEvent(IScreen.Event.ModuleEventArgs args)
        {
            if (!registered)
            {
                core.Log.Log(extension, LogSeverity.ERROR,
                    "Received fire event without registration.");
            }
            else if (args == null)
            {
                core.Log.Log(extension, LogSeverity.ERROR, 
                    "Received an empty event invocation.");
            }
            else
            {
                core.HandleEvent(extension, args);
            }
        }
        private void DeliverEvent(IModule source, IScreen.Event.ModuleEventArgs  args)
        {
            // Drops events whose source is this extension, so an extension never receives its own
            // fired events. Events raised by the core itself have the core as source and are
            // delivered.
            if (source != extension && OnEvent != null)
            {
                OnEvent(source, args);
            }
        }
    }
    /// <summary>
    /// The control block handler.
    /// </summary>
    internal class ControlHandler : AbstractHandler, IControl
    {
        private IControlExtension extension;
        public ControlHandler(CoreSystem core, IControlExtension extension) :
            base(core)
        {
            this.extension = extension;
        }
        /// <summary>
        /// id and type are required, but url may be null and is passed on unchanged.
        /// </summary>
        public void ShowContent(string id, string type, string url)
        {
            if (registered)
            {
                if (id == null)
                {
                    core.Log.Log(extension, LogSeverity.ERROR, 
                        "Received show content request without id.");
                    return;
                }
                if (type == null)
                {
                    core.Log.Log(extension, LogSeverity.ERROR, 
                        "Received show content request without type.");
                    return;
                }
                core.ShowContent(id, type, url);
            }
            else
            {
                core.Log.Log(extension, LogSeverity.ERROR, 
                    "Received show content request after removal.");
            }
        }

        public void HideContent(string id)
        {
            if (registered)
            {
                if (id == null)
                {
                    core.Log.Log(extension, LogSeverity.ERROR, 
                        "Received hide content request without id.");
                    return;
                }
                core.HideContent(id);
            }
            else
            {
                core.Log.Log(extension, LogSeverity.ERROR, 
                    "Received hide content request after removal.");
            }
        }
        /// <summary>
        /// Only the base Release is inherited, so releasing this handler just clears the flag.
        /// </summary>
        public override void Register()
        {
            base.Register();
            extension.SetControl(this);
        }
    }
    /// <summary>
    /// The repository block handler.
    /// </summary>
    internal class RepositoryHandler : AbstractHandler, IRepository
    {
        private IRepositoryExtension extension;
        public RepositoryHandler(CoreSystem core, IRepositoryExtension extension)
            : base(core)
        {
            this.extension = extension;
        }

        public object FetchResource(string url)
        {
            if (registered)
            {
                if (url == null)
                {
                    core.Log.Log(extension, LogSeverity.ERROR, 
                        "Received fetch resource request without url.");
                }
                else
                {
                    String[] result = url.Split(':');
                    if (result.Length < 2)
                    {
                        core.Log.Log(extension, LogSeverity.ERROR, 
                            "Received fetch resource request with malformed url.");
                    }
                    else
                    {
                        return core.FetchResource(result[0], url);
                    }
                }
            }
            else
            {
                core.Log.Log(extension, LogSeverity.ERROR, 
                    "Received fetch resource request after removal.");
            }
            // Every failure path, whether unregistered, null url or malformed url, ends here with
            // null.
            return null;
        }
        public override void Register()
        {
            base.Register();
            extension.SetRepository(this);
        }
    }
}
