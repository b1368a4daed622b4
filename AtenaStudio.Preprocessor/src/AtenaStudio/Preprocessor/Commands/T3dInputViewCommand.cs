/*
 * Singleton command that fills the INP preview pane with generated INP text for the geometry or
 * the FE mesh. DoExecute accepts either a bare mesh mode, in which case the geometry filter comes
 * from the global options view model, or a tuple of mode and filter. showInp then opens the pane,
 * sets its title and starts generation. A callback copies InpGenerator.Output into the pane.
 */
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.UserInterface;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class T3dInputViewCommand : BaseCommand
    {
        private static readonly T3dInputViewCommand _instance;

        static T3dInputViewCommand()
        {
            _instance = new T3dInputViewCommand();
        }

        public static T3dInputViewCommand Instance
        {
            get { return _instance; }
        }

        private T3dInputViewCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is T3dMeshModes)
            {
                T3dMeshModes mode = (T3dMeshModes)parameter;

                // Without an options view model the filter falls back to 0, the enum's zero value.
                T3dGeometryFilter filter = PreWindowManager.Instance.T3dGlobalOptionsVM == null ? 0 : PreWindowManager.Instance.T3dGlobalOptionsVM.GeometryFilter;

                showInp(mode, filter, T3dGlobalOptions.Instance.IncludeReinforcements.Value);
            }
            else if (parameter is Tuple<T3dMeshModes, T3dGeometryFilter>)
            {
                Tuple<T3dMeshModes, T3dGeometryFilter> parameters = parameter as Tuple<T3dMeshModes, T3dGeometryFilter>;
                T3dMeshModes mode = parameters.Item1;
                T3dGeometryFilter filter = parameters.Item2;

                showInp(mode, filter, T3dGlobalOptions.Instance.IncludeReinforcements.Value);
            }
            else
                throw new NotImplementedException();
        }

        private void showInp(T3dMeshModes mode, T3dGeometryFilter filter, bool includeReinforcements)
        {
            // Only FEMesh counts as mesh for the title; FEMesh gives "Mesh INP" and every other
            // mode gives "Geometry INP".
            bool isMesh = mode == T3dMeshModes.FEMesh;
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.InpPreview);
            PreWindowManager.Instance.InputPreviewVM.Title = (isMesh ? "Mesh" : "Geometry") + " INP";
            // The pane text is assigned from the callback InpGenerator invokes, reading Output at
            // that moment.
            InpGenerator.Instance.CreateInp(mode, filter, () => { PreWindowManager.Instance.InputPreviewVM.Text = InpGenerator.Instance.Output; }, includeReinforcements);
        }

    }
}
