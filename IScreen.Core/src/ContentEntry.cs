using IScreen.Extension;

namespace IScreen
{
    /// <summary>
    /// Content entry for the core. This is the empty content 
    /// pattern from the extension model.
    /// </summary>
    internal class ContentEntry
    {
        private string url;
        private string type;
        private IContentExtension extension;
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="extension">Content extension.</param>
        /// <param name="type">Content type.</param>
        /// <param name="url">Content url.</param>
        public ContentEntry(IContentExtension extension, string type, string url)
        {
            // Extension and type are fixed for the life of the entry; only the url changes when
            // the same extension updates the panel.
            this.extension = extension;
            this.type = type;
            this.url = url;
        }
        /// <summary>
        /// Content extension.
        /// </summary>
        public IContentExtension Extension
        {
            get
            {
                return extension;
            }
        }
        /// <summary>
        /// Content url.
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
            // Set after a successful in-place update so a later hide event reports the current
            // url.
            set
            {
                url = value;
            }
        }
        /// <summary>
        /// Content type.
        /// </summary>
        public string Type
        {
            get
            {
                return type;
            }
        }
    }
}
