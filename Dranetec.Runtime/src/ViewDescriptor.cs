/*
 * Holds what ViewUtils.ParseViewDescriptor reads from a view-descriptor XML file, together with
 * the descriptor's remote address and the path of its cached copy. Nothing is validated here:
 * every property is a plain settable field, and the three dictionaries start empty.
 */
using System;
using System.Collections.Generic;

namespace Dranetec.Runtime
{
    public class ViewDescriptor
    {
        private Uri m_LocalUri;
        private Uri m_RemoteUri;

        /// <summary>
        /// The parser sets this to "&lt;context&gt;@&lt;authority&gt;", for example "shop@srv", and
        /// ContextManager.CreateContext uses it as the registry key.
        /// </summary>
        private string m_ContextName;
        private string m_Authority;
        /// <summary>
        /// Defaults to "none" when the descriptor has no version element. It becomes the suffix of
        /// every cached file name for this view.
        /// </summary>
        private string m_Version;
        private string m_TypeName;

        private string m_XamlUrl;
        private string m_AssemblyName;
        /// <summary>
        /// Values are the attribute strings of the setting elements; ApplicationContext.Settings
        /// exposes this dictionary for the current view.
        /// </summary>
        private IDictionary<string, object> m_Settings;
        /// <summary>
        /// Only the keys matter here, such as "Views.dll", "Views.exe" or "Views.pdb"; the parser
        /// stores null for every value.
        /// </summary>
        private IDictionary<string, string> m_AssemblyNames;
        private IDictionary<string, string> m_DependencyNames;

        public ViewDescriptor()
        {
            m_Settings = new Dictionary<string, object>();
            m_AssemblyNames = new Dictionary<string, string>();
            m_DependencyNames = new Dictionary<string, string>();
        }

        public Uri LocalUri
        {
            get { return m_LocalUri; }
            set { m_LocalUri = value; }
        }

        public Uri RemoteUri
        {
            get { return m_RemoteUri; }
            set { m_RemoteUri = value; }
        }

        public string Authority
        {
            get { return m_Authority; }
            set { m_Authority = value; }
        }

        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        public string ContextName
        {
            get { return m_ContextName; }
            set { m_ContextName = value; }
        }

        public string TypeName
        {
            get { return m_TypeName; }
            set { m_TypeName = value; }
        }

        public string XamlUrl
        {
            get { return m_XamlUrl; }
            set { m_XamlUrl = value; }
        }

        public string AssemblyName
        {
            get { return m_AssemblyName; }
            set { m_AssemblyName = value; }
        }

        public IDictionary<string, string> AssemblyNames
        {
            get { return m_AssemblyNames; }
            set { m_AssemblyNames = value; }
        }

        public IDictionary<string, string> DependencyNames
        {
            get { return m_DependencyNames; }
            set { m_DependencyNames = value; }
        }

        public IDictionary<string, object> Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }
}
