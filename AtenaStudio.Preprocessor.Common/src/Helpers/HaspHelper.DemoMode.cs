using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static partial class HaspHelper
  {
    #region Private Methods

    /// <summary>
    /// Falls back to what Demo mode allows, the same values the properties start with: static
    /// analysis in 3D space only, and no 3D printing.
    /// </summary>
    private static void setDemoMode()
    {
      AtenaMode = AtenaMode.Demo;
      AvailableAnalysisTypes = new AnalysisType[] { AnalysisType.Static };
      AvailableSpaceTypes = new SpaceType[] { SpaceType.Atena3D };
      IsAvailable3dPrinting = false;
    }

    #endregion
  }
}
