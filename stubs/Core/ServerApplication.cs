// Stand-in for the product's server application object (Welririx.Core): monikers, strings, clock, paths.
using System;
using System.IO;
using System.Linq;
using Welririx.Core.Localization;

namespace Welririx.Core
{
    /// <summary>
    /// Process-wide services: creating components by moniker, the string table, the clock and the
    /// folder of the site's data files (App_Data).
    /// </summary>
    public static class ServerApplication
    {
        private static string m_sDataPath;
        private static StringTable m_Strings;

        /// <summary>
        /// Folder that holds the string table, the settings files and the seed data. Under ASP.NET
        /// it is the site's App_Data; elsewhere it is set by the caller.
        /// </summary>
        public static string DataPath
        {
            get
            {
                if (m_sDataPath == null)
                {
                    string l_sRoot = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory;
                    m_sDataPath = Path.Combine(l_sRoot, "App_Data");
                }
                return m_sDataPath;
            }
            set
            {
                m_sDataPath = value;
                m_Strings = null;
            }
        }

        /// <summary>The string table read from App_Data/Strings.xml.</summary>
        public static StringTable Strings
        {
            get
            {
                if (m_Strings == null)
                {
                    m_Strings = StringTable.Load(Path.Combine(DataPath, "Strings.xml"));
                }
                return m_Strings;
            }
        }

        public static DateTime GetDateNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Finds a type by its full name (its moniker) in the loaded assemblies.
        /// </summary>
        public static Type FindType(string p_sMoniker)
        {
            foreach (System.Reflection.Assembly l_Assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type l_Type = l_Assembly.GetType(p_sMoniker, false);
                if (l_Type != null)
                {
                    return l_Type;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a component by moniker; null when no such type exists.
        /// </summary>
        public static object NewComponent(string p_sMoniker)
        {
            Type l_Type = FindType(p_sMoniker);
            return l_Type == null ? null : Activator.CreateInstance(l_Type);
        }

        /// <summary>
        /// Creates the component class that implements the interface T.
        /// </summary>
        public static T NewComponent<T>() where T : class
        {
            Type l_Type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            return l_Type == null ? null : (T)Activator.CreateInstance(l_Type);
        }
    }
}
