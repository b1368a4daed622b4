/*
 * Replaces the geometry assigned to an analytic-model monitor, using the scene selection, a typed
 * list of ids or a replayed script. Calling it with a monitor starts an interaction: it saves a
 * copy of the monitor's current geometry, limits selection to the monitor's subject kind and
 * preselects the geometry already assigned. A second call with a monitor, a true flag, or Apply
 * reads the selected entities of that kind and writes them to the monitor. TryParseScript turns
 * script arguments into a monitor/entity tuple that DoExecute passes to processScript, and each
 * assignment is written back as script text through ToScript. Exit reports how many geometries
 * were added and removed compared with the saved copy, then clears the shared ActiveState.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MonitorToGeometryAssignCommand : InteractiveCommand, IScriptable
    {
        /// <summary>
        /// The single instance, created by the static constructor; the constructor is private, so
        /// Instance is the only way to reach the command.
        /// </summary>
        private static readonly MonitorToGeometryAssignCommand _instance;

        /// <summary>
        /// The monitor being edited during an interaction, null outside one. Prompt,
        /// processCommandLine and Apply dereference it, so they need startInteraction to have run
        /// first.
        /// </summary>
        private AmMonitor _monitor;
        /// <summary>
        /// Decides what DoExecute does with a monitor parameter: start an interaction when false,
        /// apply the selection when true.
        /// </summary>
        private bool _isAssigning;
        /// <summary>
        /// A separate list copied from the monitor's geometry when the interaction starts; Exit
        /// compares the final assignment against it.
        /// </summary>
        private List<GmObject> _savedOriginGeometry;

        static MonitorToGeometryAssignCommand()
        {
            _instance = new MonitorToGeometryAssignCommand();
        }

        public static MonitorToGeometryAssignCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The base receives the undo/redo label; the two format strings set here are filled in by
        /// startInteraction and Exit.
        /// </summary>
        private MonitorToGeometryAssignCommand() :
            base(Localization.Commands.MonitorToGeometryAssignUndoRedo)
        {
            _startInformation = Localization.Commands.MonitorToGeometryAssignStartInformation;
            _endInformation = Localization.Commands.MonitorToGeometryAssignEndInformation;
        }

        /// <summary>
        /// Raised at the end of startInteraction and inside Exit.
        /// </summary>
        public event Action StartAssigningChanged;
        public event Action FinishAssigningChanged;

        /// <summary>
        /// Prompt text for the command line, chosen by the monitor's subject kind; any other
        /// subject gives an empty string.
        /// </summary>
        public string Prompt
        {
            get
            {
                switch (_monitor.SubjectType)
                {
                    case MonitorSubject.Point:
                        return Localization.Commands.PointsSeparatedByComma;
                    case MonitorSubject.Curve:
                        return Localization.Commands.CurvesSeparatedByComma;
                    case MonitorSubject.Surface:
                        return Localization.Commands.SurfacesSeparatedByComma;
                    case MonitorSubject.Solid:
                        return Localization.Commands.SolidsSeparatedByComma;
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Chooses the action from the runtime type of the parameter; any other type throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is AmMonitor)
            {
                if (!_isAssigning)
                {
                    _monitor = parameter as AmMonitor;
                    startInteraction();
                }
                else
                {
                    Apply();
                }
            }
            else if (parameter is Tuple<AmMonitor, List<IProjectEntity>>)
            {
                // This tuple type is the result that TryParseScript produces.
                processScript(parameter);
            }
            else if (parameter is bool)
            {
                // True applies the current selection and false discards it; both paths end in
                // Exit.
                if ((bool)parameter)
                    Apply();
                else
                    Escape();
            }
            else if (parameter is string)
            {
                // Text typed on the command line is treated as a comma-separated list of ids.
                processCommandLine(parameter as string);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Restores the collections recorded under the stamp, including AmMonitors, which
        /// assignGeometryToMonitor saves before it changes a monitor, then asks for a redraw.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp,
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
                DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Mirror of Undo: reapplies the recorded state to the same collections.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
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
                DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Accepts only Tuple&lt;AmMonitor, IEnumerable&lt;IProjectEntity&gt;&gt;, which is the
        /// exact type assignGeometryToMonitor builds; any other parameter throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmMonitor, IEnumerable<IProjectEntity>>)
            {
                Tuple<AmMonitor, IEnumerable<IProjectEntity>> monitorWithGeometries = parameter as Tuple<AmMonitor, IEnumerable<IProjectEntity>>;
                // Entities are split by concrete type, and any entity that is not a point, curve,
                // surface or solid is left out of the script.
                IEnumerable<GmPoint> pointGeometries = monitorWithGeometries.Item2.OfType<GmPoint>();
                IEnumerable<GmCurve> curveGeometries = monitorWithGeometries.Item2.OfType<GmCurve>();
                IEnumerable<GmSurface> surfaceGeometries = monitorWithGeometries.Item2.OfType<GmSurface>();
                IEnumerable<GmSolid> solidGeometries = monitorWithGeometries.Item2.OfType<GmSolid>();
                // Arguments are written as name, points, curves, surfaces, solids, the same order
                // in which TryParseScript reads them back.
                string script = ConvertHelper.ToStringSeparatedByComma(new object[] { monitorWithGeometries.Item1.Name }, new string[] { "name" });
                script += ScriptHelper.CreateScriptBodyFromGeometryList(pointGeometries, "points");
                script += ScriptHelper.CreateScriptBodyFromGeometryList(curveGeometries, "curves");
                script += ScriptHelper.CreateScriptBodyFromGeometryList(surfaceGeometries, "surfaces");
                script += ScriptHelper.CreateScriptBodyFromGeometryList(solidGeometries, "solids");
                return ScriptManager.CreateScript(GetType().Name, script, "");
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Expects exactly five arguments: the monitor name followed by the point, curve, surface
        /// and solid lists. A null slot means no geometry of that kind, and any other argument
        /// count returns false.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 5)
            {
                int index = 0;
                string monitorName;
                if (!ParserHelper.TryParse(args[index].ToString(), out monitorName))
                    return false;
                AmMonitor monitor;
                if (!FindHelper.TryFindEntity(monitorName, DataCenter.Instance.AmMonitors, out monitor))
                    return false;

                // A monitor whose subject kind is not available in the project's space type is
                // rejected with an error message.
                if (!AmMonitorConstants.GetAvailableMonitorSubjects(PreProject.Instance.SpaceType).Contains(monitor.SubjectType))
                {
                    RegularMessages.ErrorNotSupportedTypeInSpace(monitor.SubjectType);
                    return false;
                }

                index++;
                List<IProjectEntity> projectEntities = new List<IProjectEntity>();
                // The monitor is placed in ActiveState while the lists are filtered and cleared
                // after the last list, the same pairing of monitor and predicate that
                // startInteraction sets up.
                ActiveState.Monitor = monitor;
                if (args[index] != null)
                {
                    List<GmPoint> gmPoints;
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out gmPoints))
                        return false;
                    // Entities that fail GeometryAssignPredicate are dropped without failing the
                    // parse; only a conversion failure returns false.
                    projectEntities.AddRange(gmPoints.Where(p => AmMonitorConstants.GeometryAssignPredicate(p)));
                }
                index++;
                if (args[index] != null)
                {
                    List<GmCurve> gmCurvess;
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out gmCurvess))
                        return false;
                    projectEntities.AddRange(gmCurvess.Where(c => AmMonitorConstants.GeometryAssignPredicate(c)));
                }
                index++;
                if (args[index] != null)
                {
                    List<GmSurface> gmSurfaces;
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out gmSurfaces))
                        return false;
                    projectEntities.AddRange(gmSurfaces.Where(s => AmMonitorConstants.GeometryAssignPredicate(s)));
                }
                index++;
                if (args[index] != null)
                {
                    List<GmSolid> gmSolids;
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out gmSolids))
                        return false;
                    projectEntities.AddRange(gmSolids.Where(s => AmMonitorConstants.GeometryAssignPredicate(s)));
                }
                ActiveState.Monitor = null;
                index++;
                // For example, "m1" with points [1,2] and null for the other kinds gives (m1,
                // [point 1, point 2]), assuming both points pass the predicate.
                result = new Tuple<AmMonitor, List<IProjectEntity>>(monitor, projectEntities);
                return true;
            }
            return false;
        }

        #region Overrides
        /// <summary>
        /// The order matters: marks are cleared, the monitor and predicate are set, the selection
        /// kind is fixed, and only then is the existing geometry copied and preselected.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation,
                _monitor.SubjectType.ToString().ToLower(), $"{Localization.Commands.EnterToConfirm}, {Localization.Commands.EscapeToLeave}"));

            RaiseUnmarkedAll();
            ActiveState.Monitor = _monitor;
            ActiveState.SelectPredicate = AmMonitorConstants.GeometryAssignPredicate;
            SelectionEntityType selectionEntity = mapToSelectionEntity(_monitor.SubjectType);
            // Selection is limited to the kind that matches the monitor, and the user cannot
            // switch the selection type until the interaction ends.
            SelectionManager.Instance.SelectOnly(selectionEntity, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            Scene.ControlMode = SceneControlMode.SelectPre;
            _isAssigning = true;
            // The copy is taken before preselecting so it holds exactly what was assigned on
            // entry.
            _savedOriginGeometry = _monitor.AssignedGeometry.ToList();
            if (_monitor.AssignedGeometry.Count > 0)
            {
                // Preselecting the current geometry means Apply with no changes keeps the same
                // set. Because Apply replaces everything with the selection, deselecting an item
                // removes it from the monitor.
                foreach (GmObject geometry in _monitor.AssignedGeometry)
                    geometry.Select();
            }

            ShowPrompt(Prompt);
            StartAssigningChanged?.Invoke();

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Scripted runs use the stamp of the running script and pass scripting=true, so
        /// SendUndoSaved is not called for each step.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            Tuple<AmMonitor, List<IProjectEntity>> monitorWithGeometry = parameter as Tuple<AmMonitor, List<IProjectEntity>>;
            assignGeometryToMonitor(monitorWithGeometry.Item1, monitorWithGeometry.Item2.OfType<GmObject>(), ActiveState.StampOfScriptExecuteCommand, true);
        }

        /// <summary>
        /// Text such as "3,7" becomes ids 3 and 7; text that does not parse, or ids that FindHelper
        /// cannot resolve, leave the selection unchanged.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (!ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids))
                return;

            List<GmObject> geometryEntities = null;
            // Only the collection matching the monitor's subject is searched; any other subject
            // leaves geometryEntities null and nothing is selected.
            switch (_monitor.SubjectType)
            {
                case MonitorSubject.Point:
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmPoints, out geometryEntities))
                        return;
                    break;
                // Curve monitors pick from curves, the same as the mappings in mapToSelectionEntity
                // and getSelectedEntities.
                case MonitorSubject.Curve:
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out geometryEntities))
                        return;
                    break;
                case MonitorSubject.Surface:
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out geometryEntities))
                        return;
                    break;
                case MonitorSubject.Solid:
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSolids, out geometryEntities))
                        return;
                    break;
            }

            if (geometryEntities != null)
            {
                foreach (GmObject geometryEntity in geometryEntities)
                {
                    // Entities that fail the assign predicate are skipped; the rest get the
                    // selection state computed by SelectionManager.
                    if (AmMonitorConstants.GeometryAssignPredicate(geometryEntity))
                    {
                        bool isSelected = SelectionManager.Instance.CreateNewSelectionStatus(geometryEntity);
                        geometryEntity.SetSelected(isSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Reads DataCenter's selected collection for the subject kind, replaces the monitor's
        /// geometry with it under this command's stamp, then ends the interaction.
        /// </summary>
        public override void Apply()
        {
            IEnumerable<IProjectEntity> geometryEntities = getSelectedEntities(_monitor.SubjectType);
            assignGeometryToMonitor(_monitor, geometryEntities.OfType<GmObject>(), Stamp, false);
            Exit();
        }

        /// <summary>
        /// Leaves without writing anything, so the monitor keeps whatever geometry it had.
        /// </summary>
        public override void Escape()
        {
            Exit();
        }

        /// <summary>
        /// The summary message is skipped while scripting or when no monitor is active. For
        /// example, a saved copy of {A,B} and a final assignment of {B,C} report 1 added (C) and 1
        /// removed (A).
        /// </summary>
        public override void Exit()
        {
            if (!ActiveState.Scripting && _monitor != null)
            {
                int commonGeometries = 0;
                foreach (GmObject geometry in _monitor.AssignedGeometry)
                {
                    if (!_savedOriginGeometry.Contains(geometry))
                        commonGeometries++;
                }
                int removedGeometries = 0;
                foreach (GmObject removedGeometry in _savedOriginGeometry)
                {
                    if (!_monitor.AssignedGeometry.Contains(removedGeometry))
                        removedGeometries++;
                }
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation, _monitor.SubjectType.ToString().ToLower(), commonGeometries, removedGeometries));
            }

            // Resetting these fields lets the next DoExecute with a monitor start a fresh
            // interaction.
            ActiveState.Monitor = null;
            _monitor = null;
            _isAssigning = false;
            _savedOriginGeometry = null;
            RaiseUnmarkedAll();
            FinishAssigningChanged?.Invoke();
            base.Exit();
        }
        #endregion

        /// <summary>
        /// The monitor is saved to the stamp before its geometry is cleared, so Undo can restore
        /// the previous assignment; the whole list is then replaced, not merged.
        /// </summary>
        private void assignGeometryToMonitor(AmMonitor monitor, IEnumerable<GmObject> geometryEntities, CommandStamp stamp, bool scripting)
        {
            // Undo/Redo 저장
            if (stamp != null)
                DataCenter.Instance.AmMonitors.Save(monitor, stamp, true);
            // 이전 Geometry들 삭제
            monitor.RemoveAllGeometrySubjects(true, stamp);

            // Geometry 들 할당하기
            foreach (GmObject geometryEntity in geometryEntities)
                monitor.AddGeometrySubject(geometryEntity, true, stamp);

            // 스크립트 상황이 아닌 경우
            if (!scripting)
                SendUndoSaved(this);

            // The tuple is typed with IEnumerable so that ToScript accepts it. The script is added
            // to the history for both interactive and scripted runs, and the project is marked as
            // needing a save.
            Tuple<AmMonitor, IEnumerable<IProjectEntity>> monitorAndGeometries = new Tuple<AmMonitor, IEnumerable<IProjectEntity>>(monitor, geometryEntities);
            string script = ToScript(monitorAndGeometries);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            PreProject.Instance.NeedToSave = true;
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Maps a monitor subject to the selection filter used by startInteraction; any other
        /// subject maps to None.
        /// </summary>
        private SelectionEntityType mapToSelectionEntity(MonitorSubject monitorSubject)
        {
            switch (monitorSubject)
            {
                case MonitorSubject.Point:
                    return SelectionEntityType.Points;
                case MonitorSubject.Curve:
                    return SelectionEntityType.Curves;
                case MonitorSubject.Surface:
                    return SelectionEntityType.Surfaces;
                case MonitorSubject.Solid:
                    return SelectionEntityType.Solids;
                default:
                    return SelectionEntityType.None;
            }
        }

        /// <summary>
        /// Returns DataCenter's selected collection for the subject kind, or null for any other
        /// subject.
        /// </summary>
        private IEnumerable<IProjectEntity> getSelectedEntities(MonitorSubject monitorSubject)
        {
            switch (monitorSubject)
            {
                case MonitorSubject.Point:
                    return DataCenter.Instance.SelectedGmPoints;
                case MonitorSubject.Curve:
                    return DataCenter.Instance.SelectedGmCurves;
                case MonitorSubject.Surface:
                    return DataCenter.Instance.SelectedGmSurfaces;
                case MonitorSubject.Solid:
                    return DataCenter.Instance.SelectedGmSolids;
                default:
                    return null;
            }
        }
    }
}
