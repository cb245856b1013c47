/*
 * Keeps the navigation state that all application contexts share: the current request, view and
 * view descriptor, a most-recent-first history list, back and forward stacks, and a registry of
 * contexts by name. Navigate and Update push the current location onto the back stack, clear the
 * forward stack, change the location, move it to the front of the history and ask DranetecRuntime
 * to show m_ApplicationView. GoBack and GoForward move locations between the two stacks and reload
 * the view without touching the history.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;

using log4net;

using Dranetec.Core;

namespace Dranetec.Runtime
{
    public class ContextManager
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IList<Uri> m_UriHistory;
        private Stack<Uri> m_UriForwards;
        private Stack<Uri> m_UriBackwards;
        private ViewDescriptor m_ViewDescriptor;
        private Form m_ApplicationView;
        private IApplicationRequest m_ApplicationRequest;
        private ApplicationContext m_CurrentContext;
        private DranetecRuntime m_DranetecRuntime;
        private IDictionary<string, IApplicationContext> m_ApplicationContexts;

        public ContextManager(DranetecRuntime dranetecRuntime)
        {
            m_DranetecRuntime = dranetecRuntime;
            m_UriHistory = new List<Uri>();
            m_UriForwards = new Stack<Uri>();
            m_UriBackwards = new Stack<Uri>();
            m_ApplicationRequest = new ApplicationRequest(null, null);
            m_ApplicationContexts = new Dictionary<string, IApplicationContext>();

            // This runs after m_ApplicationContexts is created because CreateRootContext registers
            // the root context into it.
            m_CurrentContext = CreateRootContext();
        }

        public ApplicationContext CurrentContext
        {
            get { return m_CurrentContext; }
            set { m_CurrentContext = value; }
        }

        public Form CurrentView
        {
            get { return m_ApplicationView; }
            set { m_ApplicationView = value; }
        }

        public ViewDescriptor CurrentViewDescriptor
        {
            get { return m_ViewDescriptor; }
            set { m_ViewDescriptor = value; }
        }

        public DranetecRuntime DranetecRuntime
        {
            get { return m_DranetecRuntime; }
        }

        public IList<Uri> UriHistory
        {
            get { return m_UriHistory; }
        }

        public Stack<Uri> UriBackwards
        {
            get { return m_UriBackwards; }
        }

        public Stack<Uri> UriForwards
        {
            get { return m_UriForwards; }
        }

        public IDictionary<string, IApplicationContext> ApplicationContexts
        {
            get { return m_ApplicationContexts; }
        }

        public IApplicationRequest ApplicationRequest
        {
            get { return m_ApplicationRequest; }
            set { m_ApplicationRequest = value; }
        }

        public ApplicationContext GetContext(string contextName)
        {
            ApplicationContext applicationContext = null;

            if (m_ApplicationContexts.ContainsKey(contextName))
                applicationContext = m_ApplicationContexts[contextName] as ApplicationContext;

            return applicationContext;
        }

        private ApplicationContext CreateRootContext()
        {
            ApplicationContext applicationContext = new ApplicationContext(this, AppConstants.ROOT_CONTEXT);
            m_ApplicationContexts.Add(applicationContext.Name, applicationContext);
            m_Logger.Debug("Application context " + applicationContext.Name + " created");

            return applicationContext;
        }

        public ApplicationContext CreateContext(ViewDescriptor viewDescriptor)
        {
            // Create the new view context
            ApplicationContext applicationContext = new ApplicationContext(this, viewDescriptor.ContextName);
            // Dictionary.Add throws ArgumentException when a context with the same name is already
            // registered, for example when the same view descriptor's context is created twice.
            m_ApplicationContexts.Add(applicationContext.Name, applicationContext);
            m_Logger.Debug("Application context " + applicationContext.Name + " created");

            return applicationContext;
        }

        public void Navigate(string request)
        {
            // Captured before loading. It is pushed onto the back stack only when it is non-null
            // and its string form differs from the request string, so reloading the same URI adds
            // no back step.
            Uri currentRequest = m_ApplicationRequest.Location;

            // Don't add twice the same URI within the trail
            if (currentRequest != null && request != currentRequest.ToString())
                m_UriBackwards.Push(currentRequest);

            // Clear the forward navigation queue
            m_UriForwards.Clear();

            // Load the requested view
            m_DranetecRuntime.LoadView(request);

            // Update the URI history
            currentRequest = m_ApplicationRequest.Location;
            // Move to front without duplicates: with history [B, A], arriving at A gives [A, B].
            // Location is read again after loading so that the history records whatever location
            // the request holds now.
            if (m_UriHistory.Contains(currentRequest))
                m_UriHistory.Remove(currentRequest);
            m_UriHistory.Insert(0, currentRequest);

            // Display the new view
            m_DranetecRuntime.ActivateView(m_ApplicationView);
        }

        /// <summary>
        /// Changes the location inside the current view without loading a new one. A request string
        /// ending in "xml" is handed to Navigate instead, which loads a new view descriptor.
        /// </summary>
        public void Update(string request)
        {
            Uri currentRequest = m_ApplicationRequest.Location;

            // If the request targets a view-descriptor, navigate to it
            if (request.EndsWith("xml"))
            {
                Navigate(request);
                return;
            }

            // Don't add twice the same URI within the trail
            if (currentRequest != null && request != currentRequest.ToString())
                m_UriBackwards.Push(currentRequest);

            // Clear the forward navigation queue
            m_UriForwards.Clear();

            // Load the requested view
            m_CurrentContext.Request.Referer = currentRequest;
            // Goes through CurrentContext.Request, which returns that context's
            // ContextManager.ApplicationRequest, so this normally updates the same
            // m_ApplicationRequest that the history step reads back. new Uri throws
            // UriFormatException for a relative string.
            m_CurrentContext.Request.Location = new Uri(request);

            // Update the URI history
            currentRequest = m_ApplicationRequest.Location;
            if (m_UriHistory.Contains(currentRequest))
                m_UriHistory.Remove(currentRequest);
            m_UriHistory.Insert(0, currentRequest);

            // Display the new view
            m_DranetecRuntime.ActivateView(m_ApplicationView);
        }

        public void GoHome()
        {
            // Display the startup page
            Navigate(DranetecRuntime.GetAppSetting(AppConstants.STARTUP_URL_PARAM));
        }

        /// <summary>
        /// Does nothing when the back stack is empty. The current location goes onto the forward
        /// stack before the pop, so GoForward can return to it; the history list stays as it is.
        /// </summary>
        public void GoBack()
        {
            if (m_UriBackwards.Count > 0)
            {
                m_UriForwards.Push(m_ApplicationRequest.Location);
                Uri requestedUri = m_UriBackwards.Pop();

                m_DranetecRuntime.LoadView(requestedUri.ToString());
                m_DranetecRuntime.ActivateView(m_ApplicationView);
            }
        }

        public void GoForward()
        {
            if (m_UriForwards.Count > 0)
            {
                m_UriBackwards.Push(m_ApplicationRequest.Location);
                Uri requestedUri = m_UriForwards.Pop();

                m_DranetecRuntime.LoadView(requestedUri.ToString());
                m_DranetecRuntime.ActivateView(m_ApplicationView);
            }
        }

        public void Redirect(string uri)
        {
            // Never returns normally; redirection is signalled by throwing
            // ViewRedirectionException, which carries the target uri.
            throw new ViewRedirectionException(uri);
        }
    }
}
