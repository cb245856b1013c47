using System;
using System.Windows.Forms;

using Dranetec.Core;
using Dranetec.Runtime;

namespace Dranetec.UI
{
    /// <summary>
    /// Shows a web page; links to view descriptors are handed to the runtime
    /// </summary>
    public class HtmlForm : Form, IApplicationView
    {
        private IApplicationContext m_ApplicationContext;
        private WebBrowser m_Browser;

        public HtmlForm(IViewActivator viewActivator)
        {
            m_Browser = new WebBrowser();
            m_Browser.Dock = DockStyle.Fill;
            m_Browser.Navigating += new WebBrowserNavigatingEventHandler(OnNavigating);
            Controls.Add(m_Browser);
        }

        public IApplicationContext ApplicationContext
        {
            get { return m_ApplicationContext; }
            set { m_ApplicationContext = value; }
        }

        public void OnViewLoaded(object sender, EventArgs args)
        {
            m_Browser.Navigate(m_ApplicationContext[AppConstants.HTML_PAGE_PARAM] as Uri);
        }

        public void OnViewUnloaded(object sender, EventArgs args)
        {
        }

        private void OnNavigating(object sender, WebBrowserNavigatingEventArgs args)
        {
            if (ViewUtils.IsDranetecDescriptor(args.Url))
            {
                args.Cancel = true;
                m_ApplicationContext.Navigate(args.Url.ToString());
            }
        }
    }
}
