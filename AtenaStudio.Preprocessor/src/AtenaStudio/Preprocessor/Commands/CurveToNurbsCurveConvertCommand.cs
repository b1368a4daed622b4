using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Interactive command that adds a NURBS copy of each selected simple curve; the original
    /// curves are left in place.
    /// </summary>
    public class CurveToNurbsCurveConvertCommand: CADCommand
    {
        #region Singleton

        private static readonly CurveToNurbsCurveConvertCommand _instance;

        // explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        static CurveToNurbsCurveConvertCommand()
        {
            _instance = new CurveToNurbsCurveConvertCommand();
        }

        /// <summary>
        /// Gets the singleton instance of <see cref="CurveToNurbsCurveConvertCommand"/>.
        /// </summary>
        public static CurveToNurbsCurveConvertCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>
        /// Passed to the base constructor as the command identifier; the surface command passes the
        /// same literal.
        /// </summary>
        private const string _ID = "ПИИ\u2051РЭТ";

        private CurveToNurbsCurveConvertCommand() : base(_ID)
        {
            // il costruttore è privato e viene chiamato da Instance
        }

        //---------------------------------------------------------------------

        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                // Start the interactive session
                startInteraction();
                return;
            }
            else
            {
                // Only the interactive path exists; any non-null parameter throws.
                throw new NotImplementedException();
            }
        }

        //---------------------------------------------------------------------

        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // nothing to do here, the selection (if any) is needed to build an existing curve, we don't allow selection change
            if (DontReactOnSelectionChange)
                return;
        }

        //---------------------------------------------------------------------

        public override void Apply()
        {
            base.Apply();
            NewStamp();
            string script = string.Empty;

            // ToList snapshots the selection so adding new curves inside the loop cannot disturb
            // the enumeration; curves that are not GmSimpleCurve are skipped silently.
            foreach (var curve in DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>().ToList())
            {
                // Already-NURBS curves are reported and skipped, so no duplicate curve is created
                // for them.
                if (curve is GmNurbsCurve)
                {
                    MessageCenter.Instance.WarningMessage($"Curve {curve.Id} is already a nurbs curve.");
                    continue;
                }

                // A null result means the geometry library could not convert this curve; the loop
                // reports it and moves on instead of failing the whole batch. The NURBS curve
                // shares the source's end points, which the model already holds.
                var nurbs = curve.CcSimpleCurve.ToCcNurbsCurve(false);
                if (nurbs == null)
                {
                    MessageCenter.Instance.WarningMessage($"Curve {curve.Id} was not converted to a nurbs curve.");
                    continue;
                }

                // The new curve is added alongside the source, so converting two curves leaves
                // four in the model.
                // The shared end points are saved first, so Undo gives them back their parents.
                DataCenter.Instance.GmPoints.Save(curve.StartPoint, Stamp);
                DataCenter.Instance.GmPoints.Save(curve.EndPoint, Stamp);
                var nurbsCurve = GmSimpleCurve.Create(nurbs, null, Stamp) as GmNurbsCurve;
                DataCenter.Instance.GmCurves.Add(nurbsCurve, true, Stamp);
                script += NurbsCurvesUsingCPsCreateCommand.Instance.ToScript(nurbsCurve) + Environment.NewLine;
                MessageCenter.Instance.SuccessMessage($"Curve {curve.Id} was converted to a nurbs curve.");
            }
            // One undo step and one history group per Apply, as the siblings record theirs.
            if (script.Length > 0)
            {
                SendUndoAdded(this);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }


            // Markers are cleared and the view redrawn before announcing the apply, so listeners
            // see the final state.
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        //---------------------------------------------------------------------

        public override void Escape()
        {
            // With nothing selected Escape leaves the command; otherwise the first Escape only
            // clears markers and a second one exits.
            if (DataCenter.Instance.SelectedGmCurves.Count() == 0)
            {
                Exit();
                return;
            }

            // The flag stops clearing markers from being handled as a user selection change.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;

            RaiseForceToRedraw();
        }

        //---------------------------------------------------------------------

        public override void Exit()
        {
            base.Exit();
        }

        //---------------------------------------------------------------------

        protected override void startInteraction()
        {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            // Selection is locked to curves for the whole session so only curves can reach Apply.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        //---------------------------------------------------------------------

        protected override void processMouseClick()
        {
            // not reacting to mouse input, not even the selection
            RaiseGeometrySelectionWasChanged();
        }

        //---------------------------------------------------------------------

        public override void Undo(CommandStamp stamp)
        {
            // Points, curves, surfaces, solids and layers are all restored together; Redo passes
            // the same collections.
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        //---------------------------------------------------------------------

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }
    }
}
