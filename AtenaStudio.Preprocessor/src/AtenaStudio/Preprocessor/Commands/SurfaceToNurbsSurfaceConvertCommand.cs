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
    /// Interactive command that adds a NURBS copy of each selected surface; polygonal, planar and
    /// already-NURBS surfaces are reported and skipped.
    /// </summary>
    public class SurfaceToNurbsSurfaceConvertCommand: CADCommand
    {
        #region Singleton

        private static readonly SurfaceToNurbsSurfaceConvertCommand _instance;

        // explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        static SurfaceToNurbsSurfaceConvertCommand()
        {
            _instance = new SurfaceToNurbsSurfaceConvertCommand();
        }

        /// <summary>
        /// Gets the singleton instance of <see cref="SurfaceToNurbsSurfaceConvertCommand"/>.
        /// </summary>
        public static SurfaceToNurbsSurfaceConvertCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>
        /// Same identifier literal as the curve command.
        /// </summary>
        private const string _ID = "ПИИ\u2051РЭТ";

        private SurfaceToNurbsSurfaceConvertCommand() : base(_ID)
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

            // nothing to do here, the selection (if any) is needed to build an existing surface, we don't allow selection change
            if (DontReactOnSelectionChange)
                return;
        }

        //---------------------------------------------------------------------

        public override void Apply()
        {
            base.Apply();
            NewStamp();
            bool converted = false;

            // ToList snapshots the selection because new surfaces are added to the model inside
            // the loop.
            foreach (var surface in DataCenter.Instance.SelectedGmSurfaces.ToList())
            {
                // Planar and polygonal surfaces are excluded before the NURBS check, so they
                // always get the "cannot be converted" warning.
                if (surface is GmPolygonalSurface || surface is GmPlanarSurface)
                {
                    MessageCenter.Instance.WarningMessage($"Planar surface {surface.Id} cannot be converted to a nurbs surface.");
                    continue;
                }
                if (surface is GmNurbsSurface)
                {
                    MessageCenter.Instance.WarningMessage($"Surface {surface.Id} is already a nurbs surface.");
                    continue;
                }

                // The cast to IToCcNurbsSurface is unchecked with "as"; a surface kind that lacks
                // it yields null here and the call then throws instead of taking the warning
                // branch below.
                var nurbs = (surface.CcSurface as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);
                // A null result from the conversion is reported per surface and does not stop the
                // remaining ones.
                if (nurbs == null)
                {
                    MessageCenter.Instance.WarningMessage($"Surface {surface.Id} was not converted to a nurbs surface.");
                    continue;
                }

                // The original surface stays in the model next to its NURBS copy, whose new
                // boundary points and curves are added with it.
                var nurbsSurface = GmSurface.Create(nurbs, null, Stamp, true) as GmNurbsSurface;
                DataCenter.Instance.GmSurfaces.Add(nurbsSurface, true, Stamp);
                converted = true;
                MessageCenter.Instance.SuccessMessage($"Surface {surface.Id} was converted to a nurbs surface.");
            }
            // One undo step per Apply, as the siblings record theirs, with the history group
            // of a step without a script line (no script command makes a NURBS surface).
            if (converted)
            {
                SendUndoAdded(this);
                ScriptManager.Instance.ScriptHistory.AddScript(string.Empty);
            }


            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        //---------------------------------------------------------------------

        public override void Escape()
        {
            // With nothing selected Escape exits; otherwise it only clears markers, and a second
            // Escape exits.
            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
            {
                Exit();
                return;
            }

            // The flag keeps marker clearing from being handled as a user selection change.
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

            // Selection is restricted to surfaces and the entity type is locked for the session.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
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
            // Undo covers the copy's points and curves, surfaces, solids and layers, and Redo must
            // pass the same set so the two stay symmetric.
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
