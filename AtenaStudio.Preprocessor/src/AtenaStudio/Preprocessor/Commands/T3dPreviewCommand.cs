/*
 * Singleton command that builds an INP for the model, turns it into an Atena project and runs it
 * to show a geometry or FE mesh preview. DoExecute resolves the mesh mode and geometry filter,
 * either from a bare mode plus the global options or from a tuple, and stores them in fields.
 * showPreview opens the model view and mesh settings panes and starts INP generation.
 * callbackAfterCreatedInp then reads those fields to create and run the project, so the fields
 * must be set before CreateInp is called.
 */
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class T3dPreviewCommand : BaseCommand
    {
        private static readonly T3dPreviewCommand _instance;

        /// <summary>
        /// Kept in fields so the INP callback, which takes no arguments, still knows which mode and
        /// filter were requested.
        /// </summary>
        private T3dMeshModes _mode;

        private T3dGeometryFilter _geometryFilter;

        static T3dPreviewCommand()
        {
            _instance = new T3dPreviewCommand();
        }

        public static T3dPreviewCommand Instance
        {
            get { return _instance; }
        }

        private T3dPreviewCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is T3dMeshModes)
            {
                _mode = (T3dMeshModes) parameter;

                _geometryFilter = PreWindowManager.Instance.T3dGlobalOptionsVM == null ? 0 : PreWindowManager.Instance.T3dGlobalOptionsVM.GeometryFilter;

                showPreview(_mode, _geometryFilter, T3dGlobalOptions.Instance.IncludeReinforcements.Value);
            }
            else if (parameter is Tuple<T3dMeshModes, T3dGeometryFilter>)
            {
                Tuple<T3dMeshModes, T3dGeometryFilter> parameters = parameter as Tuple<T3dMeshModes, T3dGeometryFilter>;
                _mode = parameters.Item1;
                _geometryFilter = parameters.Item2;

                showPreview(_mode, _geometryFilter, T3dGlobalOptions.Instance.IncludeReinforcements.Value);
            }
            else
                throw new NotImplementedException();
        }

        private void showPreview(T3dMeshModes mode, T3dGeometryFilter filter, bool includeReinforcements)
        {
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ModelView);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.FEMeshSettings);

            // The fields are passed instead of the parameters; DoExecute has just set them to the
            // same values.
            InpGenerator.Instance.CreateInp(_mode, _geometryFilter, callbackAfterCreatedInp, includeReinforcements);
        }

        private void callbackAfterCreatedInp()
        {
            string fileT3d = InpGenerator.Instance.T3dFileName;

            T3dManager.Instance.DebugEvents = false;
            // The Atena module follows the analysis type in the project settings.
            T3dManager.Instance.CreateAtenaProjectFromINP(fileT3d, CmdHelperFunctions.GetAtenaModule(ProjectSettings.Instance.AnalysisType), null);

            // The preview flag is set before RunExecution starts, so it already holds while the
            // run is executing.
            ActiveState.BuildingFEMeshPreview = true;
            ProgressReporterController.Instance.RefreshCancelCommand();

            // Mesh generation is requested only in FEMesh mode; geometry previews run without it.
            bool generateMeshOnExecute = _mode == T3dMeshModes.FEMesh;
            T3dManager.Instance.RunExecution(generateMeshOnExecute, true, null);
        }

    }
}
