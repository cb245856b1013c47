using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Dranetec.Runtime;
using Dranetec.UI;

namespace Dranetec.Tests
{
    /// <summary>
    /// A runtime set up as the program sets it up, with a context manager, and a fresh copy of the
    /// published stand-in application (stubs/site) to load views from
    /// </summary>
    public abstract class RuntimeTest : IDisposable
    {
        protected DranetecRuntime m_Runtime;
        protected ContextManager m_ContextManager;
        protected string m_SitePath;
        protected string m_SiteUrl;
        protected string m_ErrorMessage;
        private Timer m_ErrorCloser;

        static RuntimeTest()
        {
            // The runtime's cache and data folders lie in the ApplicationData folder: keep them apart from a user's
            string home = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "home");
            if (Directory.Exists(home))
                Directory.Delete(home, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        protected RuntimeTest()
        {
            m_Runtime = new DranetecRuntime();
            m_Runtime.Initialize();
            m_ContextManager = m_Runtime.CreateContextManager();

            string published = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/site");
            m_SitePath = Path.Combine(Path.GetTempPath(), "dranetec-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_SitePath);
            foreach (string file in Directory.GetFiles(published))
                File.Copy(file, Path.Combine(m_SitePath, Path.GetFileName(file)));
            m_SiteUrl = new Uri(m_SitePath + "/").ToString();

            // The runtime shows a failed load in a modal ErrorForm: keep its message and close it
            m_ErrorCloser = new Timer();
            m_ErrorCloser.Interval = 100;
            m_ErrorCloser.Tick += delegate
            {
                ErrorForm errorForm = Application.OpenForms.OfType<ErrorForm>().FirstOrDefault();
                if (errorForm != null)
                {
                    m_ErrorMessage = errorForm.Controls.OfType<Label>().First().Text;
                    errorForm.Close();
                }
            };
            m_ErrorCloser.Start();
        }

        public void Dispose()
        {
            m_ErrorCloser.Dispose();
            Directory.Delete(m_SitePath, true);
        }
    }
}
