using IScreen.Event;
using IScreen.Extension;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IScreen
{
    /// <summary>
    /// The core system of the IScreen platform. This provides all of the 
    /// interface extension proper resource and content extensions are 
    /// mean to extend.
    /// </summary>
    public class CoreSystem : Module
    {
        /// <summary>
        /// Created in the constructor before any other member runs, so every method can log without
        /// a null check.
        /// </summary>
        private CoreLog log;
        private Form form;
        private Dictionary<string, object> properties = new Dictionary<string, object>();
        private Dictionary<string, Panel> panels = new Dictionary<string, Panel>();
        private Dictionary<string, ContentEntry> contents = new Dictionary<string, ContentEntry>();
        /// <summary>
        /// Keyed by the loaded assembly; an assembly only gets an entry when at least one of its
        /// extensions loaded, so an empty list is never stored.
        /// </summary>
        private Dictionary<Assembly, 
            LinkedList<CoreEntry>> extensions = 
            new Dictionary<Assembly,LinkedList<CoreEntry>>();
        /// <summary>
        /// Property key for the extension directory. 
        /// </summary>
        public static readonly string CORE_SYSTEM_DIR = "CoreSystemDir";
        /// <summary>
        /// Default contructor, initialized the core system with arguments 
        /// necessaire to access some of the core systems services.
        /// </summary>
        /// <param name="form">
        /// The master form. This is the m-to-n proxy in WinForm's GUI
        /// infrastructure
        /// </param>
        /// <param name="properties">
        /// The core properties.
        /// </param>
        public CoreSystem(Form form, Dictionary<string, object> properties) 
            : base(typeof(CoreSystem).Name)
        {
            // The caller's dictionary is kept, not copied, so writes made through Properties,
            // including the default directory below, are visible to the caller.
            this.properties = properties;
            this.form = form;
            // CoreLog reads its severity, trace flag and file name from Properties, so those keys
            // must be set before this line and properties must be assigned first.
            this.log = new CoreLog(this);
            this.log.Log(this, LogSeverity.INFO, "Core initialized.");
        }
        /// <summary>
        /// Property's exposed for extensions to play with.
        /// </summary>
        public Dictionary<string, object> Properties
        {
           get
            {
                return properties;
            }
        }
        /// <summary>
        /// Adds a panel to the core system content panel list.
        /// </summary>
        /// <param name="key">Panel key to add.</param>
        /// <param name="panel">Panel to add.</param>
        public void AddPanel(string key, Panel panel)
        {
            panels.Add(key, panel);
            log.Log(this, LogSeverity.INFO, "Panel " + key + " added.");
        }
        /// <summary>
        /// Removes a panel from the core system content panel list.
        /// </summary>
        /// <param name="key">Key of the panel to remove.</param>
        public void RemovePanel(string key)
        {
           panels.Remove(key);
           log.Log(this, LogSeverity.INFO, "Panel " + key + " removed.");
        }
        /// <summary>
        /// Lists available content panels.
        /// </summary>
        /// <returns></returns>
        public LinkedList<string> GetPanels()
        {
            LinkedList<string> result = new LinkedList<string>();
            foreach (String panel in panels.Keys)
            {
                result.AddLast(panel);
            }
            return result;
        }
        /// <summary>
        /// Searches for and load extensions.
        /// </summary>
        public void LoadExtensions()
        {
            // Get extension directory and verify that it exist 
            // User could externally remove and update it.
            
            if(!properties.ContainsKey(CORE_SYSTEM_DIR)) {
                // Without this key the folder defaults to the current working directory, and the
                // default is written back into the shared properties.
                properties[CORE_SYSTEM_DIR] = ".";
            }
            string dir = (string) properties[CORE_SYSTEM_DIR];
            log.Log(this, LogSeverity.INFO, "Loading extensions from \"" + dir + "\".");
            if (Directory.Exists(dir))
            {
                // Create extension formatted and group list of extensions.
                LinkedList<ICoreExtension> loaded = new LinkedList<ICoreExtension>();
                DirectoryInfo info = new DirectoryInfo(dir);
                // Only files matching this name pattern are considered; other DLLs in the folder
                // are ignored.
                FileInfo[] files = info.GetFiles("IScreen.Extension.*.dll");
                // For each extension library (assemply)
                for (int i = 0; i < files.Length; i++)
                {
                    Assembly assembly = null;
                    // Load
                    try
                    {
                        // LoadFrom returns the same Assembly for a file already loaded, so the
                        // ContainsKey check below skips libraries registered on an earlier call.
                        assembly = Assembly.LoadFrom(files[i].FullName);
                        // Verify extension has not been previously added
                        if (!extensions.ContainsKey(assembly))
                        {
                            // Create file scoped entry list.
                            LinkedList<CoreEntry> list = new LinkedList<CoreEntry>();
                            // For each type in extension library.
                            foreach (Type type in assembly.GetTypes())
                            {
                                // Verify we have a concret implementation.
                                if (typeof(ICoreExtension).IsAssignableFrom(type)
                                    && !type.IsAbstract && !type.IsInterface)
                                {
                                    // A failure in one extension type is logged and skipped so the
                                    // remaining types in the same assembly still load.
                                    try
                                    {
                                        log.Log(this, LogSeverity.INFO, "Loading extension " + type.Name + ".");
                                        ICoreExtension extension = (ICoreExtension)Activator.CreateInstance(type);
                                        // We have a viable candidate.
                                        CoreEntry entry = new CoreEntry(extension);
                                        // Create basic core system handler
                                        CoreHandler handler = new CoreHandler(this, extension);
                                        // The core handler goes first so that extension.Register
                                        // sees its core before SetRepository or SetControl are
                                        // called.
                                        entry.Handlers.AddLast(handler);
                                        // Register repository when available
                                        if (extension is IRepositoryExtension)
                                        {
                                            IRepositoryExtension rex = (IRepositoryExtension)extension;
                                            RepositoryHandler rh = new RepositoryHandler(this, rex);
                                            entry.Handlers.AddLast(rh);
                                        }
                                        // Register control when available
                                        if (extension is IControlExtension)
                                        {
                                            IControlExtension cex = (IControlExtension)extension;
                                            ControlHandler ch = new ControlHandler(this, cex);
                                            entry.Handlers.AddLast(ch);
                                        }
                                        // Cue extension in and register entry.
                                        entry.Register();
                                        list.AddLast(entry);
                                        // Initialization goes onto form startup since form is not initialized yet.
                                        loaded.AddLast(extension);
                                        log.Log(this, LogSeverity.INFO, "Successfully loaded extension.");
                                    }
                                    catch (Exception e)
                                    {
                                        log.Log(this, LogSeverity.ERROR, "Error while loading extension.");
                                        log.Log(this, LogSeverity.ERROR, e);
                                    }
                                }
                            }
                            // Add assembly extensions to registry
                            if (list.Count > 0)
                            {
                                extensions.Add(assembly, list);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A bad library, including one whose GetTypes throws, is logged and
                        // skipped so the other files are still tried.
                        log.Log(this, LogSeverity.ERROR, "Error while loading assembly: " + files[i].FullName);
                        log.Log(this, LogSeverity.ERROR, e);
                    }
                }
                // Fire load event.
                if (loaded.Count > 0)
                {
                    ICoreExtension[] loadedArray = new ICoreExtension[loaded.Count];
                    int c = 0;
                    foreach (ICoreExtension extension in loaded)
                    {
                        loadedArray[c++] = extension;
                    }
                    LoaderEventArgs args = new LoaderEventArgs(LoaderType.Load, loadedArray);
                    HandleEvent(this, args);
                }
            }
        }
        /// <summary>
        /// Unloads an extension by its assembly reference.
        /// </summary>
        /// <param name="assembly">Assembly to unload.</param>
        public void UnloadExtension(Assembly assembly)
        {
            if (extensions.ContainsKey(assembly))
            {
                // Get list of core entries.
                LinkedList<CoreEntry> entries = extensions[assembly];
                // Get array for event fireing.
                ICoreExtension[] unloaded = new ICoreExtension[entries.Count];
                int c = 0;
                // Iterate entries.
                foreach (CoreEntry entry in entries)
                {
                    // Insert into event fire array.
                    unloaded[c++] = entry.Extension;
                    // Verify content extension and hide all of its contents. 
                    if (entry.Extension is IContentExtension)
                    {
                        IContentExtension cex = (IContentExtension)entry.Extension;
                        // An extension holds at most one panel at a time, as ShowContent keeps it
                        // so, so the search stops at the first match; breaking also avoids
                        // iterating contents after HideContent has removed a key from it.
                        foreach (String panel in contents.Keys)
                        {
                            ContentEntry content = contents[panel];
                            if (entry != null && content.Extension == cex)
                            {
                                HideContent(panel);
                                break;
                            }
                        }
                    }
                }
                // Fire unload event.
                HandleEvent(this, new LoaderEventArgs(LoaderType.Unload, unloaded));
                // Release extension entries.
                foreach (CoreEntry entry in entries)
                {
                    entry.Release();
                }
                // Remove from registry.
                extensions.Remove(assembly);
            }
        }

        /// <summary>
        /// Lists available extensions.
        /// </summary>
        /// <returns>A list of extensions.</returns>
        public LinkedList<Assembly> GetExtensions()
        {
            LinkedList<Assembly> result = new LinkedList<Assembly>();
            foreach (Assembly assembly in extensions.Keys)
            {
                result.AddLast(assembly);
            }
            return result;
        }
        /// <summary>
        /// Fetches a resource from a resource type and a resource url.
        /// </summary>
        /// <param name="type">Resource type to fetch from.</param>
        /// <param name="url">Resource url to fetch.</param>
        /// <returns></returns>
        public object FetchResource(String type, String url)
        {
            // The resource event is raised before any lookup, so it fires even when no extension
            // handles the type.
            HandleEvent(this, new ResourceEventArgs(url));
            // Find all resource extensions and iterate
            foreach (LinkedList<CoreEntry> entries in extensions.Values)
            {
                foreach (CoreEntry entry in entries)
                {
                    if (entry.Extension is IResourceExtension)
                    {
                        try
                        {
                            IResourceExtension rex = (IResourceExtension)entry.Extension;
                            if (type.Equals(rex.GetResourceType(), StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    return rex.FetchResource(url);
                                }
                                catch (Exception e)
                                {
                                    log.Log(this, LogSeverity.ERROR, "Could not retrieve resource.");
                                    log.Log(this, LogSeverity.ERROR, e);
                                }
                            }
                            
                        }
                        catch (Exception e)
                        {
                            log.Log(this, LogSeverity.ERROR, "Could not retrieve resource type.");
                            log.Log(this, LogSeverity.ERROR, e);
                        }
                    }
                }
            }
            log.Log(this, LogSeverity.INFO, "Could not find working resource extension for type " + type + ".");
            // Null means no extension of this type exists or every matching one failed.
            return null;
        }
        /// <summary>
        /// Shows content on a type and an url.
        /// </summary>
        /// <param name="id">Content panel to use.</param>
        /// <param name="type">Content type to use.</param>
        /// <param name="url">Content url to display.</param>
        public void ShowContent(String id, String type, String url)
        {
            // Only panels added through AddPanel can receive content.
            if (!panels.ContainsKey(id))
            {
                log.Log(this, LogSeverity.ERROR, 
                    "Received show content request for non existent panel " + id + ".");
                return;
            }
            // Find all content extensions and iterate
            foreach (LinkedList<CoreEntry> entries in extensions.Values)
            {
                foreach (CoreEntry entry in entries)
                {
                    if (entry.Extension is IContentExtension)
                    {
                        try
                        {
                            IContentExtension cex = (IContentExtension)entry.Extension;
                            if (type.Equals(cex.GetContentType(), StringComparison.OrdinalIgnoreCase))
                            {
                                // When the panel already shows content from the same extension, it
                                // is updated in place and the search ends whether or not the
                                // update succeeds.
                                if (contents.ContainsKey(id))
                                {
                                    // Verify we can do an update
                                    ContentEntry ce = contents[id];
                                    if (ce.Extension == cex)
                                    {
                                        try
                                        {
                                            cex.UpdateContent(url);
                                            ce.Url = url;
                                            HandleEvent(this, 
                                                new DisplayEventArgs(DisplayType.SHOW, id, type, url));
                                            return;
                                        }
                                        catch (Exception e)
                                        {
                                            log.Log(this, LogSeverity.ERROR, "Could not update content.");
                                            log.Log(this, LogSeverity.ERROR, e);
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        // A different extension held the panel, so it is hidden
                                        // before the new one takes over.
                                        HideContent(id);
                                    }
                                }
                                // Verify extension is not used elsewhere.
                                foreach (String panel in contents.Keys)
                                {
                                    ContentEntry ce = contents[panel];
                                    if (entry != null && ce.Extension == cex)
                                    {
                                        HideContent(panel);
                                        break;
                                    }
                                }
                                try
                                {
                                    cex.ShowContent(panels[id], url);
                                    // No useful extension exist, create a new ContentEntry; only
                                    // content that was shown is recorded.
                                    contents[id] = new ContentEntry(cex, type, url);
                                    HandleEvent(this, new DisplayEventArgs(DisplayType.SHOW, id, type, url));
                                    return;
                                }
                                catch (Exception e)
                                {
                                    log.Log(this, LogSeverity.ERROR, "Could not show content.");
                                    log.Log(this, LogSeverity.ERROR, e);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            log.Log(this, LogSeverity.ERROR, "Could not retrieve content type.");
                            log.Log(this, LogSeverity.ERROR, e);
                        }
                    }
                }
            }
            log.Log(this, LogSeverity.INFO, "Could not find working content extension for type " + type + ".");
        }
        /// <summary>
        /// Hides current content.
        /// </summary>
        /// <param name="id">Content panel to hide.</param>
        public void HideContent(String id)
        {
            // Hiding a panel with no content is a no-op.
            if (contents.ContainsKey(id))
            {
                ContentEntry ce = contents[id];
                try
                {
                    // The hide event fires before the extension hides; if HideContent throws, the
                    // entry is not removed and stays recorded.
                    HandleEvent(this, 
                        new DisplayEventArgs(DisplayType.HIDE, id, ce.Type, ce.Url));
                    ce.Extension.HideContent();
                    contents.Remove(id);
                }
                catch (Exception e)
                {
                    log.Log(this, LogSeverity.ERROR, "Could not hide content.");
                    log.Log(this, LogSeverity.ERROR, e);
                }
            }
        }
        /// <summary>
        /// Handles inter-extension event logic.
        /// </summary>
        /// <param name="source">Source of event.</param>
        /// <param name="args">Event arguments.</param>
        public void HandleEvent(IModule source, ModuleEventArgs args)
        {
            // Events are delivered synchronously on the caller's thread to every subscriber,
            // including the core handler of each registered extension.
            log.Log(this, LogSeverity.DEBUG,
                "Event issued from " + source.Name + ". \r\n" + args.ToString());
            // Look for an event sink
            if (OnEvent != null)
            {
                OnEvent(source, args);
            }
        }
        /// <summary>
        /// External event handling interface.
        /// </summary>
        public event ModuleEventHandler OnEvent;
        /// <summary>
        /// Core log exposed for extensions to use.
        /// </summary>
        public CoreLog Log
        {
            get
            {
                return log;
            }
        }
        /// <summary>
        /// Gets the master form, should be used with care.
        /// </summary>
        public Form Form
        {
            get
            {
                return form;
            }
        }
        /// <summary>
        /// Disposes the core system.
        /// </summary>
        public void Dispose()
        {
            // A copy of the keys is taken because UnloadExtension removes from the dictionary,
            // which cannot be modified while enumerated.
            LinkedList<Assembly> list = GetExtensions();
            foreach (Assembly assembly in list)
            {
                UnloadExtension(assembly);
            }
            // The log closes last so unload messages are still written.
            log.Close();
        }
    }
}
