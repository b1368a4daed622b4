/*
 * Declares one method that supplies an entry assembly, leaving its source to implementations.
 */
using System.Reflection;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
   public interface IAssemblyLoader
   {
      Assembly GetEntryAssembly();
   }
}
