/*
 * Exposes one imported-temperature boundary condition, the AmImportTemperature held by the base
 * class, to a WPF view. Each property reads straight through to that model. Each setter that sees
 * a new value writes the model, records the edit as a script in the global script history, then
 * raises change notifications for the bound properties that depend on it. Construction forces the
 * transport-import mode from the parent's load case, and a file-picker command fills the result or
 * geometry path based on the chosen file's extension. Nothing is cached here; the model is the
 * only store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Localization;
using System.Windows;


namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmImportTemperatureViewModel : AmConditionSubViewModel
    {
        public AmImportTemperatureViewModel( AmImportTemperature import, AmConditionsViewModel parentViewModel) 
            : base(import, parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // This goes through the SelectedTransportImport setter. When the stored mode differs
            // from the one implied by the load case (Total gives IntervalBeginning, anything else
            // EachStep), building this view model overwrites the model and adds an edit script.
            // When they already match, nothing is recorded.
            if (parentViewModel.LoadCase.ApplicationMethod == ApplicationMethod.Total)
            {
                SelectedTransportImport = TransportImport.IntervalBeginning;
            }
            else
            {
                SelectedTransportImport = TransportImport.EachStep;
            }

            ImportFromFileCommand = new RelayCommand(ImportFromFileExecute);
            // Localized entries for every TransportImport value, built once here and not rebuilt
            // when the load case changes.
            AvailableTransportImport = LocalizedEnumExtensions.GetLocalized(typeof(TransportImport))
                .ToList();
        }

        public AmConditionsViewModel ParentViewModel { get; set; }

        /// <summary>
        /// Null when the base Condition is not an AmImportTemperature, and then every property
        /// below throws on access. The constructor therefore relies on the import it passes to
        /// base.
        /// </summary>
        public AmImportTemperature Model => Condition as AmImportTemperature;

        /// <summary>
        /// Geometry assignment is offered only while the temperature is not applied to all
        /// geometry.
        /// </summary>
        public override bool CanAssignToGeometry => !ApplyTemperatureToAllGeometry;

        public List<LocalizedEnumItem> AvailableTransportImport { get; private set; }

        /// <summary>
        /// Setter pattern shared by every editable property in this class: skip an unchanged value,
        /// write the model first, record a BoundaryConditionEditCommand script carrying the model,
        /// the model property name and the new value, then notify.
        /// </summary>
        public TransportImport SelectedTransportImport
        {
            get
            {
                return Model.TransportImport;
            }
            set
            {
                if (Model.TransportImport != value)
                {
                    Model.TransportImport = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TransportImport), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => SelectedTransportImport);
                }
            }
        }

        public string PathToResultFile
        {
            get
            {
                return Model.PathToResultFile;
            }
            set
            {
                if (Model.PathToResultFile != value)
                {
                    Model.PathToResultFile = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(PathToResultFile), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => PathToResultFile);
                }
            }
        }

        public string PathToGeometryFile
        {
            get
            {
                return Model.PathToGeometryFile;
            }
            set
            {
                if (Model.PathToGeometryFile != value)
                {
                    Model.PathToGeometryFile = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(PathToGeometryFile), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => PathToGeometryFile);
                }
            }
        }

        public string TimeUnit
        {
            get
            {
                return Model.TimeUnit;
            }
            set
            {
                if (Model.TimeUnit != value)
                {
                    Model.TimeUnit = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TimeUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => TimeUnit);
                }
            }
        }

        public bool ApplyTemperatureToAllGeometry
        {
            get
            {
                return Model.ApplyTemperatureToAllGeometry;
            }
            set
            {
                if (Model.ApplyTemperatureToAllGeometry != value)
                {
                    Model.ApplyTemperatureToAllGeometry = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ApplyTemperatureToAllGeometry), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // The parent is notified too, because OkCommandLabel belongs to the parent
                    // view model and a notification raised on this object would not reach its
                    // bindings.
                    ParentViewModel.RaisePropertyChanged(() => ParentViewModel.OkCommandLabel);
                    RaisePropertyChanged(() => ApplyTemperatureToAllGeometry);
                }
            }
        }

        public bool UseIntervalTime
        {
            get
            {
                return Model.UseIntervalTime;
            }
            set
            {
                if (Model.UseIntervalTime != value)
                {
                    Model.UseIntervalTime = value;

                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(UseIntervalTime), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The start and end times are re-notified along with the flag, so their
                    // bindings re-evaluate when interval mode switches.
                    RaisePropertyChanged(() => TemperatureDifferentStartTime);
                    RaisePropertyChanged(() => TemperatureDifferentEndTime);
                    RaisePropertyChanged(() => UseIntervalTime);
                    RaisePropertyChanged(() => UseIntervalTimeVisibility);
                }
            }
        }

        public Visibility UseIntervalTimeVisibility
        {
            get
            {
                // Inverted: whatever binds here is shown while UseIntervalTime is false and
                // collapsed once it is true.
                return UseIntervalTime ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public double TemperatureDifferentStartTime
        {
            get
            {
                return Model.TemperatureDifferentStartTime;
            }
            set
            {
                // Plain double inequality: assigning the same number again records nothing, but
                // NaN never equals itself, so assigning NaN records a script every time.
                if (Model.TemperatureDifferentStartTime != value)
                {
                    Model.TemperatureDifferentStartTime = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TemperatureDifferentStartTime), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Start and end are notified together here and in the end-time setter, so
                    // editing either refreshes both bound values.
                    RaisePropertyChanged(() => TemperatureDifferentStartTime);
                    RaisePropertyChanged(() => TemperatureDifferentEndTime);
                }
            }
        }

        public string TemperatureDifferentStartTimeUnit
        {
            get
            {
                return Model.TemperatureDifferentStartTimeUnit;
            }
            set
            {
                if (Model.TemperatureDifferentStartTimeUnit != value)
                {
                    Model.TemperatureDifferentStartTimeUnit = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TemperatureDifferentStartTimeUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The start-time value is re-notified with its unit, so its binding re-reads
                    // the number after a unit change; the end-time unit setter does the same.
                    RaisePropertyChanged(() => TemperatureDifferentStartTime);
                    RaisePropertyChanged(() => TemperatureDifferentStartTimeUnit);
                }
            }
        }

        public double TemperatureDifferentEndTime
        {
            get
            {
                return Model.TemperatureDifferentEndTime;
            }
            set
            {
                if (Model.TemperatureDifferentEndTime != value)
                {
                    Model.TemperatureDifferentEndTime = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TemperatureDifferentEndTime), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => TemperatureDifferentStartTime);
                    RaisePropertyChanged(() => TemperatureDifferentEndTime);
                }
            }
        }

        public string TemperatureDifferentEndTimeUnit
        {
            get
            {
                return Model.TemperatureDifferentEndTimeUnit;
            }
            set
            {
                if (Model.TemperatureDifferentEndTimeUnit != value)
                {
                    Model.TemperatureDifferentEndTimeUnit = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TemperatureDifferentEndTimeUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => TemperatureDifferentEndTime);
                    RaisePropertyChanged(() => TemperatureDifferentEndTimeUnit);
                }
            }
        }

        public bool TransportImportEnabled
        {
            get
            {
                // Read from the model's load case on each get and never notified, so a binding
                // sees the application method as it was at its last read.
                return Model.LoadCase.ApplicationMethod == ApplicationMethod.Total;
            }
        }

        public RelayCommand ImportFromFileCommand { get; set; }
        /// <summary>
        /// param selects the filter: "Results" limits the dialog to .thw files, "Geometry" to .bin,
        /// and any other value leaves it unfiltered. A null param throws on ToString.
        /// </summary>
        public void ImportFromFileExecute(object param)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;
            openFileDialog.Title = string.Format("Open File for Import");
            openFileDialog.InitialDirectory = PreProject.Instance.ProjectDirectoryPath;

            if (param.ToString() == "Results")
                openFileDialog.Filter = "Results files|*.thw";
            else if (param.ToString() == "Geometry")
                openFileDialog.Filter = "Geometry files|*.bin";

            if (openFileDialog.ShowDialog() == true)
            {
                // The picked file is routed by its extension, not by param. With no filter set,
                // picking run.thw still sets PathToResultFile. The comparison is case-sensitive,
                // so .THW or any other extension stores nothing.
                string fileExtension = System.IO.Path.GetExtension(openFileDialog.SafeFileName);

                if (fileExtension == ".thw")
                {
                    // Assigning through the property setter scripts and notifies the path change
                    // just like a manual edit.
                    PathToResultFile = openFileDialog.FileName;
                    RaisePropertyChanged(() => PathToResultFile);
                }
                else if (fileExtension == ".bin")
                {
                    PathToGeometryFile = openFileDialog.FileName;
                    RaisePropertyChanged(() => PathToGeometryFile);
                }
                   
            }
        }
    }
}
