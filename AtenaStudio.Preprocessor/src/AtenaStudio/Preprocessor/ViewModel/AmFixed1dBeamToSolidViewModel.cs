/*
 * Lets the user edit an AmFixed1dBeamToSolid condition from the UI. Every setter changes the model
 * only when the value differs, then records the change as a BoundaryConditionEditCommand script in
 * the ScriptManager history, then raises change notifications for the property and for any
 * properties derived from it. The contact name is linked to the contact list in ProjectSettings.
 * When the name changes, the old name's settings entry is dropped once GetUsedNames no longer
 * lists it. The settings command opens the project settings dialog on the contacts tab, adding a
 * provisional entry for an unknown name and removing it again if the dialog is cancelled.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmFixed1dBeamToSolidViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Holds the name picked from UsedContactNames. It starts null and is reset to null by the
        /// ContactName setter, so a name typed directly leaves the combo with no selection.
        /// </summary>
        private string _selectedUsedContactName = null;

        private RelayCommand _showSettingsCommand;

        /// <summary>
        /// Option lists are built once here from the localized enum values. For curve or solid
        /// subjects, the solid flag is then forced on.
        /// </summary>
        public AmFixed1dBeamToSolidViewModel(AmFixed1dBeamToSolid load, AmConditionsViewModel parentViewModel) : base(load, parentViewModel)
        {
            AvailableFixRotationVertically = typeof(FixRotationVertically).GetLocalized().ToList();
            AvailableFixRotationHorizontally = typeof(FixRotationHorizontally).GetLocalized().ToList();

            if (Model.SubjectType == ConditionSubject.Curve ||
                Model.SubjectType == ConditionSubject.Solid)
            {
                // This goes through the property, not the model. If Model.SolidCondition was
                // false, opening the view model records a script step and may refresh the
                // automatic name. If it was already true, the setter does nothing.
                SolidCondition = true;
            }

            _showSettingsCommand = new RelayCommand(showSettingsExecute);
        }

        #region Public Properties
        /// <summary>
        /// The constructor hands the base an AmFixed1dBeamToSolid, so this 'as' cast is expected to
        /// succeed. 'as' yields null instead of throwing if Condition were another type.
        /// </summary>
        public AmFixed1dBeamToSolid Model
        {
            get { return Condition as AmFixed1dBeamToSolid; }
        }

        public bool SolidCondition
        {
            get { return Model.SolidCondition; }
            set
            {
                if (Model.SolidCondition != value)
                {
                    Model.SolidCondition = value;
                    // The tuple carries the condition, the model property name and the new value.
                    // The model is updated first, so the script records the state that was
                    // applied.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SolidCondition", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // For conditions with an automatic name, the parent view model's Name is
                    // refreshed from the model after each such change.
                    if (Model.AutomaticName) { _parentViewModel.Name = Condition.GetAutomaticName(); }

                    RaisePropertyChanged(() => SolidCondition);
                    // Both visibility properties are computed from SolidCondition, so they must be
                    // re-raised or their panels keep the old state.
                    RaisePropertyChanged(() => MasterSlaveVisibility);
                    RaisePropertyChanged(() => AdvancedParametersVisibility);
                }
            }
        }

        /// <summary>
        /// Calls the static GetUsedNames on every read; nothing is cached here.
        /// </summary>
        public IEnumerable<string> UsedContactNames
        {
            get { return AmFixed1dBeamToSolid.GetUsedNames(); }
        }

        public string SelectedUsedContactName
        {
            get { return _selectedUsedContactName; }
            set
            {
                if (_selectedUsedContactName != value)
                {
                    // Picking a used name routes through ContactName so the script step and
                    // cleanup run. ContactName clears the backing field, so the pick is stored
                    // after it.
                    ContactName = value;
                    _selectedUsedContactName = value;

                    // The ContactName setter already raised this while the field was null. Raising
                    // it again here publishes the stored pick.
                    RaisePropertyChanged(() => SelectedUsedContactName);
                }
            }
        }

        public string ContactName
        {
            get { return Model.ContactName; }
            set
            {
                if (Model.ContactName != value)
                {
                    // The old name is captured before it is overwritten so its settings entry can
                    // be cleaned up below.
                    var oldContactName = Model.ContactName;
                    Model.ContactName = value;
                    // Typing a name leaves the selection empty; a name picked in the combo is
                    // stored again by SelectedUsedContactName after this setter returns.
                    _selectedUsedContactName = null;
                    // GetUsedNames is queried after the model already holds the new name. Example:
                    // renaming "A" to "B" removes the first settings entry named "A" only if "A"
                    // is no longer listed and the settings list exists. A null old name skips
                    // cleanup.
                    if (oldContactName != null && !(AmFixed1dBeamToSolid.GetUsedNames().Contains(oldContactName))
                        && ProjectSettings.Instance.AmFixed1d2dContactNames != null)
                    {
                        var oldContact = ProjectSettings.Instance.AmFixed1d2dContactNames.FirstOrDefault(n =>
                                n.Name == oldContactName);
                        if (oldContact != null) { ProjectSettings.Instance.AmFixed1d2dContactNames.Remove(oldContact); }
                    }
                    // Recorded after the settings cleanup, with the new value.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ContactName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    if (Model.AutomaticName) { _parentViewModel.Name = Condition.GetAutomaticName(); }

                    // The three contact values are read-only computations on the model. They are
                    // re-raised here so bound fields reread them after the name change.
                    RaisePropertyChanged(() => ContactDistance);
                    RaisePropertyChanged(() => ContactRadius);
                    RaisePropertyChanged(() => ContactOutsideElement);
                    RaisePropertyChanged(() => ContactName);
                    RaisePropertyChanged(() => SelectedUsedContactName);
                }
            }
        }

        /// <summary>
        /// Has no setter. The value is recomputed by the model on every read and is edited through
        /// the settings dialog opened by ShowSettingsCommand.
        /// </summary>
        public double ContactDistance
        {
            get { return Model.Fixed1dBeamContactDistance(); }
        }

        public double ContactRadius
        {
            get { return Model.Fixed1d2dContactRadius(); }
        }

        public double ContactOutsideElement
        {
            get { return Model.Fixed1d2dContactOutsideElement(); }
        }

        /// <summary>
        /// A single unit from ProjectSettings, read fresh each time rather than stored on the
        /// condition.
        /// </summary>
        public string ContactUnit
        {
            get { return ProjectSettings.Instance.AmFixed1d2dContactsUnit; }
        }

        /// <summary>
        /// All six Connect* setters follow the same pattern. The string passed to the script names
        /// the model property, so it must stay in step with that property's name.
        /// </summary>
        public bool ConnectDisplacementX
        {
            get { return Model.ConnectDisplacementX; }
            set
            {
                if (Model.ConnectDisplacementX != value)
                {
                    Model.ConnectDisplacementX = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConnectDisplacementX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ConnectDisplacementX);
                }
            }
        }

        public bool ConnectDisplacementY
        {
            get { return Model.ConnectDisplacementY; }
            set
            {
                if (Model.ConnectDisplacementY != value)
                {
                    Model.ConnectDisplacementY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConnectDisplacementY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ConnectDisplacementY);
                }
            }
        }

        public bool ConnectDisplacementZ
        {
            get { return Model.ConnectDisplacementZ; }
            set
            {
                if (Model.ConnectDisplacementZ != value)
                {
                    Model.ConnectDisplacementZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConnectDisplacementZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ConnectDisplacementZ);
                }
            }
        }

        public bool ConnectRotationX
        {
            get { return Model.ConnectRotationX; }
            set
            {
                if (Model.ConnectRotationX != value)
                {
                    Model.ConnectRotationX = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConnectRotationX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ConnectRotationX);
                }
            }
        }

        public bool ConnectRotationY
        {
            get { return Model.ConnectRotationY; }
            set
            {
                if (Model.ConnectRotationY != value)
                {
                    Model.ConnectRotationY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConnectRotationY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ConnectRotationY);
                }
            }
        }

        public bool ConnectRotationZ
        {
            get { return Model.ConnectRotationZ; }
            set
            {
                if (Model.ConnectRotationZ != value)
                {
                    Model.ConnectRotationZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConnectRotationZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ConnectRotationZ);
                }
            }
        }

        /// <summary>
        /// No range check is applied here; any int that differs from the current value is written
        /// and scripted.
        /// </summary>
        public int RotationArms
        {
            get { return Model.RotationArms; }
            set
            {
                if (Model.RotationArms != value)
                {
                    Model.RotationArms = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "RotationArms", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => RotationArms);
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor; the private setter keeps the list fixed for the view's
        /// lifetime.
        /// </summary>
        public List<LocalizedEnumItem> AvailableFixRotationVertically { get; private set; }

        public List<LocalizedEnumItem> AvailableFixRotationHorizontally { get; private set; }

        /// <summary>
        /// The script uses the model property name "FixRotationVertically", not this view-model
        /// property's name.
        /// </summary>
        public FixRotationVertically SelectedFixRotationVertically
        {
            get { return Model.FixRotationVertically; }
            set
            {
                if (Model.FixRotationVertically != value)
                {
                    Model.FixRotationVertically = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "FixRotationVertically", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => SelectedFixRotationVertically);
                }
            }
        }

        public FixRotationHorizontally SelectedFixRotationHorizontally
        {
            get { return Model.FixRotationHorizontally; }
            set
            {
                if (Model.FixRotationHorizontally != value)
                {
                    Model.FixRotationHorizontally = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "FixRotationHorizontally", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => SelectedFixRotationHorizontally);
                }
            }
        }

        /// <summary>
        /// AdvancedParametersVisibility depends on this flag, so it is re-raised together with it.
        /// </summary>
        public bool ActivateAdvancedParameters
        {
            get { return Model.ActivateAdvancedParameters; }
            set
            {
                if (Model.ActivateAdvancedParameters != value)
                {
                    Model.ActivateAdvancedParameters = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateAdvancedParameters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ActivateAdvancedParameters);
                    RaisePropertyChanged(() => AdvancedParametersVisibility);
                }
            }
        }

        public bool UseCurrentCoordinates
        {
            get { return Model.UseCurrentCoordinates; }
            set
            {
                if (Model.UseCurrentCoordinates != value)
                {
                    Model.UseCurrentCoordinates = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "UseCurrentCoordinates", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => UseCurrentCoordinates);
                }
            }
        }

        /// <summary>
        /// The property shares its name with its enum type. The script again uses the model
        /// property name.
        /// </summary>
        public CopyDeformation CopyDeformation
        {
            get { return Model.CopyDeformation; }
            set
            {
                if (Model.CopyDeformation != value)
                {
                    Model.CopyDeformation = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CopyDeformation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => CopyDeformation);
                }
            }
        }

        /// <summary>
        /// Mirrors the constructor test. It is false for curve or solid subjects and true
        /// otherwise. It reads SubjectType rather than SolidCondition, and no setter raises it, so
        /// toggling SolidCondition does not change it.
        /// </summary>
        public bool Beam1dEnabled
        {
            get
            {
                if (Model.SubjectType != ConditionSubject.Curve &&
                    Model.SubjectType != ConditionSubject.Solid)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Visible only when SolidCondition is false.
        /// </summary>
        public Visibility MasterSlaveVisibility
        {
            get { return !SolidCondition ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Visible only when advanced parameters are active and the condition is not solid. For
        /// example, active with solid set gives Collapsed.
        /// </summary>
        public Visibility AdvancedParametersVisibility
        {
            get { return ActivateAdvancedParameters && !(SolidCondition) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public RelayCommand ShowSettingsCommand
        {
            get { return _showSettingsCommand; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds a fresh settings view model for the contacts tab. It may pre-load the current
        /// contact, shows the dialog modally, and then refreshes or rolls back depending on the
        /// result.
        /// </summary>
        private void showSettingsExecute(object param)
        {
            var dialog = new ProjectSettingsDialog();
            var projectSettings = new ProjectSettingsViewModel("AmConditionsFixed1d2dContacts", null);
            // True when the name is absent from the settings, meaning a new entry must be created.
            // The flag is true when an entry needs adding, not when one exists. A null project
            // contact list counts as the name being absent.
            var contactModify = ProjectSettings.Instance.AmFixed1d2dContactNames?.FirstOrDefault(n => n.Name == ContactName) == null;
            AmFixed1d2dContactName contact = null;
            if (contactModify)
            {
                // The provisional entry copies the current name, the three computed contact values
                // and the shared unit.
                contact = new AmFixed1d2dContactName(ContactName, ContactDistance, ContactRadius, ContactOutsideElement, ContactUnit);
                projectSettings.AmConditionsFixed1d2dContactsUSViewModel.AvailableContacts.Add(contact);
                // The new entry becomes the selection only if the tab has nothing selected yet.
                if (projectSettings.AmConditionsFixed1d2dContactsUSViewModel.SelectedContact == null)
                {
                    projectSettings.AmConditionsFixed1d2dContactsUSViewModel.SelectedContact = contact;
                }
            }
            dialog.DataContext = projectSettings;
            dialog.SelectTabItem("AmConditionsFixed1d2dContacts");
            // Blocks until the dialog closes; everything after this line reacts to how it was
            // closed.
            dialog.ShowDialog();
            // DialogResult is compared with true, so a null result is handled like a cancel.
            if (projectSettings.DialogResult == true)
            {
                // Raised by name so bound fields reread values that may have been edited in the
                // dialog.
                RaisePropertyChanged("ContactDistance", true);
                RaisePropertyChanged("ContactRadius", true);
                RaisePropertyChanged("ContactOutsideElement", true);
                RaisePropertyChanged("ContactUnit", true);
            }
            else
            {
                // contact is null when the name already existed in the settings, so a cancel then
                // removes nothing.
                if (contact != null)
                {
                    /* Remove canceled contact */
                    projectSettings.AmConditionsFixed1d2dContactsUSViewModel.AvailableContacts.Remove(contact);
                    // The row shown in the data grid is also removed, matched by the current name;
                    // only the first match is removed.
                    var contactToRemove = projectSettings.AmConditionsFixed1d2dContactsUSViewModel.DataGridContacts.FirstOrDefault(c =>
                        c.Name == ContactName);
                    if (contactToRemove != null)
                    {
                        projectSettings.AmConditionsFixed1d2dContactsUSViewModel.DataGridContacts.Remove(contactToRemove);
                    }
                }
            }
        }
        #endregion
    }
}
