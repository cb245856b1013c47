using System;
using System.Collections.Generic;

namespace Dranetec.Core
{
    /// <summary>
    /// The browser's services as seen by the views of one application context
    /// </summary>
    public interface IApplicationContext
    {
        string Name { get; }
        IDictionary<string, object> Settings { get; }
        IDictionary<string, object> State { get; }
        IDictionary<string, IApplicationData> Data { get; }
        IApplicationRequest Request { get; }
        object this[string key] { get; set; }

        /// <summary>
        /// UriBackwards and UriForwards are stacks. The top of each is the next URI that GoBack or
        /// GoForward loads.
        /// </summary>
        IList<Uri> UriHistory { get; }
        Stack<Uri> UriBackwards { get; }
        Stack<Uri> UriForwards { get; }

        void Navigate(string request);
        void Update(string request);
        void GoHome();
        void GoBack();
        void GoForward();
        void Redirect(string uri);
    }
}
