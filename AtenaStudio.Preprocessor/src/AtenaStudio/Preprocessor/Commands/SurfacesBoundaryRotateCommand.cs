/*
 * Rotates the boundary of chosen surfaces by a shift count, either interactively or from a script,
 * and records each run as a script line. In interactive use, typed surface ids select surfaces,
 * and an empty line applies the rotation to the current selection under a new stamp. A shift and
 * surface tuple runs straight through under the executing script's stamp, then exits. Both paths
 * meet in rotateSurfacesBoundary, which also writes the script history. ToScript and
 * TryParseScript keep the same argument order, so a recorded line parses back into the tuple.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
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
    public sealed class SurfacesBoundaryRotateCommand : CADCommand, IScriptable
    {
        private static readonly SurfacesBoundaryRotateCommand _instance;

        static SurfacesBoundaryRotateCommand()
        {
            _instance = new SurfacesBoundaryRotateCommand();
        }
        public static SurfacesBoundaryRotateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private readonly string _selectSurfacesPrompt = Localization.Commands.SurfacesSeparatedByComma;
        /// <summary>
        /// Running total for the current interactive session: reset in startInteraction, increased
        /// by each Apply, and reported by Exit. The script path never changes it.
        /// </summary>
        private int _rotatesSurfacesCount;

        /// <summary>
        /// Apply reads this on every call, so a change between two confirmations affects only later
        /// ones. Script runs carry their own shift and ignore it.
        /// </summary>
        public int RotationShift = 1;

        private SurfacesBoundaryRotateCommand()
            : base(Localization.Commands.SurfacesBoundaryRotateUndoRedo)
        {
            _startInformation = Localization.Commands.SurfacesBoundaryRotateStartInfo;
            _endInformation = Localization.Commands.SurfacesBoundaryRotateEndInfo;
        }

        #region Public methods
        /// <summary>
        /// The parameter type picks the path: null starts interaction, a string is command-line
        /// input, and the tuple built by TryParseScript is a script replay. Any other type throws.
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
            else if (parameter is Tuple<int, List<GmSurface>>)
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

            rotateSurfacesBoundary(surfaces, RotationShift, Stamp);
            _rotatesSurfacesCount += surfaces.Count;
            // SendUndoSaved is called only when at least one surface was rotated.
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
            // With nothing selected, Escape ends the command. Otherwise it only clears marks and
            // redraws, and the command stays active.
            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
            {
                Exit();
                return;
            }

            // The flag is set only for the duration of RaiseUnmarkedAll and cleared right after
            // it.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;
            RaiseForceToRedraw();
        }

        public override void Exit()
        {
            // The summary with the count is shown only outside scripting, which matches the script
            // path skipping startInteraction's start message.
            if (!Settings.ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation, _rotatesSurfacesCount));
            }
            base.Exit();
        }
        #endregion

        #region Private methods
        protected override void startInteraction()
        {
            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(_startInformation,
                string.Format("{0}, {1}", Localization.Commands.EnterToConfirm, Localization.Commands.EscapeToLeave)));

            // Limits picking to surfaces and locks the entity type, so the user cannot switch
            // picking away from surfaces while the command runs.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            _rotatesSurfacesCount = 0;
            ShowPrompt(_selectSurfacesPrompt);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfacesBoundaryRotate);
            PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmSurface);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        protected override void processCommandLine(string text)
        {
            // An empty line is the Enter confirmation. It applies to the current selection instead
            // of parsing ids.
            if (string.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }

            // Typed ids replace the selection rather than add to it, and nothing is rotated until
            // an empty line calls Apply. If parsing or lookup fails, the selection stays cleared.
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
            // DoExecute has already checked the type. The stamp comes from the running script
            // command rather than from NewStamp, and no SendUndoSaved is issued here.
            var tuple = parameter as Tuple<int, List<GmSurface>>;
            CommandStamp stamp = Settings.ActiveState.StampOfScriptExecuteCommand;
            List<GmSurface> surfaces = tuple.Item2;

            rotateSurfacesBoundary(surfaces, tuple.Item1, stamp);

            // A script replay is one run, so the command exits at once.
            Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Every geometry collection and the layers are passed, so anything recorded under the
            // stamp in any of them is restored.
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
            if (parameter is Tuple<int, List<GmSurface>>)
            {
                Tuple<int, List<GmSurface>> tuple = parameter as Tuple<int, List<GmSurface>>;
                int rotationShift = tuple.Item1;
                List<GmSurface> surfaces = tuple.Item2;
                // The shift is written first, for example rotationShift 2, and the surfaces list
                // follows. This is the order TryParseScript reads back.
                string strArgs = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { rotationShift.ToString() }, new string[] { "rotationShift" }, new bool[] { false });
                string strSurfaces = ScriptHelper.CreateScriptBodyFromGeometryList(surfaces, "surfaces", true);
                strArgs += strSurfaces;
                return ScriptManager.CreateScript(GetType().Name, strArgs, "");
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly two arguments are accepted: args[0] must parse as the integer shift and
            // args[1] must convert to a surface list. Any failure leaves result null and returns
            // false.
            if (args.Length == 2)
            {
                int rotationShift;
                if (!ParserHelper.TryParse(args[0].ToString(), out rotationShift, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
                {
                    return false;
                }

                List<GmSurface> surfaces;

                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[1], out surfaces))
                {
                    return false;
                }

                result = new Tuple<int, List<GmSurface>>(rotationShift, surfaces);
                return true;
            }

            return false;
        }

        private void rotateSurfacesBoundary(List<GmSurface> surfaces, int rotationShift, CommandStamp stamp)
        {
            // Every surface gets the same shift and stamp.
            foreach (GmSurface surface in surfaces)
            {
                surface.RotateBoundary(rotationShift, stamp);
            }

            // The script line is recorded after the surfaces change, for both interactive and
            // scripted runs.
            string script = ToScript(new Tuple<int, List<GmSurface>>(rotationShift, surfaces));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
        #endregion
    }
}
