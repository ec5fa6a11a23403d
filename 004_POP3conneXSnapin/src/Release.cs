using System;
using System.IO;
using System.Reflection;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// Facts about this release of the snap-in: help file, version and platform.
    /// </summary>
    public static class Release
    {
        /// <summary>
        /// The help file lies beside the snap-in assembly.
        /// </summary>
        public static string GetHelpPath()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(Release).Assembly.Location), "pop3connex.chm");
        }

        public static string GetAssemblyVersion()
        {
            return typeof(Release).Assembly.GetName().Version.ToString();
        }

        public static string APP_PLATFORM()
        {
            return IntPtr.Size == 8 ? "x64" : "x86";
        }
    }
}
