using System.Reflection;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Version data of an assembly, as written into saved projects.
    /// </summary>
    public sealed class AssemblyInfo
    {
        private readonly Assembly _assembly;

        public AssemblyInfo(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// The assembly version, for example "1.0.0.0".
        /// </summary>
        public string AssemblyVersion
        {
            get { return _assembly.GetName().Version.ToString(); }
        }
    }
}
