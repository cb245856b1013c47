/*
 * Boots a WinForms browser for view descriptors and HTML pages. Init builds a runtime, whose
 * constructor fills the static fields that GetAppSetting and the directory getters read. Startup
 * then runs Initialize, blocks in Application.Run on the reflected main form, and calls Shutdown
 * once that form closes. When the main form loads, the first ContextManager is created and
 * LoadView opens the startup URI. LoadView swaps the new view into the current manager, sends
 * unload and load notifications, and puts the previous state back when loading fails.
 */
using System;

using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using log4net;
using log4net.Config;

using Dranetec.Core;

namespace Dranetec.Runtime
{
	public class DranetecRuntime
	{
		// A logger instance for this class
		static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// Filled by the constructor, so a runtime instance must exist before GetAppSetting is
		/// called.
		/// </summary>
		private static string[]	m_CommandLineArgs;

		private static string m_BaseDirectory;
		private static string m_CacheDirectory;
		private static string m_DataDirectory;

		/// <summary>
		/// Set by Shutdown; once it is true, LoadView stops following redirects.
		/// </summary>
		private bool m_IsShuttingDown;

		/// <summary>
		/// The reflected main form, also cast to Form for Application.Run, dialog ownership and
		/// disposal.
		/// </summary>
		private IViewActivator			m_ViewActivator;

		private ContextManager m_CurrentContextManager;
		private IList<ContextManager> m_ContextManagers;
		
		public DranetecRuntime() 
		{
			m_IsShuttingDown = false;
			
			m_CommandLineArgs = Environment.GetCommandLineArgs();
			
			// Set base directory 
			m_BaseDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName;
			
			// Set cache folder path
			m_CacheDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Dranetec/cache";
			
			// Set data folder path
			m_DataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Dranetec/data";
			
			m_ContextManagers = new List<ContextManager>();
		}
		
		public static void Init() 
		{
			new DranetecRuntime().Startup();
		}
		
		/// <summary>
		/// Starts from the config value, with a default URL for startup, then scans the arguments
		/// after the program path. A matching '-name' flag gives "true", compared after lowercasing
		/// the argument. For startup, the first argument without a dash wins. Unset values become
		/// "false". Example: app.exe -nomenu page.xml gives nomenu = "true" and startup =
		/// "page.xml".
		/// </summary>
		public static string GetAppSetting(string name) 
		{
			string result = ConfigurationSettings.AppSettings[name];
			
			if (name == AppConstants.STARTUP_URL_PARAM && result == null) result = "http://www.browser-home.example";
			
			for (int i = 1; i < m_CommandLineArgs.Length; i ++)
			{
				string arg = m_CommandLineArgs[i];
				
				if (arg.StartsWith("-")) 
				{
					if (arg.ToLower() == "-" + name) 
					{
						result = "true";
						
						break;
					}
				} 
				else 
				{
					if (name == AppConstants.STARTUP_URL_PARAM) 
					{
						result = arg;
						
						break;
					}
				}
			}
			
			if (result == null) result = "false";

			return result;
		}
		
		public ContextManager CurrentContextManager
		{
			get { return m_CurrentContextManager; }
			set { m_CurrentContextManager = value; }
		}
		
		public IList<ContextManager> ContextManagers
		{
			get { return m_ContextManagers; }
		}
		
		internal IViewActivator ViewActivator
		{
			get { return m_ViewActivator; }
		}
		
		/// <summary>
		/// Application.Run blocks until the main form closes, so Shutdown runs only after the
		/// message loop ends.
		/// </summary>
		private void Startup() 
		{
			Initialize();

			// GO AHEAD
			Application.Run(m_ViewActivator as Form);
			
			Shutdown();
		}
		
		// Everything the program sets up before it runs the main form
		internal void Initialize() 
		{
			XmlConfigurator.Configure(); 
			
			m_Logger.Info("Initializing dranetec runtime");
			
			// Initializes WinForms handlers
			Application.EnableVisualStyles();
			// With CatchException, UI-thread exceptions go to OnThreadException and show the error
			// dialog instead of ending the process.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
			
			// Initializes .NET handlers
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolvingAssembly);
			
			// Check if data directory exists
			if (!Directory.Exists(GetDataDirectory())) Directory.CreateDirectory(GetDataDirectory());
			
			// Check if cache directory exists
			if (!Directory.Exists(GetCacheDirectory())) Directory.CreateDirectory(GetCacheDirectory());
			
			// The cache directory was created just above, so CleanCache can list it even on a
			// first run.
			if (GetAppSetting(AppConstants.NO_CACHE_PARAM) == "true") CleanCache();

			// Create main form
			Type type = Assembly.Load("Dranetec.UI").GetType("Dranetec.UI.MainForm");
			
			// The type loaded by name must be both an IViewActivator and a Form. Its Load event
			// runs OnMainFormLoaded, which opens the first view.
			m_ViewActivator = Activator.CreateInstance(type) as IViewActivator;
			(m_ViewActivator as Form).Load += new EventHandler(OnMainFormLoaded);
			
			m_Logger.Info("Dranetec runtime successfully initialized");
		}
		
		/// <summary>
		/// After the flag is set, a later LoadView drops redirects. The current view is notified of
		/// unload before the main form is disposed.
		/// </summary>
		private void Shutdown()
		{
			m_Logger.Info("Shutting down dranetec runtime");

			m_IsShuttingDown = true;
			
			// Destroy
			NotifyViewUnload(m_CurrentContextManager.CurrentView);
			(m_ViewActivator as Form).Dispose();

			m_Logger.Info("Dranetec runtime successfully shutted down");
		}
		
		public ContextManager CreateContextManager() 
		{
			ContextManager contextManager = new ContextManager(this);
			
			m_ContextManagers.Add(contextManager);
			
			m_CurrentContextManager = contextManager;
			
			return contextManager;
		}
		
		/// <summary>
		/// Never removes the last remaining manager. If the removed manager was at the end, the new
		/// last one becomes current even when the removed one was not current. Otherwise a removed
		/// current manager is replaced by the one that moved into its index. Example: with [A, B,
		/// C] and B current, removing B makes C current, and removing C makes B current.
		/// </summary>
		public void RemoveContextManager(ContextManager contextManager) 
		{
			if (m_ContextManagers.Count > 1) 
			{
				int index = m_ContextManagers.IndexOf(contextManager);
			
				m_ContextManagers.Remove(contextManager);
				
				if (index > m_ContextManagers.Count - 1) 
				{
					m_CurrentContextManager = m_ContextManagers[m_ContextManagers.Count - 1];
				}
				else if (contextManager == m_CurrentContextManager) 
				{
					m_CurrentContextManager = m_ContextManagers[index];
				}
			}
		}

		/// <summary>
		/// Deletes top-level files only. A file that cannot be deleted is skipped silently, and
		/// subdirectories are left alone.
		/// </summary>
		public static void CleanCache() 
		{
			string[] files = Directory.GetFiles(GetCacheDirectory(), "*");
			
			foreach (string file in files) 
			{
				try 
				{
					File.Delete(file);
				}
				catch (Exception)
				{
				}
			}
		}

		internal void ActivateView(Form applicationView) 
		{
			m_ViewActivator.ActivateView(applicationView);
		}
		
		// Evaluates a new current application view from the specified uri
		internal void LoadView(string uri) 
		{
			// The previous descriptor, context and view are captured so that failures can restore
			// them.
			Cursor oldCursor = Cursor.Current;
			
			ViewDescriptor oldViewDescriptor = m_CurrentContextManager.CurrentViewDescriptor;
			ApplicationContext oldContext = m_CurrentContextManager.CurrentContext;
			
			Form oldView = m_CurrentContextManager.CurrentView;
			
			try 
			{
				Cursor.Current = Cursors.WaitCursor;
				
				// Get absolute uri
				Uri dranetecUri = GetAbsoluteUri(uri);

				// Read from the outgoing request now and copied onto the new context's request
				// after the switch.
				Uri referer = m_CurrentContextManager.ApplicationRequest.Referer;
						
				// Is a dranetec request
				if (ViewUtils.IsDranetecDescriptor(dranetecUri)) 
				{
					try
					{
						// Load view descriptor from url
						ViewDescriptor viewDescriptor = ViewUtils.LoadViewDescriptor(dranetecUri);

						// Get the application context and configure request parameters
						ApplicationContext context = m_CurrentContextManager.GetContext(viewDescriptor.ContextName);
						
						// Contexts are found by the descriptor's context name, so views sharing a
						// name share one context. A new context is created only when none is
						// found.
						if (context == null) context = m_CurrentContextManager.CreateContext(viewDescriptor);
						
						m_CurrentContextManager.CurrentContext = context;
						
						m_CurrentContextManager.CurrentViewDescriptor = viewDescriptor;

						Form view = ViewUtils.CreateView(context, viewDescriptor);
						
						// Set application context 
						if (view is IApplicationView) (view as IApplicationView).ApplicationContext = context;

						m_CurrentContextManager.CurrentView = view;
					}
					catch (InvalidViewException) 
					{
						// An invalid descriptor restores the previous descriptor and context, then
						// shows errorpage.html from the base directory. Because the context is
						// restored first, the error page's URI is stored in the old context.
						m_CurrentContextManager.CurrentViewDescriptor = oldViewDescriptor;
						m_CurrentContextManager.CurrentContext = oldContext;
						m_CurrentContextManager.CurrentView = GetHtmlPage(new Uri(Path.Combine(DranetecRuntime.GetBaseDirectory(), "errorpage.html")));
					}
				} 
				else 
				{
					m_CurrentContextManager.CurrentView = GetHtmlPage(dranetecUri);
				}

				// Unload old view
				NotifyViewUnload(oldView);
				
				// Defines
				m_CurrentContextManager.CurrentContext.Request.Referer = referer;
				// Setting Location clears and reparses the new current request's query parameters.
				// The old view was unloaded only after the new one existed.
				m_CurrentContextManager.CurrentContext.Request.Location = dranetecUri;
				
				NotifyViewLoad(m_CurrentContextManager.CurrentView);

				m_Logger.Debug("Application view " + m_CurrentContextManager.CurrentView.GetType().FullName + " activated");
			}
			catch (ViewRedirectionException e) 
			{
				// A redirect thrown anywhere in the load restarts LoadView with the new URI,
				// without rolling back state.
				m_Logger.Debug("Redirection request to uri " + e.RedirectUri);

				if (!m_IsShuttingDown) 
				{
					LoadView(e.RedirectUri);
				}
			}
			catch (Exception exception) 
			{
				// Any other failure restores the previous descriptor, context and view, and
				// reports through the same dialog used for unhandled UI exceptions.
				m_CurrentContextManager.CurrentViewDescriptor = oldViewDescriptor;
				m_CurrentContextManager.CurrentContext = oldContext;
				m_CurrentContextManager.CurrentView = oldView;
				
				OnThreadException(this, new ThreadExceptionEventArgs(exception));
			} 
			finally 
			{
				Cursor.Current = oldCursor;
			}
		}
		
		public static string GetBaseDirectory()
		{
			return m_BaseDirectory;
		}

		public static string GetCacheDirectory()
		{
			return m_CacheDirectory;
		}
		
		public static string GetDataDirectory()
		{
			return m_DataDirectory;
		}
		
		/// <summary>
		/// Any string containing "://" counts as absolute. Otherwise it is combined with the path
		/// UriUtils derives from the current manager's request location.
		/// </summary>
		private Uri GetAbsoluteUri(string uri)
		{
			// When the view path is an URL
			Uri fullUri = null;
			
			// Detect absolute path
			if (uri.Contains("://"))
			{
				fullUri = new Uri(uri);
			}
			else
			{
				// a relative path, need to derive base path first
				string basePath = UriUtils.Path(m_CurrentContextManager.ApplicationRequest.Location);
								
				// next, construct the full URL with the basePath derived from applicationUrl
				fullUri = UriUtils.Combine(basePath, uri);
			}
			
			return fullUri;
		}

		// Creates an html view showing the specified uri
		private Form GetHtmlPage(Uri requestUri)
		{		
			// Initialize html view parameter
			Type type = Assembly.Load("Dranetec.UI").GetType("Dranetec.UI.HtmlForm");
			// HtmlForm gets the main form as its constructor argument. The page URI is passed
			// through the current context under HTML_PAGE_PARAM.
			IApplicationView htmlView = Activator.CreateInstance(type, new object[] { m_ViewActivator }) as IApplicationView;
			htmlView.ApplicationContext = m_CurrentContextManager.CurrentContext;
			
			m_CurrentContextManager.CurrentContext[AppConstants.HTML_PAGE_PARAM] = requestUri;
			
			return htmlView as Form;
		}
		
		private void NotifyViewLoad(Form applicationView)
		{
			if (applicationView is IApplicationView) 
			{
				IApplicationView view = applicationView as IApplicationView;
				
				// Assumes the view's context is an ApplicationContext. A null descriptor only
				// skips the log line.
				ViewDescriptor viewDescriptor = (view.ApplicationContext as ApplicationContext).ViewDescriptor;
				
				// Execute OnViewLoaded event
				view.OnViewLoaded(this, new EventArgs());
				
				if (viewDescriptor != null) 
				{
					m_Logger.Debug("OnViewLoaded event notified on view " + viewDescriptor.TypeName);
				}
			}
		}
		
		/// <summary>
		/// Forms that are not IApplicationView are skipped, including the null previous view on the
		/// first load.
		/// </summary>
		private void NotifyViewUnload(Form applicationView)
		{
			// Unload event
			if (applicationView is IApplicationView) 
			{
				IApplicationView view = applicationView as IApplicationView;

				ViewDescriptor viewDescriptor = (view.ApplicationContext as ApplicationContext).ViewDescriptor;
				
				view.OnViewUnloaded(this, new EventArgs());
				
				if (viewDescriptor != null) 
				{
					m_Logger.Debug("OnViewUnloaded event notified on view " + viewDescriptor.TypeName);
				}
			}
		}

		// Launched on application boot
		private void OnMainFormLoaded(object sender, EventArgs args)
		{
			// History is updated after LoadView, and ActivateView then shows whatever view
			// LoadView left current.
			m_CurrentContextManager = CreateContextManager();
			
			// Load start-up url
			LoadView(GetAppSetting(AppConstants.STARTUP_URL_PARAM));
			
			// Add uri to history
			m_CurrentContextManager.UriHistory.Add(m_CurrentContextManager.ApplicationRequest.Location);
			
			// Refresh application view
			ActivateView(m_CurrentContextManager.CurrentView);
		}

		private Assembly OnResolvingAssembly(object sender, ResolveEventArgs args)
		{
			// Looks up the simple name plus ".dll" in the current context's assembly map. Any
			// exception, such as there being no manager yet, is logged and null is returned.
			AssemblyName an = new AssemblyName(args.Name);
			Assembly assembly = null;
			
			try 
			{
				assembly = m_CurrentContextManager.CurrentContext.Assemblies[an.Name + ".dll"];
			} 
			catch (Exception exception) 
			{
				m_Logger.Debug("Error while loading assembly " + an.Name + " " + exception.ToString());
			}
			
			return assembly;
		}

		private void OnThreadException(object sender, ThreadExceptionEventArgs args)
		{
			// Log the error
			m_Logger.Error(args.Exception);
			
			// Show the error
			Type type = Assembly.Load("Dranetec.UI").GetType("Dranetec.UI.ErrorForm");
			// Built with the exception, shown modally over the main form, and disposed once
			// closed.
			var view = Activator.CreateInstance(type, new object[] { args.Exception }) as Form;
			view.ShowDialog(m_ViewActivator as Form);
			view.Dispose();
		}
	}	
}
