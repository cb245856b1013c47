using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.Windows.Forms;

using log4net;

namespace Dranetec.Runtime
{
    /// <summary>
    /// Helper class for manipulating Views and descriptors
    /// </summary>
    public static class ViewUtils
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool IsDranetecDescriptor(Uri uri)
        {
            string filename = UriUtils.Filename(uri);
            return (filename != string.Empty && filename.ToLower().EndsWith(".xml"));
        }

        public static ViewDescriptor LoadViewDescriptor(Uri uri)
        {
            ViewDescriptor viewDescriptor = null;
            // A URI without an authority, such as a local file URI, is filed under "localhost".
            string authority = uri.Authority == string.Empty ? "localhost" : uri.Authority;
            // PathAndFilename drops any query and fragment, so the download address is the plain
            // file location.
            Uri remoteUri = new Uri(UriUtils.PathAndFilename(uri));
            // The download first lands in an unversioned cache file such as "main.xml@srv",
            // because the version is only known after parsing.
            Uri localUri = UriUtils.Combine(DranetecRuntime.GetCacheDirectory(), UriUtils.Filename(uri) + "@" + authority);

            try
            {
                // Download the descriptor to a temporary file
                m_Logger.Debug("Loading view-descriptor from " + remoteUri.ToString());

                WebClient webclient = new WebClient();
                webclient.DownloadFile(remoteUri, localUri.LocalPath);

                // Parse the downloaded view-descriptor
                viewDescriptor = ParseViewDescriptor(remoteUri, localUri);

                // Once the view-descriptor parsed, check if it already exists in a newest version locally
                Uri cachedUri = UriUtils.Combine(DranetecRuntime.GetCacheDirectory(), UriUtils.Filename(uri) + "@" + authority + "." + viewDescriptor.Version);

                if (!File.Exists(cachedUri.LocalPath))
                {
                    File.Move(localUri.LocalPath, cachedUri.LocalPath);
                    m_Logger.Debug("A more recent view-descriptor has been found on server with version=" + viewDescriptor.Version);
                }
                else 
                {
                    File.Delete(localUri.LocalPath);
                    m_Logger.Debug("The local view-descriptor is up to date");
                }

                // Replaces the LocalUri that ParseViewDescriptor set, which pointed at the
                // temporary file just moved or deleted.
                viewDescriptor.LocalUri = cachedUri;
            }
            catch (WebException e)
            {
                // Some network problem occured. Now, retrieve the lastest view-descriptor locally
                string recentLocalPath = null;
                DateTime recentCreationTime = DateTime.MinValue;
                // Only WebException leads here, while parse, validation and file errors propagate.
                // Among the cached versions, the one with the latest creation time wins, not the
                // highest version string.
                string[] cachedFiles = Directory.GetFiles(DranetecRuntime.GetCacheDirectory(), UriUtils.Filename(uri) + "@" + authority + ".*");

                foreach (string cacheFile in cachedFiles)
                {
                    DateTime fileCreationTime = File.GetCreationTime(cacheFile);
                    if (recentLocalPath == null || (fileCreationTime.CompareTo(recentCreationTime) > 0))
                    {
                        recentLocalPath = cacheFile;
                        recentCreationTime = fileCreationTime;
                    }
                }

                // When no cached copy exists at all, the network error text is folded into an
                // InvalidViewException.
                if (recentLocalPath == null)
                    throw new InvalidViewException("Unable to load the view-descriptor located in '" + uri.ToString() + "' " + e.ToString());

                viewDescriptor = ParseViewDescriptor(remoteUri, new Uri(recentLocalPath));
            }

            return viewDescriptor;
        }

        public static Assembly LoadAssembly(string assemblyPath)
        {
            Byte[] assemblyData = File.ReadAllBytes(assemblyPath);

            int signatureIndex = assemblyPath.IndexOf('@');
            int extensionIndex = assemblyPath.Substring(0, signatureIndex).LastIndexOf('.');
            string pdbPath = assemblyPath.Substring(0, extensionIndex) + ".pdb" + assemblyPath.Substring(signatureIndex);

            Byte[] pdbData = null;
            if (File.Exists(pdbPath))
                pdbData = File.ReadAllBytes(pdbPath);

            // Loads the assembly from bytes, with symbols when the matching pdb exists and without
            // them when pdbData is null.
            return Assembly.Load(assemblyData, pdbData);
        }

        public static void LoadViewDependencies(ApplicationContext applicationContext, ViewDescriptor viewDescriptor)
        {
            m_Logger.Debug("Loading " + viewDescriptor.TypeName + "'s dependencies");

            // Retrieve remote files (i.e: WORKAROUND to CLR which needs PDB file, not supported by AppDomain.ExecuteAssemblyByName)
            foreach (string remoteUri in viewDescriptor.DependencyNames.Keys)
            {
                Uri dependencyUri = UriUtils.Combine(UriUtils.Path(viewDescriptor.RemoteUri.ToString()), UriUtils.Filename(remoteUri));
                Uri localUri = UriUtils.Combine(DranetecRuntime.GetCacheDirectory(), UriUtils.Filename(remoteUri) + "@" + viewDescriptor.Authority + "." + viewDescriptor.Version);

                // A file already cached for this authority and version is not downloaded again.
                if (!File.Exists(localUri.LocalPath))
                {
                    try
                    {
                        WebClient webclient = new WebClient();
                        webclient.DownloadFile(dependencyUri, localUri.LocalPath);
                        m_Logger.Debug("Dependency " + remoteUri + " loaded locally");
                    }
                    catch (Exception)
                    {
                        // Download failures are swallowed, and only names ending in .dll are
                        // logged, so a missing pdb or plain file produces no log entry.
                        if (remoteUri.EndsWith(".dll")) // Ignore EOR dependencies
                            m_Logger.Debug("Unable to find dependency " + remoteUri + " on the server");
                    }
                }
            }

            // Retrieve remote assemblies, load them in memory and register them as a part of the current sandbox
            foreach (string remoteUri in viewDescriptor.AssemblyNames.Keys)
            {
                Uri assemblyUri = UriUtils.Combine(UriUtils.Path(viewDescriptor.RemoteUri.ToString()), UriUtils.Filename(remoteUri));
                Uri localUri = UriUtils.Combine(DranetecRuntime.GetCacheDirectory(), UriUtils.Filename(remoteUri) + "@" + viewDescriptor.Authority + "." + viewDescriptor.Version);

                // Each name is listed in both a .dll and an .exe form, and every form that can be
                // fetched is loaded; a failed .exe fetch is not logged. Names already in the
                // context are skipped, so a context loads each key only once.
                if (!applicationContext.Assemblies.ContainsKey(remoteUri))
                {
                    if (!File.Exists(localUri.LocalPath))
                    {
                        try
                        {
                            WebClient webclient = new WebClient();
                            webclient.DownloadFile(assemblyUri, localUri.LocalPath);
                        }
                        catch (Exception)
                        {
                            if (remoteUri.EndsWith(".dll")) // Ignore EOR dependencies
                                m_Logger.Debug("Unable to find assembly " + remoteUri + " on the server");
                        }
                    }

                    // Checked again so that a download that produced no file is skipped. The map
                    // key is the descriptor name, such as "Views.dll", which GetViewAssembly looks
                    // up.
                    if (File.Exists(localUri.LocalPath))
                    {
                        Assembly assembly = LoadAssembly(localUri.LocalPath);
                        applicationContext.Assemblies.Add(remoteUri, assembly);
                        m_Logger.Debug("Assembly " + remoteUri + " loaded in memory");
                    }
                }
            }
        }

        public static Assembly GetViewAssembly(ApplicationContext applicationContext, ViewDescriptor viewDescriptor)
        {
            Assembly viewAssembly = null;

            // Retrieve and instantiate the View
            string viewDllFilename = viewDescriptor.AssemblyName + ".dll";
            // The .dll form wins when both forms were loaded; the result is null when neither is
            // present, and CreateView reports that case.
            if (applicationContext.Assemblies.ContainsKey(viewDllFilename))
                viewAssembly = applicationContext.Assemblies[viewDllFilename];

            string viewExeFilename = viewDescriptor.AssemblyName + ".exe";
            if ((viewAssembly == null) && applicationContext.Assemblies.ContainsKey(viewExeFilename))
                viewAssembly = applicationContext.Assemblies[viewExeFilename];

            return viewAssembly;
        }

        // Help method to fix an issue with invalid xml docs
        private static string GetDescriptorValue(XmlDocument xmlDocument, string path, string defaultValue)
        {
            string value = defaultValue;
            try
            {
                // SelectSingleNode returns null for a missing element. The resulting
                // NullReferenceException, like any other exception here, falls back to
                // defaultValue.
                value = xmlDocument.SelectSingleNode(path).InnerText;
            }
            catch
            {
            }

            return value;
        }

        private static ViewDescriptor ParseViewDescriptor(Uri remoteDescriptorPath, Uri localDescriptorPath)
        {
            ViewDescriptor viewDescriptor = null;

            // Validate the view descriptor
            XmlSchema schema = null;
            using (XmlReader schemaReader = XmlReader.Create(DranetecRuntime.GetBaseDirectory() + "/" + AppConstants.VIEW_DESCRIPTOR_XSD))
            {
                schema = XmlSchema.Read(schemaReader, null);
            }

            string localPath = localDescriptorPath.LocalPath;
            XmlDocument viewDocument = new XmlDocument();
            // With no resolver, external DTDs or entities that the downloaded file references are
            // not fetched.
            viewDocument.XmlResolver = null;
            viewDocument.Schemas.Add(schema);
            viewDocument.Load(localPath);
            // The handler throws on the first warning or error, so an invalid descriptor stops
            // parsing with InvalidViewException.
            viewDocument.Validate(OnViewDescriptorValidation);

            // Extract values
            viewDescriptor = new ViewDescriptor();

            // Only version has a default. A missing context gives a name such as "@srv", and a
            // missing assembly gives keys such as ".dll".
            string context = GetDescriptorValue(viewDocument, "view-descriptor/context", null);
            string version = GetDescriptorValue(viewDocument, "view-descriptor/version", "none");
            string type = GetDescriptorValue(viewDocument, "view-descriptor/type", null);
            string assembly = GetDescriptorValue(viewDocument, "view-descriptor/assembly", null);

            string authority = remoteDescriptorPath.Authority == string.Empty ? "localhost" : remoteDescriptorPath.Authority;
            viewDescriptor.ContextName = context + "@" + authority;
            viewDescriptor.Authority = authority;
            viewDescriptor.Version = version;
            viewDescriptor.TypeName = type;
            viewDescriptor.AssemblyName = assembly;
            viewDescriptor.RemoteUri = remoteDescriptorPath;
            viewDescriptor.LocalUri = localDescriptorPath;

            // Refer to the main assembly
            viewDescriptor.AssemblyNames.Clear();
            // Dictionary.Add throws ArgumentException on a repeated key, so a dependency listed
            // twice, or one equal to the main assembly, makes parsing fail.
            viewDescriptor.AssemblyNames.Add(assembly + ".dll", null);
            viewDescriptor.AssemblyNames.Add(assembly + ".exe", null);

            // Refer to dependencies
            XmlNodeList assemblyNodes = viewDocument.SelectNodes("/view-descriptor/dependencies/assembly");
            foreach (XmlNode assemblyNode in assemblyNodes)
            {
                viewDescriptor.AssemblyNames.Add(assemblyNode.InnerText + ".dll", null);
                viewDescriptor.AssemblyNames.Add(assemblyNode.InnerText + ".exe", null);
                // Each dependency assembly also gets its pdb listed as a plain file, which the
                // first loop of LoadViewDependencies fetches.
                viewDescriptor.DependencyNames.Add(assemblyNode.InnerText + ".pdb", null);
            }

            // Refer to the main assembly's pdb (i.e: WORAKAROUND to the CLR which needs assembly's PDB)
            viewDescriptor.DependencyNames.Add(assembly + ".pdb", null);

            // Refer to dependencies
            XmlNodeList fileNodes = viewDocument.SelectNodes("/view-descriptor/dependencies/file");
            // Plain files are kept under their text as written, which may include a folder such as
            // "img/a.png"; only the file name "a.png" is used for the download and the cache.
            foreach (XmlNode fileNode in fileNodes)
                viewDescriptor.DependencyNames.Add(fileNode.InnerText, null);

            // Extract settings
            viewDescriptor.Settings.Clear();

            XmlNodeList settingNodes = viewDocument.SelectNodes("/view-descriptor/settings/setting");
            // Values are stored as strings. A missing name or value attribute throws
            // NullReferenceException, and a repeated name throws ArgumentException.
            foreach (XmlNode settingNode in settingNodes)
                viewDescriptor.Settings.Add(settingNode.Attributes["name"].Value, settingNode.Attributes["value"].Value);

            return viewDescriptor;
        }

        static public Form CreateView(ApplicationContext applicationContext, ViewDescriptor viewDescriptor)
        {
            // Load dependency assemblies
            LoadViewDependencies(applicationContext, viewDescriptor);

            // Retrieve the view assembly
            Assembly viewAssembly = GetViewAssembly(applicationContext, viewDescriptor);
            if (viewAssembly == null)
                throw new ArgumentException("Unable to load the assembly's view '" + viewDescriptor.TypeName + "'. Check if all dependency have been properly defined within the view-descriptor");

            // Load the View
            Type viewType = viewAssembly.GetType(viewDescriptor.TypeName);
            // Assembly.GetType returns null for an unknown name, and TypeName must be
            // namespace-qualified for the type to be found.
            if (viewType == null)
                throw new ArgumentException("Unable to create the view '" + viewDescriptor.TypeName + "'. Check if the view's class has been properly declared within the view-descriptor");

            // Uses the type's parameterless constructor; a type that is not a Form yields null
            // rather than an exception.
            return viewAssembly.CreateInstance(viewType.FullName) as Form;
        }

        static private void OnViewDescriptorValidation(object sender, ValidationEventArgs args)
        {
            throw new InvalidViewException(args.Exception.ToString());
        }
    }
}
