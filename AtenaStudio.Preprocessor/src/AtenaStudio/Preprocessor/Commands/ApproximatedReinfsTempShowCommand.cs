/*
 * Temporarily shows, in every model view, the finite-element approximation of each visible
 * reinforcement curve as a polyline with its node points. DoExecute with true, or with any
 * non-bool parameter, registers the command as ActiveState.TempShowCommand and calls
 * showHideApproximatedReinfs(true). That call saves each view's state, turns on ShowRETypes, fills
 * the point and line buffers from setupDBOData and adds both buffers to DBOs. Exit, which Escape
 * and a false parameter also reach, reverses this: views restore their saved state, the buffers
 * and DBOs are cleared, and the registration is removed. Both directions raise
 * ApproximatedReinfsShowRaised and request a redraw.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.UserInterface.UserControls;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ApproximatedReinfsTempShowCommand : CADCommand
    {
        public event Action<bool> ApproximatedReinfsShowRaised;

        #region Singleton

        /// <summary>
        /// The single shared instance, created once by the static constructor; the constructor is
        /// private, so no other instance can be made.
        /// </summary>
        private static readonly ApproximatedReinfsTempShowCommand _instance;
        static ApproximatedReinfsTempShowCommand()
        {
            _instance = new ApproximatedReinfsTempShowCommand();
        }

        public static ApproximatedReinfsTempShowCommand Instance => _instance;

        #endregion Singleton

        /// <summary>
        /// These two buffer objects are reused on every show: they are refilled from setupDBOData,
        /// added to DBOs, and cleared again on exit.
        /// </summary>
        private CurveDBO _currentCurveDBO = new CurveDBO();
        private PointDBO _currentPointDBO = new PointDBO();

        private ApproximatedReinfsTempShowCommand() : base(string.Empty)
        {
        }
        protected override void StartCommand(object parameter)
        {
            // Viewport redrawing is switched off while base.StartCommand runs and switched back on
            // after it returns.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }
        protected override void DoExecute(object parameter)
        {
            // A bool chooses between show and hide; any other parameter, including null, is
            // treated as show.
            if (parameter is bool)
            {
                bool show = (bool)parameter;
                if (show)
                {
                    ActiveState.TempShowCommand = this;
                    showHideApproximatedReinfs(show);
                }
                else
                    Exit();
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideApproximatedReinfs(true);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            throw new NotImplementedException();
        }

        public override void Redo(CommandStamp stamp)
        {
            throw new NotImplementedException();
        }

        public override void Escape()
        {
            Exit();
        }

        public override void Exit()
        {
            // The views and buffers are reset first, then the temporary-show registration is
            // removed, and base.Exit runs last.
            showHideApproximatedReinfs(false);
            ActiveState.TempShowCommand = null;
            base.Exit();
        }

        private void showHideApproximatedReinfs(bool show)
        {
            foreach (ModelViewViewModel avm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                if (show)
                {
                    // The view state is saved before ShowRETypes is forced on, so the hide
                    // branch's RestoreState brings back the user's own display settings.
                    avm.SaveState();
                    avm.PreScene.Settings.ShowRETypes = true;

                }
                else
                    avm.RestoreState();
            }
            if (show)
            {
                setupDBOData(out List<CurveBOData> curveBODatas, out List<PointBOData> pointBODatas);
                if (curveBODatas != null)
                    _currentCurveDBO.UpdateBuffers(curveBODatas);
                else
                    _currentCurveDBO.Clear();
                if (pointBODatas != null)
                    _currentPointDBO.UpdateBuffers(pointBODatas);
                else
                    _currentPointDBO.Clear();

                // Both reused buffers are registered in DBOs; the hide branch clears the buffers
                // and empties DBOs.
                DBOs.Add(_currentPointDBO);
                DBOs.Add(_currentCurveDBO);
            }
            else
            {
                _currentCurveDBO.Clear();
                _currentPointDBO.Clear();
                DBOs.Clear();
            }
            // Listeners learn the new state only after the buffers and DBOs have been updated, and
            // the redraw is requested afterwards.
            ApproximatedReinfsShowRaised?.Invoke(show);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Builds one CurveBOData and one PointBOData for each visible curve of each visible
        /// RECurveType, skipping curves whose layer is hidden or frozen. Both lists are always
        /// created, even when empty. A curve whose approximation returns null or no pairs still
        /// adds two entries with no vertices, so the two lists stay index-aligned, one entry per
        /// curve.
        /// </summary>
        private void setupDBOData(out List<CurveBOData> curveBODatas, out List<PointBOData> pointBODatas)
        {
            curveBODatas = new List<CurveBOData>();
            pointBODatas = new List<PointBOData>();
            foreach (RECurveType recurveType in DataCenter.Instance.ElementTypes.RETypes.OfType<RECurveType>().Where(el => el.IsVisible))
            {
                foreach (GmCurve crv in recurveType.Curves.Where(c=>c.IsVisible && c.Layer.IsVisible && !c.Layer.IsFrozen))
                {
                    CurveBOData boData = new CurveBOData();
                    PointBOData pointBOData = new PointBOData();

                    var minSegmentLength = recurveType.MinimumFESegmentLength;
                    // The maximum length and the maximum angle are passed as null when their
                    // IsUsed flag is off, so only the limits that are switched on constrain the
                    // approximation.
                    double? maxSegmentLength = recurveType.IsUsedMaximumFESegmentLength ? (double?)recurveType.MaximumFESegmentLength : null;
                    double? maxSegmentsAngle = recurveType.IsUsedMaximumFESegmentsAngle ? (double?)recurveType.MaximumFESegmentsAngle : null;

                    // Only Item2 of each returned pair is used; it becomes both a drawn point and
                    // a polyline vertex.
                    var pairs = crv.CcCurve.ApproximateReinforcement(true, minSegmentLength, maxSegmentLength, maxSegmentsAngle);
                    if (pairs != null && pairs.Count > 0)
                    {
                        // Both arrays have one slot per pair, so 4 pairs give 4 points and 4 line
                        // vertices in the same order.
                        pointBOData.PointsVertices = new Vector3[pairs.Count];
                        boData.LinesVertices = new Vector3[pairs.Count];

                        int i = 0;
                        foreach (var item in pairs)
                        {
                            pointBOData.PointsVertices[i] = item.Item2.ToVector3();
                            boData.LinesVertices[i] = item.Item2.ToVector3();
                            ++i;
                        }
                        // Line indices are built for pairs.Count vertices with a base offset of 0,
                        // because each curve has its own vertex array.
                        boData.LinesIndices = BOHelper.CreateCurveIndices(pairs.Count,0).ToArray();
                    }
                    curveBODatas.Add(boData);
                    pointBODatas.Add(pointBOData);
                }
            }
        }
    }
}
