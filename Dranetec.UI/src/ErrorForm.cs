using System;
using System.Windows.Forms;

using Dranetec.Runtime;

namespace Dranetec.UI
{
    /// <summary>
    /// Shows an exception's message and details
    /// </summary>
    public class ErrorForm : Form
    {
        public ErrorForm(Exception exception)
        {
            Text = AppConstants.APP_TITLE;
            Width = 600;
            Height = 400;

            Label message = new Label();
            message.Text = exception.Message;
            message.Dock = DockStyle.Top;
            message.Height = 60;

            TextBox details = new TextBox();
            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = ScrollBars.Both;
            details.Text = exception.ToString();
            details.Dock = DockStyle.Fill;

            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.OK;
            close.Dock = DockStyle.Bottom;
            AcceptButton = close;

            Controls.Add(details);
            Controls.Add(message);
            Controls.Add(close);
        }
    }
}
