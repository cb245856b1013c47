using System;
using System.Collections.Generic;

namespace Dranetec.Core
{
    /// <summary>
    /// The request that loaded the current view, with its query-string parameters
    /// </summary>
    public interface IApplicationRequest
    {
        Uri Location { get; set; }
        Uri Referer { get; set; }
        IDictionary<string, object> Parameters { get; }
    }
}
