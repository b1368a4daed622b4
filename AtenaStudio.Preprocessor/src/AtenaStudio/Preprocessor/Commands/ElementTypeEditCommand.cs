/*
 * Opens and edits an element type through a modal dialog, and also applies single-property edits
 * replayed from scripts, recording undo snapshots and script history for both. DoExecute picks the
 * path from its parameter: an int id goes to editElementType, which snapshots the type under the
 * command's Stamp and hands spring types to editSpringType and all others to
 * editBeReInterfaceType; a tuple of type, property and value goes to processScriptParams. ToScript
 * and TryParseScript convert between that tuple and a script line made of name, parameter and
 * value. When a dialog is confirmed, a view model that returns a new instance has that instance
 * put in place of the original under the same id, with its geometry and references moved over;
 * when it is cancelled, the stamp is undone and the batch script is discarded. Undo and Redo
 * restore every listed DataCenter collection together and force a redraw.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Materials;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor.UserInterface;
    using AtenaStudio.Preprocessor.ViewModel;
    using CALMENO.GeometryLibrary;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Singleton undoable command that is also scriptable: it both writes and reads its own script
    /// lines, so edits made in the dialog or by a property change can be replayed.
    /// </summary>
    public sealed class ElementTypeEditCommand : UndoableCommand, Interfaces.IScriptable
    {
        #region Prvky pro zajištění singletonu
        #region Privátní členské proměnné

        /// <summary>
        /// The only instance, created in the static constructor and returned by Instance; the
        /// constructor is private, so no other instance can be made.
        /// </summary>
        private static readonly ElementTypeEditCommand _instance;

        #endregion Privátní členské proměnné

        #region Konstruktor, Destruktor

        static ElementTypeEditCommand()
        {
            _instance = new ElementTypeEditCommand();
        }

        #endregion Konstruktor, Destruktor

        #region Veřejné vlastnosti

        /// <summary>
        /// Vraci unikatni instanci tridy.
        /// </summary>
        public static ElementTypeEditCommand Instance
        {
            get { return _instance; }
        }

        #endregion Veřejné vlastnosti

        #region Privátní metody
        #endregion Privátní metody
        #endregion Prvky pro zajištění singletonu

        #region Události

        /// <summary>
        /// Raised only at the end of a confirmed BE, RE or interface type edit, after the batch
        /// script has ended; spring edits and cancelled dialogs do not raise it.
        /// </summary>
        public event Action EditDialogSuccessWasClosed;

        #endregion Události

        #region Konstruktor, Destruktor

        /// <summary>
        /// Passes an empty string to the base command; other state comes from the shared DataCenter
        /// and ActiveState singletons.
        /// </summary>
        private ElementTypeEditCommand()
            : base(string.Empty)
        {
        }

        #endregion Konstruktor, Destruktor

        #region C: Veřejné metody

        /// <summary>
        /// An int parameter is an element type id from the user interface, and a tuple comes from
        /// TryParseScript during script replay; any other parameter type throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is int)
            {
                editElementType((int)parameter);
                return;
            }

            if (parameter is Tuple<ElementType, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<ElementType, PropertyInfo, object>);
                return;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Disabled while the element-type-to-geometry assign command is the active interactive
        /// command, so the two cannot work on the same types at once.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return ActiveState.ActiveInteractiveCommand != ElementTypeToGeometryAssignCommand.Instance && base.CanExecute(parameter);
        }

        /// <summary>
        /// Provede undo prikazu.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            // All these collections are restored from one stamp in a single call, so links between
            // geometry, analytic model, mesh parameters, materials and element types are restored
            // together, since editing one type can touch many of them.
            base.UndoAndLink(stamp,
                DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.AmMonitors, DataCenter.Instance.AmConditions, DataCenter.Instance.AmSelections, DataCenter.Instance.AmLoadCases, DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions, DataCenter.Instance.Layers);
            base.RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            // Mirrors Undo with the same set of collections, so a redo reapplies everything that
            // Undo rolled back.
            base.RedoAndLink(stamp,
                DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.AmMonitors, DataCenter.Instance.AmConditions, DataCenter.Instance.AmSelections, DataCenter.Instance.AmLoadCases, DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions, DataCenter.Instance.Layers);
            base.RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Accepts the property either as a name or as a PropertyInfo; the name form is resolved by
        /// reflection on the runtime type of the element and then turned into the PropertyInfo
        /// form, so both forms produce the same script text.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, string, object>)
            {
                Tuple<ElementType, string, object> dataIn = parameter as Tuple<ElementType, string, object>;
                ElementType elType = dataIn.Item1;
                string parameterName = dataIn.Item2;
                object value = dataIn.Item3;
                PropertyInfo paramInfo = elType.GetType().GetProperty(parameterName);
                parameter = new Tuple<ElementType, PropertyInfo, object>(elType, paramInfo, value);
            }
            if (parameter is Tuple<ElementType, PropertyInfo, object>)
            {
                Tuple<ElementType, PropertyInfo, object> dataIn = parameter as Tuple<ElementType, PropertyInfo, object>;
                // The property's own Name is used, so the script holds the exact reflected name
                // that TryParseScript later passes to GetProperty.
                string parameterName = dataIn.Item2.Name;
                object value = dataIn.Item3;

                // Prevod na validni script
                if (parameterName == "Description")
                {
                    value = ScriptHelper.StringToSafeStringConvert(value.ToString());
                }

                // Produces three labelled arguments; for example, an element type named A with its
                // Description set gives the values A, Description and the converted text, in that
                // order, which is the order TryParseScript reads them back.
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { dataIn.Item1.Name, dataIn.Item2.Name, value.ToInvariantString() },
                    new string[] { "name", "parameter", "value" });
                // The script command is named after this class's type name, which ties the script
                // line back to this command when it is replayed.
                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Needs exactly three arguments; any other count returns false with no message, while each
        /// lookup or parse failure below reports through MLCenter before returning false.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                int i = 0;
                // The first argument is the element type's name, looked up in
                // DataCenter.ElementTypes.
                if (!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.ElementTypes,
                                              out ElementType elType, MessageDisplayType.MLCenter))
                {
                    return false;
                }

                i++;
                string paramName = args[i].ToString();
                // Properties are looked up on the runtime type, so a property that only a subtype
                // declares (for example one on SpringType) resolves only for types of that kind.
                PropertyInfo paramInfo = elType.GetType().GetProperty(paramName);
                if (paramInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(elType.Name, paramName, MessageDisplayType.MLCenter);
                    return false;
                }

                i++;
                // The value is parsed into the property's declared type from its invariant string,
                // which matches the ToInvariantString form ToScript writes.
                if (!ParserHelper.TryParse(args[i].ToInvariantString(), paramInfo.PropertyType,
                                           out object value, MessageDisplayType.MLCenter))
                {
                    return false;
                }

                i++;
                // This tuple is what DoExecute receives back and passes to processScriptParams.
                result = new Tuple<ElementType, PropertyInfo, object>(elType, paramInfo, value);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies one property change from a script: it snapshots the type, builds the script
        /// line, sets the value by reflection and records the script only if the read-back value
        /// differs.
        /// </summary>
        private void processScriptParams(Tuple<ElementType, PropertyInfo, object> paramSet)
        {
            ElementType elType = paramSet.Item1;
            PropertyInfo paramInfo = paramSet.Item2;
            object value = paramSet.Item3;

            // The snapshot is taken only when a script execute command has provided a stamp;
            // without one the change is made without an undo record.
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.ElementTypes.Save(elType, ActiveState.StampOfScriptExecuteCommand);
            }

            // The script is built from the requested value before the property is set, so the
            // history records what was asked for.
            string script = ToScript(paramSet);

            // Reading the value before and after SetValue lets the check below skip history and
            // function registration when the setter left the object it returns unchanged.
            object oldValue = paramInfo.GetValue(elType);
            paramInfo.SetValue(elType, value);
            object newValue = paramInfo.GetValue(elType);

            if (oldValue != newValue)
            {
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                // Functions that the new property value switches on are added to the database
                // under the same script stamp.
                ElementTypeCreateCommand.AddActivatedFunctionsToDatabase(elType, ActiveState.StampOfScriptExecuteCommand);
            }
        }

        #region Editace pruzny

        /// <summary>
        /// The view model gets the command's Stamp, so changes made while the dialog is open are
        /// recorded under it and can be rolled back on cancel.
        /// </summary>
        private void editSpringType(SpringType elType)
        {
            SpringTypeViewModel viewModel = new SpringTypeViewModel(elType, Stamp);

            // EditedEntity is set for the length of the modal dialog and cleared at the end on
            // both the confirm and the cancel path.
            ActiveState.EditedEntity = elType;
            // Script lines produced during the dialog are grouped into one batch, which is ended
            // on confirm and cancelled on cancel.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            PreWindowManager.Instance.ShowDialog(DialogTypes.SpringType, true, viewModel);

            if (viewModel.DialogResult == true)
            {
                // Create entity
                SpringType e = viewModel.ElementType as SpringType;

                // nejprve drzim zakladni typ, odkud prislo zadani
                // pokud ID instance uz existuje, prepisu jej
                // jinak musim nejprve odstranit a pridat pak
                if (e.Id == 0)
                {
                    // An Id of 0 means the view model returned a new instance instead of editing
                    // the original, so the original is removed and the new one is added under the
                    // original's id; references by id therefore stay valid.
                    DataCenter.Instance.ElementTypes.Remove(elType.Id, true, Stamp);
                    DataCenter.Instance.ElementTypes.Add(elType.Id, e, true, Stamp);
                    // Geometry is moved only after the new type is in the collection, so it lands
                    // on the instance that now holds the id.
                    assignGeometryToNewElementType(elType, e);
                }
                // A confirmed edit starts a new branch of history, so redo entries are dropped.
                UndoRedo.Instance.ClearRedo(); // Drop Redo
                PreProject.Instance.NeedToSave = true;
                ScriptManager.Instance.ScriptHistory.EndBatchScript();

                viewModel.ElementType.ValidateAllAndUpdateHasProperties();
                viewModel.SaveState();
                SendUndoSaved(this);
                base.RaiseForceToRedraw(null);
            }
            else
            {
                // Rolls back everything recorded under Stamp, including the snapshot taken in
                // editElementType; the type is then fetched again by id to validate the instance
                // the collection now holds.
                UndoAfterCancel(Stamp);
                DataCenter.Instance.ElementTypes[elType.Id].ValidateAllAndUpdateHasProperties();
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
            ActiveState.EditedEntity = null;
        }

        #endregion Editace pruzny

        #region Editace BEType, REType nebo InterfaceType

        /// <summary>
        /// Nic moc mi nedavalo jedno rozhrani oproti jinemu, dost me to zdrzelo kvuli implementaci, tak aspon takhle.
        /// </summary>
        private List<Material> gatherMaterials(ElementType elType, ElementTypeViewModel? viewModel = null)
        {
            List<Material> result = new List<Material>();
            if (elType.Geometry is GeometryBeam gb)
            {
                result.AddRange(gb.GetAllMaterials());
            }
            else if (elType.Geometry is GeometryShell gs)
            {
                result.AddRange(gs.GetAllMaterials());
            }
            else if (viewModel != null)
            { // Je to zdroj indexu pro GeometrySpring
                // Each dialog view model exposes its chosen material through a different member,
                // so the concrete type picks which one is read; anything that is neither RE nor BE
                // is treated as an interface type view model.
                if (viewModel is RETypeViewModel rvm)
                {
                    result.Add(rvm.Material);
                }
                else if (viewModel is BETypeViewModel bvm)
                {
                    result.Add(bvm.SelectedMaterial);
                }
                else
                {
                    result.Add((viewModel as InterfaceTypeViewModel)!.SelectedMaterial);
                }
            }
            else
            {
                result.Add(elType.Material);
            }
            return result;
        }
        /// <summary>
        /// Shows the dialog that matches the type, then on confirm updates materials, swaps in a
        /// new instance if one was made, pushes the type's local axes to the geometry that follows
        /// it, validates and ends the batch script.
        /// </summary>
        private void editBeReInterfaceType(ElementType elType)
        {
            // Materials are captured before the dialog opens so they can be compared with the
            // edited ones afterwards.
            List<Material> previousMaterial = gatherMaterials(elType);

            ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            ActiveState.EditedEntity = elType;
            ElementTypeViewModel viewModel = null!;
            // The runtime type chooses both the view model and the dialog; any type that is
            // neither BE nor RE is cast to InterfaceType.
            if (elType is BEType bet)
            {
                viewModel = new BETypeViewModel(bet, Stamp);
                PreWindowManager.Instance.ShowDialog(DialogTypes.BEType, true, viewModel);
            }
            else if (elType is REType ret)
            {
                viewModel = new RETypeViewModel(ret, Stamp);
                PreWindowManager.Instance.ShowDialog(DialogTypes.REType, true, viewModel);
            }
            else
            {
                viewModel = new InterfaceTypeViewModel(((elType as InterfaceType)!), Stamp);
                PreWindowManager.Instance.ShowDialog(DialogTypes.InterfaceType, true, viewModel);
            }

            if (viewModel.DialogResult == true)
            {
                // Messages during the update are batched with errors only until EndBatch below.
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                ElementType e = viewModel.ElementType;
                bool isFEShellOrBeam = e.Geometry is GeometryBeam || e.Geometry is GeometryShell;
                List<Material> currentMaterial = gatherMaterials(e, viewModel);

                viewModel.SaveState();
                SendUndoSaved(this);

                // A material is set on the type only for geometry other than beam, shell or
                // spring, and only when the first material is a different object from before; for
                // example, choosing another material for a plain solid type sets it and adds an
                // ElementTypeMaterialSetCommand line to the batch.
                if (!isFEShellOrBeam && !(e.Geometry is GeometrySpring) && previousMaterial.First() != currentMaterial.First())
                {
                    e.SetMaterial(currentMaterial.First(), Stamp); // Nastavi akutalni material pro Let(main), materialy pro FE se neukladaji
                    string rescript = ElementTypeMaterialSetCommand.Instance.ToScript(e);
                    ScriptManager.Instance.ScriptHistory.AddScript(rescript);
                }
                UndoRedo.Instance.ClearRedo(); // Drop Redo
                // Functions the edited type activates are registered under the same Stamp, so undo
                // removes them with the rest of the edit.
                ElementTypeCreateCommand.AddActivatedFunctionsToDatabase(e, Stamp);

                // nejprve drzim zakladni typ, odkud prislo zadani
                // pokud ID instance uz existuje, prepisu jej
                // jinak musim nejprve odstranit a pridat pak
                if (e.Id == 0)
                {
                    // Geometry is moved to the new instance before the swap, and construction
                    // processes in every task are pointed from the old instance to the new one, so
                    // nothing refers to the removed object.
                    assignGeometryToNewElementType(elType, e);
                    foreach (AmTask task in DataCenter.Instance.AmTasks)
                    {
                        foreach (AmInterval interval in task.Intervals)
                        {
                            if (interval.ConstructionProcess)
                            {
                                foreach (AmIntervalConstructionProcess cp in interval.ConstructionProcesses)
                                {
                                    if (cp.BaseElementType == elType)
                                        cp.BaseElementType = e;
                                    if (cp.AnotherElementType == elType)
                                        cp.AnotherElementType = e;
                                }
                            }
                        }
                    }
                    // Same id swap as for springs: remove the original, then add the new instance
                    // under its id.
                    DataCenter.Instance.ElementTypes.Remove(elType.Id, true, Stamp);
                    DataCenter.Instance.ElementTypes.Add(elType.Id, e, true, Stamp);

                    // Material link ids are refreshed after the swap, so they match the new
                    // instance in the collection.
                    foreach (Material mat in e.AllMaterials)
                    {
                        mat.UpdateLinkIds();
                    }
                }
                e.UpdateAllMaterials();
                // Solids whose type changed its geometry kind (e.g. solid to 3D shell) take the
                // new kind, so the loops below update them as solids following the type's axes.
                ElementGeometryChangeCommand.UpdateSolidsOfType(e, Stamp);
                // Curves whose beam vector is defined by the element type take the type's current
                // local Z axis; curves with their own definition are left alone.
                if (e.Geometry is GeometryBeam1D)
                {
                    foreach (GmSimpleCurve curve in e.Curves.OfType<GmSimpleCurve>())
                    {
                        if (curve.BeamVectorV3Def == CcVectorVxDef.ElementType)
                        {
                            curve.SetBeam(CcVectorVxDef.ElementType, ((e.Geometry as GeometryBeam1D)!).LocalAxisZ);
                        }
                    }
                }
                // Surfaces whose shell V1 vector is defined by the element type take the type's
                // local X axis.
                if (e.Geometry is GeometryShell2D)
                {
                    foreach (GmSurface surface in e.Surfaces)
                    {
                        if (surface.ShellVectorV1Def == CcVectorVxDef.ElementType)
                        {
                            surface.SetShellVectorV1(CcVectorVxDef.ElementType, (e.Geometry as GeometryShell2D)!.LocalAxisX);
                        }
                    }
                }
                // For 3D shells, V1 follows local X and V3 follows local Z; V3 alone is applied
                // only when the solid has no top surface. Local coordinate systems are rebuilt
                // when either vector follows the type.
                if (e.Geometry is GeometryShell3D gs3d)
                {
                    foreach (GmSolid solid in e.Solids)
                    {
                        if (solid.VectorV1Def == CcVectorVxDef.ElementType && solid.VectorV3Def == CcVectorVxDef.ElementType)
                        {
                            solid.SetShellVectors(CcVectorVxDef.ElementType, gs3d.LocalAxisX, CcVectorVxDef.ElementType, gs3d.LocalAxisZ, Stamp);
                        }
                        else if (solid.VectorV1Def == CcVectorVxDef.ElementType)
                        {
                            solid.SetShellVectorV1(CcVectorVxDef.ElementType, gs3d.LocalAxisX, Stamp);
                        }
                        else if (solid.VectorV3Def == CcVectorVxDef.ElementType && solid.ShellTopSurface == null)
                        {
                            solid.SetShellVectorV3(CcVectorVxDef.ElementType, gs3d.LocalAxisZ, Stamp);
                        }
                        if (solid.VectorV3Def == CcVectorVxDef.ElementType || solid.VectorV1Def == CcVectorVxDef.ElementType)
                        {
                            solid.UpdateShellLCSs();
                        }
                    }
                }
                // For 3D beams, only solids without a top or front surface take vectors from the
                // type, with the same V1, V3 and both cases as for shells.
                if (e.Geometry is GeometryBeam3D gb3d)
                {
                    foreach (GmSolid solid in e.Solids)
                    {
                        if (solid.BeamTopSurface == null && solid.BeamFrontSurface == null)
                        {
                            if (solid.VectorV1Def == CcVectorVxDef.ElementType && solid.VectorV3Def == CcVectorVxDef.ElementType)
                            {
                                solid.SetBeamVectors(CcVectorVxDef.ElementType, gb3d.LocalAxisX, CcVectorVxDef.ElementType, gb3d.LocalAxisZ, Stamp);
                            }
                            else if (solid.VectorV1Def == CcVectorVxDef.ElementType)
                            {
                                solid.SetBeamVectorV1(CcVectorVxDef.ElementType, gb3d.LocalAxisX, Stamp);
                            }
                            else if (solid.VectorV3Def == CcVectorVxDef.ElementType)
                            {
                                solid.SetBeamVectorV3(CcVectorVxDef.ElementType, gb3d.LocalAxisZ, Stamp);
                            }
                            if (solid.VectorV3Def == CcVectorVxDef.ElementType || solid.VectorV1Def == CcVectorVxDef.ElementType)
                            {
                                solid.UpdateBeamLCSs();
                            }

                        }
                    }
                }
                CcMessageLog.EndBatch();
                // Reports shells or beams whose assigned geometry no longer fits the edited type,
                // after all vector updates are done.
                ElementTypeToGeometryAssignCommand.ShowErrorMessageIfInvalidShellsOrBeams(viewModel.ElementType);
                viewModel.ElementType.ValidateAllAndUpdateHasProperties();
                PreProject.Instance.NeedToSave = true;

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Subscribers are notified only after the batch script has ended, so they see the
                // final state.
                EditDialogSuccessWasClosed?.Invoke();
                base.RaiseForceToRedraw(null);
            }
            else
            {
                // Cancel path, the same as for springs: roll back the stamp, revalidate the stored
                // type and discard the batch script.
                UndoAfterCancel(Stamp);
                DataCenter.Instance.ElementTypes[elType.Id].ValidateAllAndUpdateHasProperties();
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
            ActiveState.EditedEntity = null;
        }

        #endregion Editace BE a RE typu

        #endregion Privátní metody

        #region Veřejné metody

        /// <summary>
        /// Looks the type up by id and, if it is not found, returns after FindHelper has reported
        /// it, without a snapshot or a dialog.
        /// </summary>
        private void editElementType(int id)
        {
            if (!FindHelper.TryFindEntity(id, DataCenter.Instance.ElementTypes,
                                          out ElementType elType, MessageDisplayType.MLCenter))
            {
                return;
            }

            DataCenter.Instance.ElementTypes.Save(elType, Stamp, false); // Note: toto dělalo bugy tak jsem to dal jinam. Tady v commandu je to naopak důležité!
            // SpringType has its own dialog and update path; every other type goes to the BE, RE
            // or interface editor.
            if (elType is SpringType)
                editSpringType(elType as SpringType);
            else
                editBeReInterfaceType(elType);
            // The view is redrawn after either editor returns, whether the dialog was confirmed or
            // cancelled.
            base.RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Prida vsechny prvky z oldElType do newElType, oldElType pote vymaze
        /// </summary>
        /// <param name="oldElType">old geometry = prejmenujeme</param>
        /// <param name="newElType">new geometry = edited geometry</param>
        private void assignGeometryToNewElementType(ElementType oldElType, ElementType newElType)
        {
            // The entities are copied to an array before RemoveAllGeometry, so the set being moved
            // is held independently of the old type's geometry collection while that collection is
            // emptied.
            var entities = oldElType.GeometryEntities.ToArray();
            oldElType.RemoveAllGeometry(true, Stamp);

            newElType.AddGmObjects(entities, true, Stamp);
        }

        #endregion Veřejné metody
    }
}
