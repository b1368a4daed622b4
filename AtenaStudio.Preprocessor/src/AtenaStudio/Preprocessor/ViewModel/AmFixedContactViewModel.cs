/*
 * A view model that exposes a fixed-contact boundary condition to the UI. Each setter changes the
 * model only when the value differs. It then records an edit script through
 * BoundaryConditionEditCommand in the shared script history and raises change notifications for
 * the property and for any values derived from it. Contact names are shared through
 * ProjectSettings, and renaming a contact can drop the old name from that list. The settings
 * command opens the project settings dialog on the fixed-contacts tab; when the current name is
 * not listed there, it first seeds the dialog with the current values.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmFixedContactViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Holds the last pick from UsedContactNames. It is cleared whenever ContactName is set, so
        /// a name typed directly shows no list selection.
        /// </summary>
        private string _selectedUsedContactName;
        private RelayCommand _showSettingsCommand;

        public AmFixedContactViewModel(AmFixedContact contact, AmConditionsViewModel parentViewModel) : base(contact, parentViewModel)
        {
            // Wires ShowSettingsCommand to showSettingsExecute once, for the life of this view
            // model.
            _showSettingsCommand = new RelayCommand(showSettingsExecute);
        }

        /// <summary>
        /// The getters below use this without a null check, so Condition must be an AmFixedContact.
        /// </summary>
        public AmFixedContact Model => Condition as AmFixedContact;

        public BcMasterSlave TypeOfCondition
        {
            get => Model.TypeOfCondition;
            set
            {
                // The equality guard means writing the same value again adds no script entry and
                // raises no notifications.
                if (Model.TypeOfCondition != value)
                {
                    Model.TypeOfCondition = value;
                    // The script is built from the model, the property name and the new value,
                    // after the model already holds that value.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(TypeOfCondition), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    if (Model.AutomaticName)
                    {
                        // When the condition is automatically named, the parent's name is rebuilt
                        // from the updated condition.
                        _parentViewModel.Name = Condition.GetAutomaticName();
                    }

                    RaisePropertyChanged(() => TypeOfCondition);
                    // These visibility values depend on TypeOfCondition, so they are re-raised
                    // with it.
                    RaisePropertyChanged(() => MasterSlaveVisibility);
                    RaisePropertyChanged(() => MasterSlaveZVisibility);
                    RaisePropertyChanged(() => AdvancedParametersVisibility);
                }
            }
        }

        public IEnumerable<string> UsedContactNames => AmFixedContact.GetUsedNames();

        public string SelectedUsedContactName
        {
            get => _selectedUsedContactName;
            set
            {
                if (_selectedUsedContactName != value)
                {
                    // Order matters. The ContactName setter resets the field to null, and the next
                    // line restores it. Swapping the two lines would leave the selection null.
                    ContactName = value;
                    _selectedUsedContactName = value;

                    // Re-raised because the ContactName setter already raised this name while the
                    // field was still null.
                    RaisePropertyChanged(() => SelectedUsedContactName);
                }
            }
        }

        public string ContactName
        {
            get => Model.ContactName;
            set
            {
                if (Model.ContactName != value)
                {
                    string oldContactName = Model.ContactName;
                    Model.ContactName = value;
                    // A name set here did not come from the used-names list, so the list selection
                    // is cleared.
                    _selectedUsedContactName = null;

                    // The old name is removed from the project list only when nothing uses it any
                    // more. The check runs after the model holds the new name, so this contact's
                    // own former use does not count. For example, if two contacts use "A" and one
                    // is renamed to "B", "A" stays in the list.
                    if (oldContactName != null
                        && !AmFixedContact.GetUsedNames().Contains(oldContactName)
                        && ProjectSettings.Instance.AmFixedContactNames != null)
                    {
                        AmFixedContactName toRemove = ProjectSettings.Instance.AmFixedContactNames.FirstOrDefault(n => n.Name == oldContactName);
                        if (toRemove != null)
                        {
                            ProjectSettings.Instance.AmFixedContactNames.Remove(toRemove);
                        }
                    }

                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ContactName), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    if (Model.AutomaticName)
                    {
                        _parentViewModel.Name = Condition.GetAutomaticName();
                    }

                    // Distance, radius and outside-element values are looked up from the contact
                    // name, so they are refreshed whenever the name changes.
                    RaisePropertyChanged(() => ContactDistance);
                    RaisePropertyChanged(() => ContactRadius);
                    RaisePropertyChanged(() => ContactOutsideElement);
                    RaisePropertyChanged(() => ContactName);
                    RaisePropertyChanged(() => SelectedUsedContactName);
                }
            }
        }

        /// <summary>
        /// Each read recomputes the value from the model; nothing is cached here.
        /// </summary>
        public double ContactDistance => Model.FixedContactDistance();

        public double ContactRadius => Model.FixedContactRadius();

        public double ContactOutsideElement => Model.FixedContactOutsideElement();

        /// <summary>
        /// The unit comes from project settings, not from this model.
        /// </summary>
        public string ContactUnit => ProjectSettings.Instance.AmFixedContactsUnit;

        public bool ConnectX
        {
            get => Model.ConnectX;
            set
            {
                if (Model.ConnectX != value)
                {
                    Model.ConnectX = value;
                    // ConnectX, ConnectY and ConnectZ follow the same pattern: guard, write to the
                    // model, record a script, notify.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ConnectX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ConnectX);
                }
            }
        }

        public bool ConnectY
        {
            get => Model.ConnectY;
            set
            {
                if (Model.ConnectY != value)
                {
                    Model.ConnectY = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ConnectY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ConnectY);
                }
            }
        }

        public bool ConnectZ
        {
            get => Model.ConnectZ;
            set
            {
                if (Model.ConnectZ != value)
                {
                    Model.ConnectZ = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ConnectZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ConnectZ);
                }
            }
        }

        public bool ActivateAdvancedParameters
        {
            get => Model.ActivateAdvancedParameters;
            set
            {
                if (Model.ActivateAdvancedParameters != value)
                {
                    Model.ActivateAdvancedParameters = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ActivateAdvancedParameters), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateAdvancedParameters);
                    // The advanced-parameters panel depends on this flag, so its visibility is
                    // re-raised as well.
                    RaisePropertyChanged(() => AdvancedParametersVisibility);
                }
            }
        }

        public bool UseCurrentCoordinates
        {
            get => Model.UseCurrentCoordinates;
            set
            {
                if (Model.UseCurrentCoordinates != value)
                {
                    Model.UseCurrentCoordinates = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(UseCurrentCoordinates), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => UseCurrentCoordinates);
                }
            }
        }

        public CopyDeformation CopyDeformation
        {
            get => Model.CopyDeformation;
            set
            {
                if (Model.CopyDeformation != value)
                {
                    Model.CopyDeformation = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(CopyDeformation), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CopyDeformation);
                }
            }
        }

        /// <summary>
        /// The master/slave fields are shown only when the condition is Master.
        /// </summary>
        public Visibility MasterSlaveVisibility => TypeOfCondition == BcMasterSlave.Master ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Requires both an axisymmetric project and a Master condition. SpaceType is read on every
        /// get, but this class raises this value only when TypeOfCondition changes.
        /// </summary>
        public Visibility MasterSlaveZVisibility => (PreProject.Instance.SpaceType == SpaceType.Axisymmetric && TypeOfCondition == BcMasterSlave.Master) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visible only when advanced parameters are activated and the condition is Master. A Slave
        /// condition hides the panel even when the flag is set.
        /// </summary>
        public Visibility AdvancedParametersVisibility => (ActivateAdvancedParameters && TypeOfCondition == BcMasterSlave.Master) ? Visibility.Visible : Visibility.Collapsed;

        public RelayCommand ShowSettingsCommand => _showSettingsCommand;

        private void showSettingsExecute(object param)
        {
            ProjectSettingsDialog dlg = new ProjectSettingsDialog();
            ProjectSettingsViewModel vm = new ProjectSettingsViewModel("AmConditionsFixedContacts", null);

            AmFixedContactName name = null;
            // True when the current contact name is not among the project's named contacts. In
            // that case the dialog gets a temporary entry built from the current distance, radius,
            // outside element and unit.
            bool showedValues = ProjectSettings.Instance.AmFixedContactNames.FirstOrDefault(n => n.Name == ContactName) == null;
            if (showedValues)
            {
                name = new AmFixedContactName(ContactName, ContactDistance, ContactRadius, ContactOutsideElement, ContactUnit);
                vm.AmConditionsFixedContactsUSViewModel.AvailableContacts.Add(name);
                // The temporary entry becomes the selection only if the dialog has not already
                // selected a contact.
                if (vm.AmConditionsFixedContactsUSViewModel.SelectedContact == null)
                {
                    vm.AmConditionsFixedContactsUSViewModel.SelectedContact = name;
                }
            }

            dlg.DataContext = vm;
            dlg.SelectTabItem("AmConditionsFixedContacts");
            // Modal, so the checks below run only after the dialog closes.
            dlg.ShowDialog();

            if (vm.DialogResult == true)
            {
                // After the dialog is accepted, the project settings may hold new values for this
                // name, so the computed values and the unit are re-raised.
                RaisePropertyChanged(nameof(ContactDistance), true);
                RaisePropertyChanged(nameof(ContactRadius), true);
                RaisePropertyChanged(nameof(ContactOutsideElement), true);
                RaisePropertyChanged(nameof(ContactUnit), true);
            }
            else if (name != null)
            {
                // On cancel, the temporary entry and any grid row with the current name are
                // removed from the dialog's view model, so the seeded values are not left behind.
                vm.AmConditionsFixedContactsUSViewModel.AvailableContacts.Remove(name);
                AmFixedContactName contactName = vm.AmConditionsFixedContactsUSViewModel.DataGridContacts.FirstOrDefault(c => c.Name == ContactName);
                if (contactName != null) vm.AmConditionsFixedContactsUSViewModel.DataGridContacts.Remove(contactName);
            }
        }
    }
}
