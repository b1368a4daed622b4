/*
 * Releases user-selected points from the geometry mesh they are fixed to, either interactively or
 * when a recorded script is replayed. In interactive mode, start limits selection to points and
 * highlights every visible fixed point. ReactOnSelectionChange then moves the highlight from each
 * selected point to its mesh. Apply releases the selection under a fresh undo stamp. Script replay
 * reaches DoExecute with the List<GmPoint> built by TryParseScript and releases those points under
 * the active script stamp. Both paths share releaseGeometryFromMesh, which also writes a
 * replayable script to the history.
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
    public sealed class PointsFromMeshReleaseCommand : CADCommand, IScriptable
    {
        #region Singleton stuff
        static PointsFromMeshReleaseCommand _instance = new PointsFromMeshReleaseCommand();
        /// <summary>
        /// This empty explicit static constructor ties initialization of _instance to the first use
        /// of the type.
        /// </summary>
        static PointsFromMeshReleaseCommand()
        { }
        public static PointsFromMeshReleaseCommand Instance
        { get { return _instance; } }
        #endregion

        #region Variables
        /// <summary>
        /// Used by start and by Escape when a selection remained, so the user can keep picking
        /// points.
        /// </summary>
        readonly string _selectGeometryEntitiesPrompt = "Select points which you want to release from mesh." + RegularMessages.EnterToConfirmEscapeToCancel;
        #endregion

        #region Constructors
        private PointsFromMeshReleaseCommand() : base("Release points from mesh")
        {
            _startInformation = "Start releasing points from mesh...";
        }
        #endregion


        #region Protected methods
        protected override void DoExecute(object parameter)
        {
            // Null, empty or whitespace starts interactive mode. A List<GmPoint> is not caught
            // here because its ToString returns its type name.
            if (parameter == null || string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                start();
            }
            else if (parameter is string)
            {
                processCmdText(parameter.ToString());
            }
            else if (parameter is List<GmPoint>)
            {
                // This path receives the list from TryParseScript. Passing it as
                // IEnumerable<GmObject> relies on covariance and on GmPoint deriving from
                // GmObject.
                processScriptParams(parameter as List<GmPoint>);
            }
            else
            {
                // Any other parameter type is rejected by throwing.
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

            // Every mesh holding a fixed point is unhighlighted before the selected ones are
            // processed. A mesh shared with an unselected point therefore stays highlighted when a
            // selected point uses it.
            foreach (GmPoint gmPoint in DataCenter.Instance.GmPoints)
            {
                if (gmPoint.FixedToGeometryMesh != null)
                    gmPoint.FixedToGeometryMesh.Unhighlight();
            }

            foreach (GmPoint gmPoint in DataCenter.Instance.SelectedGmPoints)
            {
                if (gmPoint.FixedToGeometryMesh != null)
                {
                    // start highlighted every fixed point, so a selected point drops its own
                    // highlight and its mesh is highlighted instead.
                    gmPoint.Unhighlight();
                    gmPoint.FixedToGeometryMesh.Highlight();
                }
            }

            RaiseGeometrySelectionWasChanged();
        }
        /// <summary>
        /// This method is called when the command is confirmed by enter.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            var selectedGeometry = DataCenter.Instance.SelectedGmPoints;

            // An empty selection leaves before a stamp is made, so no undo entry, message, script
            // or WasApplied event follows.
            if (selectedGeometry.Count() == 0)
                return;

            // Releases below are tagged with this stamp, so Undo and Redo can replay them.
            // SendUndoSaved after the release registers the entry.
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
            // With no points selected Escape exits. Otherwise it only clears marks and keeps
            // prompting for points.
            if (DataCenter.Instance.SelectedGmPoints.Count() == 0)
            {
                Exit();
            }
            else
            {
                ShowPrompt(_selectGeometryEntitiesPrompt);

                // Selection reactions are suppressed just while marks are cleared. The flag is
                // reset at once so later selection changes are handled.
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll();
                DontReactOnSelectionChange = false;
                RaiseWasEscaped();
                RaiseForceToRedraw();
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
            // Undo covers points, curves, surfaces, solids and layers for the stamp.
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
            // Only geometry enumerations are scripted. The body labels them "points", and the
            // script carries this class name for replay.
            if (parameter is IEnumerable<GmObject>)
            {
                string bodyScript = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as IEnumerable<GmObject>, "points");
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

            // One argument converted to a List<GmPoint> is the only accepted form. Otherwise false
            // is returned and result stays null.
            if (args.Length == 1)
            {
                int index = 0;
                List<GmPoint> gmPoints;
                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out gmPoints))
                    return false;

                result = gmPoints;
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
            // Selection is locked to points for the whole command.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ShowPrompt(_selectGeometryEntitiesPrompt);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);

            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.PointsFromMeshRelease);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmPoint);

            RaiseUnmarkedAll();

            // Highlights only fixed points that are visible and lie on a visible, unfrozen layer.
            showFixedPoints();

            RaiseForceToRedraw();
        }
        private void showMessage(List<GmObject> releasedGeometry)
        {
            if (releasedGeometry.Count == 0)
                MessageCenter.Instance.InfoMessage("No point was released from mesh.");
            else
                MessageCenter.Instance.SuccessMessage(string.Format("{0} point{1} {2} released from mesh.", releasedGeometry.Count, (releasedGeometry.Count > 1 ? "s" : ""), (releasedGeometry.Count > 1 ? "were" : "was")));
        }
        private void showFixedPoints()
        {
            foreach (GmPoint item in DataCenter.Instance.GmPoints.Where(c => c.IsVisible && c.Layer.IsVisible && !c.Layer.IsFrozen))
            {
                if (item.FixedToGeometryMesh != null)
                {
                    item.Highlight();
                }
            }
        }
        private void processCmdText(string text)
        {

        }
        private void processScriptParams(IEnumerable<GmObject> geometry)
        {
            List<GmObject> releasedGeometry;
            // Replay reuses the running script command's stamp rather than a new one, shows no
            // message and sends no undo entry, then exits.
            releaseGeometryFromMesh(geometry, ActiveState.StampOfScriptExecuteCommand, out releasedGeometry);

            Exit();
        }
        private void releaseGeometryFromMesh(IEnumerable<GmObject> geometry, CommandStamp stamp, out List<GmObject> releasedGeometry)
        {
            releasedGeometry = new List<GmObject>();

            foreach (GmObject gmPoint in geometry)
            {
                // Points without a mesh are skipped and not counted. Fixing on a null mesh with
                // the stamp performs the release.
                if (gmPoint.FixedToGeometryMesh != null)
                {
                    gmPoint.FixOnGeometryMesh(null, true, false, stamp);
                    releasedGeometry.Add(gmPoint);
                }
            }

            // The script is recorded even for an empty release list.
            string releaseCommand = ToScript(releasedGeometry);
            ScriptManager.Instance.ScriptHistory.AddScript(releaseCommand, true, true);
        }
        #endregion
    }
}
