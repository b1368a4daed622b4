/*
 * Implements IAssemblyLoader by returning the process's entry assembly.
 */
using System.Reflection;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
  public class AssemblyLoader : IAssemblyLoader
  {
    public Assembly GetEntryAssembly() => Assembly.GetEntryAssembly();
  }
}
