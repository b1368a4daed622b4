/*
 * Holds a chosen CcProfilesRadiuses value, which setupProperties loads from the settings object
 * together with the list of every value of that enum for the UI. ApplyChanges captures the old
 * value by name, stores the choice back, and has script written if it changed.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
  #region Class ImportIFCUSViewModel

  public class ImportIFCUSViewModel : SharedSettingsAbstractViewModel
  {
    #region Fields

    /// <summary>
    /// Current choice; it changes only through ProfileRadius, so a change notification is raised.
    /// </summary>
    private
    CcProfilesRadiuses _profileRadius;

    #endregion

    #region Ctors and Dtor

    public ImportIFCUSViewModel(bool isUserPreferences) : base(isUserPreferences)
    {
      setupProperties();
    }

    #endregion

    #region Methods

    protected override void setupProperties()
    {
      ProfileRadius = _settingsObject.ProfileRadius;

      // All CcProfilesRadiuses values, offered as the choices.
      AvailableProfileRadiuses = HelperFunctions.GetValuesOfEnum<CcProfilesRadiuses>();
    }

    public override void ApplyChanges()
    {
      string[] valueNames = { "ProfileRadius" };
      object[] oldValues;
      saveValues(valueNames, out oldValues);

      // Assigning after saveValues lets writeScriptForChangedValues compare against the value from
      // before this apply.
      _settingsObject.ProfileRadius = ProfileRadius;

      writeScriptForChangedValues(valueNames, oldValues);
    }

    public CcProfilesRadiuses[] AvailableProfileRadiuses { get; private set; }

    public CcProfilesRadiuses ProfileRadius
    {
      get
      {
        return _profileRadius;
      }
      set
      {
        if (_profileRadius != value)
        {
          _profileRadius = value;
          RaisePropertyChanged("ProfileRadius", true);
        }
      }
    }

    #endregion // Methods
  }

  #endregion // Class ImportIFCUSViewModel
}
