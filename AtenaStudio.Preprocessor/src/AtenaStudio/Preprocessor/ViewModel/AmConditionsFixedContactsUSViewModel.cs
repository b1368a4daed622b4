/*
 * Edits the fixed-contact settings held by a shared settings object. These are the default
 * Distance, Radius, OutsideElement and unit, and, for project settings only, a list of named
 * contacts. That list is split between DataGridContacts and AvailableContacts, which holds the
 * names from AmFixedContact.GetUsedNames not yet in the grid. The constructor copies the settings
 * in through setupProperties, then sets rules and labels and validates, and a change of the units
 * base system resets the defaults to imperial or metric values. The three relay commands move
 * contacts between the two collections and refresh each other's CanExecute state. ApplyChanges
 * writes the defaults back, then compares the old and new contact lists by name to record remove,
 * add and edit scripts before storing the grid list.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class AmConditionsFixedContactsUSViewModel : SharedSettingsAbstractViewModel
    {
        #region Konstruktory
        public AmConditionsFixedContactsUSViewModel(bool isUserPreferences)
            : base(isUserPreferences)
        {
            // Whenever the units base system changes, the defaults are replaced through
            // setUnitBaseSystem.
            SharedSettingsObject.UnitsBaseSystemChanged += (s, e) => setUnitBaseSystem();
            // setupProperties must run before ValidateAll, because for project settings
            // ValidateAll walks DataGridContacts, which setupProperties creates.
            setupProperties();
            SetRules();
            SetLabels();
            ValidateAll();
        }
        #endregion

        #region Properties Interface
        public SharedSettingsObject Model
        {
            get
            {
                return _settingsObject;
            }
        }

        /// <summary>
        /// Initialised at declaration so setupAvailableContacts can clear it in user-preferences
        /// mode too, where no grid exists.
        /// </summary>
        public ObservableCollection<AmFixedContactName> AvailableContacts { get; private set; } = new ObservableCollection<AmFixedContactName>();

        private string _contactsUnit;
        private AmFixedContactName _selectedContact;
        /// <summary>
        /// These three auto-properties raise no change notification themselves, so
        /// setUnitBaseSystem raises it for them explicitly.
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
                // Besides storing the unit, the setter copies the new unit string to every contact
                // already in the grid; DataGridContacts is null in user-preferences mode, hence
                // the check.
                if (_contactsUnit != value)
                {
                    _contactsUnit = value;
                    if (DataGridContacts != null)
                    {
                        foreach (AmFixedContactName contact in DataGridContacts)
                        {
                            contact.FixedContactUnit = _contactsUnit;
                        }
                    }
                    RaisePropertyChanged(() => ContactsUnit);
                }
            }
        }

        public AmFixedContactName SelectedContact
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
                    // The Add button depends on having a selection, so its CanExecute is
                    // re-evaluated on every change.
                    AddSelectedContactCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public AmFixedContactName _selectedDataGridContact;

        public AmFixedContactName SelectedDataGridContact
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
                    // The Remove button depends on a grid selection, so its CanExecute is
                    // re-evaluated here.
                    RemoveSelectedContactCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<AmFixedContactName> DataGridContacts { get; private set; }

        public RelayCommand AddSelectedContactCommand { get; private set; }
        public RelayCommand AddAllContactsCommand { get; private set; }
        public RelayCommand RemoveSelectedContactCommand { get; private set; }
        #endregion

        #region Private methods
        /// <summary>
        /// Chooses imperial values when the project's base system name starts with "Imperial", and
        /// metric values otherwise. ContactsUnit raises its own notification and pushes the unit to
        /// the grid. AvailableContacts is not rebuilt here, so entries already listed there keep
        /// the values they were created with.
        /// </summary>
        private void setUnitBaseSystem()
        {
            if (ProjectSettings.Instance.UnitsBaseSystem.StartsWith("Imperial"))
            {
                this.Distance = 0.0127;
                this.Radius = 0.508;
                this.OutsideElement = 0.0254;
                this.ContactsUnit = "in";
            }
            else
            {
                this.Distance = 0.01;
                this.Radius = 0.5;
                this.OutsideElement = 0.025;
                this.ContactsUnit = "m";
            }
            RaisePropertyChanged(() => Distance);
            RaisePropertyChanged(() => Radius);
            RaisePropertyChanged(() => OutsideElement);
        }

        private void addSelectedContactExecute(object param)
        {
            // A copy of the chosen contact goes into the grid; rebuilding the available list
            // afterwards drops its name from it. For example, with names A, B and C and an empty
            // grid, adding A leaves B and C available, and B becomes selected.
            DataGridContacts.Add(new AmFixedContactName(SelectedContact));
            setupAvailableContacts();
            SelectedContact = AvailableContacts.FirstOrDefault();
            AddAllContactsCommand.RaiseCanExecuteChanged();
        }

        private bool addSelectedContactCanExecute(object param)
        {
            return (SelectedContact != null);
        }

        private void addAllContactsExecute(object param)
        {
            // The same instances move into the grid, not copies, and the source list is then
            // emptied, which disables both Add commands.
            foreach (AmFixedContactName contact in AvailableContacts)
            {
                DataGridContacts.Add(contact);
            }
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
            // A copy of the removed contact is appended to the end of the available list; if it is
            // the only entry, it is selected so Add becomes usable at once.
            AvailableContacts.Add(new AmFixedContactName(SelectedDataGridContact));
            if (AvailableContacts.Count == 1)
            {
                SelectedContact = AvailableContacts[0];
            }
            // The grid entry is removed only after the copy is made, so the copy is taken from the
            // still-selected contact.
            DataGridContacts.Remove(SelectedDataGridContact);
            SelectedDataGridContact = null;
            AddSelectedContactCommand.RaiseCanExecuteChanged();
            AddAllContactsCommand.RaiseCanExecuteChanged();
        }

        private bool removeSelectedContactCanExecute(object param)
        {
            return (SelectedDataGridContact != null);
        }

        /// <summary>
        /// Rebuilds the available list from the used names that have no grid contact with an equal
        /// Name. New entries take the current Distance, Radius, OutsideElement and ContactsUnit, so
        /// those must be loaded before the first call. Without a grid, the list stays empty and the
        /// selection becomes null.
        /// </summary>
        private void setupAvailableContacts()
        {
            AvailableContacts.Clear();
            if (DataGridContacts != null)
            {
                foreach (string name in AmFixedContact.GetUsedNames())
                {
                    if (DataGridContacts.FirstOrDefault(c => c.Name == name) == null)
                    {
                        AvailableContacts.Add(new AmFixedContactName(name, Distance, Radius, OutsideElement, ContactsUnit));
                    }
                }
            }
            SelectedContact = AvailableContacts.FirstOrDefault();
        }
        #endregion

        #region Public methods
        public override void ApplyChanges()
        {
            string[] changedProperties = { "AmFixedContactsDistance", "AmFixedContactsRadius", "AmFixedContactsOutsideElement", "AmFixedContactsUnit" };
            object[] oldValues = null;
            // The old values of the four properties are captured before they are overwritten, so
            // writeScriptForChangedValues can compare and script only what changed.
            saveValues(changedProperties, out oldValues);
            _settingsObject.AmFixedContactsDistance = this.Distance;
            _settingsObject.AmFixedContactsRadius = this.Radius;
            _settingsObject.AmFixedContactsOutsideElement = this.OutsideElement;
            _settingsObject.AmFixedContactsUnit = this.ContactsUnit;
            writeScriptForChangedValues(changedProperties.ToArray(), oldValues);
            if(!IsUserPreferences)
            {
                // Project settings only: contacts are matched by Name between the stored list and
                // the grid.
                List<AmFixedContactName> oldContacts = (_settingsObject as ProjectSettings).AmFixedContactNames;
                List<AmFixedContactName> newContacts = DataGridContacts.ToList();

                // Removal scripts are recorded first for every stored name no longer in the grid.
                foreach(AmFixedContactName origin in oldContacts)
                {
                    if (newContacts.FirstOrDefault(c => c.Name == origin.Name) == null)
                    {
                        string script = ProjectFixedContactRemoveCommand.Instance.ToScript(origin);
                        ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    }                    
                }

                foreach (AmFixedContactName newContact in newContacts)
                {
                    // A grid contact whose name is not in the stored list gets an add script. An
                    // existing name gets edit scripts, but only Distance and OnlyNearestNode are
                    // compared.
                    var prevContact = oldContacts.FirstOrDefault(c => c.Name == newContact.Name);
                    if (prevContact == null)
                    {
                        string script = ProjectFixedContactAddCommand.Instance.ToScript(newContact);
                        ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                        // A contact built with a null name and zero values supplies the
                        // OnlyNearestNode value a new contact starts with; when the added contact
                        // differs from it, an edit script follows the add script.
                        if (new AmFixedContactName(null, 0d, 0d, 0d, null).OnlyNearestNode != newContact.OnlyNearestNode)
                        {
                            script = ProjectFixedContactEditCommand.Instance.ToScript(new Tuple<AmFixedContactName, string, object>(newContact, nameof(newContact.OnlyNearestNode), newContact.OnlyNearestNode));
                            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                        }
                    }
                    else
                    {                        
                        if (prevContact.Distance != newContact.Distance)
                        {
                            string script = ProjectFixedContactEditCommand.Instance.ToScript(new Tuple<AmFixedContactName, string, object>(newContact, nameof(newContact.Distance), newContact.Distance));
                            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                        }

                        if (prevContact.OnlyNearestNode != newContact.OnlyNearestNode)
                        {
                            string script = ProjectFixedContactEditCommand.Instance.ToScript(new Tuple<AmFixedContactName, string, object>(newContact, nameof(newContact.OnlyNearestNode), newContact.OnlyNearestNode));
                            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                        }
                    }
                }
                (_settingsObject as ProjectSettings).AmFixedContactNames = DataGridContacts.ToList();
            }            
        }

        protected override void setupProperties()
        {
            // The commands are created first because the SelectedContact and
            // SelectedDataGridContact setters, reached through setupAvailableContacts below, call
            // RaiseCanExecuteChanged on them.
            AddSelectedContactCommand = new RelayCommand(addSelectedContactExecute, addSelectedContactCanExecute);
            AddAllContactsCommand = new RelayCommand(addAllContactsExecute, addAllContactsCanExecute);
            RemoveSelectedContactCommand = new RelayCommand(removeSelectedContactExecute, removeSelectedContactCanExecute);

            if (!IsUserPreferences)
            {
                // In project mode the grid is filled with copies of the stored contacts, so
                // editing in the grid leaves the stored list unchanged until ApplyChanges.
                DataGridContacts = new ObservableCollection<AmFixedContactName>();
                ProjectSettings prj = _settingsObject as ProjectSettings;
                if (prj.AmFixedContactNames != null)
                {
                    foreach (AmFixedContactName item in prj.AmFixedContactNames)
                    {
                        DataGridContacts.Add(new AmFixedContactName(item));
                    }
                }
            }

            Distance = _settingsObject.AmFixedContactsDistance;
            Radius = _settingsObject.AmFixedContactsRadius;
            OutsideElement = _settingsObject.AmFixedContactsOutsideElement;
            // Set after the grid is filled, so a unit that differs from the field's current value
            // is also copied to every grid contact.
            ContactsUnit = _settingsObject.AmFixedContactsUnit;
            // Runs last because new available entries take the Distance, Radius, OutsideElement
            // and unit values assigned just above.
            setupAvailableContacts();
        }

        protected override void SetRules()
        {
            this._rules = _settingsObject.Rules;
        }

        protected override void SetLabels()
        {
            // Starts from the settings object's label dictionary and sets the entries keyed by
            // this view model's property names to the localized analysis texts.
            _propertyLabels = _settingsObject.PropertyLabels;
            _propertyLabels["Distance"] = Analysis.Distance;
            _propertyLabels["Radius"] = Analysis.Radius;
            _propertyLabels["OutsideElement"] = Analysis.OutsideElement;
        }

        public override bool ValidateAll()
        {
            // Combines the base result with each grid contact's result. Because of the &&
            // short-circuit, once result is false the remaining contacts are not validated.
            bool result = base.ValidateAll();
            if (!IsUserPreferences)
            {
                foreach (AmFixedContactName contact in DataGridContacts)
                {
                    result = result && contact.ValidateAll();
                }
            }
            return result;
        }

        public override IEnumerable<string> Errors
        {
            get
            {
                // Collects the base errors plus each grid contact's errors; in user-preferences
                // mode only the base errors are returned.
                List<string> allErrors = new List<string>();
                allErrors.AddRange(base.Errors);
                if (!IsUserPreferences)
                {
                    foreach (AmFixedContactName contact in DataGridContacts)
                    {
                        allErrors.AddRange(contact.Errors);
                    }
                }
                return allErrors;
            }
        }

        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> allWarnings = new List<string>();
                allWarnings.AddRange(base.Warnings);
                if (!IsUserPreferences)
                {
                    foreach (AmFixedContactName contact in DataGridContacts)
                    {
                        allWarnings.AddRange(contact.Warnings);
                    }
                }
                return allWarnings;
            }
        }

        public override bool HasTrueErrors
        {
            get
            {
                // Both flags rebuild the full combined list on every read.
                return Errors.Count() > 0;
            }
        }

        public override bool HasWarnings
        {
            get
            {
                return Warnings.Count() > 0;
            }
        } 
        #endregion
    }
}
