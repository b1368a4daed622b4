/*
 * Edits four number-format settings (view coordinates, view values, input coordinates and input
 * values), each split into a format type and a precision, plus a cursor-coordinate rounding count.
 * setupProperties parses each stored format string into its two fields. Editing either field
 * re-raises the matching read-only format preview, which rebuilds the string with getFormat and
 * wraps it in quotes. ApplyChanges saves the old values, writes the rebuilt unquoted strings and
 * the rounding count back, and scripts those that changed. For example, Fixed with precision 3
 * becomes "F3" and parses back to the same pair.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using System;
using RennoVex;

namespace AtenaStudio.Preprocessor.ViewModel
{
  #region Class ProjectTextFormatsUSViewModel

  public class ProjectTextFormatsUSViewModel : SharedSettingsAbstractViewModel
  {
    #region Fields

    /// <summary>
    /// The type and precision of each pair are kept separately and only joined into one string by
    /// getFormat.
    /// </summary>
    private
    ValueFormatTypes _viewCoordinatesFormatType;
    private
    int _viewCoordinatesPrecision;

    private
    ValueFormatTypes _viewValuesFormatType;
    private
    int _viewValuesPrecision;

    private
    ValueFormatTypes _inpCoordinatesFormatType;
    private
    int _inpCoordinatesPrecision;

    private
    ValueFormatTypes _inpValuesFormatType;
    private
    int _inpValuesPrecision;

    /// <summary>
    /// Number of decimals for cursor coordinates; it is stored as an integer, not as a format
    /// string.
    /// </summary>
    private int _roundCursorCoordinatesToDecimalsCount;

    #endregion

    #region Ctors and Dtor

    public ProjectTextFormatsUSViewModel(bool isUserPreferences) : base(isUserPreferences)
    {
      setupProperties();
    }

    #endregion

    #region Properties

    /// <summary>
    /// All ValueFormatTypes values, filled in setupProperties for the UI to choose from.
    /// </summary>
    public ValueFormatTypes[] AvailableValueFormatTypes { get; private set; }


    public ValueFormatTypes ViewCoordinatesFormatType
    {
      get
      {
        return _viewCoordinatesFormatType;
      }
      set
      {
        // The derived format string is re-raised only when SetProperty reports that the value
        // actually changed.
        if (SetProperty(ref _viewCoordinatesFormatType, value))
          RaisePropertyChanged(() => ViewCoordinatesFormat);
      }
    }

    public int ViewCoordinatesPrecision
    {
      get
      {
        return _viewCoordinatesPrecision;
      }
      set
      {
        // Precision feeds the same preview, so it re-raises it too.
        if (SetProperty(ref _viewCoordinatesPrecision, value))
          RaisePropertyChanged(() => ViewCoordinatesFormat);
      }
    }

    public string ViewCoordinatesFormat
    {
      get
      {
        // Example: Exponential with precision 4 gives E4, shown here wrapped in double quotes; the
        // quotes are for display only, and ApplyChanges stores the string without them.
        return '"' + getFormat(_viewCoordinatesFormatType, _viewCoordinatesPrecision) + '"';
      }
    }



    public ValueFormatTypes ViewValuesFormatType
    {
      get
      {
        return _viewValuesFormatType;
      }
      set
      {
        if (SetProperty(ref _viewValuesFormatType, value))
          RaisePropertyChanged(() => ViewValuesFormat);
      }
    }

    public int ViewValuesPrecision
    {
      get
      {
        return _viewValuesPrecision;
      }
      set
      {
        if (SetProperty(ref _viewValuesPrecision, value))
          RaisePropertyChanged(() => ViewValuesFormat);
      }
    }

    public string ViewValuesFormat
    {
      get
      {
        // Same pattern as ViewCoordinatesFormat, for the view-values pair.
        return '"' + getFormat(_viewValuesFormatType, _viewValuesPrecision) + '"';
      }
    }



    public ValueFormatTypes InpCoordinatesFormatType
    {
      get
      {
        return _inpCoordinatesFormatType;
      }
      set
      {
        if (SetProperty(ref _inpCoordinatesFormatType, value))
          RaisePropertyChanged(() => InpCoordinatesFormat);
      }
    }

    public int InpCoordinatesPrecision
    {
      get
      {
        return _inpCoordinatesPrecision;
      }
      set
      {
        if (SetProperty(ref _inpCoordinatesPrecision, value))
          RaisePropertyChanged(() => InpCoordinatesFormat);
      }
    }

    public string InpCoordinatesFormat
    {
      get
      {
        // Same pattern, for the input-coordinates pair.
        return '"' + getFormat(_inpCoordinatesFormatType, _inpCoordinatesPrecision) + '"';
      }
    }



    public ValueFormatTypes InpValuesFormatType
    {
      get
      {
        return _inpValuesFormatType;
      }
      set
      {
        if (SetProperty(ref _inpValuesFormatType, value))
          RaisePropertyChanged(() => InpValuesFormat);
      }
    }

    public int InpValuesPrecision
    {
      get
      {
        return _inpValuesPrecision;
      }
      set
      {
        if (SetProperty(ref _inpValuesPrecision, value))
          RaisePropertyChanged(() => InpValuesFormat);
      }
    }

    public string InpValuesFormat
    {
      get
      {
        // Same pattern, for the input-values pair.
        return '"' + getFormat(_inpValuesFormatType, _inpValuesPrecision) + '"';
      }
    }

    public int RoundCursorCoordinatesToDecimalsCount
    {
      get
      {
        return _roundCursorCoordinatesToDecimalsCount;
      }
      set
      {
        // No derived text depends on this count, so no further notification follows.
        SetProperty(ref _roundCursorCoordinatesToDecimalsCount, value);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// An empty format is Automatic. Any leading letter other than G, F or E falls back to
    /// General. The text after the first character must be an integer, or Int32.Parse throws; a
    /// one-character format such as "G" throws too.
    /// </summary>
    private void parseFormat(string format, out ValueFormatTypes formatType, out int precision)
    {
      if (format == "")
      {
        formatType = ValueFormatTypes.Automatic;
        precision = 0;
        return;
      }
      if (format.StartsWith("G"))
        formatType = ValueFormatTypes.General;
      else if (format.StartsWith("F"))
        formatType = ValueFormatTypes.Fixed;
      else if (format.StartsWith("E"))
        formatType = ValueFormatTypes.Exponential;
      else
        formatType = ValueFormatTypes.General;

      // The first character is dropped whatever it was, so "E10" gives precision 10.
      string precisionStr = format.Substring(1);
      precision = Int32.Parse(precisionStr);
    }


    /// <summary>
    /// Inverse of parseFormat: the type's letter followed by the precision, e.g. General with
    /// precision 6 gives "G6".
    /// </summary>
    private string getFormat(ValueFormatTypes formatType, int precision)
    {
      string result;
      switch (formatType)
      {
        case ValueFormatTypes.General:
          result = "G";
          break;

        case ValueFormatTypes.Fixed:
          result = "F";
          break;

        case ValueFormatTypes.Exponential:
          result = "E";
          break;

        // Automatic is the empty format: numbers are written as with no format at all.
        default:
          return "";
      }

      // The precision is appended as given, with no range check.
      result += precision.ToString();

      return result;
    }

    protected override void setupProperties()
    {
      AvailableValueFormatTypes = HelperFunctions.GetValuesOfEnum<ValueFormatTypes>();

      // The out arguments write the fields directly and bypass the setters, so no change
      // notifications are raised while loading.
      parseFormat(_settingsObject.ViewCoordinatesFormat, out _viewCoordinatesFormatType, out _viewCoordinatesPrecision);
      parseFormat(_settingsObject.ViewValuesFormat, out _viewValuesFormatType, out _viewValuesPrecision);
      parseFormat(_settingsObject.InpCoordinatesFormat, out _inpCoordinatesFormatType, out _inpCoordinatesPrecision);
      parseFormat(_settingsObject.InpValuesFormat, out _inpValuesFormatType, out _inpValuesPrecision);

      // Goes through the property setter, unlike the four format pairs above.
      RoundCursorCoordinatesToDecimalsCount = _settingsObject.RoundCursorCoordinatesToDecimalsCount;
    }

    public override void ApplyChanges()
    {
      string[] valueNames = { "RoundCursorCoordinatesToDecimalsCount", "ViewCoordinatesFormat", "ViewValuesFormat", "InpCoordinatesFormat", "InpValuesFormat" };
      object[] oldValues;
      // Captured before the assignments below so that writeScriptForChangedValues can compare
      // against them.
      saveValues(valueNames, out oldValues);

      _settingsObject.RoundCursorCoordinatesToDecimalsCount = RoundCursorCoordinatesToDecimalsCount;

      // Stored without the quotes that the preview properties add.
      _settingsObject.ViewCoordinatesFormat = getFormat(_viewCoordinatesFormatType, _viewCoordinatesPrecision);
      _settingsObject.ViewValuesFormat = getFormat(_viewValuesFormatType, _viewValuesPrecision);
      _settingsObject.InpCoordinatesFormat = getFormat(_inpCoordinatesFormatType, _inpCoordinatesPrecision);
      _settingsObject.InpValuesFormat = getFormat(_inpValuesFormatType, _inpValuesPrecision);

      writeScriptForChangedValues(valueNames, oldValues);
    }
    #endregion // Methods
  }

  #endregion // Class ProjectTextFormatsUSViewModel
}
