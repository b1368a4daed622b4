/*
 * Releases user-selected curves from the geometry mesh they are fixed to, either interactively or
 * when a recorded script is replayed. In interactive mode, start restricts selection to curves and
 * highlights every visible fixed curve. ReactOnSelectionChange then highlights the meshes of the
 * selected curves. Apply releases the selection under a new undo stamp. Script replay reaches
 * DoExecute with the List<GmCurve> built by TryParseScript and releases those curves under the
 * active script stamp. Both paths go through releaseGeometryFromMesh, which records a replayable
 * script in the history.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class CurvesFromMeshReleaseCommand : CADCommand, IScriptable
    {
        #region Singleton stuff
        static CurvesFromMeshReleaseCommand _instance = new CurvesFromMeshReleaseCommand();
        /// <summary>
        /// An explicit static constructor, even an empty one, makes the runtime initialize
        /// _instance on the first use of the type rather than at an earlier point of its own
        /// choosing.
        /// </summary>
        static CurvesFromMeshReleaseCommand()
        { }
        public static CurvesFromMeshReleaseCommand Instance
        { get { return _instance; } }
        #endregion

        #region Variables
        /// <summary>
        /// Shown when selection starts and shown again after Escape when curves were still
        /// selected, so the user can keep picking.
        /// </summary>
        readonly string _selectGeometryEntitiesPrompt = "Select curves which you want to release from mesh." + RegularMessages.EnterToConfirmEscapeToCancel;
        #endregion

        #region Constructors
        private CurvesFromMeshReleaseCommand() : base("Release curves from mesh")
        {
            _startInformation = "Start releasing curves from mesh...";
        }
        #endregion


        #region Protected methods
        protected override void DoExecute(object parameter)
        {
            // Null, empty or whitespace text starts interactive selection. A List<GmCurve> passes
            // this check because its ToString returns the type name, so it falls through to the
            // type tests below.
            if (parameter == null || string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                start();
            }
            else if (parameter is string)
            {
                processCmdText(parameter.ToString());
            }
            else if (parameter is List<GmCurve>)
            {
                // This is the replay path: TryParseScript produces exactly this list type. It can
                // be passed as IEnumerable<GmObject> because that interface is covariant and
                // GmCurve derives from GmObject.
                processScriptParams(parameter as List<GmCurve>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        #endregion


        #region Interface implementations
        /// <summary>
        /// This method is called when the selection was changed.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // All meshes are unhighlighted first and then those of the selected curves are
            // highlighted. In this order, a mesh shared by a selected and an unselected curve ends
            // up highlighted.
            foreach (GmCurve gmCurve in DataCenter.Instance.GmCurves)
            {
                if (gmCurve.FixedToGeometryMesh != null)
                    gmCurve.FixedToGeometryMesh.Unhighlight();
            }

            foreach (GmCurve gmCurve in DataCenter.Instance.SelectedGmCurves)
            {
                if (gmCurve.FixedToGeometryMesh != null)
                    gmCurve.FixedToGeometryMesh.Highlight();
            }

            RaiseGeometrySelectionWasChanged();
        }
        /// <summary>
        /// This method is called when the command is confirmed by enter.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            var selectedGeometry = DataCenter.Instance.SelectedGmCurves;

            // With nothing selected the method returns before NewStamp. No undo entry, message,
            // script or WasApplied event is produced.
            if (selectedGeometry.Count() == 0)
                return;

            // The new stamp tags every release done below, so Undo and Redo with this stamp revert
            // or repeat them. SendUndoSaved then registers it.
            NewStamp();

            List<GmObject> releasedGeometry;
            releaseGeometryFromMesh(selectedGeometry, Stamp, out releasedGeometry);
            showMessage(releasedGeometry);

            SendUndoSaved(this);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }
        /// <summary>
        /// This method is called when the command is escaped(unfinished) by escape button.
        /// </summary>
        public override void Escape()
        {
            // Escape with an empty selection ends the command. Otherwise the marks are cleared and
            // the command stays active with its prompt.
            if (DataCenter.Instance.SelectedGmCurves.Count() == 0)
            {
                Exit();
            }
            else
            {
                ShowPrompt(_selectGeometryEntitiesPrompt);

                // The flag is raised only while RaiseUnmarkedAll runs and is lowered right after,
                // so later selection changes are handled again.
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll();
                DontReactOnSelectionChange = false;
                RaiseForceToRedraw();
                RaiseWasEscaped();
            }
        }
        /// <summary>
        /// This method is called when the command is exited(finished) by enter button after Start method is called.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
        }
        public override void Undo(CommandStamp stamp)
        {
            // The stamp is applied across points, curves, surfaces, solids and layers, not only
            // across curves.
            UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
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
               DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }
        public string ToScript(object parameter)
        {
            // The body lists the objects under the label "curves", and the script is named after
            // this class. TryParseScript reads such a script back.
            if (parameter is IEnumerable<GmObject>)
            {
                string bodyScript = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as IEnumerable<GmObject>, "curves");
                return ScriptManager.CreateScript(GetType().Name, bodyScript);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly one argument is accepted, and it must convert to a List<GmCurve>. Any other
            // count, or a failed conversion, yields false with a null result.
            if (args.Length == 1)
            {
                int index = 0;
                List<GmCurve> gmCurves;
                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out gmCurves))
                    return false;

                result = gmCurves;
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion


        #region Private methods
        private void start()
        {
            // Selection is limited to curves, and the entity type is locked so the user cannot
            // switch to another kind during the command.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ShowPrompt(_selectGeometryEntitiesPrompt);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);

            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CurvesFromMeshRelease);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);

            RaiseUnmarkedAll();

            // Only curves that are visible, sit on a visible unfrozen layer and are fixed to a
            // mesh get highlighted.
            showFixedCurves();

            RaiseForceToRedraw();
        }
        private void showMessage(List<GmObject> releasedGeometry)
        {
            if (releasedGeometry.Count == 0)
                MessageCenter.Instance.InfoMessage("No curve was released from mesh.");
            else
                MessageCenter.Instance.SuccessMessage(string.Format("{0} curve{1} {2} released from mesh.", releasedGeometry.Count, (releasedGeometry.Count > 1 ? "s" : ""), (releasedGeometry.Count > 1 ? "were" : "was")));
        }
        private void showFixedCurves()
        {
            foreach (GmCurve item in DataCenter.Instance.GmCurves.Where(c => c.IsVisible && c.Layer.IsVisible && !c.Layer.IsFrozen))
            {
                if (item.FixedToGeometryMesh != null)
                    item.Highlight();
            }
        }
        private void processCmdText(string text)
        {

        }
        private void processScriptParams(IEnumerable<GmObject> geometry)
        {
            List<GmObject> releasedGeometry;
            // Replay uses the stamp of the running script command instead of a new one. It shows
            // no message and sends no undo entry before Exit ends the command.
            releaseGeometryFromMesh(geometry, ActiveState.StampOfScriptExecuteCommand, out releasedGeometry);

            Exit();
        }
        private void releaseGeometryFromMesh(IEnumerable<GmObject> geometry, CommandStamp stamp, out List<GmObject> releasedGeometry)
        {
            releasedGeometry = new List<GmObject>();

            // Curves with no mesh are skipped and not counted. A fixed curve is released by fixing
            // it on a null mesh under the given stamp.
            foreach (GmObject gmCurve in geometry)
            {
                if (gmCurve.FixedToGeometryMesh != null)
                {
                    gmCurve.FixOnGeometryMesh(null, true, false, stamp);
                    releasedGeometry.Add(gmCurve);
                }
            }

            // The script is added to the history even when nothing was released, in which case its
            // list is empty.
            string releaseCommand = ToScript(releasedGeometry);
            ScriptManager.Instance.ScriptHistory.AddScript(releaseCommand, true, true);
        }
        #endregion
    }
}
