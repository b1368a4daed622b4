/*
 * Flips the normal of chosen surfaces, interactively or from a script, and records each change as
 * a script line. In interactive use, typed surface ids replace the selection, and an empty line
 * applies the change to all selected surfaces under a new stamp. A plain list of surfaces runs
 * directly under the executing script's stamp and then exits. Both paths go through changeNormals,
 * which passes the whole list to TopologyModifier in one call and then appends the ToScript text
 * to the history.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class SurfacesNormalChangeCommand : CADCommand, IScriptable
    {
        private static readonly SurfacesNormalChangeCommand _instance;

        static SurfacesNormalChangeCommand()
        {
            _instance = new SurfacesNormalChangeCommand();
        }
        public static SurfacesNormalChangeCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private readonly string _selectSurfacesPrompt = Localization.Commands.SurfacesSeparatedByComma;
        /// <summary>
        /// Counts surfaces changed since startInteraction reset it. Each Apply adds to it, and Exit
        /// shows it; script runs leave it alone.
        /// </summary>
        private int _normalsChangedCount;

        private SurfacesNormalChangeCommand()
            : base(Localization.Commands.SurfacesNormalChangeUndoRedo)
        {
            _startInformation = Localization.Commands.SurfacesNormalChangeStartInfo;
            _endInformation = Localization.Commands.SurfacesNormalChangeEndInfo;
        }

        #region Public methods
        /// <summary>
        /// Null starts interaction, a string is command-line input, and a surface list, as
        /// TryParseScript produces, is a script replay. Other types throw.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is List<GmSurface>)
            {
                processScript(parameter);
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        public override void Apply()
        {
            base.Apply();
            NewStamp();
            List<GmSurface> surfaces = DataCenter.Instance.SelectedGmSurfaces.ToList();
            changeNormals(surfaces, Stamp);
            _normalsChangedCount += surfaces.Count;
            // Only a run that changed at least one surface calls SendUndoSaved.
            if (surfaces.Count > 0)
            {
                SendUndoSaved(this);
            }

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        public override void Escape()
        {
            // Exits only when no surface is selected. Otherwise it clears marks, redraws, and
            // keeps the command running.
            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
            {
                Exit();
                return;
            }

            // The flag covers only the RaiseUnmarkedAll call and is reset immediately after.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;
            RaiseForceToRedraw();
        }

        public override void Exit()
        {
            // The end message appears only outside scripting.
            if (!Settings.ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation, _normalsChangedCount));
            }
            base.Exit();
        }
        #endregion

        #region Private methods
        protected override void startInteraction()
        {
            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(_startInformation, string.Format("{0}, {1}",
                Localization.Commands.EnterToConfirm, Localization.Commands.EscapeToLeave)));

            // Picking is fixed to surfaces and the entity type is locked for the life of the
            // command.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            _normalsChangedCount = 0;
            ShowPrompt(_selectSurfacesPrompt);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfacesNormalChange);
            PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmSurface);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        protected override void processCommandLine(string text)
        {
            // An empty line confirms and applies to the current selection.
            if (string.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }

            // Ids replace the previous selection and are only selected here; a later empty line
            // applies them. A failed parse or lookup leaves nothing selected.
            RaiseUnselectAll();
            int[] ids;

            if (ParserHelper.TryParseArraySeparatedByComma(text, out ids, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
            {
                List<GmSurface> surfaces;

                if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out surfaces, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    foreach (GmSurface item in surfaces)
                    {
                        item.Select();
                    }
                }
            }

            RaiseForceToRedraw();
        }

        protected override void processScript<T>(T parameter)
        {
            // The list type was checked in DoExecute. The script command's stamp is used instead
            // of a new one, and no SendUndoSaved follows.
            var surfaces = parameter as List<GmSurface>;
            CommandStamp stamp = Settings.ActiveState.StampOfScriptExecuteCommand;

            changeNormals(surfaces, stamp);

            Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Restores whatever the stamp recorded across all geometry collections and layers.
            UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            // Reapplies over the same collections Undo restores.
            RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public string ToScript(object parameter)
        {
            if (parameter is List<GmSurface>)
            {
                // The body holds only the surface list named surfaces, matching the single
                // argument TryParseScript expects.
                string body = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as List<GmSurface>, "surfaces");
                return ScriptManager.CreateScript(GetType().Name, body, "");
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any count other than one argument, or an argument that does not convert to surfaces,
            // returns false with result null.
            if (args.Length == 1)
            {
                List<GmSurface> surfaces;

                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[0], out surfaces))
                {
                    return false;
                }

                result = surfaces;
                return true;
            }

            return false;
        }

        private void changeNormals(List<GmSurface> surfaces, CommandStamp stamp)
        {
            // The whole list goes to TopologyModifier in one call with a single stamp, and the
            // script is built from the same list afterwards.
            TopologyModifier.ChangeSurfacesNormal(surfaces, stamp, true);
            string script = ToScript(surfaces);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
        #endregion
    }
}
