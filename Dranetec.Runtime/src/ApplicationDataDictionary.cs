/*
 * Caches IApplicationData objects by name for one context and creates each on its first lookup.
 * Every file is named after the context, so contexts that share the data directory do not collide.
 */
using System.Reflection;
using System.Collections.Generic;

using log4net;

using Dranetec.Core;

namespace Dranetec.Runtime
{
    public class ApplicationDataDictionary : Dictionary<string, IApplicationData>, IDictionary<string, IApplicationData>
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string m_ApplicationContextName;
 
        public ApplicationDataDictionary(IApplicationContext applicationContext)
        {
            m_ApplicationContextName = applicationContext.Name;
        }
 
        public new IApplicationData this[string filename]
        {
            get 
            {
                if (!ContainsKey(filename))
                {
                    // Example: the name "prefs" in the context "shop@srv" maps to the file "<data
                    // directory>/prefs.shop@srv".
                    string dataPath = DranetecRuntime.GetDataDirectory() + "/" + filename + "." + m_ApplicationContextName;
                    this.Add(filename, new ApplicationData(dataPath));
                    m_Logger.Debug("ApplicationData " + dataPath + " requested");
                }

                return base[filename];
            }
        }
    }
}
