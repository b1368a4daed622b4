/*
 * Entry point of the command and its three input paths. DoExecute picks one by parameter type:
 * none starts the interactive session, a string is read as typed ids or as Enter, and a list of
 * interfaces runs as a script. Interactive and script paths both end in makeExtrudable, which asks
 * TopologyModifier to change the interfaces under a given stamp. It records a script in the
 * history only when something was actually fixed. The interactive path uses the stamp opened in
 * Apply, and the script path uses the stamp held by ActiveState.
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

namespace AtenaStudio.Preprocessor.Commands
{
    #region Main body

    public sealed partial class Interfaces2dExtrudableMakeCommand : CADCommand
    {
        #region Protected methods

        /// <summary>
        /// The order of the type checks matters only for the null case; any other parameter type
        /// throws.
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
            else if (parameter is List<GmInterface2d>)
            {
                processScript(parameter as List<GmInterface2d>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Sets up the session: restricts selection to 2D interfaces, locks the entity type and
        /// opens the settings and collection panels.
        /// </summary>
        protected override void startInteraction()
        {
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation,
                string.Format("{0}, {1}", AtenaStudio.Localization.Commands.EnterToConfirm, AtenaStudio.Localization.Commands.EscapeToLeave)));

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Interfaces2d);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ShowPrompt(_selectInterfaces2dPrompt);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces2dExtrudableMake);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmInterface2d);

            _fixedCount = 0;
            _unfixedCount = 0;
            _alreadyExtrudableCount = 0;

            // The currently selected interfaces are captured before RaiseUnmarkedAll and then
            // selected again, so a selection made before the command started carries into it.
            GmInterface2d[] selectedInterfaces2d = DataCenter.Instance.GmInterfaces2d.Where(s => s.IsSelected).ToArray();

            RaiseUnmarkedAll();

            foreach (GmInterface2d interface2d in selectedInterfaces2d)
            {
                interface2d.Select();
            }

            RaiseForceToRedraw();
        }

        /// <summary>
        /// An empty line acts as Enter and applies. Otherwise the text is treated as a list of ids
        /// that are added to the selection.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Apply();
            }
            else
            {
                // Empty pieces are dropped, so "4,,9" yields "4" and "9"; ids that do not parse
                // are skipped without a message.
                string[] ids = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string id in ids)
                {
                    GmInterface2d interface2d;
                    if (ParserHelper.TryParseEntityFromId(id, DataCenter.Instance.GmInterfaces2d, out interface2d))
                    {
                        interface2d.Select();
                    }
                }

                RaiseGeometrySelectionWasChanged();
                RaiseForceToRedraw();
            }
        }

        /// <summary>
        /// Script execution changes the interfaces directly; the result lists are not counted or
        /// reported, and the command exits at once.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            List<GmInterface2d> interfaces2d = parameter as List<GmInterface2d>;

            List<GmInterface2d> fixedGmObjects, unfixedGmObjects, alreadyExtrudableGmObjects;
            makeExtrudable(interfaces2d, ActiveState.StampOfScriptExecuteCommand, out fixedGmObjects, out unfixedGmObjects, out alreadyExtrudableGmObjects);

            Exit();
        }

        private void makeExtrudable(IEnumerable<GmInterface2d> interfaces2d, CommandStamp stamp, 
            out List<GmInterface2d> fixedGmObjects, out List<GmInterface2d> unfixedGmObjects, out List<GmInterface2d> alreadyExtrudableGmObjects)
        {
            TopologyModifier.MakeInterfaces2dExtrudable(interfaces2d, stamp, out fixedGmObjects, out unfixedGmObjects, out alreadyExtrudableGmObjects);

            // The recorded script lists every input interface, not only the fixed ones.
            if (fixedGmObjects != null && fixedGmObjects.Count > 0)
            {
                List<GmInterface2d> interfaces2dList = interfaces2d?.ToList();
                string scriptText = ToScript(new List<GmInterface2d>(interfaces2dList));
                ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
            }
        }

        #endregion
    }

    #endregion

}
