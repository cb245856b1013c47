/*
 * Lets the runtime hand a form to the main window for display.
 */
using System.Windows.Forms;

namespace Dranetec.Runtime
{
	public interface IViewActivator 
	{
		void ActivateView(Form view);
	}
	
}
