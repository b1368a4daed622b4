/*
 * Opens a modal dialog for editing an analytic-model function and records the edit as an undoable
 * command. DoExecute picks an overload from the parameter's runtime type: a function Id, a
 * material or plugin template parameter, or a tuple naming a cable geometry, condition or interval
 * that owns the function. Every path ends in the private editFunction that saves the function
 * under this command's stamp, shows the dialog and then commits or rolls back both the data and
 * the script batch. On Cancel, the owner-specific overloads put a snapshot of the function back
 * into the slot the caller named.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using System;
    using System.Linq;
    using Data;
    using Data.AnalyticModel;
    using Data.ElementTypes;
    using Data.Materials;
    using Data.Storage;
    using Data.Templating;
    using Helpers;
    using Messaging;
    using Settings;
    using Base;
    using Data.Scripting;
    using UserInterface;
    using ViewModel;
    using AtenaStudio.Preprocessor;

    /// <summary>
    /// Only one instance exists, created by the static constructor and reached through Instance, so
    /// every edit shares this object's Stamp.
    /// </summary>
    public sealed class FunctionEditDialogCommand : UndoableCommand
    {
        private static readonly FunctionEditDialogCommand _instance;

        static FunctionEditDialogCommand()
        {
            _instance = new FunctionEditDialogCommand();
        }

        public static FunctionEditDialogCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get this command.
        /// </summary>
        private FunctionEditDialogCommand() : base(string.Empty)
        {
        }

        /// <summary>
        /// Tuples match only when all four generic arguments are exactly as written, so a tuple
        /// with other element types falls through to NotImplementedException like any other unknown
        /// parameter.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is int)
            {
                this.editFunction((int)parameter);
                return;
            }

            if (parameter is FunctionTemplateParameter<Material>)
            {
                this.editFunction(parameter as FunctionTemplateParameter<Material>);
                return;
            }

            if (parameter is FunctionTemplateParameter<Plugin>)
            {
                this.editFunction(parameter as FunctionTemplateParameter<Plugin>);
                return;
            }

            if (parameter is Tuple<AmFunction, RECurveType, int, bool>)
            {
                var parameters = parameter as Tuple<AmFunction, RECurveType, int, bool>;
                this.editFunction(parameters.Item1, parameters.Item2, parameters.Item3, parameters.Item4);
                return;
            }

            if (parameter is Tuple<AmFunction, AmCondition, int, bool>)
            {
                var parameters = parameter as Tuple<AmFunction, AmCondition, int, bool>;
                this.editFunction(parameters.Item1, parameters.Item2, parameters.Item3, parameters.Item4);
                return;
            }

            if (parameter is Tuple<AmFunction, AmInterval, int, bool>)
            {
                var parameters = parameter as Tuple<AmFunction, AmInterval, int, bool>;
                this.editFunction(parameters.Item1, parameters.Item2, parameters.Item3, parameters.Item4);
                return;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Undo and Redo hand the base class the same five DataCenter collections in the same
        /// order, so state saved under the stamp in any of them is handled on both passes.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(
                stamp,
                DataCenter.Instance.AmFunctions,
                DataCenter.Instance.AmTasks,
                DataCenter.Instance.Materials,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.ElementTypes);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(
                stamp,
                DataCenter.Instance.AmFunctions,
                DataCenter.Instance.AmTasks,
                DataCenter.Instance.Materials,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.ElementTypes);
        }

        /// <summary>
        /// An Id that is not in the function store ends the command silently and shows no dialog.
        /// </summary>
        private void editFunction(int functionId)
        {
            AmFunction function;
            if (!FindHelper.TryFindEntity(functionId, DataCenter.Instance.AmFunctions, out function))
            {
                return;
            }

            // The function counts as referenced when any interval load case, material parameter or
            // RE type still lists it as a parent; the dialog's view model then gets false for the
            // flag built from hasParent.
            bool hasParent =
                function.ParentIntervalLoadCases.Count() > 0 ||
                function.ParentMaterialParameters.Count() > 0 ||
                function.ParentRETypes.Count() > 0;

            // An edit started from an Id opens its own top-level script batch, not an inner one.
            this.editFunction(function, false, hasParent);
        }

        /// <summary>
        /// A function with Id 0 has not been saved to the store, so a clone taken before editing is
        /// the only copy Cancel can restore; for a stored function, the store entry rolled back by
        /// UndoAfterCancel is used instead.
        /// </summary>
        private void editFunction(FunctionTemplateParameter<Material> functionParameter)
        {
            AmFunction oldFunction = functionParameter.Function.Id == 0 ? functionParameter.Function.CreateClone(CloneTypes.WithLinks) : null;
            if (!this.editFunction(functionParameter.Function, true, true))
            {
                oldFunction = oldFunction ?? DataCenter.Instance.AmFunctions[functionParameter.Function.Id];
                functionParameter.SetFunction(oldFunction, null);
            }
        }

        /// <summary>
        /// Same snapshot and restore as the material overload, but for a plugin template parameter.
        /// </summary>
        private void editFunction(FunctionTemplateParameter<Plugin> functionParameter)
        {
            AmFunction oldFunction = functionParameter.Function.Id == 0 ? functionParameter.Function.CreateClone(CloneTypes.WithLinks) : null;
            if (!this.editFunction(functionParameter.Function, true, true))
            {
                oldFunction = oldFunction ?? DataCenter.Instance.AmFunctions[functionParameter.Function.Id];
                functionParameter.SetFunction(oldFunction, null);
            }
        }

        /// <summary>
        /// On Cancel, type chooses the cable geometry slot that gets the snapshot back: 1 bond
        /// strength, 2 temperature, 3 corrosion, 4 location, 5 aging, 6 radiation time, 7 radiation
        /// bond, 8 radiation slip. For example, type 4 sets FunctionForLocation, and any value
        /// outside 1 to 8 leaves the geometry unchanged.
        /// </summary>
        private void editFunction(AmFunction function, RECurveType parentREType, int type, bool applyEquation)
        {
            AmFunction oldFunction = function.Id == 0 ? function.CreateClone(CloneTypes.WithLinks) : null;
            if (!editFunction(function, true, true))
            {
                oldFunction = oldFunction ?? DataCenter.Instance.AmFunctions[function.Id];
                // The `as` cast assumes the RE type's geometry is a GeometryCable.
                GeometryCable geometry = parentREType.Geometry as GeometryCable;
                if (type == 1)
                {
                    geometry.FunctionForBondStrength = oldFunction;
                    return;
                }

                if (type == 2)
                {
                    geometry.FunctionForTemperature = oldFunction;
                    return;
                }

                if (type == 3)
                {
                    geometry.FunctionForCorrosion = oldFunction;
                    return;
                }

                if (type == 4)
                {
                    geometry.FunctionForLocation = oldFunction;
                    return;
                }

                if (type == 5)
                {
                    geometry.FunctionForAging = oldFunction;
                    return;
                }

                if (type == 6)
                {
                    geometry.FunctionForRadiationTime = oldFunction;
                    return;
                }

                if (type == 7)
                {
                    geometry.FunctionForRadiationBond = oldFunction;
                    return;
                }

                if (type == 8)
                {
                    geometry.FunctionForRadiationSlip = oldFunction;
                    return;
                }
            }
        }

        /// <summary>
        /// On Cancel, the snapshot goes back into the condition slot picked by the condition's
        /// runtime type and by type. The first matching type test wins.
        /// </summary>
        private void editFunction(AmFunction function, AmCondition parentCondition, int type, bool applyEquation)
        {
            AmFunction oldFunction = function.Id == 0 ? function.CreateClone(CloneTypes.WithLinks) : null;
            if (!editFunction(function, true, true, applyEquation))
            {
                oldFunction = oldFunction ?? DataCenter.Instance.AmFunctions[function.Id];
                // Displacement, rotation, acceleration, mass acceleration, velocity and
                // moisture-temperature boundary conditions have three slots, chosen by type 1 to
                // 3. A type outside that range changes nothing.
                if (parentCondition is AmDisplacement)
                {
                    AmDisplacement condition = parentCondition as AmDisplacement;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                    if (type == 2)
                    {
                        condition.Function2 = oldFunction;
                        return;
                    }

                    if (type == 3)
                    {
                        condition.Function3 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmRotation)
                {
                    AmRotation condition = parentCondition as AmRotation;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                    if (type == 2)
                    {
                        condition.Function2 = oldFunction;
                        return;
                    }

                    if (type == 3)
                    {
                        condition.Function3 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmAcceleration)
                {
                    AmAcceleration condition = parentCondition as AmAcceleration;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                    if (type == 2)
                    {
                        condition.Function2 = oldFunction;
                        return;
                    }

                    if (type == 3)
                    {
                        condition.Function3 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmMassAcceleration)
                {
                    AmMassAcceleration condition = parentCondition as AmMassAcceleration;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                    if (type == 2)
                    {
                        condition.Function2 = oldFunction;
                        return;
                    }

                    if (type == 3)
                    {
                        condition.Function3 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmVelocity)
                {
                    AmVelocity condition = parentCondition as AmVelocity;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                    if (type == 2)
                    {
                        condition.Function2 = oldFunction;
                        return;
                    }

                    if (type == 3)
                    {
                        condition.Function3 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmMoistureTemperatureBoundary)
                {
                    AmMoistureTemperatureBoundary condition = parentCondition as AmMoistureTemperatureBoundary;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                    if (type == 2)
                    {
                        condition.Function2 = oldFunction;
                        return;
                    }

                    if (type == 3)
                    {
                        condition.Function3 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmChlorides)
                {
                    AmChlorides condition = parentCondition as AmChlorides;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmCarbonation)
                {
                    AmCarbonation condition = parentCondition as AmCarbonation;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmASR)
                {
                    AmASR condition = parentCondition as AmASR;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmDirichletTemperature)
                {
                    AmDirichletTemperature condition = parentCondition as AmDirichletTemperature;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmNeumannTemperature)
                {
                    AmNeumannTemperature condition = parentCondition as AmNeumannTemperature;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }

                }
                else if (parentCondition is AmDirichletHumidity)
                {
                    AmDirichletHumidity condition = parentCondition as AmDirichletHumidity;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmNeumannHumidity)
                {
                    AmNeumannHumidity condition = parentCondition as AmNeumannHumidity;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmFireBoundary)
                {
                    AmFireBoundary condition = parentCondition as AmFireBoundary;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmInternalTemperatureSource)
                {
                    AmInternalTemperatureSource condition = parentCondition as AmInternalTemperatureSource;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmPrestressingByStrain)
                {
                    AmPrestressingByStrain condition = parentCondition as AmPrestressingByStrain;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
                else if (parentCondition is AmPrestressing)
                {
                    AmPrestressing condition = parentCondition as AmPrestressing;
                    if (type == 1)
                    {
                        condition.Function1 = oldFunction;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// On Cancel, the snapshot goes back into the interval slot for type, and ExecuteSuccess is
        /// cleared so the caller sees that the command did not succeed. A type outside 1 to 3
        /// assigns nothing.
        /// </summary>
        private void editFunction(AmFunction function, AmInterval parentInterval, int type, bool applyEquation)
        {
            AmFunction oldFunction = function.Id == 0 ? function.CreateClone(CloneTypes.WithLinks) : null;
            if (!editFunction(function, true, true, applyEquation))
            {
                oldFunction = oldFunction ?? DataCenter.Instance.AmFunctions[function.Id];
                // Slots by type: 1 time, 2 multiplier, 3 cycles.
                if (type == 1) parentInterval.FunctionForTime = oldFunction;
                if (type == 2) parentInterval.FunctionForMultiplier = oldFunction;
                if (type == 3) parentInterval.FunctionForCycles = oldFunction;
                this.ExecuteSuccess = false;
            }
        }

        /// <summary>
        /// Runs the modal dialog and returns true on OK. Functions with Id &gt; 0 are saved under
        /// this command's stamp before editing, so that Cancel can roll back and OK can be undone
        /// (with the enclosing command's step when the edit is part of an enclosing batch).
        /// Unsaved (Id 0) functions take part in neither.
        /// </summary>
        private bool editFunction(AmFunction function, bool innerBatchScript, bool hasParent, bool applyEquation = false)
        {
            if (function.Id > 0)
            {
                // Inside an enclosing dialog the enclosing command's undo step restores the
                // function; this command's save below serves Cancel only.
                if (innerBatchScript) DataCenter.Instance.AmFunctions.Save(function, (_lastCommand as UndoableCommand)?.Stamp, false);
                DataCenter.Instance.AmFunctions.Save(function, this.Stamp);
            }
            // EditedEntity stays set for the whole time the dialog is open and is cleared on both
            // the OK and the Cancel exit.
            ActiveState.EditedEntity = function;
            var dialog = new FunctionDialog();
            // The view model takes the function itself, not a copy, so edits in the dialog change
            // the object directly. Saving it under the stamp first is what makes the rollback on
            // Cancel possible.
            var wm = new AmFunctionViewModel(function, dialog.graphView, "Edit function", true, !hasParent, applyEquation);
            dialog.DataContext = wm;
            // The batch opened here must be closed by the matching End call on OK or the matching
            // Cancel call on Cancel. Mixing inner and top-level calls would leave the script
            // history's batch nesting unbalanced.
            if (innerBatchScript)
            {
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            }
            // ShowDialog blocks until the dialog closes, so the result below is already final.
            dialog.ShowDialog();
            // DialogResult is a nullable bool, so a dialog closed with null or false takes the
            // Cancel path.
            if (wm.DialogResult == true)
            {
                if (function.Id > 0)
                {
                    // Commits the step to the undo history and clears redo, because a new edit
                    // makes the redo chain invalid. An edit inside an enclosing batch is undone
                    // with the enclosing step, which alone records the script group, so this
                    // command's save is dropped (while EditedEntity is set, without a redo record)
                    // and the edited function put back.
                    if (!innerBatchScript) SendUndoSaved(_instance);
                    else if (DataCenter.Instance.AmFunctions.UndoCommand(this.Stamp)) DataCenter.Instance.AmFunctions.Update(function);
                    // The project is marked dirty and the redo history cleared only for stored
                    // functions; an Id 0 function becomes part of the project only through its
                    // owner.
                    PreProject.Instance.NeedToSave = true;
                    UndoRedo.Instance.ClearRedo();
                }
                // Validation runs for both stored and unsaved functions, so the has-properties
                // flags match the edited definition.
                function.ValidateAllAndUpdateHasProperties();
                if (innerBatchScript)
                {
                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                }
                else
                {
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();  
                }
                ActiveState.EditedEntity = null;
                return true;
            }

            // UndoAfterCancel restores what was saved under this stamp. The function is then
            // looked up again by Id, so validation runs on the entry the store now holds rather
            // than on the object the dialog edited.
            if (function.Id > 0)
            {
                this.UndoAfterCancel(this.Stamp);
                DataCenter.Instance.AmFunctions[function.Id].ValidateAllAndUpdateHasProperties();
            }
            if (innerBatchScript)
            {
                ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
            ActiveState.EditedEntity = null;
            return false;
        }
    }
}
