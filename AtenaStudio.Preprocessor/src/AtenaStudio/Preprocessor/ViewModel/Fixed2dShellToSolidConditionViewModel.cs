/*
 * View models that sit between the condition editor and several analytic-model conditions: shell
 * nodes, shell–solid contacts, NATM moments, NATM forces and fixed 2D shell-to-solid contacts.
 * Each wraps the condition given to the base class and exposes typed properties. Their setters
 * write to the model, turn the edit into a script through BoundaryConditionEditCommand, add that
 * script to the ScriptManager history and then raise change notifications. The fixed
 * shell-to-solid view model also keeps the contact name entries in ProjectSettings in step with
 * the names in use. When automatic naming is on it renames the parent condition, and it opens the
 * project settings dialog for editing contact values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Read-only wrapper that exposes the node text of its condition. It has no setter, so it never
    /// records a script entry.
    /// </summary>
    public sealed class AmGlobalShellNodesViewModel : AmConditionSubViewModel
    {
        public AmGlobalShellNodesViewModel
            (AmGlobalShellNodes nodes, AmConditionsViewModel parentViewModel)
                : base(nodes, parentViewModel)
        {
            
        }

        public string GlobalShellNodesText
        {
            // The as-cast yields null when Condition is not an AmGlobalShellNodes, and in that
            // case this getter throws a NullReferenceException.
            get { return (this.Condition as AmGlobalShellNodes).GlobalShellNodesText; }
        }
    }

    /// <summary>
    /// Exposes one editable text property of its condition. Edits follow the same write, record and
    /// notify sequence as the other view models here.
    /// </summary>
    public sealed class AmShellSolidContactViewModel : AmConditionSubViewModel
    {
        public AmShellSolidContactViewModel
            (AmShellSolidContact contact, AmConditionsViewModel parentViewModel)
            : base(contact, parentViewModel)
        {

        }

        /// <summary>
        /// Typed view of the base Condition. It is null if the condition is of another type, so
        /// every member below assumes the constructor received the matching model.
        /// </summary>
        public AmShellSolidContact Model => this.Condition as AmShellSolidContact;

        public string SurfaceNameIdentifier
        {
            get { return this.Model.SurfaceNameIdentifier; }
            set
            {
                // The equality guard stops a binding that pushes the same value again from adding
                // script history entries or raising notifications.
                if (this.Model.SurfaceNameIdentifier != value)
                {
                    this.Model.SurfaceNameIdentifier = value;
                    // The model is updated first. The edit is then captured as a script built from
                    // the condition, the property name and the new value, so the recorded script
                    // carries the value that was just applied.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "SurfaceNameIdentifier", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<string>(() => SurfaceNameIdentifier);
                }
            }
        }
    }

    /// <summary>
    /// Wraps three on/off flags of its condition, one per axis. Each has its own setter, but all
    /// three share the same refresh.
    /// </summary>
    public sealed class AmMomentsForNATMViewModel : AmConditionSubViewModel
    {
        public AmMomentsForNATMViewModel
            (AmMomentsForNATM moments, AmConditionsViewModel parentViewModel)
                : base(moments, parentViewModel)
        {
            
        }

        public AmMomentsForNATM Model => this.Condition as AmMomentsForNATM;

        public bool ActivateMomentX
        {
            get { return this.Model.ActivateMomentX; }
            set
            {
                if (this.Model.ActivateMomentX != value)
                {
                    this.Model.ActivateMomentX = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateMomentX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // All three flags are raised, not only X, so any view bound to a sibling flag
                    // re-reads the model's current value after this edit.
                    this.RaisePropertyChanged<bool>(() => ActivateMomentX);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentY);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentZ);
                }
            }
        }

        public bool ActivateMomentY
        {
            get { return this.Model.ActivateMomentY; }
            set
            {
                if (this.Model.ActivateMomentY != value)
                {
                    this.Model.ActivateMomentY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateMomentY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentX);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentY);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentZ);
                }
            }
        }

        public bool ActivateMomentZ
        {
            get { return this.Model.ActivateMomentZ; }
            set
            {
                if (this.Model.ActivateMomentZ != value)
                {
                    this.Model.ActivateMomentZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateMomentZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentX);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentY);
                    this.RaisePropertyChanged<bool>(() => ActivateMomentZ);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as the moments view model, applied to force flags: the same guard, the same
    /// script recording and the same refresh of all three flags.
    /// </summary>
    public sealed class AmForcesForNATMViewModel : AmConditionSubViewModel
    {
        public AmForcesForNATMViewModel
            (AmForcesForNATM forces, AmConditionsViewModel parentViewModel)
                : base(forces, parentViewModel)
        {
            
        }

        public AmForcesForNATM Model => this.Condition as AmForcesForNATM;

        public bool ActivateForceX
        {
            get { return this.Model.ActivateForceX; }
            set
            {
                if (this.Model.ActivateForceX != value)
                {
                    this.Model.ActivateForceX = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateForceX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Raising Y and Z as well keeps every force checkbox in step with the model,
                    // whichever one was changed.
                    this.RaisePropertyChanged<bool>(() => ActivateForceX);
                    this.RaisePropertyChanged<bool>(() => ActivateForceY);
                    this.RaisePropertyChanged<bool>(() => ActivateForceZ);
                }
            }
        }

        public bool ActivateForceY
        {
            get { return this.Model.ActivateForceY; }
            set
            {
                if (this.Model.ActivateForceY != value)
                {
                    this.Model.ActivateForceY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateForceY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ActivateForceX);
                    this.RaisePropertyChanged<bool>(() => ActivateForceY);
                    this.RaisePropertyChanged<bool>(() => ActivateForceZ);
                }
            }
        }

        public bool ActivateForceZ
        {
            get { return this.Model.ActivateForceZ; }
            set
            {
                if (this.Model.ActivateForceZ != value)
                {
                    this.Model.ActivateForceZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateForceZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ActivateForceX);
                    this.RaisePropertyChanged<bool>(() => ActivateForceY);
                    this.RaisePropertyChanged<bool>(() => ActivateForceZ);
                }
            }
        }
    }

    /// <summary>
    /// Edits a fixed 2D shell-to-solid condition. Besides the usual write, record and notify
    /// setters, it ties the contact name to named entries in ProjectSettings. It also derives two
    /// visibilities from SolidCondition and ActivateAdvancedParameters and hosts the command that
    /// opens the contact settings dialog.
    /// </summary>
    public sealed class AmFixed2dShellToSolidViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Name picked from the list of used names. The ContactName setter clears it whenever the
        /// model name changes, so it holds a value only right after a pick from that list.
        /// </summary>
        private string _selectedUsedContactName;
        /// <summary>
        /// Created once in the constructor and returned unchanged by ShowSettingsCommand.
        /// </summary>
        private RelayCommand _showSettingsCommand;

        /// <summary>
        /// Distinct contact names across all AmFixed2dShellToSolid conditions in DataCenter. A name
        /// shared by several conditions appears once, and conditions with a null ContactName add a
        /// single null entry.
        /// </summary>
        public static IEnumerable<string> GetUsedNames()
        {
            return DataCenter.Instance.AmConditions.OfType<AmFixed2dShellToSolid>().Select(c => c.ContactName).Distinct();
        }

        public AmFixed2dShellToSolidViewModel
            (AmFixed2dShellToSolid load, AmConditionsViewModel parentViewModel)
                : base(load, parentViewModel)
        {
            // Localized items of the FixRotationVertically enum, built once per view model for the
            // selection list. The selected value itself lives in the model.
            this.AvailableFixRotationVertically = typeof(FixRotationVertically).GetLocalized().ToList();
            this._showSettingsCommand = new RelayCommand(this.showSettingsExecute);
        }

        public AmFixed2dShellToSolid Model => this.Condition as AmFixed2dShellToSolid;

        /// <summary>
        /// Switching to the solid variant collapses both the master–slave section and the advanced
        /// parameter section, which is why both visibilities are raised here.
        /// </summary>
        public bool SolidCondition
        {
            get { return this.Model.SolidCondition; }
            set
            {
                if (this.Model.SolidCondition != value)
                {
                    this.Model.SolidCondition = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SolidCondition", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The automatic name is computed after the model holds the new value, so the
                    // parent's name reflects this edit. With AutomaticName off, the user's name is
                    // left untouched.
                    if (Model.AutomaticName)
                    {
                        this._parentViewModel.Name = Condition.GetAutomaticName();
                    }

                    this.RaisePropertyChanged<bool>(() => SolidCondition);
                    this.RaisePropertyChanged<Visibility>(() => MasterSlaveVisibility);
                    this.RaisePropertyChanged<Visibility>(() => AdvancedParametersVisibility);
                }
            }
        }
        /// <summary>
        /// Evaluated on every get, so the list reflects the current conditions whenever the view
        /// re-reads it. It calls the model type's GetUsedNames, not the static method above.
        /// </summary>
        public IEnumerable<string> UsedContactNames
        {
            get { return AmFixed2dShellToSolid.GetUsedNames(); }
        }

        public string SelectedUsedContactName
        {
            get { return this._selectedUsedContactName; }
            set
            {
                // Picking a used name forwards it to ContactName, and that setter resets this
                // field to null when the name actually changes. So the pick is stored after it.
                if (this._selectedUsedContactName != value)
                {
                    this.ContactName = value;
                    this._selectedUsedContactName = value;
                    this.RaisePropertyChanged<string>(() => SelectedUsedContactName);
                }
            }
        }

        public string ContactName
        {
            get { return this.Model.ContactName; }
            set
            {
                if(this.Model.ContactName != value)
                {
                    // Captured before the model is overwritten, so the abandoned name can still be
                    // looked up below.
                    string oldContactName = this.Model.ContactName;
                    this.Model.ContactName = value;

                    // Entferne den Wert wechselseitig.
                    this._selectedUsedContactName = null;

                    // The used-name lookup runs after the model already carries the new name, so
                    // this condition no longer counts toward the old one. Example: conditions A
                    // and B both use "C1" and A switches to "C2". B still lists "C1", so the
                    // settings entry stays. If B later switches too, "C1" is unused and its entry
                    // is removed.
                    if (oldContactName != null &&
                        !AmFixed2dShellToSolid.GetUsedNames().Contains(oldContactName))
                    {
                        // The settings list may be null, in which case nothing is pruned. Only the
                        // first entry whose name matches is removed.
                        if (ProjectSettings.Instance.AmFixed1d2dContactNames != null)
                        {
                            var oldEntry = ProjectSettings.Instance.AmFixed1d2dContactNames.FirstOrDefault(n => n.Name == oldContactName);
                            if (oldEntry != null)
                            {
                                ProjectSettings.Instance.AmFixed1d2dContactNames.Remove(oldEntry);
                            }
                        }
                    }


                    // The script records only the name change. Removing the settings entry above
                    // is not part of it.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ContactName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    if (Model.AutomaticName)
                    {
                        this._parentViewModel.Name = Condition.GetAutomaticName();
                    }

                    // The three contact values come from model methods, not stored fields, so they
                    // are re-raised for views to re-read them after the name change.
                    // SelectedUsedContactName is raised because it was just cleared.
                    this.RaisePropertyChanged<double>(() => ContactDistance);
                    this.RaisePropertyChanged<double>(() => ContactRadius);
                    this.RaisePropertyChanged<double>(() => ContactOutsideElement);
                    this.RaisePropertyChanged<string>(() => ContactName);
                    this.RaisePropertyChanged<string>(() => SelectedUsedContactName);
                }
            }
        }

        /// <summary>
        /// Computed by the model on every get and read-only here. It is re-raised after the
        /// settings dialog closes with OK.
        /// </summary>
        public double ContactDistance
        {
            get { return this.Model.FixedContactDistance(); }
        }

        public double ContactRadius
        {
            get { return this.Model.FixedContactRadius(); }
        }

        public double ContactOutsideElement
        {
            get { return this.Model.FixedContactOutsideElement(); }
        }

        /// <summary>
        /// Read from project settings, not from the model, so it is shared by every condition. It
        /// is re-raised only after the settings dialog is accepted.
        /// </summary>
        public string ContactUnit
        {
            get { return ProjectSettings.Instance.AmFixed1d2dContactsUnit; }
        }
        
        /// <summary>
        /// Each of the six connect flags raises only itself. Unlike the NATM flags, none of them
        /// affects another property shown here.
        /// </summary>
        public bool ConnectDisplacementX
        {
            get { return this.Model.ConnectDisplacementX; }
            set
            {
                if (this.Model.ConnectDisplacementX != value)
                {
                    this.Model.ConnectDisplacementX = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ConnectDisplacementX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ConnectDisplacementX);
                }
            }
        }

        public bool ConnectDisplacementY
        {
            get { return this.Model.ConnectDisplacementY; }
            set
            {
                if (this.Model.ConnectDisplacementY != value)
                {
                    this.Model.ConnectDisplacementY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ConnectDisplacementY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ConnectDisplacementY);
                }
            }
        }

        public bool ConnectDisplacementZ
        {
            get { return this.Model.ConnectDisplacementZ; }
            set
            {
                if (this.Model.ConnectDisplacementZ != value)
                {
                    this.Model.ConnectDisplacementZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ConnectDisplacementZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ConnectDisplacementZ);
                }
            }
        }

        public bool ConnectRotationX
        {
            get { return this.Model.ConnectRotationX; }
            set
            {
                if (this.Model.ConnectRotationX != value)
                {
                    this.Model.ConnectRotationX = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ConnectRotationX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ConnectRotationX);
                }
            }
        }

        public bool ConnectRotationY
        {
            get { return this.Model.ConnectRotationY; }
            set
            {
                if (this.Model.ConnectRotationY != value)
                {
                    this.Model.ConnectRotationY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ConnectRotationY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ConnectRotationY);
                }
            }
        }

        public bool ConnectRotationZ
        {
            get { return this.Model.ConnectRotationZ; }
            set
            {
                if (this.Model.ConnectRotationZ != value)
                {
                    this.Model.ConnectRotationZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ConnectRotationZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ConnectRotationZ);
                }
            }
        }

        /// <summary>
        /// Stored as given with no range check. Any int, including zero or a negative number,
        /// reaches the model and the script.
        /// </summary>
        public int RotationArms
        {
            get { return this.Model.RotationArms; }
            set
            {
                if (this.Model.RotationArms != value)
                {
                    this.Model.RotationArms = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "RotationArms", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<int>(() => RotationArms);
                }
            }
        }

        /// <summary>
        /// Private setter, assigned once in the constructor.
        /// </summary>
        public List<LocalizedEnumItem> AvailableFixRotationVertically { get; private set; }

        public FixRotationVertically SelectedFixRotationVertically
        {
            get { return this.Model.FixRotationVertically; }
            set
            {
                if (this.Model.FixRotationVertically != value)
                {
                    this.Model.FixRotationVertically = value;
                    // The script uses the model's property name FixRotationVertically, not the
                    // name of this view model property.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "FixRotationVertically", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<FixRotationVertically>(() => SelectedFixRotationVertically);
                }
            }
        }
        
        /// <summary>
        /// Only AdvancedParametersVisibility depends on this flag, so MasterSlaveVisibility is not
        /// raised.
        /// </summary>
        public bool ActivateAdvancedParameters
        {
            get { return this.Model.ActivateAdvancedParameters; }
            set
            {
                if (this.Model.ActivateAdvancedParameters != value)
                {
                    this.Model.ActivateAdvancedParameters = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "ActivateAdvancedParameters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => ActivateAdvancedParameters);
                    this.RaisePropertyChanged<Visibility>(() => AdvancedParametersVisibility);
                }
            }
        }
        
        public bool UseCurrentCoordinates
        {
            get { return this.Model.UseCurrentCoordinates; }
            set
            {
                if (this.Model.UseCurrentCoordinates != value)
                {
                    this.Model.UseCurrentCoordinates = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "UseCurrentCoordinates", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<bool>(() => UseCurrentCoordinates);
                }
            }
        }

        
        public CopyDeformation CopyDeformation
        {
            get { return this.Model.CopyDeformation; }
            set
            {
                if (this.Model.CopyDeformation != value)
                {
                    this.Model.CopyDeformation = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, "CopyDeformation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged<CopyDeformation>(() => CopyDeformation);
                }
            }
        }

        /// <summary>
        /// Visible only while SolidCondition is false.
        /// </summary>
        public Visibility MasterSlaveVisibility
        {
            get
            {
                return SolidCondition ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        
        /// <summary>
        /// Visible only when advanced parameters are on and the condition is not solid. Example:
        /// Activate true and Solid false gives Visible. Activate true and Solid true gives
        /// Collapsed. Activate false gives Collapsed whatever Solid is.
        /// </summary>
        public Visibility AdvancedParametersVisibility
        {
            get
            {
                return ActivateAdvancedParameters == false || SolidCondition ? Visibility.Collapsed : Visibility.Visible;
            }
        }


        #region RelayCommand
        /// <summary>
        /// Bound by the view. Executing it runs showSettingsExecute.
        /// </summary>
        public RelayCommand ShowSettingsCommand
        {
            get { return this._showSettingsCommand; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Opens the project settings dialog on the fixed-contact tab. If no condition uses the
        /// current name yet, a temporary entry holding the current values is offered so it can be
        /// edited. The dialog is modal, so the code after ShowDialog runs once it has closed.
        /// </summary>
        private void showSettingsExecute(object param)
        {
            ProjectSettingsDialog dlg = new ProjectSettingsDialog();
            // A fresh dialog view model is built on each call from the fixed-contact key and a
            // null second argument. What happens afterwards depends on its DialogResult.
            ProjectSettingsViewModel vm = new ProjectSettingsViewModel
                ("AmConditions1d2dFixedContacts", null);

            // FirstOrDefault returns null both when no name matches and when the matching name is
            // itself null. As a result, a null ContactName always counts as unused.
            bool unused = AmFixed2dShellToSolid.GetUsedNames().FirstOrDefault(name => name == this.ContactName) == null;
            AmFixed1d2dContactName newEntry = null;
            if (unused)
            {
                // Nur einfügen, wenn es noch nicht vorhanden ist.
                newEntry = new AmFixed1d2dContactName
                    (ContactName, ContactDistance, ContactRadius, ContactOutsideElement, ContactUnit);

                vm.AmConditionsFixed1d2dContactsUSViewModel.AvailableContacts.Add(newEntry);
                // The new entry is selected only if the dialog view model has no selection yet, so
                // an existing selection is kept.
                if(vm.AmConditionsFixed1d2dContactsUSViewModel.SelectedContact == null)
                {
                    vm.AmConditionsFixed1d2dContactsUSViewModel.SelectedContact = newEntry;
                }
            }

            dlg.DataContext = vm;
            // The tab is selected before the dialog is shown, because ShowDialog blocks until the
            // dialog closes.
            dlg.SelectTabItem("AmConditions1d2dFixedContacts");
            dlg.ShowDialog();


            // On OK, the derived values and the unit are raised so the view re-reads them from the
            // model and project settings. No script is recorded here.
            if (vm.DialogResult == true)
            {
                RaisePropertyChanged("ContactDistance", true);
                RaisePropertyChanged("ContactRadius", true);
                RaisePropertyChanged("ContactOutsideElement", true);
                RaisePropertyChanged("ContactUnit", true);
            }
            else
            {
                // On cancel or close, the temporary entry is taken out of both lists so it does
                // not remain. When no entry was added, nothing is removed.
                if (newEntry != null)
                {
                    // Temporärer Wert wieder entfernen.
                    vm.AmConditionsFixed1d2dContactsUSViewModel.AvailableContacts.Remove(newEntry);

                    // The grid row is found by name, not by reference, and only the first matching
                    // row is removed.
                    var deleteEntry = vm.AmConditionsFixed1d2dContactsUSViewModel.DataGridContacts.FirstOrDefault(c => c.Name == this.ContactName);
                    if (deleteEntry != null)
                    {
                        vm.AmConditionsFixed1d2dContactsUSViewModel.DataGridContacts.Remove(deleteEntry);
                    }
                }
            }
        }
        #endregion
    }
}
