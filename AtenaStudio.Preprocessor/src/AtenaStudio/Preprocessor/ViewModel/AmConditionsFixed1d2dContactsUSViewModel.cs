/*
 * Edits the settings for fixed contacts between 1D beams or 2D shells and solids: three default
 * geometry values with a unit and, for a project, a list of named contacts. The constructor loads
 * values from the settings object, builds the two lists the UI binds to, and re-seeds the defaults
 * whenever the units base system changes. Available contacts are the names used by
 * AmFixed1dBeamToSolid and AmFixed2dShellToSolid, minus those already in the grid. The three
 * commands move entries between the available list and the grid. ApplyChanges writes the values
 * back and emits script commands for each difference between the stored and the edited contact
 * lists. In user-preferences mode the grid is never created and every contact path is skipped.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
  #region Class AmConditionsFixed1d2dContactsUSViewModel

  public class AmConditionsFixed1d2dContactsUSViewModel : SharedSettingsAbstractViewModel
  {
    #region Fields 

    /// <summary>
    /// Unit text for the contacts; its setter pushes the value into each grid contact.
    /// </summary>
    private string _contactsUnit;

    /// <summary>
    /// Contact chosen in the available list; whether it is null decides if
    /// AddSelectedContactCommand can run.
    /// </summary>
    private AmFixed1d2dContactName _selectedContact;

    /// <summary>
    /// Backing field of SelectedDataGridContact, the row chosen in the grid; whether it is null
    /// decides if RemoveSelectedContactCommand can run.
    /// </summary>
    public AmFixed1d2dContactName _selectedDataGridContact;

    #endregion

    #region Properties

    /// <summary>
    /// Contacts that can still be added; setupAvailableContacts rebuilds it, and it stays empty in
    /// user-preferences mode because no names are read there.
    /// </summary>
    public ObservableCollection<AmFixed1d2dContactName> AvailableContacts { get; private set; } = new ObservableCollection<AmFixed1d2dContactName>();

    #endregion

    #region Ctors and Dtor

    public AmConditionsFixed1d2dContactsUSViewModel(bool isUserPreferences) : base(isUserPreferences)
    {
      // The handler recomputes Distance, Radius, OutsideElement and ContactsUnit from
      // ProjectSettings.Instance, replacing whatever values were loaded or entered.
      SharedSettingsObject.UnitsBaseSystemChanged += (s, e) => setUnitBaseSystem();

      // Order matters: ValidateAll walks DataGridContacts, which setupProperties creates for a
      // project.
      setupProperties();
      SetRules();
      SetLabels();
      ValidateAll();
    }

    #endregion

    #region Public Properties
    public SharedSettingsObject Model => _settingsObject;

    /// <summary>
    /// This and the next two are plain auto-properties that raise no notification on set, so
    /// setUnitBaseSystem raises it explicitly. Their values are passed into each contact that
    /// setupAvailableContacts creates.
    /// </summary>
    public double Distance { get; set; }

    public double Radius { get; set; }

    public double OutsideElement { get; set; }

    public string ContactsUnit
    {
      get
      {
        return _contactsUnit;
      }
      set
      {
        if (_contactsUnit != value)
        {
          _contactsUnit = value;

          // DataGridContacts is null in user-preferences mode, and also while setupProperties
          // assigns ContactsUnit, because the grid is created later.
          if (DataGridContacts != null)
          {
            foreach (AmFixed1d2dContactName datagridContact in DataGridContacts)
              datagridContact.FixedContactUnit = _contactsUnit;
          }

          RaisePropertyChanged(() => ContactsUnit);
        }
      }
    }

    public AmFixed1d2dContactName SelectedContact
    {
      get
      {
        return _selectedContact;
      }
      set
      {
        if (_selectedContact != value)
        {
          _selectedContact = value;
          RaisePropertyChanged(() => SelectedContact);
          // Add is enabled exactly when a contact is selected, so its CanExecute must be
          // re-queried on each change.
          AddSelectedContactCommand.RaiseCanExecuteChanged();
        }
      }
    }

    public AmFixed1d2dContactName SelectedDataGridContact
    {
      get
      {
        return _selectedDataGridContact;
      }

      set
      {
        if (_selectedDataGridContact != value)
        {
          _selectedDataGridContact = value;
          RaisePropertyChanged(() => SelectedDataGridContact);
          // Remove depends on this selection in the same way.
          RemoveSelectedContactCommand.RaiseCanExecuteChanged();
        }
      }
    }

    public ObservableCollection<AmFixed1d2dContactName> DataGridContacts { get; private set; }

    public RelayCommand AddSelectedContactCommand { get; private set; }

    public RelayCommand AddAllContactsCommand { get; private set; }

    public RelayCommand RemoveSelectedContactCommand { get; private set; }

    #endregion

    #region Methods

    private void setUnitBaseSystem()
    {
      // The prefix test means any base-system name starting with Imperial picks the inch branch;
      // every other name gets the metric values.
      if (ProjectSettings.Instance.UnitsBaseSystem.StartsWith("Imperial"))
      {
        // Metric equivalent values of 0.5 in, 20 in and 1 in
        Distance = 0.0127;
        Radius = 0.508;
        OutsideElement = 0.0254;
        // Through its setter this also updates FixedContactUnit on every contact already in the
        // grid, while the numeric defaults only reach contacts created afterwards.
        ContactsUnit = "in";
      }
      else
      {
        Distance = 0.01;
        Radius = 0.5;
        OutsideElement = 0.025;
        ContactsUnit = "m";
      }
      // Needed because the three auto-properties do not notify on their own.
      RaisePropertyChanged(() => Distance);
      RaisePropertyChanged(() => Radius);
      RaisePropertyChanged(() => OutsideElement);
    }

    private void addSelectedContactExecute(object param)
    {
      // The grid receives a new instance built from the selection, not the listed object itself.
      DataGridContacts.Add(new AmFixed1d2dContactName(SelectedContact));

      // The rebuild drops the just-added name, because setupAvailableContacts skips names present
      // in the grid. The rebuilt items are created fresh with the current Distance, Radius,
      // OutsideElement and ContactsUnit.
      setupAvailableContacts();
      SelectedContact = AvailableContacts.FirstOrDefault();

      // Add-all depends on AvailableContacts.Count, which the rebuild changed.
      AddAllContactsCommand.RaiseCanExecuteChanged();
    }

    private bool addSelectedContactCanExecute(object param)
    {
      return SelectedContact != null;
    }

    private void addAllContactsExecute(object param)
    {
      // Here the available objects themselves move into the grid without a copy. The list is
      // cleared only after the loop, because changing the collection inside a foreach over it
      // would throw.
      foreach (AmFixed1d2dContactName contact in AvailableContacts)
        DataGridContacts.Add(contact);
      AvailableContacts.Clear();
      SelectedContact = null;

      AddSelectedContactCommand.RaiseCanExecuteChanged();
      AddAllContactsCommand.RaiseCanExecuteChanged();
    }

    private bool addAllContactsCanExecute(object param)
    {
      return AvailableContacts.Count > 0;
    }

    private void removeSelectedContactExecute(object param)
    {
      // A copy of the grid row goes back to the available list, keeping its edited values instead
      // of the defaults.
      AvailableContacts.Add(new AmFixed1d2dContactName(SelectedDataGridContact));

      // If the list was empty before, the returned contact becomes the selection so Add is enabled
      // at once; otherwise the current selection stays.
      if (AvailableContacts.Count == 1)
        SelectedContact = AvailableContacts[0];

      // Removal comes after the copy, so SelectedDataGridContact is still set when it is read
      // above; clearing it afterwards disables Remove through its setter.
      DataGridContacts.Remove(SelectedDataGridContact);
      SelectedDataGridContact = null;

      AddSelectedContactCommand.RaiseCanExecuteChanged();
      AddAllContactsCommand.RaiseCanExecuteChanged();
    }

    private bool removeSelectedContactCanExecute(object param)
    {
      return SelectedDataGridContact != null;
    }

    /// <summary>
    /// Rebuilds the available list. In a project it adds each beam-to-solid name and then each
    /// shell-to-solid name that no grid row has, each as a new contact with the current defaults.
    /// In user preferences the list stays empty. The first entry, or null, becomes the selection.
    /// </summary>
    private void setupAvailableContacts()
    {
      AvailableContacts.Clear();

      // DataGridContacts is null in user-preferences mode, so the grid lookups below must stay
      // inside this check.
      if (!IsUserPreferences)
      {
        foreach (string name in AmFixed1dBeamToSolid.GetUsedNames())
        {
          if (DataGridContacts.FirstOrDefault(c => c.Name == name) == null)
            AvailableContacts.Add(new AmFixed1d2dContactName(name, Distance, Radius, OutsideElement, ContactsUnit));
        }

        foreach (string name in AmFixed2dShellToSolid.GetUsedNames())
        {
          if (DataGridContacts.FirstOrDefault(c => c.Name == name) == null)
            AvailableContacts.Add(new AmFixed1d2dContactName(name, Distance, Radius, OutsideElement, ContactsUnit));
        }
      }

      SelectedContact = AvailableContacts.FirstOrDefault();
    }

    // ------------------------------------------------------------

    public override void ApplyChanges()
    {
      // Setting names handed to saveValues and writeScriptForChangedValues; saveValues runs before
      // the four assignments, so it captures the values from before this apply.
      string[] valueNames = { "AmFixed1d2dContactsDistance", "AmFixed1d2dContactsRadius", "AmFixed1d2dContactsOutsideElement", "AmFixed1d2dContactsUnit" };
      object[] oldValues;
      saveValues(valueNames, out oldValues);

      _settingsObject.AmFixed1d2dContactsDistance = Distance;
      _settingsObject.AmFixed1d2dContactsRadius = Radius;
      _settingsObject.AmFixed1d2dContactsOutsideElement = OutsideElement;
      _settingsObject.AmFixed1d2dContactsUnit = ContactsUnit;

      writeScriptForChangedValues(valueNames.ToArray(), oldValues);

      if (!IsUserPreferences)
      {
        // A project with no stored list is treated as having no contacts, so every grid row is
        // scripted as an addition.
        List<AmFixed1d2dContactName> oldContacts = (_settingsObject as ProjectSettings).AmFixed1d2dContactNames ?? new List<AmFixed1d2dContactName>();
        // Contacts are matched by Name in both passes. Example: stored A and B with grid B and C
        // gives a remove script for A, an add script for C, and edit scripts for B only where its
        // Distance or OnlyNearestNode differ.
        List<AmFixed1d2dContactName> newContacts = DataGridContacts.ToList();

        // --- 1/ Remove contacts

        foreach (AmFixed1d2dContactName origin in oldContacts)
        {
          if (newContacts.FirstOrDefault(c => c.Name == origin.Name) == null)
          {
            string scriptText = ProjectFixed1dBeam2dShellRemoveCommand.Instance.ToScript(origin);
            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
          }
        }

        // --- 2/ Add contacts
        // --- 3/ Edit Distance, OnlyNearestNode values

        foreach (AmFixed1d2dContactName newContact in newContacts)
        {
          AmFixed1d2dContactName oldContact = oldContacts.FirstOrDefault(c => c.Name == newContact.Name);
          if (oldContact == null)         // Pribudol novy kontakt -> treba dorobit do scriptu
          {
            string scriptText = ProjectFixed1dBeam2dShellAddCommand.Instance.ToScript(newContact);
            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);

            // A contact built with a null name and zero values serves as the reference for default
            // attributes; an OnlyNearestNode that differs from it needs its own edit script after
            // the add.
            AmFixed1d2dContactName defaultContact = new AmFixed1d2dContactName(null, 0d, 0d, 0d, null);
            if (defaultContact.OnlyNearestNode != newContact.OnlyNearestNode)             // Zmenil sa default atribut -> treba dorobit do scriptu
            {
              scriptText = ProjectFixed1dBeam2dShellEditCommand.Instance.ToScript(
                  Tuple.Create(newContact, "OnlyNearestNode", (object)newContact.OnlyNearestNode));
              Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
            }
          }
          else          // Kontakt uz existoval, mozno sa len niecho zmenilo -> treba dorobit do scriptu
          {
            // Only Distance and OnlyNearestNode are compared here; other contact fields produce no
            // edit script.
            if (oldContact.Distance != newContact.Distance)
            {
              string scriptText = ProjectFixed1dBeam2dShellEditCommand.Instance.ToScript(
                  Tuple.Create(newContact, "Distance", (object)newContact.Distance));
              Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
            }
            if (oldContact.OnlyNearestNode != newContact.OnlyNearestNode)
            {
              string scriptText = ProjectFixed1dBeam2dShellEditCommand.Instance.ToScript(
                  Tuple.Create(newContact, "OnlyNearestNode", (object)newContact.OnlyNearestNode));
              Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
            }
          }
        }

        (_settingsObject as ProjectSettings).AmFixed1d2dContactNames = DataGridContacts.ToList();
      }
    }

    protected override void setupProperties()
    {
      // The commands are created first because setupAvailableContacts, at the end of this method,
      // sets SelectedContact, whose setter calls AddSelectedContactCommand.RaiseCanExecuteChanged.
      AddSelectedContactCommand = new RelayCommand(addSelectedContactExecute, addSelectedContactCanExecute);
      AddAllContactsCommand = new RelayCommand(addAllContactsExecute, addAllContactsCanExecute);
      RemoveSelectedContactCommand = new RelayCommand(removeSelectedContactExecute, removeSelectedContactCanExecute);

      // Loaded before the lists are built, so setupAvailableContacts uses these defaults.
      Distance = _settingsObject.AmFixed1d2dContactsDistance;
      Radius = _settingsObject.AmFixed1d2dContactsRadius;
      OutsideElement = _settingsObject.AmFixed1d2dContactsOutsideElement;
      ContactsUnit = _settingsObject.AmFixed1d2dContactsUnit;

      if (!IsUserPreferences)
      {
        // Each stored contact is wrapped in a new instance, so the grid holds different objects
        // from the stored list that ApplyChanges compares against.
        DataGridContacts = new ObservableCollection<AmFixed1d2dContactName>();

        // The cast assumes a project-level settings object whenever IsUserPreferences is false.
        ProjectSettings _projectSettings = _settingsObject as ProjectSettings;
        if (_projectSettings.AmFixed1d2dContactNames != null)
        {
          foreach (AmFixed1d2dContactName name in _projectSettings.AmFixed1d2dContactNames)
            DataGridContacts.Add(new AmFixed1d2dContactName(name));
        }

      }

      // Runs in both modes; in user preferences it only empties the list and clears the selection.
      setupAvailableContacts();
    }

    protected override void SetRules()
    {
      _rules = _settingsObject.Rules;
    }

    protected override void SetLabels()
    {
      _propertyLabels = _settingsObject.PropertyLabels;
      // Replaces the labels of the three editable values with texts from Analysis.
      _propertyLabels["Distance"] = Analysis.Distance;
      _propertyLabels["Radius"] = Analysis.Radius;
      _propertyLabels["OutsideElement"] = Analysis.OutsideElement;
    }

    // ------------------------------------------------------------

    /// <inheritdoc/>
    public override bool ValidateAll()
    {
      // The base rules are checked first. Because of &&, once result is false, no later contact's
      // ValidateAll is called.
      bool result = base.ValidateAll();
      if (!IsUserPreferences)
      {
        foreach (AmFixed1d2dContactName contact in DataGridContacts)
          result = result && contact.ValidateAll();
      }
      return result;
    }

    /// <inheritdoc/>
    public override IEnumerable<string> Errors
    {
      get
      {
        // The base errors come first, then each grid contact's errors in grid order.
        List<string> errors = new List<string>();
        errors.AddRange(base.Errors);
        if (!IsUserPreferences)
        {
          foreach (AmFixed1d2dContactName contact in DataGridContacts)
            errors.AddRange(contact.Errors);
        }
        return errors;
      }
    }

    /// <inheritdoc/>
    public override IEnumerable<string> Warnings
    {
      get
      {
        List<string> warnings = new List<string>();
        warnings.AddRange(base.Warnings);
        if (!IsUserPreferences)
        {
          foreach (AmFixed1d2dContactName contact in DataGridContacts)
            warnings.AddRange(contact.Warnings);
        }
        return warnings;
      }
    }

    /// <inheritdoc/>
    public override bool HasTrueErrors
    {
      get
      {
        // Each read rebuilds the whole Errors list, including every contact's errors.
        return Errors.Count() > 0;
      }
    }

    /// <inheritdoc/>
    public override bool HasWarnings
    {
      get
      {
        // Each read rebuilds the whole Warnings list in the same way.
        return Warnings.Count() > 0;
      }
    }

    #endregion // Methods
  }

  #endregion // Class AmConditionsFixed1d2dContactsUSViewModel
}
