/*
 * Settings page with nothing of its own to edit: setupProperties is empty, and ApplyChanges only
 * captures SnapLength and SnapType through saveValues and then has writeScriptForChangedValues
 * script any of them that differ.
 */
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
  #region Class ImportGeneralUSViewModel

  public class ImportGeneralUSViewModel : SharedSettingsAbstractViewModel
  {
    #region Ctors and Dtor

    public ImportGeneralUSViewModel(bool isUserPreferences) : base(isUserPreferences)
    {
      setupProperties();
    }

    #endregion

    #region Methods

    protected override void setupProperties()
    {
    }

    public override void ApplyChanges()
    {
      string[] valueNames = { "SnapLength", "SnapType" };
      object[] oldValues;
      saveValues(valueNames, out oldValues);

      writeScriptForChangedValues(valueNames, oldValues);
    }
    #endregion // Methods
  }

  #endregion // Class ImportGeneralUSViewModel
}
