/*
 * Lets the user or a script replace the whole set of points, curves, surfaces or solids attached
 * to one boundary condition. Interactively, a first DoExecute with a condition calls
 * startInteraction, which limits picking to the geometry kind matching the condition's subject and
 * pre-selects what is already assigned; Apply then commits the selection, and Escape or Exit ends
 * the session. Scripts pass through TryParseScript, which builds a condition-and-geometry tuple
 * that DoExecute hands to processScript. Both paths commit through assignGeometryToCondition,
 * which relinks the geometry, records undo data and a script line. Session state lives in the
 * singleton's fields and in ActiveState.BoundaryCondition, which the selection predicate reads.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    /// <summary>
    /// Only one instance exists, so its fields hold the state of at most one assignment session at
    /// a time.
    /// </summary>
    public sealed class BoundaryConditionToGeometryAssignCommand : InteractiveCommand, IScriptable
    {
        #region Singleton
        private static readonly BoundaryConditionToGeometryAssignCommand _instance;
        #endregion

        /// <summary>
        /// The condition being edited; set when a session starts, read by Prompt, Apply and
        /// processCommandLine, and set to null again in Exit.
        /// </summary>
        private AmCondition _condition;
        /// <summary>
        /// True from startInteraction until Exit; it decides whether an AmCondition passed to
        /// DoExecute starts a session or applies the current one.
        /// </summary>
        private bool _isAssigning = false;
        /// <summary>
        /// Copy of the condition's assigned geometry taken at session start, so Exit can count what
        /// was added and removed.
        /// </summary>
        private List<GmObject> _savedOriginGeometry;

        #region Event
        // Occurred when the command has just started to process
        public event Action StartAssigningChanged;

        // Occurred when the command has just finished to process
        public event Action FinishAssigningChanged;
        #endregion

        #region Properties
        public static BoundaryConditionToGeometryAssignCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructor
        static BoundaryConditionToGeometryAssignCommand()
        {
            _instance = new BoundaryConditionToGeometryAssignCommand();
        }

        /// <summary>
        /// The base receives the undo/redo label; the two information strings are format templates
        /// filled in by startInteraction and Exit.
        /// </summary>
        private BoundaryConditionToGeometryAssignCommand() :
            base(Commands.ConditionToGeometryAssignUndoRedo)
        {
            _startInformation = Commands.ConditionToGeometryAssignStartInformation;
            _endInformation = Commands.ConditionToGeometryAssignEndInformation;
        }
        #endregion

        /// <summary>
        /// Reinforcement conditions reuse the curve prompt because they are assigned to curves.
        /// Reads _condition, so it is only valid while a condition is set.
        /// </summary>
        public string Prompt
        {
            get
            {
                switch (_condition.SubjectType)
                {
                    case ConditionSubject.Point:
                        return Commands.PointsSeparatedByComma;
                    case ConditionSubject.Curve:
                        return Commands.CurvesSeparatedByComma;
                    case ConditionSubject.Surface:
                        return Commands.SurfacesSeparatedByComma;
                    case ConditionSubject.Solid:
                        return Commands.SolidsSeparatedByComma;
                    case ConditionSubject.Reinforcement:
                        return Commands.ReinfCurvesSeparatedByComma;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Routes by parameter type: an AmCondition starts or applies a session, the tuple from
        /// TryParseScript runs the script path, true applies, false escapes, and a string is read
        /// as an id list. Any other type does nothing.
        /// </summary>
        protected sealed override void DoExecute(object parameter)
        {
            if (parameter is AmCondition)
            {
                // During a session, a second AmCondition is not stored: Apply commits to the
                // condition saved by the first call, whichever condition is passed now.
                if (_isAssigning == false)
                {
                    _condition = parameter as AmCondition;
                    startInteraction();
                }
                else
                {
                    Apply();
                }
            }
            else if (parameter is Tuple<AmCondition, List<IProjectEntity>>)
                processScript<object>(parameter);
            else if (parameter is bool)
            {
                bool value = (bool)parameter;

                if (value == true)
                    Apply();
                else
                    Escape();
            }
            else if (parameter is string)
                processCommandLine(parameter as string);
        }

        /// <summary>
        /// Every data collection the assignment can touch is passed, so the stamp can restore
        /// geometry, conditions and related data together before the scene is redrawn.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.GmPoints,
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
        /// Mirrors Undo with the same collection list; the two lists must stay in step, or undo and
        /// redo would restore different data.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.GmPoints,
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
        /// Only a Tuple&lt;AmCondition, IEnumerable&lt;IProjectEntity&gt;&gt; produces a script,
        /// which is the type assignGeometryToCondition builds; any other parameter yields an empty
        /// string.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmCondition, IEnumerable<IProjectEntity>>)
            {
                Tuple<AmCondition, IEnumerable<IProjectEntity>> conditionAndGeometry = parameter as Tuple<AmCondition, IEnumerable<IProjectEntity>>;

                var points = conditionAndGeometry.Item2.OfType<GmPoint>();
                var curves = conditionAndGeometry.Item2.OfType<GmCurve>();
                var surfaces = conditionAndGeometry.Item2.OfType<GmSurface>();
                var solids = conditionAndGeometry.Item2.OfType<GmSolid>();

                // The script fields are written in the order name, points, curves, surfaces,
                // solids, which matches the argument positions TryParseScript reads.
                string script = ConvertHelper.ToStringSeparatedByComma<object>(new object[] { conditionAndGeometry.Item1.Name }, new string[] { "name" }, new bool[1], true, -1, null);
                script += ScriptHelper.CreateScriptBodyFromGeometryList(points, "points");
                script += ScriptHelper.CreateScriptBodyFromGeometryList(curves, "curves");
                script += ScriptHelper.CreateScriptBodyFromGeometryList(surfaces, "surfaces");
                script += ScriptHelper.CreateScriptBodyFromGeometryList(solids, "solids");

                return ScriptManager.CreateScript(GetType().Name, script, "");
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Expects exactly five arguments: condition name, then points, curves, surfaces and
        /// solids; a null slot means that kind was not given. Parsing fails on a wrong count, an
        /// unparsable name, an unknown condition, or a subject not available in the project's space
        /// type. A kind that does not match the subject is reported but does not fail the parse.
        /// Example: a curve condition given points and curves reports an error for the points and
        /// keeps the curves.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 5)
                return false;

            int index = 0;
            if (!ParserHelper.TryParse(args[index].ToString(), out string name))
                return false;

            if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmConditions, out AmCondition condition))
                return false;

            // Moves to the points slot at index 1.
            index++;
            if (AmConditionConstants.GetAvailableConditionSubjects(PreProject.Instance.SpaceType).Contains(condition.SubjectType) == false)
            {
                RegularMessages.ErrorNotSupportedTypeInSpace(condition.SubjectType);
                return false;
            }

            var listAllPossible = new List<IProjectEntity>();
            // GeometryAssignPredicate checks entities against ActiveState.BoundaryCondition, so it
            // must point at this condition while the lists are filtered; it is reset to null after
            // the solids.
            ActiveState.BoundaryCondition = condition;    // Change ActiveState for select predicate

            // Points
            if (args[index] != null)
            {
                if (condition.SubjectType != ConditionSubject.Point)
                    RegularMessages.ErrorCannotAssign(condition.Name, "points", MessageDisplayType.MLCenter);
                else
                {
                    // If the conversion fails, this slot adds nothing, and entities rejected by
                    // the predicate are dropped without a message.
                    if (ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmPoint> points))
                        listAllPossible.AddRange(points.Where(p => AmConditionConstants.GeometryAssignPredicate(p) == true));
                }
            }

            // Curves
            index++;
            if (args[index] != null)
            {
                // Reinforcement conditions are assigned to curves as well.
                if (!(condition.SubjectType == ConditionSubject.Curve ||
                      condition.SubjectType == ConditionSubject.Reinforcement))
                    RegularMessages.ErrorCannotAssign(condition.Name, "curves", MessageDisplayType.MLCenter);
                else
                {
                    if (ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmCurve> curves))
                        listAllPossible.AddRange(curves.Where(p => AmConditionConstants.GeometryAssignPredicate(p) == true));
                }
            }

            // Surfaces
            index++;
            if (args[index] != null)
            {
                if (condition.SubjectType != ConditionSubject.Surface)
                    RegularMessages.ErrorCannotAssign(condition.Name, "surfaces", MessageDisplayType.MLCenter);
                else
                {
                    if (ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmSurface> surfaces))
                        listAllPossible.AddRange(surfaces.Where(p => AmConditionConstants.GeometryAssignPredicate(p) == true));
                }
            }

            // Solids
            index++;
            if (args[index] != null)
            {
                if (condition.SubjectType != ConditionSubject.Solid)
                    RegularMessages.ErrorCannotAssign(condition.Name, "solids", MessageDisplayType.MLCenter);
                else
                {
                    if (ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmSolid> solids))
                        listAllPossible.AddRange(solids.Where(p => AmConditionConstants.GeometryAssignPredicate(p) == true));
                }
            }
            ActiveState.BoundaryCondition = null;   // Restore ActiveState

            index++;
            // Its type is the tuple DoExecute recognises and sends to processScript.
            result = new Tuple<AmCondition, List<IProjectEntity>>(condition, listAllPossible);
            return true;
        }

        /// <summary>
        /// Commits using the script-execution stamp and scripting=true, so
        /// assignGeometryToCondition does not call SendUndoSaved itself.
        /// </summary>
        protected sealed override void processScript<T>(T parameter)
        {
            var conditionAndGeometry = parameter as Tuple<AmCondition, List<IProjectEntity>>;
            assignGeometryToCondition(conditionAndGeometry.Item1, conditionAndGeometry.Item2.OfType<GmObject>(), ActiveState.StampOfScriptExecuteCommand, true);
            Exit();
        }

        /// <summary>
        /// Takes the current selection of the geometry kind matching the condition's subject and
        /// commits it with this command's stamp. The condition's geometry is replaced, not
        /// extended.
        /// </summary>
        public override void Apply()
        {
            var list = getSelectedEntities(_condition.SubjectType);
            assignGeometryToCondition(_condition, list.OfType<GmObject>(), Stamp, false);
            Exit();
        }

        public override void Escape()
        {
            Exit();
        }

        /// <summary>
        /// The base exit runs first. When ActiveState.Scripting is set, everything below is
        /// skipped: the report, the reset of _isAssigning, the finish event and the slave-contact
        /// step.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            if (ActiveState.Scripting == true)
                return;

            if (_condition != null)
            {
                // Count the number of assigned elements
                int entitiesAdded = 0;
                // Example: saved {A, B} and now {B, C} gives one added (C); the next loop gives
                // one removed (A). Both loops use list Contains, so the cost grows with the
                // product of the two sizes.
                foreach (var entity in _condition.AssignedGeometry)
                {
                    if (!_savedOriginGeometry.Contains(entity))
                        entitiesAdded++;
                }

                // Count the number of unassigned elements
                int entitiesRemoved = 0;
                foreach (var entity in _savedOriginGeometry)
                {
                    if (!_condition.AssignedGeometry.Contains(entity))
                        entitiesRemoved++;
                }

                // Message 
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation,
                                                                                _condition.SubjectType.ToString().ToLower(),
                                                                                entitiesAdded,
                                                                                entitiesRemoved));
            }

            // Set flag to false because I am no longer processing the command
            _isAssigning = false;

            // Clears marks and tells listeners the session ended, after the flag is reset, so
            // handlers see the command as idle.
            RaiseUnmarkedAll();
            FinishAssigningChanged?.Invoke();

            // Create the slave counterpart of a master contact
            if (_condition != null &&
                _condition.Id > 0 &&
                _condition is AmFixedContact)
            {
                var fixedContact = _condition as AmFixedContact;
                if (fixedContact.TypeOfCondition == BcMasterSlave.Master)
                {
                    // The field is cleared before the create command runs, so this command no
                    // longer refers to the master during or after that call.
                    _condition = null;

                    // Cloned without links, so the slave starts with no assigned geometry; it
                    // becomes a slave, gets an automatic name, and is created in the master's load
                    // case.
                    var slaveContact = fixedContact.CreateClone(Base.CloneTypes.WithoutLinks) as AmFixedContact;
                    slaveContact.TypeOfCondition = BcMasterSlave.Slave;
                    slaveContact.Name = slaveContact.GetAutomaticName();

                    BoundaryConditionCreateCommand.Instance.Execute(new Tuple<AmCondition, AmLoadCase>(slaveContact, fixedContact.LoadCase));
                }
            }
            else
                _condition = null;
        }

        /// <summary>
        /// Order matters: the condition and the predicate are placed in ActiveState before
        /// selection starts, so picking is filtered against this condition. Focus and selection are
        /// cleared before the previously assigned geometry is selected again. The snapshot is taken
        /// while the condition still holds its original geometry.
        /// </summary>
        protected sealed override void startInteraction()
        {
            base.startInteraction();

            // Message for start Geometry Assign command
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation,
                                                                              _condition.SubjectType.ToString().ToLower(),
                                                                              $"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}"));

            // Set flag to true becausee I am processing the command
            _isAssigning = true;

            // Read by GeometryAssignPredicate; it is cleared again in assignGeometryToCondition
            // after a commit.
            ActiveState.BoundaryCondition = _condition;

            ActiveState.SelectPredicate = AmConditionConstants.GeometryAssignPredicate;

            SelectionEntityType selectionOption = mapToSelectionEntity(_condition.SubjectType);

            // Unfocus and unselect all
            DataCenter.Instance.UnfocusAll();
            DataCenter.Instance.UnselectAll();

            //Get only the visible and selectable geometry entities 
            SelectionManager.Instance.SelectOnly(selectionOption, invokeUpdate: true);
            // Locks the selection entity type so the user cannot switch to another geometry kind
            // mid-session.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            Scene.ControlMode = SceneControlMode.SelectPre;

            // Save gm object into a list
            _savedOriginGeometry = _condition.AssignedGeometry.ToList();

            // Select all geometry that was assigned to the condition before
            if (_condition.AssignedGeometry.Count > 0)
            {
                foreach (var entity in _condition.AssignedGeometry)
                    entity.Select();
            }

            // Prompt User
            ShowPrompt(Prompt);

            StartAssigningChanged?.Invoke();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Reads comma-separated ids and looks them up in the collection matching the subject; for
        /// example "3,7" on a curve or reinforcement condition looks up curves 3 and 7. A parse or
        /// lookup failure returns quietly and leaves the selection unchanged. Entities that pass
        /// the predicate get the selection status returned by SelectionManager.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (ParserHelper.TryParseArraySeparatedByComma<int>(text, out int[] idList) == false)
                return;

            List<GmObject> entities = null;
            // An unlisted subject leaves entities null, so nothing is selected.
            switch (_condition.SubjectType)
            {
                case ConditionSubject.Point:
                    if (FindHelper.TryFindEntities(idList, DataCenter.Instance.GmPoints, out entities) == false)
                        return;
                    break;

                case ConditionSubject.Curve:
                case ConditionSubject.Reinforcement:
                    if (FindHelper.TryFindEntities(idList, DataCenter.Instance.GmCurves, out entities) == false)
                        return;
                    break;

                case ConditionSubject.Surface:
                    if (FindHelper.TryFindEntities(idList, DataCenter.Instance.GmSurfaces, out entities) == false)
                        return;
                    break;

                case ConditionSubject.Solid:
                    if (FindHelper.TryFindEntities(idList, DataCenter.Instance.GmSolids, out entities) == false)
                        return;
                    break;

                default:
                    break;
            }

            // Select condition
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    if (AmConditionConstants.GeometryAssignPredicate(entity) == true)
                    {
                        bool appliedSelection = SelectionManager.Instance.CreateNewSelectionStatus(entity);
                        entity.SetSelected(appliedSelection);
                    }
                }
                RaiseForceToRedraw();
            }
        }

        /// <summary>
        /// Replaces the condition's geometry: the condition is first saved into the stamp when one
        /// is given, then all old links are removed and each new entity is added with
        /// cross-linking, so both the condition and the geometry are updated. The new assignment is
        /// always added to the script history, in both interactive and script use.
        /// </summary>
        private void assignGeometryToCondition(AmCondition condition, IEnumerable<GmObject> geometryEntities, CommandStamp stamp, bool scripting)
        {
            if (stamp != null)
                DataCenter.Instance.AmConditions.Save(condition, stamp);

            // Remove old geometry 
            condition.RemoveAllGeometrySubjects(crossLink: true, stamp: stamp);

            foreach (var entity in geometryEntities)
                entity.AddCondition(condition, crossLink: true, stamp: stamp);

            // Only the interactive path signals that undo data was saved here.
            if (scripting == false)
                SendUndoSaved(this);

            var result = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(condition, geometryEntities);
            string script = ToScript(result);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // Cleared after the relinking, so later saves of geometry data do not run the
            // condition predicate.
            ActiveState.BoundaryCondition = null;    // To ensure that the predicate for GmObjects is not validated while saving their data

            // Set flag to true because the project was modified
            PreProject.Instance.NeedToSave = true;

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Reinforcement maps to curves; an unlisted subject maps to None.
        /// </summary>
        private SelectionEntityType mapToSelectionEntity(ConditionSubject conditionSubject)
        {
            switch (conditionSubject)
            {
                case ConditionSubject.Point:
                    return SelectionEntityType.Points;

                case ConditionSubject.Curve:
                case ConditionSubject.Reinforcement:
                    return SelectionEntityType.Curves;

                case ConditionSubject.Surface:
                    return SelectionEntityType.Surfaces;

                case ConditionSubject.Solid:
                    return SelectionEntityType.Solids;

                default:
                    return SelectionEntityType.None;
            }
        }

        /// <summary>
        /// Returns the current selection of the kind matching the subject, or null for an unlisted
        /// subject.
        /// </summary>
        private IEnumerable<IProjectEntity> getSelectedEntities(ConditionSubject conditionSubject)
        {
            switch (conditionSubject)
            {
                case ConditionSubject.Point:
                    return DataCenter.Instance.SelectedGmPoints;

                case ConditionSubject.Curve:
                case ConditionSubject.Reinforcement:
                    return DataCenter.Instance.SelectedGmCurves;

                case ConditionSubject.Surface:
                    return DataCenter.Instance.SelectedGmSurfaces;

                case ConditionSubject.Solid:
                    return DataCenter.Instance.SelectedGmSolids;

                default:
                    return null;
            }
        }
    }
}
