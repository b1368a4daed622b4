/*
 * Command lifecycle for making the selected 2D interfaces extrudable: Apply, Escape, Exit, undo
 * and redo, and conversion to and from scripts. Apply reads the current interface selection and
 * opens a new stamp. It then runs the shared makeExtrudable step, adds to the running counters and
 * posts a summary before signalling undo and redraw. Exit reports the totals gathered since
 * startInteraction. ToScript and TryParseScript agree on one form, a single list of interfaces,
 * which is also the form DoExecute routes to script execution.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
    #region Main body

    public sealed partial class Interfaces2dExtrudableMakeCommand : CADCommand
    {
        #region Public methods

        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Runs the modification on whatever interfaces are selected when Enter confirms. The
        /// counters keep growing across repeated applies within one interaction.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            IEnumerable<GmInterface2d> interfaces2d = DataCenter.Instance.SelectedGmInterfaces2d;
            int count = interfaces2d.Count();

            // Returning here, before NewStamp, means an empty selection creates no stamp and sends
            // no undo entry.
            if (count == 0)
            {
                return;
            }

            NewStamp();

            List<GmInterface2d> fixedGmObjects, unfixedGmObjects, alreadyExtrudableGmObjects;
            makeExtrudable(interfaces2d, Stamp, out fixedGmObjects, out unfixedGmObjects, out alreadyExtrudableGmObjects);

            StringBuilder resultMessage = new StringBuilder();

            // Each list is null-checked separately, and an empty list contributes no text and adds
            // zero to its counter.
            if (fixedGmObjects != null)
            {
                _fixedCount += fixedGmObjects.Count;
                addTextToResultMessage(resultMessage, fixedGmObjects, "Fixed");
            }

            if (unfixedGmObjects != null)
            {
                _unfixedCount += unfixedGmObjects.Count;
                addTextToResultMessage(resultMessage, unfixedGmObjects, "Unfixed");
            }

            if (alreadyExtrudableGmObjects != null)
            {
                _alreadyExtrudableCount += alreadyExtrudableGmObjects.Count;
                addTextToResultMessage(resultMessage, alreadyExtrudableGmObjects, "Already extrudable");
            }

            string resultMessageString = resultMessage.ToString();
            // The message is empty only when all three lists were null or empty.
            if (!string.IsNullOrEmpty(resultMessageString))
            {
                MessageCenter.Instance.InfoMessage(resultMessageString);
            }
            else
            {
                MessageCenter.Instance.InfoMessage("Nothing was done");
            }

            // Undo is saved after the message, and the marks are then cleared so the next
            // selection starts fresh.
            SendUndoSaved(this);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        public override void Escape()
        {
            // With nothing selected, Escape leaves the command; otherwise it only clears the
            // selection and keeps the command active.
            int count = DataCenter.Instance.SelectedGmObjects.Count();
            if (count == 0)
            {
                Exit();
            }
            else
            {
                ShowPrompt(_selectInterfaces2dPrompt);

                // The flag is set only for the duration of RaiseUnmarkedAll and reset right after,
                // so clearing the marks does not go through ReactOnSelectionChange.
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll();
                DontReactOnSelectionChange = false;

                RaiseWasEscaped();
                RaiseForceToRedraw();
            }
        }

        public override void Exit()
        {
            // The end message is skipped while a script runs, so script execution adds no
            // start/end pair for the three totals.
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, 
                    _fixedCount, _unfixedCount, _alreadyExtrudableCount));
            }

            base.Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
            // The same twelve collections are passed to RedoAndLink below; both lists have to
            // change together, or undo and redo would restore different sets of data.
            base.UndoAndLink(stamp, new IPreprocessorCollection[] {DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                DataCenter.Instance.Layers});

            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, new IPreprocessorCollection[] {DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                DataCenter.Instance.Layers});

            RaiseForceToRedraw();
        }

        #endregion

        #region Scripting

        /// <summary>
        /// Only a list of 2D interfaces can be written as a script; any other parameter throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is List<GmInterface2d>)
            {
                string scriptBody = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as List<GmInterface2d>, "interfaces2d");
                return ScriptManager.CreateScript(GetType().Name, scriptBody);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts exactly one argument that converts to an interface collection. On any failure,
        /// result stays null and false is returned.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 1)
            {
                List<GmInterface2d> interfaces2d;
                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[0], out interfaces2d))
                {
                    return false;
                }

                result = interfaces2d;
                return true;
            }

            return false;
        }

        #endregion 
    }

    #endregion

}
