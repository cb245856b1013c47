using System.IO;
using System.Windows.Forms;

using Xunit;

using Dranetec.Core;
using Dranetec.Runtime;

namespace Dranetec.Tests
{
    public class ApplicationContextTests : RuntimeTest
    {
        private IApplicationContext Context
        {
            get { return m_ContextManager.CurrentContext; }
        }

        [Fact]
        public void ParametersFollowTheLocation()
        {
            m_ContextManager.Navigate(m_SiteUrl + "home.xml?page=2");
            Assert.Equal("2", Context.Request.Parameters["page"]);

            Context.Update(m_SiteUrl + "home.xml?page=3");
            Assert.Equal("3", Context.Request.Parameters["page"]);
            Assert.Single(Context.Request.Parameters);
        }

        [Fact]
        public void NotesWrittenByOneViewAreReadByTheNext()
        {
            m_ContextManager.Navigate(m_SiteUrl + "home.xml");
            m_ContextManager.CurrentView.Controls.Find("notes", true)[0].Text = "remember this";

            Context.Navigate("second.xml");
            Context.GoBack();

            Assert.Equal("remember this", m_ContextManager.CurrentView.Controls.Find("notes", true)[0].Text);
            Assert.Equal("remember this", File.ReadAllText(DranetecRuntime.GetDataDirectory() + "/notes.txt.sample@localhost"));
        }

        [Fact]
        public void StateIsSharedByTheViewsOfAContext()
        {
            m_ContextManager.Navigate(m_SiteUrl + "home.xml");
            Context.Navigate("second.xml");

            Assert.Equal("Sample.SecondView", m_ContextManager.CurrentView.GetType().FullName);
            Assert.Equal(1, Context.State["visits"]);
        }

        [Fact]
        public void SecondViewOpenedDirectlyRedirectsHome()
        {
            m_ContextManager.Navigate(m_SiteUrl + "second.xml");

            Assert.Equal("Sample.HomeView", m_ContextManager.CurrentView.GetType().FullName);
            Assert.Equal(m_SiteUrl + "home.xml", Context.Request.Location.ToString());
        }
    }
}
