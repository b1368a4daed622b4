/*
 * Binds one ASR boundary condition to the editor. Each public property reads its AmASR model
 * member directly. Each setter that sees a changed value does four things in order: it writes the
 * model, turns the change into a replayable script step keyed by the model member name, adds that
 * step to the shared ScriptManager history, and notifies bindings. Unit setters also re-notify the
 * value they qualify. The constructor builds the Function1 candidate list, the localized mode list
 * and two commands. One command opens the function editor and rebuilds the candidates; the other
 * runs a template sub-generator inside an inner batch script, with ActiveState.TemplatedObject
 * pointing at this model meanwhile, and ends the batch on confirm or cancels it otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Scripting;
using System.Windows;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model for one ASR condition: every setter writes to the model, records a
    /// BoundaryConditionEditCommand script step, then raises change notification. The order is the
    /// same in each setter.
    /// </summary>
    public sealed class AmASRViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Created once in the constructor and exposed through Function1Command. It runs
        /// Function1Execute, which opens the function editor for Function1 and then rebuilds the
        /// candidate list.
        /// </summary>
        private RelayCommand _function1Command;
        /// <summary>
        /// Created once in the constructor and exposed through GenerateASRCommand. Its handler is
        /// generateASRExecute.
        /// </summary>
        private RelayCommand _generateASRCommand;

        /// <summary>
        /// The base constructor runs before this body, so every call below that reads Model runs
        /// after base initialization.
        /// </summary>
        public AmASRViewModel(AmASR asr, AmConditionsViewModel parentViewModel)
            : base(asr, parentViewModel)
        {
            // Order 1 is the only order SetupAvailableFunctions handles. When the model has no
            // Function1 yet, AvailableFunctions1 stays null after this call.
            SetupAvailableFunctions(1);
            // The handler ignores the command parameter and always works on the current Function1.
            _function1Command = new RelayCommand(Function1Execute);

            // Only this line assigns the list, so the mode choices are fixed at construction, in
            // the order GetLocalized yields them.
            this.AvailableASRMode = typeof(ASRMode).GetLocalized().ToList();

            // Like _function1Command, this command is built once and is never replaced afterwards.
            _generateASRCommand = new RelayCommand(generateASRExecute);
        }

        /// <summary>
        /// Every property in this class reads and writes through this cast. The as operator gives
        /// null instead of throwing when Condition is not an AmASR.
        /// </summary>
        public AmASR Model
        {
            get { return Condition as AmASR; }
        }


        #region Available functions

        /// <summary>
        /// Runs the template sub-generator dialog for this condition. All edits made while the
        /// dialog is open go into one inner batch script, so a confirmed run is recorded as a
        /// single step and a cancelled run leaves no steps behind.
        /// </summary>
        private void generateASRExecute(Object param)
        {
            // ActiveState.TemplatedObject is set for the whole time the dialog is open and cleared
            // at the end. An exception inside the block skips the clearing line, because there is
            // no finally.
            AtenaStudio.Preprocessor.Settings.ActiveState.TemplatedObject = Model;

            // Built from Model.GenerateASRParameter; after a confirmed run, GeneratorName is
            // written on the object that this property returns.
            TemplateSubGenerateViewModel<AmCondition> vm = new TemplateSubGenerateViewModel<AmCondition>(Model.GenerateASRParameter);

            // The using block disposes the window when the block is left, whether by confirm,
            // cancel or the early return.
            using (TemplateSubGenerateWindow<AmCondition> window = new TemplateSubGenerateWindow<AmCondition>(vm))
            {
                // Snapshot of the sub-generators, taken before anything can change them, so that
                // RestoreAvailableSubGenerators can roll them back on cancel.
                vm.SaveAvailableSubGenerators();
                // This first key is built from vm.Prototype, while the key after the dialog comes
                // from vm.ParentObject.Prototype. The two lookups can therefore resolve different
                // generators.
                string subKey = TemplatesManager.GetGenOrSubGenKey(vm.Prototype, vm.SelectedSubGenerator);
                // Indexed lookup: it throws if the key for the current prototype and selection is
                // not in SubGenerators. The lookup after the dialog uses TryFindEntity instead.
                TemplateGenerator<AmCondition> subGenerator = vm.ParentObjectWithSubGenerators.SubGenerators[subKey];
                // This call comes before BeginInnerBatchScript, so any script steps it records lie
                // outside the inner batch, and a cancel below does not remove them.
                subGenerator.ExecuteOnChangeFunctions();
                // The batch is opened before ShowDialog, so every script added while the dialog
                // runs belongs to it. Each path below must end or cancel the batch.
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

                // ShowDialog returns a nullable bool. Only an explicit true counts as
                // confirmation; false and null both take the cancel path.
                if (window.ShowDialog() == true)
                {
                    // Rebuild key of generator because it can contain information about used prototype
                    // whitch may have been changed from Generate (SubGenerate) template dialog
                    subKey = TemplatesManager.GetGenOrSubGenKey(vm.ParentObject.Prototype, vm.SelectedSubGenerator);

                    // TryFindEntity overwrites subGenerator through its out parameter, so the
                    // generator found before the dialog is not reused. When it returns false, the
                    // early-return path runs.
                    if (!FindHelper.TryFindEntity<TemplateGenerator<AmCondition>>(subKey, vm.ParentObjectWithSubGenerators.SubGenerators, out subGenerator))
                    {
                        // No generator for the rebuilt key: the inner batch is cancelled, the
                        // sub-generators are restored and TemplatedObject is cleared before returning.
                        ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        vm.RestoreAvailableSubGenerators();
                        // Needed here because the return skips the clearing at the end of the
                        // method. The using block still disposes the window on the way out.
                        AtenaStudio.Preprocessor.Settings.ActiveState.TemplatedObject = null;
                        return;
                    }

                    // The generator name is recorded on the model before the run, so the run sees
                    // the name of the generator it was started with.
                    Model.GenerateASRParameter.GeneratorName = subGenerator.Name;

                    // The run receives vm.ParentObject, not Model, paired with the generator found
                    // for the rebuilt key. It executes while the inner batch is still open.
                    BoundaryConditionSubGeneratorRunCommand.Instance.Execute(new Tuple<AmCondition, TemplateGenerator<AmCondition>>(vm.ParentObject, subGenerator));
                    
                    // The generator can change many model values directly, without going through
                    // these setters, so every bound property is refreshed at once before the batch
                    // is closed.
                    this.UpdateAllProperties();
                    // Ending the batch only after the run and the property refresh keeps
                    // everything the run records in the same batch as the steps made while the
                    // dialog was open.
                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                }
                else
                {
                    // Discards every script recorded since BeginInnerBatchScript. The
                    // sub-generator restore follows, so both the history and the generator list
                    // return to their state before the dialog.
                    ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                    // The restore uses the snapshot that SaveAvailableSubGenerators took before
                    // the dialog opened.
                    vm.RestoreAvailableSubGenerators();
                }
            }

            // Reached on both the confirmed and the cancelled path, after the window has been
            // disposed. The early-return path clears the same state itself before leaving.
            AtenaStudio.Preprocessor.Settings.ActiveState.TemplatedObject = null;
        }


        /// <summary>
        /// Candidate time functions for Function1. It is filled by SetupAvailableFunctions and
        /// stays null while no Function1 is selected.
        /// </summary>
        public AmFunction[] AvailableFunctions1
        {
            get;
            // Only SetupAvailableFunctions assigns this, and each assignment is a new array. An
            // array handed out earlier keeps its old contents.
            private set;
        }

        /// <summary>
        /// Every boolean setter uses the same order: write, record, notify. Starting from false,
        /// setting true, false, true records three steps, while setting true twice records one.
        /// </summary>
        public bool ActivateASRKinetics
        {
            get { return Model.ActivateASRKinetics; }
            set
            {
                // Skipping equal values keeps repeated bindings from adding duplicate script
                // steps. The double setters compare with !=, so any bit-level change, however
                // small, is recorded; NaN never equals itself, so setting NaN records a step every
                // time.
                if (Model.ActivateASRKinetics != value)
                {
                    // The model is written before the script step is built and added. It already
                    // holds the new value when the step enters the history and when bindings are
                    // notified.
                    Model.ActivateASRKinetics = value;

                    // The property name string must match the model member, because it is written
                    // into the script that is replayed.
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateASRKinetics", value));
                    // While generateASRExecute has its inner batch open, a step added here joins
                    // that batch and is discarded with it on cancel.
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    // The lambda names the property at compile time, so renaming the property
                    // keeps this notification correct. The quoted script key above is a plain
                    // string and has to be changed by hand.
                    RaisePropertyChanged(() => ActivateASRKinetics);
                }
            }
        }

        /// <summary>
        /// For the double setters, setting UL from 2.5 to 2.5 records nothing, while going from 2.5
        /// to 2.5000001 records a step carrying 2.5000001.
        /// </summary>
        public double UL
        {
            get { return Model.UL; }
            set
            {
                if (Model.UL != value)
                {
                    Model.UL = value;

                    // The double is boxed into the object slot of the tuple, so the script builder
                    // receives the value as object, not as double.
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "UL", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    // ULUnit's setter re-raises UL too, so a UL binding refreshes when either of
                    // the two changes.
                    RaisePropertyChanged(() => UL);
                }
            }
        }

        /// <summary>
        /// UCUnit's setter re-raises UC as well. A unit change refreshes UC without recording any
        /// step for UC itself.
        /// </summary>
        public double UC
        {
            get { return Model.UC; }
            set
            {
                if (Model.UC != value)
                {
                    Model.UC = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "UC", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => UC);
                }
            }
        }

        /// <summary>
        /// TauC0 and TauL0 each have a unit property that re-raises them. Neither setter touches
        /// the other value.
        /// </summary>
        public double TauC0
        {
            get { return Model.TauC0; }
            set
            {
                if (Model.TauC0 != value)
                {
                    Model.TauC0 = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TauC0", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => TauC0);
                }
            }
        }

        /// <summary>
        /// Like TauC0, this value changes only through its own setter here. TauL0Unit re-notifies
        /// it but does not modify it.
        /// </summary>
        public double TauL0
        {
            get { return Model.TauL0; }
            set
            {
                if (Model.TauL0 != value)
                {
                    Model.TauL0 = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TauL0", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => TauL0);
                }
            }
        }

        public double Theta0
        {
            get { return Model.Theta0; }
            set
            {
                if (Model.Theta0 != value)
                {
                    Model.Theta0 = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "Theta0", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => Theta0);
                }
            }
        }

        /// <summary>
        /// This setter changes only the flag. It does not touch Function1, AvailableFunctions1 or
        /// Function1Command.
        /// </summary>
        public bool ActivateFunction1
        {
            get { return Model.ActivateFunction1; }
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ActivateFunction1);
                }
            }
        }

        /// <summary>
        /// Like the other Activate flags, this setter raises only its own name. No related value
        /// such as SandMass is re-notified when it flips.
        /// </summary>
        public bool ActivateASRSwelling
        {
            get { return Model.ActivateASRSwelling; }
            set
            {
                if (Model.ActivateASRSwelling != value)
                {
                    Model.ActivateASRSwelling = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateASRSwelling", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ActivateASRSwelling);
                }
            }
        }

        public double SandMass
        {
            get { return Model.SandMass; }
            set
            {
                if (Model.SandMass != value)
                {
                    Model.SandMass = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SandMass", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => SandMass);
                }
            }
        }

        public double ReqAlkaliPerReactiveSilica
        {
            get { return Model.ReqAlkaliPerReactiveSilica; }
            set
            {
                if (Model.ReqAlkaliPerReactiveSilica != value)
                {
                    Model.ReqAlkaliPerReactiveSilica = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ReqAlkaliPerReactiveSilica", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ReqAlkaliPerReactiveSilica);
                }
            }
        }

        public double ProportionReactiveSilica
        {
            get { return Model.ProportionReactiveSilica; }
            set
            {
                if (Model.ProportionReactiveSilica != value)
                {
                    Model.ProportionReactiveSilica = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ProportionReactiveSilica", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ProportionReactiveSilica);
                }
            }
        }

        public double ProportionReactiveParticlesInSand
        {
            get { return Model.ProportionReactiveParticlesInSand; }
            set
            {
                if (Model.ProportionReactiveParticlesInSand != value)
                {
                    Model.ProportionReactiveParticlesInSand = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ProportionReactiveParticlesInSand", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ProportionReactiveParticlesInSand);
                }
            }
        }

        /// <summary>
        /// ASRMeassuredASRStrainUnit re-raises this value. A unit change therefore records one step
        /// for the unit and none for this value.
        /// </summary>
        public double ASRMeassuredASRStrain
        {
            get { return Model.ASRMeassuredASRStrain; }
            set
            {
                if (Model.ASRMeassuredASRStrain != value)
                {
                    Model.ASRMeassuredASRStrain = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ASRMeassuredASRStrain", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ASRMeassuredASRStrain);
                }
            }
        }

        public double TresholdAlkaliInConcrete
        {
            get { return Model.TresholdAlkaliInConcrete; }
            set
            {
                if (Model.TresholdAlkaliInConcrete != value)
                {
                    Model.TresholdAlkaliInConcrete = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TresholdAlkaliInConcrete", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => TresholdAlkaliInConcrete);
                }
            }
        }

        public double TotalAlkaliInMortar
        {
            get { return Model.TotalAlkaliInMortar; }
            set
            {
                if (Model.TotalAlkaliInMortar != value)
                {
                    Model.TotalAlkaliInMortar = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TotalAlkaliInMortar", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => TotalAlkaliInMortar);
                }
            }
        }

        public bool ActivateASRSolutionParameters
        {
            get { return Model.ActivateASRSolutionParameters; }
            set
            {
                if (Model.ActivateASRSolutionParameters != value)
                {
                    Model.ActivateASRSolutionParameters = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateASRSolutionParameters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ActivateASRSolutionParameters);
                }
            }
        }

        /// <summary>
        /// StepTimeINCRUnit re-raises this value without modifying it.
        /// </summary>
        public double StepTimeINCR
        {
            get { return Model.StepTimeINCR; }
            set
            {
                if (Model.StepTimeINCR != value)
                {
                    Model.StepTimeINCR = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "StepTimeINCR", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => StepTimeINCR);
                }
            }
        }

        /// <summary>
        /// This is a double even though it holds an iteration count, so fractional values pass
        /// through unchanged to the model and the script.
        /// </summary>
        public double MaxNumberOfIters
        {
            get { return Model.MaxNumberOfIters; }
            set
            {
                // The comparison is on doubles, so a change from 100 to 100.5 records a step
                // carrying 100.5.
                if (Model.MaxNumberOfIters != value)
                {
                    Model.MaxNumberOfIters = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MaxNumberOfIters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => MaxNumberOfIters);
                }
            }
        }

        public double BetaShapeFactor
        {
            get { return Model.BetaShapeFactor; }
            set
            {
                if (Model.BetaShapeFactor != value)
                {
                    Model.BetaShapeFactor = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BetaShapeFactor", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => BetaShapeFactor);
                }
            }
        }

        /// <summary>
        /// Supplies the choices for SelectedASRMode. The list holds localized items, while the
        /// selection itself is the ASRMode value stored on the model.
        /// </summary>
        public List<LocalizedEnumItem> AvailableASRMode { get; private set; } 

        /// <summary>
        /// The script key is "ASRMode", the model member name, not the view-model name
        /// SelectedASRMode.
        /// </summary>
        public ASRMode SelectedASRMode
        {
            get { return Model.ASRMode; }
            set
            {
                // Enum values are compared directly. Choosing the mode that is already set records
                // no step and raises neither notification below.
                if (Model.ASRMode != value)
                {
                    Model.ASRMode = value;

                    // The enum value is boxed into the object slot, so the script receives an
                    // ASRMode, not the localized text from AvailableASRMode.
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ASRMode", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => SelectedASRMode);
                    // DefineVisibility depends on the mode, so it has to be raised here; otherwise
                    // the panel would not show or hide.
                    RaisePropertyChanged(() => DefineVisibility);
                }
            }
        }

        /// <summary>
        /// InitStrains, InitStresses, InitStressesDirect and InitStressesIndirect are independent
        /// in this class. Setting one never changes or re-notifies the others.
        /// </summary>
        public bool InitStrains
        {
            get { return Model.InitStrains; }
            set
            {
                if (Model.InitStrains != value)
                {
                    Model.InitStrains = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitStrains", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => InitStrains);
                }
            }
        }

        public bool InitStresses
        {
            get { return Model.InitStresses; }
            set
            {
                if (Model.InitStresses != value)
                {
                    Model.InitStresses = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitStresses", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => InitStresses);
                }
            }
        }

        public bool InitStressesDirect
        {
            get { return Model.InitStressesDirect; }
            set
            {
                if (Model.InitStressesDirect != value)
                {
                    Model.InitStressesDirect = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitStressesDirect", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => InitStressesDirect);
                }
            }
        }

        public bool InitStressesIndirect
        {
            get { return Model.InitStressesIndirect; }
            set
            {
                if (Model.InitStressesIndirect != value)
                {
                    Model.InitStressesIndirect = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitStressesIndirect", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => InitStressesIndirect);
                }
            }
        }

        /// <summary>
        /// ReductionE, ReductionFT, ReductionGF and ReductionAll are separate model flags here.
        /// Setting ReductionAll does not set or re-raise the other three, and each change records
        /// its own step.
        /// </summary>
        public bool ReductionE
        {
            get { return Model.ReductionE; }
            set
            {
                if (Model.ReductionE != value)
                {
                    Model.ReductionE = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ReductionE", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ReductionE);
                }
            }
        }

        public bool ReductionFT
        {
            get { return Model.ReductionFT; }
            set
            {
                if (Model.ReductionFT != value)
                {
                    Model.ReductionFT = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ReductionFT", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ReductionFT);
                }
            }
        }

        public bool ReductionGF
        {
            get { return Model.ReductionGF; }
            set
            {
                if (Model.ReductionGF != value)
                {
                    Model.ReductionGF = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ReductionGF", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ReductionGF);
                }
            }
        }

        public bool ReductionAll
        {
            get { return Model.ReductionAll; }
            set
            {
                if (Model.ReductionAll != value)
                {
                    Model.ReductionAll = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ReductionAll", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ReductionAll);
                }
            }
        }

        /// <summary>
        /// Toggling this flag re-notifies nothing else, so BetaE, BetaFT and BetaGF bindings are
        /// not refreshed by it.
        /// </summary>
        public bool ActivateMaterialDamage
        {
            get { return Model.ActivateMaterialDamage; }
            set
            {
                if (Model.ActivateMaterialDamage != value)
                {
                    Model.ActivateMaterialDamage = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMaterialDamage", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ActivateMaterialDamage);
                }
            }
        }

        /// <summary>
        /// SL is re-raised by both SLUnit and SUUnit, so it refreshes when either unit changes.
        /// </summary>
        public double SL
        {
            get { return Model.SL; }
            set
            {
                if (Model.SL != value)
                {
                    Model.SL = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SL", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => SL);
                }
            }
        }

        public double SU
        {
            get { return Model.SU; }
            set
            {
                if (Model.SU != value)
                {
                    Model.SU = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SU", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => SU);
                }
            }
        }

        public double BetaE
        {
            get { return Model.BetaE; }
            set
            {
                if (Model.BetaE != value)
                {
                    Model.BetaE = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BetaE", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => BetaE);
                }
            }
        }

        public double BetaFT
        {
            get { return Model.BetaFT; }
            set
            {
                if (Model.BetaFT != value)
                {
                    Model.BetaFT = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BetaFT", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => BetaFT);
                }
            }
        }

        public double BetaGF
        {
            get { return Model.BetaGF; }
            set
            {
                if (Model.BetaGF != value)
                {
                    Model.BetaGF = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BetaGF", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => BetaGF);
                }
            }
        }

        /// <summary>
        /// Turning the environment flag on or off raises only ActivateEnvironment. TAverOffset,
        /// HMin and HAver are not re-notified.
        /// </summary>
        public bool ActivateEnvironment
        {
            get { return Model.ActivateEnvironment; }
            set
            {
                if (Model.ActivateEnvironment != value)
                {
                    Model.ActivateEnvironment = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateEnvironment", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => ActivateEnvironment);
                }
            }
        }

        public double TAverOffset
        {
            get { return Model.TAverOffset; }
            set
            {
                if (Model.TAverOffset != value)
                {
                    Model.TAverOffset = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TAverOffset", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => TAverOffset);
                }
            }
        }

        public double HMin
        {
            get { return Model.HMin; }
            set
            {
                if (Model.HMin != value)
                {
                    Model.HMin = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HMin", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => HMin);
                }
            }
        }

        public double HAver
        {
            get { return Model.HAver; }
            set
            {
                if (Model.HAver != value)
                {
                    Model.HAver = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HAver", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    RaisePropertyChanged(() => HAver);
                }
            }
        }

        /// <summary>
        /// Changing a unit can change how the matching value is shown, so the value property is
        /// raised along with the unit.
        /// </summary>
        public string TAverOffsetUnit
        {
            get { return Model.TAverOffsetUnit; }
            set
            {
                // String comparison with != is by value and case-sensitive, so changing a unit
                // only in letter case records a step. Assigning null when the unit is already null
                // records nothing.
                if (Model.TAverOffsetUnit != value)
                {
                    Model.TAverOffsetUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TAverOffsetUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    // The value notification goes out before the unit notification. The value in
                    // the model is not modified by this setter.
                    RaisePropertyChanged(() => TAverOffset);
                    RaisePropertyChanged(() => TAverOffsetUnit);
                }
            }
        }

        public string SLUnit
        {
            get { return Model.SLUnit; }
            set
            {
                if (Model.SLUnit != value)
                {
                    Model.SLUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SLUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    // SL and SU are refreshed together whenever either unit changes, because the
                    // two appear to be displayed as a linked pair.
                    RaisePropertyChanged(() => SL);
                    // SU is raised here even though only SLUnit changed. SUUnit raises the same SL
                    // and SU pair, so both unit setters notify the same two values.
                    RaisePropertyChanged(() => SU);
                    RaisePropertyChanged(() => SLUnit);
                }
            }
        }

        public string SUUnit
        {
            get { return Model.SUUnit; }
            set
            {
                if (Model.SUUnit != value)
                {
                    Model.SUUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SUUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    // Apart from the script key and the last notification, this setter matches
                    // SLUnit.
                    RaisePropertyChanged(() => SL);
                    RaisePropertyChanged(() => SU);
                    RaisePropertyChanged(() => SUUnit);
                }
            }
        }

        public string UCUnit
        {
            get { return Model.UCUnit; }
            set
            {
                if (Model.UCUnit != value)
                {
                    Model.UCUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "UCUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    // Only UC and UCUnit are raised here. UL is not re-notified by a change to
                    // UC's unit.
                    RaisePropertyChanged(() => UC);
                    RaisePropertyChanged(() => UCUnit);
                }
            }
        }

        public string ULUnit
        {
            get { return Model.ULUnit; }
            set
            {
                if (Model.ULUnit != value)
                {
                    Model.ULUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ULUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    // Only UL and ULUnit are raised. A change to UL's unit leaves UC bindings
                    // alone.
                    RaisePropertyChanged(() => UL);
                    RaisePropertyChanged(() => ULUnit);
                }
            }
        }

        public string TauC0Unit
        {
            get { return Model.TauC0Unit; }
            set
            {
                if (Model.TauC0Unit != value)
                {
                    Model.TauC0Unit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TauC0Unit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => TauC0);
                    RaisePropertyChanged(() => TauC0Unit);
                }
            }
        }

        public string TauL0Unit
        {
            get { return Model.TauL0Unit; }
            set
            {
                if (Model.TauL0Unit != value)
                {
                    Model.TauL0Unit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TauL0Unit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => TauL0);
                    RaisePropertyChanged(() => TauL0Unit);
                }
            }
        }

        public string Theta0Unit
        {
            get { return Model.Theta0Unit; }
            set
            {
                if (Model.Theta0Unit != value)
                {
                    Model.Theta0Unit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "Theta0Unit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => Theta0);
                    RaisePropertyChanged(() => Theta0Unit);
                }
            }
        }

        public string SandMassUnit
        {
            get { return Model.SandMassUnit; }
            set
            {
                if (Model.SandMassUnit != value)
                {
                    Model.SandMassUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "SandMassUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => SandMass);
                    RaisePropertyChanged(() => SandMassUnit);
                }
            }
        }

        public string ASRMeassuredASRStrainUnit
        {
            get { return Model.ASRMeassuredASRStrainUnit; }
            set
            {
                if (Model.ASRMeassuredASRStrainUnit != value)
                {
                    Model.ASRMeassuredASRStrainUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ASRMeassuredASRStrainUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ASRMeassuredASRStrain);
                    RaisePropertyChanged(() => ASRMeassuredASRStrainUnit);
                }
            }
        }

        public string TresholdAlkaliInConcreteUnit
        {
            get { return Model.TresholdAlkaliInConcreteUnit; }
            set
            {
                if (Model.TresholdAlkaliInConcreteUnit != value)
                {
                    Model.TresholdAlkaliInConcreteUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TresholdAlkaliInConcreteUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => TresholdAlkaliInConcrete);
                    RaisePropertyChanged(() => TresholdAlkaliInConcreteUnit);
                }
            }
        }

        public string TotalAlkaliInMortarUnit
        {
            get { return Model.TotalAlkaliInMortarUnit; }
            set
            {
                if (Model.TotalAlkaliInMortarUnit != value)
                {
                    Model.TotalAlkaliInMortarUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TotalAlkaliInMortarUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => TotalAlkaliInMortar);
                    RaisePropertyChanged(() => TotalAlkaliInMortarUnit);
                }
            }
        }

        /// <summary>
        /// A unit change records a single step, for the unit. StepTimeINCR in the model is only
        /// re-notified here, not changed.
        /// </summary>
        public string StepTimeINCRUnit
        {
            get { return Model.StepTimeINCRUnit; }
            set
            {
                if (Model.StepTimeINCRUnit != value)
                {
                    Model.StepTimeINCRUnit = value;

                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "StepTimeINCRUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => StepTimeINCR);
                    RaisePropertyChanged(() => StepTimeINCRUnit);
                }
            }
        }

        public ICommand Function1Command
        {
            // Returns the instance built in the constructor, so bindings always see the same
            // command object.
            get { return _function1Command; }
        }
        /// <summary>
        /// Function1 has its own picker and its own dialog command, built in the constructor.
        /// </summary>
        public AmFunction Function1
        {
            // SetupAvailableFunctions reads this getter, so the candidate list is built around
            // whatever function the model holds at that moment.
            get { return Model.Function1; }
            set
            {
                // A null assignment is ignored. Bindings can push null while the list of available
                // functions is being rebuilt, and without this check Function1 could be cleared.
                if (Model.Function1 != value && value != null)
                {
                    // The model takes the new function before the step is built, the same order
                    // the other setters use.
                    Model.Function1 = value;

                    // Functions are recorded with BoundaryConditionFunctionSetCommand, which takes
                    // an AmFunction instead of an object value.
                    var command = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);

                    // This setter does not call SetupAvailableFunctions. AvailableFunctions1 still
                    // reflects the function that was selected when the list was last built.
                    RaisePropertyChanged(() => Function1);
                }
            }
        }
        #endregion

        #region Command exection
        public ICommand GenerateASRCommand
        {
            // Returns the instance built in the constructor.
            get { return _generateASRCommand; }
        }
        /// <summary>
        /// The parameter block is visible only in PARAMETER mode; every other mode collapses it.
        /// </summary>
        public Visibility DefineVisibility
        {
            get 
            {
                // Recomputed on each read from SelectedASRMode. ASRMode.Define gives Visible, and
                // any other ASRMode value gives Collapsed. The property has no setter and stores
                // nothing.
                if (SelectedASRMode == ASRMode.Define)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Sets the available time series.
        /// </summary>
        protected override void SetupAvailableFunctions(int order)
        {
            // Only order 1 exists here. Any other order leaves AvailableFunctions1 unchanged.
            if (order == 1)
            {
                // With no Function1 there is nothing to compare against, so the list stays as it
                // was, which is null on first construction.
                if (Function1 != null)
                {
                    // Select all functions with same grid as selected function, 
                    // same quantities of horizontal series as selected function,
                    // one quantity of vertical series as selected function and
                    // at least one positive grid value.
                    var selectedFunctions = (from f in DataCenter.Instance.AmFunctions
                                             where f.Id != Function1.Id &&
                                                   f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                                                   f.HorizontalSeries.Values[0] >= 0 &&
                                                   f.VerticalSeries.Count == 1 &&
                                                   f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity
                                             select f).ToList();

                    // Function1 is excluded by Id in the query and then placed first, so it
                    // appears exactly once, at the top. For example, with functions A (selected),
                    // B and C all matching, the list is [A, B, C].
                    selectedFunctions.Insert(0, Function1);

                    // Trace of the filter: take Function1 F with horizontal quantity Q and single
                    // vertical quantity R. A function G is kept only if its horizontal quantity is
                    // Q, its first horizontal value is zero or more, and it has exactly one
                    // vertical series with quantity R. A G whose first horizontal value is -1, or
                    // that has two vertical series, is dropped.
                    AvailableFunctions1 = selectedFunctions.ToArray();
                }
            }
            
            
        }

        /// <summary>
        /// Handler behind Function1Command. The parameter that the binding passes in is not used.
        /// </summary>
        private void Function1Execute(Object param)
        {
            // The order 1 passed here matches the order SetupAvailableFunctions handles and the
            // order given to UpdateAvailableFunctions right after the dialog.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
            // The edit dialog may have changed Function1's series or the function set, so the
            // candidate list is rebuilt afterwards.
            this.UpdateAvailableFunctions(1);
        }
    }
}
