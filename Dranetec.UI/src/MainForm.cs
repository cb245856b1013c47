using System;
using System.Windows.Forms;

using Dranetec.Core;
using Dranetec.Runtime;

namespace Dranetec.UI
{
    /// <summary>
    /// The browser's main window: the current view between a menu and a status bar
    /// </summary>
    public class MainForm : Form, IViewActivator
    {
        private Form m_View;
        private MenuStrip m_Menu;
        private StatusStrip m_Status;
        private ToolStripStatusLabel m_Location;

        public MainForm()
        {
            Text = AppConstants.APP_TITLE;
            Width = 800;
            Height = 600;

            m_Menu = new MenuStrip();
            m_Menu.Items.Add("Back", null, delegate { Go(Keys.Alt | Keys.Left); });
            m_Menu.Items.Add("Forward", null, delegate { Go(Keys.Alt | Keys.Right); });
            m_Menu.Items.Add("Home", null, delegate { Go(Keys.Alt | Keys.Home); });
            MainMenuStrip = m_Menu;

            m_Location = new ToolStripStatusLabel();
            m_Status = new StatusStrip();
            m_Status.Items.Add(m_Location);

            Controls.Add(m_Menu);
            Controls.Add(m_Status);

            if (DranetecRuntime.GetAppSetting(AppConstants.NO_TITLE_PARAM) == "true")
                FormBorderStyle = FormBorderStyle.None;
            m_Menu.Visible = DranetecRuntime.GetAppSetting(AppConstants.NO_MENU_PARAM) != "true";
            m_Status.Visible = DranetecRuntime.GetAppSetting(AppConstants.NO_STATUS_PARAM) != "true";
        }

        public void ActivateView(Form view)
        {
            if (view != m_View)
            {
                if (m_View != null)
                {
                    Controls.Remove(m_View);
                    m_View.Dispose();
                }

                m_View = view;

                if (view != null)
                {
                    view.TopLevel = false;
                    view.FormBorderStyle = FormBorderStyle.None;
                    view.Dock = DockStyle.Fill;
                    Controls.Add(view);
                    view.BringToFront();
                    view.Show();
                }
            }

            IApplicationContext context = GetViewContext();
            m_Location.Text = context == null ? string.Empty : Convert.ToString(context.Request.Location);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((msg.Msg == AppConstants.WM_KEYDOWN || msg.Msg == AppConstants.WM_SYSKEYDOWN) && Go(keyData))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private IApplicationContext GetViewContext()
        {
            IApplicationView view = m_View as IApplicationView;
            return view == null ? null : view.ApplicationContext;
        }

        // Goes back (Alt+Left), forward (Alt+Right) or home (Alt+Home) in the shown view's context
        private bool Go(Keys keys)
        {
            IApplicationContext context = GetViewContext();
            if (context == null)
                return false;

            switch (keys)
            {
                case Keys.Alt | Keys.Left:
                    context.GoBack();
                    return true;
                case Keys.Alt | Keys.Right:
                    context.GoForward();
                    return true;
                case Keys.Alt | Keys.Home:
                    context.GoHome();
                    return true;
            }

            return false;
        }
    }
}
