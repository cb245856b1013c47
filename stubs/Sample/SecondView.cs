// Stand-in: the second view of the sample Dranetec application
using System;
using System.Windows.Forms;

using Dranetec.Core;

namespace Sample
{
    public class SecondView : Form, IApplicationView
    {
        private IApplicationContext m_ApplicationContext;

        public IApplicationContext ApplicationContext
        {
            get { return m_ApplicationContext; }
            set { m_ApplicationContext = value; }
        }

        public void OnViewLoaded(object sender, EventArgs args)
        {
        }

        public void OnViewUnloaded(object sender, EventArgs args)
        {
        }
    }
}
