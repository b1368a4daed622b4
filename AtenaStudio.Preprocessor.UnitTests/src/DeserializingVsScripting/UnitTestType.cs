/*
 * Selects which extra stage, if any, the shared test run adds.
 */
namespace AtenaStudio.Preprocessor.UnitTests.DeserializingVsScripting
{
   public enum UnitTestType
   {
      Basic,
      FEMeshPreview,
      CompleteAnalysis
   }
}
