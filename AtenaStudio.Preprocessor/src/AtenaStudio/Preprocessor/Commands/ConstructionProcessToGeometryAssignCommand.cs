/*
 * Assigns geometry to a construction process, either interactively or from a script line. Calling
 * DoExecute with a process starts an interaction: selection is restricted to a single macro
 * element solid when the process is assignable to a macro element, and to geometry otherwise; the
 * current assignment is preselected and StartAssigningChanged is raised. While the interaction
 * runs, passing a process again or true applies the selection, false escapes, and a string is read
 * as a solid ID in macro mode. Apply and the script path both call
 * assignGeometryToConstructionProcess, which replaces the process's macro element or geometry
 * under a stamp, records a script line and marks the project as needing saving. Exit clears the
 * shared state and raises FinishAssigningChanged.
 */
using AtenaStudio.Preprocessor.Base;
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
    public sealed class ConstructionProcessToGeometryAssignCommand : InteractiveCommand, IScriptable
    {
        /// <summary>
        /// Sole instance, created once by the static constructor.
        /// </summary>
        private static readonly ConstructionProcessToGeometryAssignCommand _instance;
        /// <summary>
        /// Process being edited during an interaction; null before it starts and after Exit.
        /// </summary>
        private AmConstructionProcess _constructionProcess;
        /// <summary>
        /// True from the end of startInteraction until Exit; it decides whether passing a process
        /// to DoExecute starts an interaction or applies one.
        /// </summary>
        private bool _isAssigning;

        /// <summary>
        /// Raised at the end of startInteraction, after the selection rules are set and the current
        /// assignment is preselected.
        /// </summary>
        public event Action StartAssigningChanged;
        /// <summary>
        /// Raised in Exit after the state is reset and before base.Exit.
        /// </summary>
        public event Action FinishAssigningChanged;

        static ConstructionProcessToGeometryAssignCommand()
        {
            _instance = new ConstructionProcessToGeometryAssignCommand();
        }

        public static ConstructionProcessToGeometryAssignCommand Instance
        {
            get { return _instance; }
        }

        private ConstructionProcessToGeometryAssignCommand()
            : base(Localization.Commands.CPToGeometryAssignUndoRedo)
        {
            _startInformation = Localization.Commands.CPToGeometryAssignStartInfo;
            _endInformation = Localization.Commands.CPToGeometryAssignEndInfo;
        }

        /// <summary>
        /// Only macro-element processes take typed input, which matches processCommandLine's early
        /// return for all other processes.
        /// </summary>
        public string Prompt
        {
            get
            {
                if (_constructionProcess == null)
                {
                    return "";
                }

                if (_constructionProcess.AssignableToMacroElement)
                {
                    return "Macro element solid ID";
                }
                else
                {
                    return "";
                }
            }
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmConstructionProcess)
            {
                // While assigning, the selection is applied to the process stored when the
                // interaction started, not to the one passed here.
                if (!_isAssigning)
                {
                    _constructionProcess = parameter as AmConstructionProcess;
                    startInteraction();
                }
                else
                {
                    Apply();
                }
            }
            else if (parameter is Tuple<AmConstructionProcess, EntitiesGroup>)
            {
                // The script path bypasses the interaction and assigns the parsed geometry
                // directly.
                processScript(parameter);
            }
            else if (parameter is bool)
            {
                if ((bool)parameter)
                {
                    Apply();
                }
                else
                {
                    Escape();
                }
            }
            else if (parameter is string)
            {
                processCommandLine(parameter as string);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Reverts everything recorded under the stamp across these collections, then redraws
            // the scene.
            UndoAndLink(stamp,
                       DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConstructionProcesses, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                       DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
                       DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConstructionProcesses, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                       DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public string ToScript(object parameter)
        {
            // The as cast gives null for any other type, which leads to the exception below.
            var tuple = parameter as Tuple<AmConstructionProcess, EntitiesGroup>;

            if (tuple != null)
            {
                string cpName = tuple.Item1.Name;
                EntitiesGroup entityIds = tuple.Item2;

                // The process name comes first, and the geometry group's script body is appended
                // after it.
                string resultCp = ConvertHelper.ToStringSeparatedByComma(new object[] { cpName }, new string[] { "name" }, new bool[] { false });
                resultCp += ScriptHelper.CreateScriptBodyFromGeometryGroup(entityIds);
                resultCp = ScriptManager.CreateScript(GetType().Name, resultCp);

                return resultCp;
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Index 0 holds the process name; FillGeometryGroupAccordingToScriptArguments reads
            // the rest starting at index 1 and advances index as it goes.
            if (args.Length == 7)
            {
                int index = 0;
                string name;

                if (!ParserHelper.TryParse(args[index].ToString(), out name, Messaging.MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                AmConstructionProcess constructionProcess;

                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmConstructionProcesses, out constructionProcess, Messaging.MessageDisplayType.MLCenter))
                {
                    return false;
                }

                index++;

                EntitiesGroup entitiesGroup = new EntitiesGroup();
                ScriptHelper.FillGeometryGroupAccordingToScriptArguments(entitiesGroup, args, ref index);

                // A macro-element process accepts at most one solid, and it must be a
                // GmMacroElementSolid: two solids, or one plain solid, fail. A null or empty solid
                // list passes.
                if (constructionProcess.AssignableToMacroElement && entitiesGroup.Solids != null && entitiesGroup.Solids.Count > 0)
                {
                    if (entitiesGroup.Solids.Count > 1 || !(entitiesGroup.Solids[0] is GmMacroElementSolid))
                    {
                        Messaging.RegularMessages.ErrorNotTypeOf(name, typeof(GmMacroElementSolid).Name);
                        return false;
                    }
                }

                // A non-macro process rejects the line if any of the given solids is a macro
                // element solid.
                if (!constructionProcess.AssignableToMacroElement && entitiesGroup.Solids != null)
                {
                    if (entitiesGroup.Solids.Any(s => s is GmMacroElementSolid))
                    {
                        Messaging.RegularMessages.ErrorNotTypeOf(name, typeof(GmSolid).Name);
                        return false;
                    }
                }

                index++;

                result = new Tuple<AmConstructionProcess, EntitiesGroup>(constructionProcess, entitiesGroup);
                return true;
            }

            return false;
        }

        protected override void startInteraction()
        {
            base.startInteraction();

            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(_startInformation, _constructionProcess.Id, $"{Localization.Commands.EnterToConfirm}, {Localization.Commands.EscapeToLeave}"));

            // Existing markings are cleared before the current assignment is preselected below.
            RaiseUnmarkedAll();

            if (_constructionProcess.AssignableToMacroElement)
            {
                // Macro mode allows picking only one solid, and the selection type is locked to
                // solids.
                ActiveState.SelectPredicate = GmObjectConstants.Solid_MacroElementPredicate;
                SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids, true);
                SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            }
            else
            {
                ActiveState.SelectPredicate = GmObjectConstants.ConstructionProcessToGeometryAssignPredicate;
                SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
                SelectionManager.Instance.SelectOnlyGeometry();
                SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
            }

            // Scene control is turned off while geometry is being picked.
            AtenaStudio.Graphics.Scene.ControlMode = AtenaStudio.Graphics.SceneControlMode.None;
            _isAssigning = true;

            // The process's current macro element or geometry is preselected, so it appears
            // selected when the interaction starts.
            if (_constructionProcess.AssignableToMacroElement)
            {
                if (_constructionProcess.MacroElement != null)
                {
                    _constructionProcess.MacroElement.Select();
                }
            }
            else
            {
                foreach (var geometryObject in _constructionProcess.Geometry)
                {
                    geometryObject.Select();
                }
            }

            ShowPrompt(Prompt);
            StartAssigningChanged?.Invoke();
            RaiseForceToRedraw();
        }

        protected override void processScript<T>(T parameter)
        {
            var tuple = parameter as Tuple<AmConstructionProcess, EntitiesGroup>;
            // Passing true for scripting skips SendUndoSaved; the changes are recorded under the
            // script execution stamp.
            assignGeometryToConstructionProcess(tuple.Item1, tuple.Item2.AllGeometry, Settings.ActiveState.StampOfScriptExecuteCommand, true);
        }

        protected override void processCommandLine(string text)
        {
            // Typed text is ignored unless the process takes a macro element.
            if (!_constructionProcess.AssignableToMacroElement)
            {
                return;
            }

            int id;

            if (!ParserHelper.TryParse(text, out id, Messaging.MessageDisplayType.MLCenter, true))
            {
                return;
            }

            GmSolid solid;

            if (!FindHelper.TryFindEntity(id, DataCenter.Instance.GmSolids, out solid, Messaging.MessageDisplayType.MLCenter, false))
            {
                return;
            }

            // Only macro element solids are toggled; any other solid found by the ID is left
            // unchanged.
            if (solid is GmMacroElementSolid)
            {
                bool selectionStatus = SelectionManager.Instance.CreateNewSelectionStatus(solid);
                solid.SetSelected(selectionStatus);
            }
        }

        public override void Apply()
        {
            // Assigns whatever is selected at this moment, under the command's own Stamp, and then
            // ends the interaction.
            assignGeometryToConstructionProcess(_constructionProcess, DataCenter.Instance.SelectedGmObjects, Stamp, false);
            Exit();
        }

        public override void Escape() => Exit();

        public override void Exit()
        {
            // The end message is shown only outside scripting and only when a process is set, with
            // the macro element ID or 0 when there is none.
            if (!Settings.ActiveState.Scripting && _constructionProcess != null)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation, _constructionProcess.Id, _constructionProcess.MacroElement != null ? _constructionProcess.MacroElement.Id : 0));
            }

            // Resetting both fields means the next DoExecute with a process starts a new
            // interaction.
            _constructionProcess = null;
            _isAssigning = false;
            RaiseUnmarkedAll();

            FinishAssigningChanged?.Invoke();
            base.Exit();
        }

        private void assignGeometryToConstructionProcess(AmConstructionProcess constructionProcess, IEnumerable<GmObject> geometry, CommandStamp stamp, bool scripting)
        {
            // The process is saved under the stamp before any change, so undo can restore its
            // earlier state; without a stamp nothing is saved.
            if (stamp != null)
            {
                DataCenter.Instance.AmConstructionProcesses.Save(constructionProcess, stamp, true);
            }

            if (constructionProcess.AssignableToMacroElement)
            {
                // The old macro element is cleared first, so if the geometry holds no macro
                // element solid the process ends with none. Only the first solid found is looked
                // at.
                constructionProcess.SetMacroElement(null, true, false, stamp);

                var solid = geometry.OfType<GmSolid>().FirstOrDefault();

                if (solid != null)
                {
                    if (solid is GmMacroElementSolid solidMacroElement)
                    {
                        constructionProcess.SetMacroElement(solidMacroElement, true, true, stamp);
                    }
                }
            }
            else
            {
                // The geometry is replaced, not merged: all of it is removed, then the given
                // geometry is added, so an empty selection leaves the process with no geometry.
                constructionProcess.RemoveAllGeometry(true, stamp);
                constructionProcess.AddGeometry(geometry, true, stamp);
            }

            // Only the interactive path sends the undo notification here.
            if (!scripting)
            {
                SendUndoSaved(this);
            }

            // The script line is built from the geometry just assigned, so replaying it reproduces
            // this assignment.
            var script = ToScript(new Tuple<AmConstructionProcess, EntitiesGroup>(constructionProcess, new EntitiesGroup(geometry)));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            PreProject.Instance.NeedToSave = true;
            RaiseForceToRedraw();
        }
    }
}
