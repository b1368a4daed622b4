using System.Reflection;

namespace AtenaStudio
{
    /// <summary>
    /// Version of this build as the about page shows it: the informational version when the build
    /// sets one, else the assembly version.
    /// </summary>
    internal static class AssemblyInfo
    {
        public static string GitVersionName
        {
            get
            {
                Assembly assembly = typeof(AssemblyInfo).Assembly;
                var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
                return informational != null ? informational.InformationalVersion : assembly.GetName().Version.ToString();
            }
        }
    }
}
