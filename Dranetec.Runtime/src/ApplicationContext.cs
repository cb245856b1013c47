/*
 * Gives one named application context its own state bag, per-view data files and loaded
 * assemblies. Settings, the current request and all navigation are delegated to the shared
 * ContextManager. The history list and back/forward stacks come straight from the manager, so
 * every context built by the same manager sees and changes one navigation trail. The navigation
 * methods only forward their calls, and Redirect lets the manager's exception propagate to the
 * caller.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using Dranetec.Core;

namespace Dranetec.Runtime
{
    public class ApplicationContext : IApplicationContext
    {
        private string m_Name;
        private ContextManager m_ContextManager;
        private IDictionary<string, object> m_ApplicationState;
        private IDictionary<string, IApplicationData> m_ApplicationData;
        /// <summary>
        /// Keyed by the descriptor's assembly file name, such as "Views.dll", as
        /// ViewUtils.LoadViewDependencies fills it, so a context holds at most one assembly per
        /// name.
        /// </summary>
        private IDictionary<string, Assembly> m_Assemblies;
        
        public ApplicationContext(ContextManager contextManager, string contextName)
        {
            m_Name = contextName;
            m_ContextManager = contextManager;

            m_Assemblies = new Dictionary<string, Assembly>();
            m_ApplicationState = new Dictionary<string, object>();
            // The data dictionary is built after m_Name is assigned because
            // ApplicationDataDictionary copies Name in its constructor; built earlier, it would
            // put a null name into every data file path.
            m_ApplicationData = new ApplicationDataDictionary(this);
        }

        public string Name
        {
            get { return m_Name; }
            // Renaming the context later does not change the file suffix the data dictionary has
            // already captured.
            set { m_Name = value; }
        }

        public ContextManager ContextManager
        {
            get { return m_ContextManager; }
            set { m_ContextManager = value; }
        }

        public IDictionary<string, Assembly> Assemblies
        {
            get { return m_Assemblies; }
            set { m_Assemblies = value; }
        }

        public IDictionary<string, object> Settings
        {
            // Reads whichever descriptor the manager holds now, not one stored with this context;
            // before a descriptor is set, this throws NullReferenceException.
            get { return m_ContextManager.CurrentViewDescriptor.Settings; }
        }

        public IDictionary<string, object> State
        {
            get { return m_ApplicationState; }
            set { m_ApplicationState = value; }
        }

        public IDictionary<string, IApplicationData> Data
        {
            get { return m_ApplicationData; }
            set { m_ApplicationData = value; }
        }

        public IApplicationRequest Request
        {
            get { return m_ContextManager.ApplicationRequest; }
            set { m_ContextManager.ApplicationRequest = value; }
        }

        public object this[string key]
        {
            get
            {
                // Unlike reading State directly, a missing key yields null instead of
                // KeyNotFoundException, so a stored null and an absent key look the same.
                if (m_ApplicationState.ContainsKey(key))
                    return m_ApplicationState[key];
                return null;
            }
            set
            {
                m_ApplicationState[key] = value;
            }
        }

        public ViewDescriptor ViewDescriptor
        {
            get { return m_ContextManager.CurrentViewDescriptor; }
        }

        public IList<Uri> UriHistory
        {
            get { return m_ContextManager.UriHistory; }
        }

        public Stack<Uri> UriBackwards
        {
            get { return m_ContextManager.UriBackwards; }
        }

        public Stack<Uri> UriForwards
        {
            get { return m_ContextManager.UriForwards; }
        }

        public void Navigate(string request)
        {
            m_ContextManager.Navigate(request);
        }

        public void Update(string request)
        {
            m_ContextManager.Update(request);
        }

        public void GoHome()
        {
            m_ContextManager.GoHome();
        }

        public void GoBack()
        {
            m_ContextManager.GoBack();
        }

        public void GoForward()
        {
            m_ContextManager.GoForward();
        }

        public void Redirect(string uri)
        {
            m_ContextManager.Redirect(uri);
        }
    }
}
