using System;

namespace Dranetec.Core
{
    /// <summary>
    /// A view that the browser hands its application context and notifies of its loading
    /// </summary>
    public interface IApplicationView
    {
        IApplicationContext ApplicationContext { get; set; }

        void OnViewLoaded(object sender, EventArgs args);
        void OnViewUnloaded(object sender, EventArgs args);
    }
}
