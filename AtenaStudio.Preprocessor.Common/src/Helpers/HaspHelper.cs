/*
 * Holds the licence features (mode, allowed analysis and space types, and the 3D printing flag) as
 * static state that starts at Demo values and is refreshed by LoadMaintenanceFeatures. The two
 * Check methods gate an operation on a space or analysis type using the allowed lists in
 * ActiveState. They report a refusal to the message log while scripting and in an error box
 * otherwise. LoadMaintenanceFeatures throttles its queries unless it is forced.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static partial class HaspHelper
  {
    #region Public Properties

    public static AtenaMode AtenaMode
    {
      get;
      private set;
    } = AtenaMode.Demo;

    /// <summary>
    /// Defaults to static analysis only, which is what Demo mode allows.
    /// </summary>
    public static AnalysisType[] AvailableAnalysisTypes
    {
      get;
      private set;
    } = new AnalysisType[] { AnalysisType.Static };

    public static SpaceType[] AvailableSpaceTypes
    {
      get;
      private set;
    } = new SpaceType[] { SpaceType.Atena3D };

    public static bool IsAvailable3dPrinting
    {
      get;
      private set;
    } = false;

    #endregion

    #region Public Methods

    public static bool CheckSpaceTypeAndReportError(SpaceType spaceType)
    {
      if (!ActiveState.AvailableSpaceTypes.Contains(spaceType))
      {
        string text = string.Format("Your licence doesn't support a {0} space type.\nPlease, contact us to get more information about a new license.", spaceType.GetDisplayName());

        if (ActiveState.Scripting)
        {
          MessageLoggingCenter.Instance.ErrorMessage(text);
        }
        else
        {
          MessageBoxStd.Error(text);
        }
        return false;
      }
      return true;
    }

    public static bool CheckAnalysisTypeAndReportError(AnalysisType analysisType)
    {
      if (!ActiveState.AvailableAnalysisTypes.Contains(analysisType))
      {
        string text = string.Format("Your licence doesn't support a {0} analysis type.\nPlease, contact us to get more information about a new license.", analysisType.GetDisplayName());

        if (ActiveState.Scripting)
        {
          MessageLoggingCenter.Instance.ErrorMessage(text);
        }
        else
        {
          MessageBoxStd.Error(text);
        }
        return false;
      }
      return true;
    }

    public static bool? LoadMaintenanceFeatures(bool force = true)
    {
      // Without force, a call within two hours of the last query returns null and changes nothing;
      // the timer starts when the class is initialised, so an early unforced call is skipped too.
      if (!force)
      {
        var span = DateTime.Now - _lastTestedTime;
        if (span.TotalHours < _maxMaintanceLoadingAttemptsHours)
        {
          return null;
        }
      }

      // The time stamp is taken before both queries run, so a false result still restarts the
      // two-hour window.
      _lastTestedTime = DateTime.Now;

      bool isEndMaintenance = RennoVex.PostProcess.GetEndOfMaintenance(out int maintenanceSourceType, out int maintenanceSourceExtent,
                                                                            out int maintenanceEventType, out bool isMaintenanceTrialValid);
      bool isLicenceOk = RennoVex.PostProcess.GetLicenceFeatures(out bool sourceAmountLockAnec3D, out bool is3DPrintingAvailable,
                                                                   out int licAnalysisType, out int licSpaceType);

      // Features are applied only when all three flags hold; any failure calls setDemoMode
      // instead.
      if (isEndMaintenance && isLicenceOk && sourceAmountLockAnec3D)
      {
        List<AnalysisType> analysisTypes = new List<AnalysisType>();
        // Each licence value is a bit mask: bit 1 is Static, bit 2 is Dynamic and bit 4 is
        // Transport. For example, 5 grants Static and Transport.
        if ((licAnalysisType & 1) == 1)
        {
          analysisTypes.Add(AnalysisType.Static);
        }
        if ((licAnalysisType & 2) == 2)
        {
          analysisTypes.Add(AnalysisType.Dynamic);
        }
        if ((licAnalysisType & 4) == 4)
        {
          analysisTypes.Add(AnalysisType.Transport);
        }

        List<SpaceType> spaceTypes = new List<SpaceType>();
        // Space types use the same bit scheme: 1 is Atena3D, 2 is Atena2D and 4 is Axisymmetric,
        // so 3 grants the 3D and 2D spaces.
        if ((licSpaceType & 1) == 1)
        {
          spaceTypes.Add(SpaceType.Atena3D);
        }

        if ((licSpaceType & 2) == 2)
        {
          spaceTypes.Add(SpaceType.Atena2D);
        }

        if ((licSpaceType & 4) == 4)
        {
          spaceTypes.Add(SpaceType.Axisymmetric);
        }

        // A mask of 0 yields an empty array rather than keeping the previous values.
        AvailableAnalysisTypes = analysisTypes.ToArray();
        AvailableSpaceTypes = spaceTypes.ToArray();
        IsAvailable3dPrinting = is3DPrintingAvailable;

        // The trial flag only chooses Trial over Full once the licence has passed.
        if (isMaintenanceTrialValid)
        {
          AtenaMode = AtenaMode.Trial;
        }
        else
        {
          AtenaMode = AtenaMode.Full;
        }
      }
      else
      {
        setDemoMode();
      }

      // Returns the lock flag alone, so true can come back even when another check failed and
      // setDemoMode ran.
      return sourceAmountLockAnec3D;
    }
    #endregion

    #region Private Fields
    /// <summary>
    /// Throttle window, in hours, for unforced reloads.
    /// </summary>
    private static readonly double _maxMaintanceLoadingAttemptsHours = 2;
    private static DateTime _lastTestedTime = DateTime.Now;
    #endregion
  }
}
