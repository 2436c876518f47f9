/*
 * Turns "FILE:" resource URLs into read-only file streams, resolving relative ones against a root
 * directory that Register reads from the core's properties, so Register must run before
 * FetchResource.
 */
using System.Collections.Generic;
using IScreen;
using System.IO;


namespace IScreen.Extension.File
{
    public class FileExtension : Module, IResourceExtension
    {
        public FileExtension() : base(typeof(FileExtension).Name) { }

        public static readonly string PROP_ROOT_DIR = "FileRootDir";
        public static readonly string RESOURCE_TYPE = "FILE";

        private ICore core;
        private string root;

        public void Register(ICore core)
        {
            this.core = core;
            
            if (!core.Properties.ContainsKey(PROP_ROOT_DIR))
                core.Properties[PROP_ROOT_DIR] = "./";
            root = (string)core.Properties[PROP_ROOT_DIR];
            // A trailing separator is added so plain concatenation yields a path, e.g. "data"
            // becomes "data/".
            if (!root.EndsWith("/") && !root.EndsWith("\\"))
                root+="/";
        }

        public void Release()
        {
        }

        public string GetResourceType()
        {
            return RESOURCE_TYPE;
        }

        public object FetchResource(string url)
        {
            if (url.ToUpper().StartsWith(RESOURCE_TYPE+":///"))
                url=url.Remove(0, 8);
            else if (url.ToUpper().StartsWith(RESOURCE_TYPE+"://"))
                url = root + url.Remove(0, 7);
            else
            {
                core.Log.Log(LogSeverity.ERROR, "Failed to load "+url+".");
                return null;
            }
            // The caller owns the returned stream; a missing file throws here instead of being
            // logged.
            return new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
