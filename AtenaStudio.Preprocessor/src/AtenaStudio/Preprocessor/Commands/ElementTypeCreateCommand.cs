/*
 * Creates a new element type of one of four families (BE, RE, spring, interface) as a single
 * undoable command, either through a dialog or straight from a script. DoExecute dispatches on its
 * parameter. A main-type enum or an EntityDataTypes value runs a create method that checks for a
 * suitable material, opens the family's dialog inside a batch script, and on confirmation stores
 * the type under the command's Stamp. A Tuple of element type and material, as built by
 * TryParseScript, adds the type directly with no dialog. EndCommand may pass the confirmed type on
 * to ElementTypeToGeometryAssignCommand and then clears the dialog state, while Undo and Redo roll
 * back or reapply every change recorded under a stamp across six DataCenter collections.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Only one instance exists, reached through Instance, so the view model fields below are
    /// shared state that lasts from DoExecute until EndCommand resets it.
    /// </summary>
    public sealed class ElementTypeCreateCommand : UndoableCommand, IScriptable
    {
        #region Const, Delegates, Events, Fields

        /// <summary>
        /// The singleton instance of this command.
        /// </summary>
        private static readonly ElementTypeCreateCommand _instance = new ElementTypeCreateCommand();

        /// <summary>
        /// DoExecute calls exactly one create method, and each sets at most one of these four
        /// fields, so at most one is non-null during a run. ViewModel and ElementType both look at
        /// them in the order BE, RE, spring, interface.
        /// </summary>
        private BETypeViewModel _beTypeViewModel;
        private RETypeViewModel _reTypeViewModel;
        private SpringTypeViewModel _springTypeViewModel;
        private InterfaceTypeViewModel _interfaceTypeViewModel;

        #endregion Const, Delegates, Events, Fields

        #region Public methods

        /// <summary>
        /// Only cable reinforcement curves with Bond or CyclicBond bond get functions
        /// added. The bond strength function is always added when its Id is 0. Every other function
        /// is added only when its matching IsActive flag is set and its Id is 0, so a function that
        /// is already stored is never added again.
        /// </summary>
        public static void AddActivatedFunctionsToDatabase(ElementType elType, CommandStamp stamp)
        {
            // For any other element type, or a cable-less geometry, nothing is added.
            if (elType is RECurveType reType) {
                if (reType.Geometry is GeometryCable geometry) {
                    if (reType.ReBondType == REBondType.Bond || reType.ReBondType == REBondType.CyclicBond) {
                        if (geometry.FunctionForBondStrength.Id == 0) {
                            // Each function goes into AmFunctions under the caller's stamp.
                            // Because Undo and Redo include AmFunctions, these functions are
                            // rolled back together with the element type recorded under the same
                            // stamp.
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForBondStrength, true, stamp);
                        }
                        if (geometry.IsActiveTemperature && geometry.FunctionForTemperature.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForTemperature, true, stamp);
                        }
                        if (geometry.IsActiveCorrosion && geometry.FunctionForCorrosion.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForCorrosion, true, stamp);
                        }
                        if (geometry.IsActiveLocation && geometry.FunctionForLocation.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForLocation, true, stamp);
                        }
                        if (geometry.IsActiveAging && geometry.FunctionForAging.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForAging, true, stamp);
                        }
                        if (geometry.IsActiveRadiation && geometry.FunctionForRadiationTime.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForRadiationTime, true, stamp);
                        }
                        // The single IsActiveRadiation flag gates three separate functions (time,
                        // bond and slip). Each is checked against its own Id, so if only some are
                        // already stored, just the missing ones are added.
                        if (geometry.IsActiveRadiation && geometry.FunctionForRadiationBond.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForRadiationBond, true, stamp);
                        }
                        if (geometry.IsActiveRadiation && geometry.FunctionForRadiationSlip.Id == 0) {
                            DataCenter.Instance.AmFunctions.Add(geometry.FunctionForRadiationSlip, true, stamp);
                        }
                    }
                }
            }
        }
        #endregion Public methods

        #region Properties

        /// <summary>
        /// The singleton instance of this command.
        /// </summary>
        public static ElementTypeCreateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Properties

        #region Private Properties

        /// <summary>
        /// Returns the first non-null field in BE, RE, spring, interface order. When none is set it
        /// returns the interface field, which is then null, so the result is null.
        /// </summary>
        private ElementTypeViewModel ViewModel
        {
            get
            {
                if (_beTypeViewModel != null)
                {
                    return _beTypeViewModel;
                }
                else if (_reTypeViewModel != null)
                {
                    return _reTypeViewModel;
                }
                else if (_springTypeViewModel != null)
                {
                    return _springTypeViewModel;
                }
                else
                {
                    return _interfaceTypeViewModel;
                }
            }
        }

        /// <summary>
        /// Uses the same order as ViewModel, but reads REType from the RE view model. If no field
        /// is set, the last branch dereferences null, so callers read this only after ViewModel is
        /// found non-null.
        /// </summary>
        private ElementType ElementType
        {
            get
            {
                if (_beTypeViewModel != null)
                {
                    return _beTypeViewModel.ElementType;
                }
                else if (_reTypeViewModel != null)
                {
                    return _reTypeViewModel.REType;
                }
                else if (_springTypeViewModel != null)
                {
                    return _springTypeViewModel.ElementType;
                }
                else
                {
                    return _interfaceTypeViewModel.ElementType;
                }
            }
        }                        

        #endregion Private Properties

        #region Private constructors

        /// <summary>
        /// Private, so Instance is the only way to obtain the command. The base command receives an
        /// empty string.
        /// </summary>
        private ElementTypeCreateCommand()
            : base(string.Empty)
        { 
        }
        #endregion Private constructors

        #region Methods

        #region Overrides

        protected override void DoExecute(object parameter)
        {
            // Each main-type enum goes to its own dialog-based create method. Only the Tuple
            // branch creates a type without user interaction.
            if (parameter is BEMainType)
            {
                createNewBEType((BEMainType)parameter);
            }
            else if (parameter is REMainType)
            {
                createNewREType((REMainType)parameter);
            }
            else if (parameter is SpringMainType)
            {
                createNewSpringType((SpringMainType)parameter);
            }
            else if (parameter is InterfaceMainType)
            {
                createNewInterfaceType((InterfaceMainType)parameter);
            }
            else if (parameter is Tuple<ElementType, Material>)
            {
                Tuple<ElementType, Material> tuple = parameter as Tuple<ElementType, Material>;
                createNewElementType(tuple.Item1, tuple.Item2);
            }
            else if (parameter is EntityDataTypes)
            {
                // Each mapping returns 0 when the value is not in its family. The families are
                // tried in the order RE, BE, interface, spring, and the first non-zero result
                // wins. A value that matches none of them ends the call silently, unlike an
                // unsupported parameter type, which throws below.
                EntityDataTypes type = (EntityDataTypes)parameter;
                REMainType rtype = GetREMainTypeFromEntityDataType(type);
                if (rtype != 0)
                {
                    createNewREType(rtype);
                    return;
                }
                BEMainType btype = GetBeMainTypeFromEntityDataType(type);
                if (btype != 0)
                {
                    createNewBEType(btype);
                    return;
                }
                InterfaceMainType itype = GetInterfaceMainTypeFromEntityDataType(type);
                if (itype != 0)
                {
                    createNewInterfaceType(itype);
                    return;
                }
                SpringMainType stype = GetSpringMainTypeFromEntityDataType(type);
                if (stype != 0)
                {
                    createNewSpringType(stype);
                    return;
                }
            }
            else
            {
                // Any parameter that is not one of the six handled kinds is rejected here.
                throw new NotImplementedException();
            }
        }

        protected override void EndCommand()
        {
            base.EndCommand();

            // zjištění, jestliže je viewmodel z form přiřazován plošnému objektu
            if (ViewModel != null)
            {
                // A DialogResult of null counts as not confirmed. Assigning to geometry also needs
                // the view model's CanAssignToGeometry.
                if (ViewModel.DialogResult.GetValueOrDefault() && ViewModel.CanAssignToGeometry)
                {
                    ElementTypeToGeometryAssignCommand.Instance.Execute(ElementType);
                }
            }

            // Clearing every field is needed because the singleton keeps them between runs. A
            // leftover BE view model would otherwise be picked first by ViewModel and ElementType
            // on the next run, even if that run created a different family.
            _beTypeViewModel = null;
            _reTypeViewModel = null;
            _springTypeViewModel = null;
            _interfaceTypeViewModel = null;
        }

        public override bool CanExecute(object parameter)
        {
            // nelze provést, pokud je zrovna zprocesu přiřazeni typu ke geometrii - protože ten se spustí až po zpracování tohoto příkazu - ideálně by to mělo
            // být naopak, ale po obsáhlých testech to zůstane jako toto
            if (ActiveState.ActiveInteractiveCommand == ElementTypeToGeometryAssignCommand.Instance)
            {
                return false;
            }

            return base.CanExecute(parameter);
        }

        public override void Undo(CommandStamp stamp)
        {
            // je důležité, aby to bylo v tomto pořadí - tedy material funkce, pak elementtype
            UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmTasks, DataCenter.Instance.AmConditions);
            // A redraw is requested after the rollback, so the view shows the restored
            // collections.
            RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            // Uses the same collection order as Undo: materials and functions before element
            // types.
            RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmTasks, DataCenter.Instance.AmConditions);
            RaiseForceToRedraw(null);
        }

        public string ToScript(object parameter)
        {
            // Only the Tuple form that createNewElementType passes in can be written as a script.
            if (parameter is Tuple<ElementType, Material>)
            {
                Tuple<ElementType, Material> tuple = parameter as Tuple<ElementType, Material>;
                ElementType elementType = tuple.Item1;
                Material material = tuple.Item2;

                // Every family writes the same three keys, name, type and material. Only the
                // main-type enum used for "type" changes, which is the value TryParseScript later
                // matches against all four enums.
                string cmdPars = null;
                if (elementType is BEType)
                {
                    cmdPars = ConvertHelper.ToStringSeparatedByComma(new object[] { elementType.Name, (elementType as BEType).BEMainType, material.Name },
                        new string[] { "name", "type", "material" });
                }
                else if (elementType is REType)
                {
                    cmdPars = ConvertHelper.ToStringSeparatedByComma(new object[] { elementType.Name, (elementType as REType).REMainType, material.Name },
                        new string[] { "name", "type", "material" });
                }
                else if (elementType is SpringType)
                {
                    cmdPars = ConvertHelper.ToStringSeparatedByComma(new object[] { elementType.Name, (elementType as SpringType).SpringMainType, material.Name },
                        new string[] { "name", "type", "material" });
                }
                else if (elementType is InterfaceType)
                {
                    cmdPars = ConvertHelper.ToStringSeparatedByComma(new object[] { elementType.Name, (elementType as InterfaceType).InterfaceMainType, material.Name },
                       new string[] { "name", "type", "material" });
                }
                else
                {
                    throw new NotImplementedException();
                }

                // The command's class name becomes the script's command name, which ties the
                // script line back to this command.
                return ScriptManager.CreateScript(GetType().Name, cmdPars);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly three arguments are expected: name, main type and material name. Any other
            // count returns false with result null and shows no message.
            if (args.Length == 3)
            {
                int index = 0;
                string name = args[index++].ToString();
                REMainType reType = 0;
                BEMainType beType = 0;
                InterfaceMainType interfaceType = 0;
                SpringMainType springType = 0;
                // The non-short-circuit | runs all four parses, so every out variable is assigned.
                // The check fails only when the text parses as none of the four enums.
                if(!(ParserHelper.TryParse<REMainType>(args[index].ToString(), out reType) | 
                     ParserHelper.TryParse<BEMainType>(args[index].ToString(), out beType) |
                     ParserHelper.TryParse<InterfaceMainType>(args[index].ToString(), out interfaceType) |
                     ParserHelper.TryParse<SpringMainType>(args[index].ToString(), out springType)))
                {
                    string[] typesName = { "BeMainType, REMainType, SpringMainType, InterfaceMainType" };
                    // The message lists the four accepted enum families next to the text that
                    // failed to parse.
                    RegularMessages.ErrorNotTypesOf(args[index].ToString(), typesName);
                    return false;
                }

                ElementType elementType = null;
                // If the type text parses as non-zero in more than one enum, BE is chosen first,
                // then RE, spring and interface.
                if (beType != 0)
                {
                    elementType = BETypeHelper.CreateBEType(beType);
                }
                else if (reType != 0)
                {
                    elementType = RETypeHelper.CreateREType(reType);
                }
                else if (springType != 0)
                {
                    // Spring and interface types are checked against the project's SpaceType
                    // before creation. BE and RE types get no such check here.
                    if (!SpringTypeConstants.GetAvailableSpringMainTypes(PreProject.Instance.SpaceType).Contains(springType))
                    {
                        RegularMessages.ErrorNotSupportedTypeInSpace(springType);
                        return false;
                    }
                    else
                    {
                        elementType = SpringTypeHelper.CreateSpringType(springType);
                    }
                }
                else if (interfaceType != 0)
                {
                    if (!InterfaceTypeConstants.GetAvailableInterfaceMainTypes(PreProject.Instance.SpaceType).Contains(interfaceType))
                    {
                        RegularMessages.ErrorNotSupportedTypeInSpace(interfaceType);
                        return false;
                    }
                    else
                    {
                        elementType = InterfaceTypeHelper.CreateInterfaceType(interfaceType);
                    }
                }
                else
                {
                    // Reached only when a parse succeeded but all four parsed values are 0.
                    throw new NotImplementedException();
                }

                // The name from args[0] is applied after the helper builds the type with its
                // defaults.
                elementType.Name = name;

                // kontrola, zda existuje zadaný materiál
                index++;
                // Index trace: reading the name moved index from 0 to 1, the type was read at
                // args[1] without advancing, and the increment above moves to 2, so the material
                // name comes from args[2].
                Material mat;
                // An unknown material name returns false and leaves result null.
                if (!FindHelper.TryFindEntity(args[index++].ToString(), DataCenter.Instance.Materials, out mat))
                {
                    return false;
                }

                // DoExecute's Tuple branch consumes this pair and adds it through
                // createNewElementType.
                result = new Tuple<ElementType, Material>(elementType, mat);
                return true;
            }
            return false;
        }

        #endregion Overrides
        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Having any one of the reinforcement, steel or elastic material kinds is enough to
        /// continue. With none of them, the user gets an error and no dialog opens.
        /// </summary>
        private void createNewREType(REMainType mainType)
        {
            //Kontrola validni vyztuze
            if ((DataCenter.Instance.Materials.OfType<ReinforcementMaterial>().FirstOrDefault() == null) && (DataCenter.Instance.Materials.OfType<SteelMaterial>().FirstOrDefault() == null) && (DataCenter.Instance.Materials.OfType<ElasticMaterial>().FirstOrDefault() == null))
            {
                MessageBoxExt.Error(Messages.CannotCreateREType, Messages.SuitableReinforcingMaterial);
                return;
            }

            // From this point every path either ends or cancels the batch, so scripts produced
            // while the dialog is open are kept or dropped together.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            _reTypeViewModel = new RETypeViewModel(mainType, Stamp);
            // The dialog's preselected material is captured before the dialog opens, so a change
            // made by the user can be detected afterwards.
            Material oldMaterial = _reTypeViewModel.Material;
            PreWindowManager.Instance.ShowDialog(DialogTypes.REType, true, _reTypeViewModel);

            if (_reTypeViewModel.DialogResult.GetValueOrDefault())
            {
                // The type is stored under the command's Stamp, which is what Undo and Redo
                // replay.
                DataCenter.Instance.ElementTypes.Add(_reTypeViewModel.REType, true, Stamp);
                SendUndoAdded(this);

                // Functions and the material are attached after the type is stored, and under the
                // same Stamp, so one undo step removes all of them.
                AddActivatedFunctionsToDatabase(_reTypeViewModel.REType, Stamp);
                _reTypeViewModel.REType.SetMaterial(_reTypeViewModel.Material, Stamp);
                _reTypeViewModel.REType.ValidateAllAndUpdateHasProperties();

                // A material-set script is added only when the user picked a material other than
                // the preselected one. Replaying the history then reproduces that choice.
                if (oldMaterial != _reTypeViewModel.Material)
                {
                    var script = ElementTypeMaterialSetCommand.Instance.ToScript(_reTypeViewModel.REType);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }

                RegularMessages.SuccEntityWasAdded(_reTypeViewModel.REType.CmdString());

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                RaiseForceToRedraw(null);
            }
            else
            {
                // A stored function confirmed inside the dialog was saved under this stamp; Cancel puts it back
                // and relinks the tasks and conditions that use it (the undo list).
                UndoAfterCancel(Stamp);
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void createNewBEType(BEMainType mainType)
        {
            // Outside transport analysis, at least one concrete, steel, soil/rock or elastic
            // material must exist. Otherwise an error is shown and the method returns before any
            // batch or dialog starts.
            if (ProjectSettings.Instance.AnalysisType != AnalysisType.Transport && DataCenter.Instance.Materials.OfType<ConcreteMaterial>().Count() == 0 && DataCenter.Instance.Materials.OfType<SteelMaterial>().Count() == 0
                && DataCenter.Instance.Materials.OfType<SoilRockMaterial>().Count() == 0 && DataCenter.Instance.Materials.OfType<ElasticMaterial>().Count() == 0)
            {
                if (ProjectSettings.Instance.AnalysisType == AnalysisType.Creep && DataCenter.Instance.Materials.OfType<CreepMaterial>().Count() == 0)
                {
                    MessageBoxExt.Error(Messages.CannotCreateBEType, Messages.SuitableCreepMaterial);
                    return;
                }
                else
                {
                    MessageBoxExt.Error(Messages.CannotCreateBEType, Messages.SuitableCreepMaterial);
                    return;
                }
            }

            // In transport analysis, the check above is skipped and a transport material is
            // required instead.
            if (ProjectSettings.Instance.AnalysisType == AnalysisType.Transport && DataCenter.Instance.Materials.OfType<TransportMaterial>().Count() == 0)
            {
                MessageBoxExt.Error(Messages.CannotCreateBEType, Messages.SuitableTransportMaterial);
                return;
            }

            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            _beTypeViewModel = new BETypeViewModel(mainType, Stamp);
            // The preselected material is kept so a changed selection can be written as a
            // material-set script below.
            Material oldMaterial = _beTypeViewModel.SelectedMaterial;
            PreWindowManager.Instance.ShowDialog(DialogTypes.BEType, true, _beTypeViewModel);            

            if (_beTypeViewModel.DialogResult.GetValueOrDefault())
            {
                // SaveState runs before the type is added, while the view model still holds the
                // confirmed dialog values.
                _beTypeViewModel.SaveState();                

                DataCenter.Instance.ElementTypes.Add(_beTypeViewModel.ElementType, true, Stamp);
                SendUndoAdded(this);

                // hack pro marker a beam
                if (_beTypeViewModel.ElementGeometry is GeometryBeam || _beTypeViewModel.ElementGeometry is GeometryShell)
                {
                    // The enclosing condition guarantees the geometry is a beam or a shell, so
                    // exactly one of these two casts is non-null.
                    GeometryBeam geometry = _beTypeViewModel.ElementGeometry as GeometryBeam;
                    GeometryShell geometry_shell = _beTypeViewModel.ElementGeometry as GeometryShell;
                    // info: funguje jenom, jestliže je vybrán nějaký materiál na sekci, normální typy beam a shell získají materiál jindy, tedy až při 'set'
                    if (geometry == null) geometry_shell.GetAllMaterials();
                    else geometry.GetAllMaterials();

                    // For beam and shell geometry, materials come from the geometry's sections and
                    // are pulled into the type. No SetMaterial call and no material-set script are
                    // made in this branch.
                    _beTypeViewModel.ElementType.UpdateAllMaterials();                    
                }
                else
                {
                    _beTypeViewModel.ElementType.SetMaterial(_beTypeViewModel.SelectedMaterial, Stamp);
                    // Other geometries take the single selected material, and the script is
                    // recorded only if the user changed it.
                    if (_beTypeViewModel.SelectedMaterial != oldMaterial)
                    {
                        var script = ElementTypeMaterialSetCommand.Instance.ToScript(_beTypeViewModel.ElementType);
                        ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    }
                }

                // Validation runs after material assignment in both branches, so the property
                // flags reflect the final materials.
                _beTypeViewModel.ElementType.ValidateAllAndUpdateHasProperties();                

                RegularMessages.SuccEntityWasAdded(_beTypeViewModel.ElementType.CmdString());
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                RaiseForceToRedraw(null);
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void createNewSpringType(SpringMainType mainType)
        {
            // A spring type needs at least one spring material. Without one, an error is shown and
            // no batch or dialog starts.
            if (DataCenter.Instance.Materials.OfType<SpringMaterial>().Count() == 0)
            {
                MessageBoxExt.Error(Messages.CannotCreateSpring, Messages.SuitableSpringMaterial);
                return;
            }

            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            // Unlike the other families, no preselected material is tracked here and no material
            // is set after the dialog.
            _springTypeViewModel = new SpringTypeViewModel(mainType, Stamp);

            PreWindowManager.Instance.ShowDialog(DialogTypes.SpringType, true, _springTypeViewModel);

            if (_springTypeViewModel.DialogResult.GetValueOrDefault())
            {
                DataCenter.Instance.ElementTypes.Add(_springTypeViewModel.ElementType, true, Stamp);
                SendUndoAdded(this);

                // The spring load case is recorded under the same Stamp. Because Undo includes
                // AmLoadCases, it is removed together with the spring type.
                AmLoadCase.AddLoadCaseForSpring(true, Stamp);

                _springTypeViewModel.ElementType.ValidateAllAndUpdateHasProperties();

                RegularMessages.SuccEntityWasAdded(_springTypeViewModel.ElementType.CmdString());
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                RaiseForceToRedraw(null);
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void createNewInterfaceType(InterfaceMainType mainType)
        {
            // An interface type needs at least one interface material. Without one, an error is
            // shown and no batch or dialog starts.
            if (DataCenter.Instance.Materials.OfType<InterfaceMaterial>().Count() == 0)
            {
                MessageBoxExt.Error(Messages.CannotCreateInterface, Messages.SuitableInterfaceMaterial);
                return;
            }

            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            _interfaceTypeViewModel = new InterfaceTypeViewModel(mainType, Stamp);
            Material oldMaterial = _interfaceTypeViewModel.SelectedMaterial;
            PreWindowManager.Instance.ShowDialog(DialogTypes.InterfaceType, true, _interfaceTypeViewModel);

            if (_interfaceTypeViewModel.DialogResult.GetValueOrDefault())
            {
                DataCenter.Instance.ElementTypes.Add(_interfaceTypeViewModel.ElementType, true, Stamp);
                SendUndoAdded(this);

                // The material is set before validation, and the material-set script is recorded
                // only if the selection differs from the preselected one.
                _interfaceTypeViewModel.ElementType.SetMaterial(_interfaceTypeViewModel.SelectedMaterial, Stamp);
                _interfaceTypeViewModel.ElementType.ValidateAllAndUpdateHasProperties();

                if (_interfaceTypeViewModel.SelectedMaterial != oldMaterial)
                {
                    var script = ElementTypeMaterialSetCommand.Instance.ToScript(_interfaceTypeViewModel.ElementType);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }

                RegularMessages.SuccEntityWasAdded(_interfaceTypeViewModel.ElementType.CmdString());
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                RaiseForceToRedraw(null);
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }        

        /// <summary>
        /// Vytvoří typ elementu s daným parametry.
        /// </summary>
        /// <param name="elType"></param>
        /// <param name="material"></param>
        private void createNewElementType(ElementType elType, Material material)
        {
            // The script-execute stamp drives undo recording. When it is null, false and null are
            // passed, and the same stamp is used for the material, functions and load case below.
            DataCenter.Instance.ElementTypes.Add(elType, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
            elType.SetMaterial(material, ActiveState.StampOfScriptExecuteCommand);
            // Functions are added after the material, matching the dialog path for RE types.
            AddActivatedFunctionsToDatabase(elType, ActiveState.StampOfScriptExecuteCommand);

            // v případě vzpěry je nutné vytvořit zátěžný stav
            if (elType is SpringType)
            {
                // As in the dialog path, a spring type also gets its load case. It is recorded
                // only when a script stamp exists.
                AmLoadCase.AddLoadCaseForSpring(ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
            }

            // The creation is written back to script history in the same name, type, material form
            // that TryParseScript reads. ToScript throws for any type outside the four families.
            var script = ToScript(new Tuple<ElementType, Material>(elType, material));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Returns 0 for values that are not spring types, and DoExecute treats that as "try the
        /// next family".
        /// </summary>
        private SpringMainType GetSpringMainTypeFromEntityDataType(Collections.EntityDataTypes type)
        {
            switch (type)
            {
                case EntityDataTypes.SpringPointType:
                    return SpringMainType.SpringPointType;

                case EntityDataTypes.SpringCurveType:
                    return SpringMainType.SpringCurveType;

                case EntityDataTypes.SpringSurfaceType:
                    return SpringMainType.SpringSurfaceType;
            }
            return 0;
        }

        /// <summary>
        /// Maps the six RE entity values. Anything else gives 0, which DoExecute treats as not an
        /// RE type.
        /// </summary>
        private REMainType GetREMainTypeFromEntityDataType(Collections.EntityDataTypes type)
        {
            switch (type)
            {
                case EntityDataTypes.REBarType:
                    return REMainType.BarType;

                case EntityDataTypes.RECircumferentialBarType:
                    return REMainType.CircumferentialBar;

                case EntityDataTypes.RECircumferentialMembraneType:
                    return REMainType.CircumferentialMembrane;

                case EntityDataTypes.REMeshType:
                    return REMainType.MeshType;

                case EntityDataTypes.RERadialMembraneType:
                    return REMainType.RadialMembrane;

                case EntityDataTypes.RETendonType:
                    return REMainType.TendonType;
            }
            return 0;
        }

        /// <summary>
        /// Only the 2D and 3D interface entities map. Any other value gives 0.
        /// </summary>
        private InterfaceMainType GetInterfaceMainTypeFromEntityDataType(Collections.EntityDataTypes type)
        {
            switch (type)
            {
                case EntityDataTypes.Interface2DType:
                    return InterfaceMainType.Interface2D;

                case EntityDataTypes.Interface3DType:
                    return InterfaceMainType.Interface3D;
            }
            return 0;
        }

        /// <summary>
        /// Maps the fifteen BE entity values to their BEMainType. Any other value gives 0, which
        /// sends DoExecute on to the interface and spring mappings.
        /// </summary>
        private BEMainType GetBeMainTypeFromEntityDataType(Collections.EntityDataTypes type)
        {
            switch (type)
            {
                case EntityDataTypes.BEBeamType:
                    return BEMainType.BeamType;

                case EntityDataTypes.BEChimneyType:
                    return BEMainType.ChimneyType;

                case EntityDataTypes.BEColumnType:
                    return BEMainType.ColumnType;

                case EntityDataTypes.BECoveringType:
                    return BEMainType.CoveringType;

                case EntityDataTypes.BECurtainWallType:
                    return BEMainType.CurtainWallType;

                case EntityDataTypes.BEFootingType:
                    return BEMainType.FootingType;

                case EntityDataTypes.BEMemberType:
                    return BEMainType.MemberType;

                case EntityDataTypes.BEPileType:
                    return BEMainType.PileType;

                case EntityDataTypes.BEPlateType:
                    return BEMainType.PlateType;

                case EntityDataTypes.BEProxyType:
                    return BEMainType.ProxyType;

                case EntityDataTypes.BERailingType:
                    return BEMainType.RailingType;

                case EntityDataTypes.BERampFlightType:
                    return BEMainType.RampFlightType;

                case EntityDataTypes.BESlabType:
                    return BEMainType.SlabType;

                case EntityDataTypes.BEStairFlightType:
                    return BEMainType.StairFlightType;

                case EntityDataTypes.BEWallType:
                    return BEMainType.WallType;
            }
            return 0;
        }

        #endregion Private Methods
    }
}
