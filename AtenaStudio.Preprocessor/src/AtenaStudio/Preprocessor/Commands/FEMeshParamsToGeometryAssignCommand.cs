/*
 * Assigns geometric entities (points, curves, surfaces, solids) to a finite-element mesh parameter
 * set, interactively or from a script, through one shared instance. Executing with a parameter set
 * preselects the geometry it already holds and limits picking to its target kind. Executing again,
 * or with a bool, or calling Apply, turns the current selection into the new assignment; null or
 * Escape abandons it. Scripts go through TryParseScript, whose tuple DoExecute turns into a
 * selection before the same apply step runs. The apply step stores the params under an undo stamp,
 * adds and removes links by comparing the selection with the current assignment, records a script
 * line, and calls Exit to reset the shared ActiveState and selection.
 */
using AtenaStudio.Common;
using AtenaStudio.Graphics;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FEMeshParamsToGeometryAssignCommand : InteractiveCommand, IScriptable
    {
        /// <summary>
        /// Raised at the end of startAssigning, once the preselection is in place, so listeners can
        /// react to the start of an assignment session.
        /// </summary>
        public event Action StartAssigningChanged;
        /// <summary>
        /// Raised from Exit, so it fires after every apply, escape or exit, even when no session
        /// was started.
        /// </summary>
        public event Action FinishAssigningChanged;
        readonly string _selectGeometryPrompt = "Select geometric entities which will be assigned to the selected BE type " + RegularMessages.EnterToConfirmEscapeToCancel;
        /// <summary>
        /// Singleton, created by the static constructor; callers reach it only through Instance.
        /// </summary>
        private static readonly FEMeshParamsToGeometryAssignCommand _instance;
        private FEMeshParams _feMeshParams;
        /// <summary>
        /// Chooses what a FEMeshParams parameter does in DoExecute: start a session when false,
        /// apply the current selection when true. Set in startAssigning and cleared in Exit.
        /// </summary>
        private bool _isAssigning;
        /// <summary>
        /// When true, Escape cancels the pending batch script in the script history. Exit resets it
        /// to false.
        /// </summary>
        private bool _creatingFEMeshParams;

        static FEMeshParamsToGeometryAssignCommand()
        {
            _instance = new FEMeshParamsToGeometryAssignCommand();
        }

        private FEMeshParamsToGeometryAssignCommand()
            : base("Un/assigned geometry")
        {
        }

        public static FEMeshParamsToGeometryAssignCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Dispatches on the runtime type of the parameter. A FEMeshParams starts a session, or
        /// applies one already running. A bool (either value) applies. Null escapes. A five-item
        /// tuple built by TryParseScript applies the given lists without user interaction. Any
        /// other value is ignored.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is FEMeshParams)
            {
                FEMeshParams parameter1 = parameter as FEMeshParams;
                if (_isAssigning == false)
                {
                    startAssigning(parameter1);
                }
                else
                {
                    applyAssigning(false);
                }
            }
            else if (parameter is bool)
            {
                applyAssigning(false);
            }
            else if (parameter is null)
            {
                Escape();
            }
            else if (parameter is Tuple<FEMeshParams, List<GmPoint>, List<GmCurve>, List<GmSurface>, List<GmSolid>>)
            {
                var parameter1 = parameter as Tuple<FEMeshParams, List<GmPoint>, List<GmCurve>, List<GmSurface>, List<GmSolid>>;
                applyAssigning(parameter1.Item1, parameter1.Item2, parameter1.Item3, parameter1.Item4, parameter1.Item5);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Geometry, conditions with their load cases and the tasks using them, monitors,
            // selections, element types, all four mesh setting
            // collections and layers are restored together because assigning can change links
            // across them.
            UndoAndLink(stamp, new IPreprocessorCollection[]
                {
                    DataCenter.Instance.GmPoints,
                    DataCenter.Instance.GmCurves,
                    DataCenter.Instance.GmSurfaces,
                    DataCenter.Instance.GmSolids,
                    DataCenter.Instance.ElementTypes,
                    DataCenter.Instance.AmConditions,
                    DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks,
                    DataCenter.Instance.AmMonitors,
                    DataCenter.Instance.AmSelections,
                    DataCenter.Instance.FEMeshSizeParams,
                    DataCenter.Instance.FEMeshTypeParams,
                    DataCenter.Instance.FEMeshAdvancedParams,
                    DataCenter.Instance.FEMeshExtrusionParams,
                    DataCenter.Instance.Layers
                });
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Restores the same collections, in the same order, as Undo, so a redo relinks everything
        /// an assignment can touch.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, new IPreprocessorCollection[]
                {
                    DataCenter.Instance.GmPoints,
                    DataCenter.Instance.GmCurves,
                    DataCenter.Instance.GmSurfaces,
                    DataCenter.Instance.GmSolids,
                    DataCenter.Instance.ElementTypes,
                    DataCenter.Instance.AmConditions,
                    DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks,
                    DataCenter.Instance.AmMonitors,
                    DataCenter.Instance.AmSelections,
                    DataCenter.Instance.FEMeshSizeParams,
                    DataCenter.Instance.FEMeshTypeParams,
                    DataCenter.Instance.FEMeshAdvancedParams,
                    DataCenter.Instance.FEMeshExtrusionParams,
                    DataCenter.Instance.Layers
                });
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Writes the command name, the parameter set's name, and its current points, curves,
        /// surfaces and solids. This is the same argument order that TryParseScript reads back.
        /// Only FEMeshParams is supported; any other parameter throws NotImplementedException.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is FEMeshParams)
            {
                FEMeshParams feMeshParams = parameter as FEMeshParams;
                string body = ConvertHelper.ToStringSeparatedByComma(new object[] { feMeshParams.Name }, new[] { "name" }, new[] { false }, true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(feMeshParams.Points, "points", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(feMeshParams.Curves, "curves", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(feMeshParams.Surfaces, "surfaces", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(feMeshParams.Solids, "solids", true);
                return ScriptManager.CreateScript(GetType().Name, body, "");
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts exactly five arguments: a name, then point, curve, surface and solid
        /// collections. Any other count fails. The name must match an existing entry in
        /// DataCenter's FEMeshParams. A null collection argument is left as a null list.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 5)
            {
                if (!ParserHelper.TryParse<string>(args[0].ToString(), out string name, MessageDisplayType.MLCenter))
                {
                    return false;
                }
                if (!FindHelper.TryFindEntity<FEMeshParams>(name, DataCenter.Instance.FEMeshParams, out FEMeshParams feMeshParams, MessageDisplayType.MLCenter))
                {
                    return false;
                }
                List<GmPoint> points = null;
                List<GmCurve> curves = null;
                List<GmSurface> surfaces = null;
                List<GmSolid> solids = null;
                // Set before the lists are converted and left set if a later conversion fails, so
                // the shared ActiveState already points at the found parameter set.
                ActiveState.FEMeshParams = feMeshParams;
                if (args[1] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[1], out points))
                    {
                        return false;
                    }
                    // Entities rejected by the assignment predicate are dropped here, so the later
                    // diff never sees them.
                    points = points.Where(p => FEMeshParamsConstants.GeometryAssignPredicate(p)).ToList();
                }
                if (args[2] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[2], out curves))
                    {
                        return false;
                    }
                    curves = curves.Where(p => FEMeshParamsConstants.GeometryAssignPredicate(p)).ToList();
                }
                if (args[3] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[3], out surfaces))
                    {
                        return false;
                    }
                    surfaces = surfaces.Where(p => FEMeshParamsConstants.GeometryAssignPredicate(p)).ToList();
                }
                if (args[4] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[4], out solids))
                    {
                        return false;
                    }
                    solids = solids.Where(p => FEMeshParamsConstants.GeometryAssignPredicate(p)).ToList();
                }
                // This tuple is the shape DoExecute checks for. The five items are unpacked into
                // the list overload of applyAssigning.
                result = Tuple.Create(feMeshParams, points, curves, surfaces, solids);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Apply runs the non-script path, so it stores under the command's own Stamp, adds a
        /// script line and shows a success message before leaving the session.
        /// </summary>
        public override void Apply()
        {
            applyAssigning(false);
            Exit();
            base.Apply();
        }

        public override void Escape()
        {
            if (_creatingFEMeshParams)
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
            Exit();
            base.Escape();
        }

        public override void Exit()
        {
            DataCenter.Instance.UnfocusAll();
            DataCenter.Instance.UnselectAll();
            _isAssigning = false;
            _creatingFEMeshParams = false;
            ActiveState.FEMeshParams = null;
            FinishAssigningChanged?.Invoke();
            base.Exit();
        }

        /// <summary>
        /// The predicate and SelectOnly limit picking to the parameter set's target kind, and the
        /// entity type is then locked. The entities already assigned of that kind are preselected,
        /// so the user edits the existing assignment rather than starting from nothing. Only that
        /// kind is preselected, so assigned entities of other kinds are unselected when the session
        /// is applied.
        /// </summary>
        private void startAssigning(FEMeshParams feMeshParams)
        {
            ActiveState.SelectPredicate = FEMeshParamsConstants.GeometryAssignPredicate;
            ActiveState.CursorInteracting = true;
            _feMeshParams = feMeshParams;
            SelectionEntityType type = SelectionManager.MapToSelectionEntityType(_feMeshParams.TargetGmType);
            DataCenter.Instance.UnfocusAll();
            DataCenter.Instance.UnselectAll();
            SelectionManager.Instance.SelectOnly(type);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            Scene.ControlMode = SceneControlMode.Place;
            ActiveState.FEMeshParams = feMeshParams;
            _isAssigning = true;
            // The returned display name is not used here.
            getTextOfGeometryToSelect(_feMeshParams);

            switch (feMeshParams.TargetGmType)
            {
                case GmObjectType.Point:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
                    foreach (var item in feMeshParams.Points)
                    {
                        item.Select();
                    }
                    break;

                case GmObjectType.Curve:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
                    foreach (var item in feMeshParams.Curves)
                    {
                        item.Select();
                    }
                    break;

                case GmObjectType.Surface:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
                    foreach (var item in feMeshParams.Surfaces)
                    {
                        item.Select();
                    }
                    break;

                case GmObjectType.Solid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
                    foreach (var item in feMeshParams.Solids)
                    {
                        item.Select();
                    }
                    break;
            }

            StartAssigningChanged?.Invoke();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Clears the selection and then selects only the given entities, so the bool overload
        /// treats them as the complete new assignment. Because the selection was cleared first, a
        /// null list leaves nothing of that kind selected. Entities of that kind that pass the
        /// predicate and are currently assigned are therefore removed. For example, a null curves
        /// list unassigns every eligible curve.
        /// </summary>
        private void applyAssigning(FEMeshParams feMeshParams, List<GmPoint> points, List<GmCurve> curves, List<GmSurface> surfaces, List<GmSolid> solids)
        {
            ActiveState.FEMeshParams = feMeshParams;
            DataCenter.Instance.UnselectAll();

            if (points != null)
            {
                foreach (var point in points)
                {
                    point.Select();
                }
            }
            if (curves != null)
            {
                foreach (var curve in curves)
                {
                    curve.Select();
                }
            }
            if (surfaces != null)
            {
                foreach (var surface in surfaces)
                {
                    surface.Select();
                }
            }
            if (solids != null)
            {
                foreach (var solid in solids)
                {
                    solid.Select();
                }
            }

            applyAssigning(true);
        }

        /// <summary>
        /// Reads the target from ActiveState.FEMeshParams, not from _feMeshParams, because the
        /// script path sets only ActiveState. Scripted runs use the stamp of the executing script,
        /// so their changes fall under that script's undo entry. Interactive runs use the command's
        /// own Stamp.
        /// </summary>
        private void applyAssigning(bool scripting)
        {
            FEMeshParams feMeshParams = ActiveState.FEMeshParams as FEMeshParams;
            CommandStamp stamp = scripting ? ActiveState.StampOfScriptExecuteCommand : Stamp;

            // save
            if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Size)
            {
                DataCenter.Instance.FEMeshSizeParams.Save(feMeshParams as FEMeshSizeParams, stamp);
            }
            else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Type)
            {
                DataCenter.Instance.FEMeshTypeParams.Save(feMeshParams as FEMeshTypeParams, stamp);
            }
            else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Advanced)
            {
                DataCenter.Instance.FEMeshAdvancedParams.Save(feMeshParams as FEMeshAdvancedParams, stamp);
            }
            else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Extrusion)
            {
                DataCenter.Instance.FEMeshExtrusionParams.Save(feMeshParams as FEMeshExtrusionParams, stamp);
            }

            // items
            List<GmObject> selectedGmObjects = new List<GmObject>();
            selectedGmObjects.AddRange(DataCenter.Instance.SelectedGmSolids);
            selectedGmObjects.AddRange(DataCenter.Instance.SelectedGmSurfaces);
            selectedGmObjects.AddRange(DataCenter.Instance.SelectedGmCurves);
            selectedGmObjects.AddRange(DataCenter.Instance.SelectedGmPoints);
            // A copy of the current assignment. RemoveGmObject changes GeometryEntities while this
            // loop runs, and the copy also serves as the "before" state for the add loop. Worked
            // example: with A and B assigned and B and C selected, A is removed, C is added and B
            // is untouched.
            List<GmObject> gmObjectsAlreadyExisting = feMeshParams.GeometryEntities.ToList();
            // remove
            foreach (var gmObject in gmObjectsAlreadyExisting)
            {
                // Assigned entities that fail the predicate are never removed here, whatever the
                // selection holds.
                if (FEMeshParamsConstants.GeometryAssignPredicate(gmObject) && selectedGmObjects.Contains(gmObject) == false)
                {
                    feMeshParams.RemoveGmObject(gmObject, true, stamp, false);
                }
            }
            // add
            foreach (var gmObject in selectedGmObjects)
            {
                if (FEMeshParamsConstants.GeometryAssignPredicate(gmObject) && gmObjectsAlreadyExisting.Contains(gmObject) == false)
                {
                    feMeshParams.AddGmObject(gmObject, true, stamp, false);
                }
            }

            // message
            if (scripting == false)
            {
                SendUndoSaved(this);
                var script = ToScript(feMeshParams);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                MessageCenter.Instance.SuccessMessage($"FE mesh params type {feMeshParams.Id} was assigned to geometry entities count: {feMeshParams.GeometryEntities.Count()}");
            }
            else
            {
                // On the scripting path, errors collected by the geometry library's batch message
                // log during the operation are forwarded to the message log.
                if (CALMENO.GeometryLibrary.CcMessageLog.BatchHasErrors)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(CALMENO.GeometryLibrary.CcMessageLog.BatchErrorDetails());
                }
                var script = ToScript(feMeshParams);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            // Every apply ends the session, so a following execute with a parameter set starts a
            // new one.
            Exit();
        }

        private string getTextOfGeometryToSelect(FEMeshParams feMeshParams)
        {
            switch (feMeshParams.TargetGmType)
            {
                case GmObjectType.Point:
                    return AttributeHelper.GetClassDisplayString(typeof(GmPoint));
                case GmObjectType.Curve:
                    return AttributeHelper.GetClassDisplayString(typeof(GmCurve));
                case GmObjectType.Surface:
                    return AttributeHelper.GetClassDisplayString(typeof(GmSurface));
                case GmObjectType.Solid:
                    return AttributeHelper.GetClassDisplayString(typeof(GmSolid));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps a condition subject to the matching set of selected geometry in DataCenter.
        /// </summary>
        private IEnumerable<IProjectEntity> getSelectedEntities(ConditionSubject conditionSubject)
        {
            switch (conditionSubject)
            {
                case ConditionSubject.Point:
                    return DataCenter.Instance.SelectedGmPoints;
                case ConditionSubject.Curve:
                    return DataCenter.Instance.SelectedGmCurves;
                case ConditionSubject.Surface:
                    return DataCenter.Instance.SelectedGmSurfaces;
                case ConditionSubject.Solid:
                    return DataCenter.Instance.SelectedGmSolids;
                // Any other subject returns
                // null, which callers must handle.
                default:
                    return null;
            }
        }
    }
}
