using System;
using System.IO;
using System.Windows.Forms;

using Xunit;

using Dranetec.Runtime;
using Dranetec.UI;

namespace Dranetec.Tests
{
    public class MainFormTests : RuntimeTest
    {
        private Form MainForm
        {
            get { return m_Runtime.ViewActivator as MainForm; }
        }

        private void AssertShown(string typeName)
        {
            Assert.Equal(typeName, m_ContextManager.CurrentView.GetType().FullName);
            Assert.True(MainForm.Controls.Contains(m_ContextManager.CurrentView));
        }

        [Fact]
        public void BackAndForwardShowTheViewsAgain()
        {
            m_ContextManager.Navigate(m_SiteUrl + "home.xml");
            m_ContextManager.CurrentContext.Navigate("second.xml");
            AssertShown("Sample.SecondView");

            m_ContextManager.CurrentContext.GoBack();
            AssertShown("Sample.HomeView");
            Assert.Empty(m_ContextManager.UriBackwards);
            Assert.Equal(new Uri(m_SiteUrl + "second.xml"), m_ContextManager.UriForwards.Peek());

            m_ContextManager.CurrentContext.GoForward();
            AssertShown("Sample.SecondView");
            Assert.Empty(m_ContextManager.UriForwards);
            Assert.Equal(new Uri(m_SiteUrl + "home.xml"), m_ContextManager.UriBackwards.Peek());
            Assert.Equal(new Uri[] { new Uri(m_SiteUrl + "second.xml"), new Uri(m_SiteUrl + "home.xml") }, m_ContextManager.UriHistory);
        }

        [Fact]
        public void PagesAndInvalidDescriptorsOpenInTheHtmlView()
        {
            m_ContextManager.Navigate(m_SiteUrl + "sample.txt");
            AssertShown("Dranetec.UI.HtmlForm");
            Assert.Equal(new Uri(m_SiteUrl + "sample.txt"), m_ContextManager.CurrentContext[AppConstants.HTML_PAGE_PARAM]);

            File.WriteAllText(Path.Combine(m_SitePath, "invalid.xml"), "<view-descriptor><context>sample</context></view-descriptor>");
            m_ContextManager.Navigate(m_SiteUrl + "invalid.xml");
            AssertShown("Dranetec.UI.HtmlForm");
            Uri errorPage = (Uri)m_ContextManager.CurrentContext[AppConstants.HTML_PAGE_PARAM];
            Assert.Equal(Path.Combine(DranetecRuntime.GetBaseDirectory(), "errorpage.html"), errorPage.LocalPath);
            Assert.True(File.Exists(errorPage.LocalPath));
        }

        [Fact]
        public void MissingAssemblyKeepsTheViewAndShowsTheError()
        {
            m_ContextManager.Navigate(m_SiteUrl + "home.xml");
            Form homeView = m_ContextManager.CurrentView;
            File.WriteAllText(Path.Combine(m_SitePath, "missing.xml"),
                "<view-descriptor><context>sample</context><version>1.0</version><type>Missing.View</type><assembly>Missing</assembly></view-descriptor>");

            m_ContextManager.Navigate("missing.xml");

            Assert.Same(homeView, m_ContextManager.CurrentView);
            Assert.True(MainForm.Controls.Contains(homeView));
            Assert.StartsWith("Unable to load the assembly's view 'Missing.View'", m_ErrorMessage);
        }
    }
}
