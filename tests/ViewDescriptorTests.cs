using System.IO;

using Xunit;

using Dranetec.Runtime;

namespace Dranetec.Tests
{
    public class ViewDescriptorTests : RuntimeTest
    {
        [Fact]
        public void HomeDescriptorLoadsItsViewContextAndCache()
        {
            m_Runtime.LoadView(m_SiteUrl + "home.xml");

            Assert.Equal("Sample.HomeView", m_ContextManager.CurrentView.GetType().FullName);
            Assert.Equal("sample@localhost", m_ContextManager.CurrentContext.Name);
            Assert.Equal("Welcome to the sample application", m_ContextManager.CurrentContext.Settings["greeting"]);
            foreach (string name in new string[] { "home.xml", "Sample.dll", "Sample.pdb", "SampleLib.dll", "sample.txt" })
                Assert.True(File.Exists(DranetecRuntime.GetCacheDirectory() + "/" + name + "@localhost.1.0"), name);
        }

        [Fact]
        public void CachedDescriptorLoadsWhenTheServerFails()
        {
            m_Runtime.LoadView(m_SiteUrl + "home.xml");
            object firstView = m_ContextManager.CurrentView;
            File.Delete(Path.Combine(m_SitePath, "home.xml"));

            m_Runtime.LoadView(m_SiteUrl + "home.xml");

            Assert.NotSame(firstView, m_ContextManager.CurrentView);
            Assert.Equal("Sample.HomeView", m_ContextManager.CurrentView.GetType().FullName);
        }

        [Fact]
        public void RemovingAContextManagerKeepsALiveOneCurrent()
        {
            ContextManager first = m_ContextManager;
            ContextManager second = m_Runtime.CreateContextManager();
            Assert.Same(second, m_Runtime.CurrentContextManager);

            m_Runtime.RemoveContextManager(second);
            Assert.Same(first, m_Runtime.CurrentContextManager);

            m_Runtime.RemoveContextManager(first);
            Assert.Same(first, m_Runtime.CurrentContextManager);
            Assert.Single(m_Runtime.ContextManagers);

            ContextManager third = m_Runtime.CreateContextManager();
            m_Runtime.RemoveContextManager(first);
            Assert.Same(third, m_Runtime.CurrentContextManager);

            ContextManager fourth = m_Runtime.CreateContextManager();
            m_Runtime.CurrentContextManager = third;
            m_Runtime.RemoveContextManager(third);
            Assert.Same(fourth, m_Runtime.CurrentContextManager);
        }
    }
}
