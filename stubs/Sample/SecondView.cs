// Stand-in: the second view of the sample Dranetec application
using System;
using System.Windows.Forms;

using Dranetec.Core;

namespace Sample
{
    public class SecondView : Form, IApplicationView
    {
        private IApplicationContext m_ApplicationContext;
        private Label m_VisitsLabel;

        public SecondView()
        {
            m_VisitsLabel = new Label();
            m_VisitsLabel.Dock = DockStyle.Top;

            Button backButton = new Button();
            backButton.Text = "Back";
            backButton.Dock = DockStyle.Top;
            backButton.Click += delegate { m_ApplicationContext.GoBack(); };

            Controls.Add(backButton);
            Controls.Add(m_VisitsLabel);
        }

        public IApplicationContext ApplicationContext
        {
            get { return m_ApplicationContext; }
            set { m_ApplicationContext = value; }
        }

        public void OnViewLoaded(object sender, EventArgs args)
        {
            // Opened directly: the home view counts the visits first
            if (!m_ApplicationContext.State.ContainsKey("visits"))
                m_ApplicationContext.Redirect("home.xml");

            m_VisitsLabel.Text = "Visits to the home view: " + m_ApplicationContext.State["visits"];
        }

        public void OnViewUnloaded(object sender, EventArgs args)
        {
        }
    }
}
